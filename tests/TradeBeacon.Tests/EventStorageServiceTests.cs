/*
 * Checks that EventStorageService round-trips a match through events.json with every field and
 * flag intact. It also checks that an unparseable file loads as an empty list, and that its text
 * ends up in events.json.bak once the next save runs.
 */
using TradeBeacon.Models;
using TradeBeacon.Services;
using Xunit;

namespace TradeBeacon.Tests;

/// <summary>
/// Both tests use the one events.json, so they stay in this class and never run at once.
/// </summary>
public class EventStorageServiceTests
{
    /// <summary>
    /// ApplicationData already points at the temporary folder set by TestAppData, so this names the
    /// file the service reads.
    /// </summary>
    private static readonly string EventsFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TradeBeacon", "events.json");

    [Fact]
    public void SavedEvents_LoadBackWithTheirFieldsAndFlags()
    {
        var saved = new MatchEvent
        {
            Title = "Derby", Sport = "Tennis", Platform = "Smarkets", Url = "example.com/derby", Strategy = "Lay the draw",
            StartTime = new DateTime(2030, 5, 1, 15, 30, 0), PreAlertMinutes = 15,
            PreAlertTriggered = true, StartAlertTriggered = true, PostStartNotificationsSent = 3
        };

        EventStorageService.SaveEvents(new List<MatchEvent> { saved });
        var loaded = Assert.Single(EventStorageService.LoadEvents());

        // With strict set, any member that differs between the two objects fails the test.
        Assert.Equivalent(saved, loaded, strict: true);
    }

    [Fact]
    public void MalformedFile_LoadsAsAnEmptyListAndIsKeptAside()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(EventsFile)!);
        File.WriteAllText(EventsFile, "[{ not json");

        Assert.Empty(EventStorageService.LoadEvents());
        // The .bak check below depends on this save following the failed load.
        EventStorageService.SaveEvents(new List<MatchEvent>());
        Assert.Equal("[{ not json", File.ReadAllText(EventsFile + ".bak"));
    }
}
