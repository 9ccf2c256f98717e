/*
 * Constructs the MelveLio plug-in with a Front set to de-DE and checks what a refused licence
 * does. The culture is still applied, the log shows the database provider connected and a warning
 * containing 21049501, nothing is registered, and a shutdown is asked for. A later ChangeCulture
 * on the Front must still reach the plug-in. Parallel runs are turned off for the whole assembly
 * because the tests share static state such as PluginContext.Front and the current culture.
 */
using System.Globalization;
using System.IO;
using Brarovo.Front.Api;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelveLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void LicenceRefusedLogsWarningAndAsksShutdownButCultureChangesStillArrive()
        {
            var front = new Front(Path.GetTempPath())
            {
                TerminalSettings = new HostTerminalSettings { Culture = new CultureInfo("de-DE"), UICulture = new CultureInfo("de-DE") }
            };
            PluginContext.Front = front;

            using (new Brarovo.Front.Api.MelveLio.MelveLio())
            {
                Assert.Equal("de-DE", CultureInfo.CurrentCulture.Name);
                Assert.Contains("INFO  Microsoft SQL Server Compact Data Provider 4.0 connected", front.Log.Lines);
                Assert.Contains(front.Log.Lines, l => l.StartsWith("WARN") && l.Contains("21049501"));
                Assert.DoesNotContain(front.Log.Lines, l => l.Contains("successfully registered"));
                Assert.True(front.ShutdownRequested);

                front.ChangeCulture(new CultureInfo("fr-FR"), new CultureInfo("it-IT"));
                Assert.Equal("fr-FR", CultureInfo.CurrentCulture.Name);
                Assert.Equal("it-IT", CultureInfo.CurrentUICulture.Name);
            }
        }
    }
}
