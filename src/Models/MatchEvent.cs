/*
 * Describes one scheduled match and carries the flags the scheduler sets so that each alert fires
 * once.
 */
using System;

namespace TradeBeacon.Models
{
    public class MatchEvent
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Title { get; set; } = string.Empty;
        public string Sport { get; set; } = "Football";
        public string Platform { get; set; } = "Betfair";
        public string? Url { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Sets how many minutes before StartTime the pre-alert window opens; the pre-alert message
        /// also shows this number.
        /// </summary>
        public int PreAlertMinutes { get; set; } = 10;
        public string? Strategy { get; set; }

        // State tracking to avoid duplicate triggers
        public bool PreAlertTriggered { get; set; } = false;
        public bool StartAlertTriggered { get; set; } = false;
        /// <summary>
        /// Holds the highest minute after start already reminded; the scheduler raises it through 1
        /// to 5, and sets it to 5 when reminders are off.
        /// </summary>
        public int PostStartNotificationsSent { get; set; } = 0;
    }
}
