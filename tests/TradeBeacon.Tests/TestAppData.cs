using System.Runtime.CompilerServices;

namespace TradeBeacon.Tests;

internal static class TestAppData
{
    /// <summary>
    /// Points ApplicationData (XDG_CONFIG_HOME on Linux) at a temporary folder before any service
    /// is touched, so no run reads or writes the user's own events.json or settings.json.
    /// </summary>
    [ModuleInitializer]
    internal static void UseTemporaryFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "TradeBeacon.Tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
    }
}
