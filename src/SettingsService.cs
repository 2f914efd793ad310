/*
 * Keeps one shared settings object, loaded from a JSON file in the user's roaming application data
 * folder on first use and written back by Save. Each save also adds or removes a value under the
 * current user's Run registry key, following AutoStartEnabled.
 */
using System.IO;
using System.Text.Json;
using System.Windows;
using Microsoft.Win32;
using System.Diagnostics;
using TradeBeacon.Models;

public static class SettingsService
{
    private static readonly string SettingsFilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "TradeBeacon", "settings.json");

    /// <summary>
    /// A missing, unreadable or unparsable file, or a JSON null, yields default settings, and
    /// errors are swallowed.
    /// </summary>
    private static AppSettings _settings = LoadInternal();
    public static AppSettings Current => _settings;

    private const string RegistryRunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    private static AppSettings LoadInternal()
    {
        try
        {
            if (File.Exists(SettingsFilePath))
            {
                var json = File.ReadAllText(SettingsFilePath);
                return JsonSerializer.Deserialize<AppSettings>(json) ?? new AppSettings();
            }
        }
        catch { }
        return new AppSettings();
    }

    public static AppSettings Load()
    {
        return _settings;
    }

    public static void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath)!);
            var json = JsonSerializer.Serialize(_settings, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(SettingsFilePath, json);
        }
        catch { }
        // The registry update runs even when writing the file failed.
        UpdateAutoStart(_settings.AutoStartEnabled);
    }

    public static void Save(AppSettings settings)
    {
        _settings = settings;
        Save();
    }

    private static void UpdateAutoStart(bool enable)
    {
        using var key = Registry.CurrentUser.OpenSubKey(RegistryRunKey, true);
        if (enable)
        {
            key?.SetValue("TradeBeacon", Process.GetCurrentProcess().MainModule?.FileName!);
        }
        else
        {
            // Passing false means an absent value is not an error.
            key?.DeleteValue("TradeBeacon", false);
        }
    }
}
