using System.Runtime.CompilerServices;

namespace TradeBeacon.Tests;

internal static class TestAppData
{
    /// <summary>
    /// Points ApplicationData at a temporary folder, through XDG_CONFIG_HOME as on these Linux
    /// machines, before any service is touched, so no run reads or writes the user's own files.
    /// </summary>
    [ModuleInitializer]
    internal static void UseTemporaryFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "TradeBeacon.Tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
    }
}
