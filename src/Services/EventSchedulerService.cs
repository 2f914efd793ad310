using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using TradeBeacon.Models;

namespace TradeBeacon.Services
{
    /// <summary>
    /// Polls once a second and decides what to fire from the flags stored on each MatchEvent.
    /// </summary>
    public class EventSchedulerService
    {
        private readonly System.Timers.Timer _timer;
        private readonly Func<List<MatchEvent>> _getEvents;
        private readonly Action<MatchEvent, bool> _triggerAlert; // (match, isStartAlert)
        private readonly Action<MatchEvent> _removeEvent;

        public EventSchedulerService(Func<List<MatchEvent>> getEvents, Action<MatchEvent, bool> triggerAlert, Action<MatchEvent> removeEvent)
        {
            _getEvents = getEvents;
            _triggerAlert = triggerAlert;
            _removeEvent = removeEvent;

            // Checks every second
            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += TimerElapsed;
            _timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the callbacks must marshal to the UI thread themselves.
        /// </summary>
        private void TimerElapsed(object? sender, ElapsedEventArgs e)
        {
            var events = _getEvents();
            var now = DateTime.Now;

            // Iterate over a snapshot, because _removeEvent may change the list during the loop.
            foreach (var match in events.ToList())
            {
                // Trigger pre-alert exactly when now falls inside the window of the PreAlertMinutes
                if (!match.PreAlertTriggered && now >= match.StartTime.AddMinutes(-match.PreAlertMinutes) && now < match.StartTime)
                {
                    match.PreAlertTriggered = true;
                    _triggerAlert(match, false);
                }

                // Trigger start alert exactly when start time is reached
                if (!match.StartAlertTriggered && now >= match.StartTime)
                {
                    // Let them within 1 minute since start get the start alert (e.g. app just launched or restart)
                    if (now < match.StartTime.AddMinutes(1))
                    {
                        // The start alert is sent only within the first minute. If that minute is
                        // missed, StartAlertTriggered stays false and this match never gets
                        // post-start reminders.
                        match.StartAlertTriggered = true;
                        _triggerAlert(match, true);
                    }
                }

                // If post-start reminders are enabled, send recurring minute-by-minute alert exactly up to 5 minutes elapsed
                var settings = SettingsService.Load();
                // Settings are reread every tick. Turning reminders off pins the count at 5, so
                // turning them back on never resumes them for current matches.
                if (settings.PostStartRemindersEnabled)
                {
                    if (match.StartAlertTriggered)
                    {
                        // At 2m30s after start this is 2, and it sends a reminder if only minute 1
                        // was sent. At most one is sent per tick, and skipped minutes are not
                        // caught up.
                        int minutesElapsed = (int)Math.Floor((now - match.StartTime).TotalMinutes);
                        if (minutesElapsed >= 1 && minutesElapsed <= 5 && match.PostStartNotificationsSent < minutesElapsed)
                        {
                            match.PostStartNotificationsSent = minutesElapsed;
                            _triggerAlert(match, false);
                        }
                    }
                }
                else
                {
                    // If turned off, immediately max the recurring reminders for current matches
                    match.PostStartNotificationsSent = 5;
                }

                // Remove events 10 minutes after their start
                if (now >= match.StartTime.AddMinutes(10))
                {
                    // This comes well after the last reminder at minute 5. The same pass may
                    // already have fired alerts for this match.
                    _removeEvent(match);
                }
            }
        }
    }
}
