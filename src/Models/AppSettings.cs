/*
 * Holds user preferences; SoundService clamps KickoffVolume to 0 to 1 when it plays the sound.
 */
namespace TradeBeacon.Models
{
    public class AppSettings
    {
        public bool PlaySound { get; set; } = true;
        public bool PostStartRemindersEnabled { get; set; } = true;
        public bool AutoStartEnabled { get; set; } = false;
        public double KickoffVolume { get; set; } = 0.30; // Range 0.0 to 1.0
    }
}
