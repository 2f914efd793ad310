using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using TradeBeacon.Models;

namespace TradeBeacon.Services
{
    public static class EventStorageService
    {
        private static readonly string DataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "TradeBeacon",
            "events.json");

        /// <summary>
        /// A missing, unreadable or malformed file, or JSON null, all give an empty list without
        /// reporting an error. An unreadable or malformed file is first copied to events.json.bak,
        /// so the next save does not lose its events. If that copy fails, its error propagates.
        /// </summary>
        public static List<MatchEvent> LoadEvents()
        {
            try
            {
                if (!File.Exists(DataPath)) return new List<MatchEvent>();
                var json = File.ReadAllText(DataPath);
                return JsonSerializer.Deserialize<List<MatchEvent>>(json) ?? new List<MatchEvent>();
            }
            catch
            {
                File.Copy(DataPath, DataPath + ".bak", true);
                return new List<MatchEvent>();
            }
        }

        public static void SaveEvents(List<MatchEvent> events)
        {
            // Needed on the first save. Write errors propagate to the caller, unlike in
            // LoadEvents.
            Directory.CreateDirectory(Path.GetDirectoryName(DataPath)!);
            var options = new JsonSerializerOptions { WriteIndented = true };
            var json = JsonSerializer.Serialize(events, options);
            File.WriteAllText(DataPath, json);
        }
    }
}
