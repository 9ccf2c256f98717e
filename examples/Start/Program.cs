// The Front's part in starting a plug-in, and no more: it sets up the host, loads the plug-in
// class from the assembly named on the command line as the Front does, and disposes it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brarovo.Front.Api;

static class Program
{
    static void Main(string[] args)
    {
        var front = new Front(Path.Combine(Path.GetTempPath(), "brarovo-front-data"))
        {
            TerminalSettings = new HostTerminalSettings { Culture = new CultureInfo("en-GB"), UICulture = new CultureInfo("en-GB") }
        };
        PluginContext.Front = front;

        var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[0]));
        Type[] types;
        try
        {
            types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // Types built on what this runtime lacks (WPF under Mono) don't load; the rest do.
            types = ex.Types.Where(t => t != null).ToArray();
        }
        var pluginType = types.Single(t =>
        {
            try
            {
                return typeof(IFrontPlugin).IsAssignableFrom(t);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        });
        Console.WriteLine($"Front :: terminal culture {front.TerminalSettings.Culture.Name}; loading {pluginType.FullName}");
        try
        {
            using (var plugin = (IDisposable)Activator.CreateInstance(pluginType))
            {
                Console.WriteLine($"Front :: plug-in created; culture now {CultureInfo.CurrentCulture.Name}; shutdown asked: {front.ShutdownRequested}");
            }
        }
        catch (TargetInvocationException ex)
        {
            Console.WriteLine($"Front :: plug-in constructor threw {ex.InnerException.GetType().Name}: {ex.InnerException.Message}; culture now {CultureInfo.CurrentCulture.Name}");
        }
    }
}
