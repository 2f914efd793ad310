using TradeBeacon.Models;
using TradeBeacon.Services;
using Xunit;

namespace TradeBeacon.Tests;

/// <summary>
/// The scheduler runs on a real one-second timer, so each test waits a little over a tick or two.
/// Tests that change SettingsService.Current stay in this class, so they never run at once.
/// </summary>
public class EventSchedulerServiceTests
{
    private readonly List<(MatchEvent Match, bool IsStart)> _alerts = new();
    private readonly List<MatchEvent> _events = new();

    // Joined as MainWindow joins it: a copy of the list, a notify callback, a remove callback.
    private void RunScheduler(int waitMs, params MatchEvent[] matches)
    {
        _events.AddRange(matches);
        _ = new EventSchedulerService(
            getEvents: () => { lock (_events) return _events.ToList(); },
            triggerAlert: (match, isStart) => { lock (_alerts) _alerts.Add((match, isStart)); },
            removeEvent: match => { lock (_events) _events.Remove(match); });
        Thread.Sleep(waitMs);
    }

    private List<bool> AlertsFor(MatchEvent match)
    {
        lock (_alerts) return _alerts.Where(a => a.Match == match).Select(a => a.IsStart).ToList();
    }

    [Fact]
    public void Alerts_FireOnceInTheirWindows_AndOldMatchesAreRemoved()
    {
        var now = DateTime.Now;
        var soon = new MatchEvent { Title = "Soon", StartTime = now.AddMinutes(5), PreAlertMinutes = 10 };
        var later = new MatchEvent { Title = "Later", StartTime = now.AddMinutes(30), PreAlertMinutes = 10 };
        var kickoff = new MatchEvent { Title = "Kickoff", StartTime = now.AddSeconds(-10) };
        var old = new MatchEvent { Title = "Old", StartTime = now.AddMinutes(-10).AddSeconds(-1) };

        RunScheduler(2500, soon, later, kickoff, old);

        Assert.Equal(new[] { false }, AlertsFor(soon));
        Assert.True(soon.PreAlertTriggered);
        Assert.Empty(AlertsFor(later));
        Assert.Equal(new[] { true }, AlertsFor(kickoff));
        Assert.True(kickoff.StartAlertTriggered);
        Assert.Empty(AlertsFor(old));
        lock (_events) Assert.Equal(new[] { soon, later, kickoff }, _events);
    }

    [Fact]
    public void PostStartReminders_FollowTheStartAlert()
    {
        var now = DateTime.Now;
        // Its first minute passed unseen: no start alert, and so no reminders either.
        var missed = new MatchEvent { Title = "Missed", StartTime = now.AddMinutes(-3) };
        var reminded = new MatchEvent
        {
            Title = "Reminded", StartTime = now.AddMinutes(-2.5), StartAlertTriggered = true, PostStartNotificationsSent = 1
        };

        RunScheduler(2500, missed, reminded);

        Assert.Empty(AlertsFor(missed));
        Assert.False(missed.StartAlertTriggered);
        Assert.Equal(new[] { false }, AlertsFor(reminded));
        Assert.Equal(2, reminded.PostStartNotificationsSent);
    }

    [Fact]
    public void PostStartReminders_WhenOff_SendNoneAndPinTheCountAtFive()
    {
        var match = new MatchEvent
        {
            Title = "Quiet", StartTime = DateTime.Now.AddMinutes(-2.5), StartAlertTriggered = true, PostStartNotificationsSent = 1
        };
        SettingsService.Current.PostStartRemindersEnabled = false;
        try
        {
            RunScheduler(2000, match);
        }
        finally
        {
            SettingsService.Current.PostStartRemindersEnabled = true;
        }

        Assert.Empty(AlertsFor(match));
        Assert.Equal(5, match.PostStartNotificationsSent);
    }
}
