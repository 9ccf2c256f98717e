/*
 * Shows what the plug-in constructor does before it refuses on the licence: it applies the Front's
 * culture and UI culture, adds one receipt-copy button and registers a TremolChequeTaskProcessor.
 * The assembly-wide attribute turns off parallel tests, because the culture, PluginContext.Front
 * and the device state are shared by every test.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.MelveLio.ChequeTaskProcessors;
using Brarovo.Front.Api.TremolCashRegister;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TremolCashRegister.Tests
{
    public class StartTests
    {
        [Fact]
        public void CultureButtonAndProcessorComeBeforeTheLicenceRefusalOutOfTheConstructor()
        {
            var front = new Front(Path.GetTempPath())
            {
                TerminalSettings = new HostTerminalSettings { Culture = new CultureInfo("bg-BG"), UICulture = new CultureInfo("en-GB") }
            };
            PluginContext.Front = front;

            var refused = Assert.Throws<LicenseRestrictionException>(() => new TremolCashRegisterDriverPlugin());

            Assert.Contains("21064901", refused.Message);
            Assert.Equal("bg-BG", CultureInfo.CurrentCulture.Name);
            Assert.Equal("en-GB", CultureInfo.CurrentUICulture.Name);
            var button = front.Buttons.Single();
            Assert.Equal("Print receipt copy", button.Item1);
            Assert.StartsWith("M", button.Item3);
            Assert.IsType<TremolChequeTaskProcessor>(front.ChequeTaskProcessors.Single());
        }
    }
}
