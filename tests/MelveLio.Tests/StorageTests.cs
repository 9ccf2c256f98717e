/*
 * Checks the settings a fresh device factory offers: ten settings, a font width of 42, and tax
 * groups A to E named with their rates. Create then makes tremol_000.2.sdf in a folder named after
 * the device id, holding one open shift with no cash and no orders. GetTaxByName gives a group's
 * own rate, 0 for C. For an unknown name such as Z it falls back to the chosen default group B,
 * which is 8.
 */
using System.IO;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.MelveLio;
using Tests;
using Xunit;

namespace MelveLio.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DefaultSettingsAndCreateMakeThePerDeviceDatabaseWithAnOpenShift()
        {
            var register = new Register();
            var settings = (CashRegisterSettings)register.Factory.DefaultDeviceSettings;
            Assert.Equal(10, settings.Settings.Count);
            Assert.Equal(42m, settings.Font0Width.Value);
            Assert.Equal(new[] { "A", "B", "C", "D", "E" }, settings.FiscalRegisterTaxItems.Select(t => t.TaxId));
            Assert.Equal("A (16.00%)", settings.FiscalRegisterTaxItems[0].TaxName);

            register.Factory.Create(register.DeviceId, settings);

            Assert.True(File.Exists(Path.Combine(register.Front.DataFolder, register.DeviceId.ToString(), "tremol_000.2.sdf")));
            var shift = register.OpenedShift;
            Assert.Null(shift.Closed);
            Assert.Equal(0m, shift.CashSum);
            Assert.Empty(shift.Orders);
        }

        [Fact]
        public void TaxByNameIsTheGroupsRateOrTheChosenDefaultGroups()
        {
            var register = new Register();
            SavedSettings.Choose(register.Settings, "DefaultVAT", "B");
            register.Started();

            Assert.Equal(0m, "C".GetTaxByName());
            Assert.Equal(8m, "Z".GetTaxByName());
        }
    }
}
