using System;
using System.IO;
using System.Windows.Media;

namespace TradeBeacon.Services
{
    public static class SoundService
    {
        private static readonly string _soundPath;
        private static readonly MediaPlayer _player;
        private static DateTime _lastKickoffPlay = DateTime.MinValue;

        /// <summary>
        /// The sound path comes from the build output folder, not the working directory.
        /// </summary>
        static SoundService()
        {
            _player = new MediaPlayer();

            // Look in the base directory (where built assets are copied)
            _soundPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "kickoff.wav");
        }

        public static void PlayKickoffWhistle(bool force = false)
        {
            // A missing file returns without touching the one-second window.
            if (!File.Exists(_soundPath)) return;

            if (!force)
            {
                // Same play-once guarantee per 1 second
                if ((DateTime.Now - _lastKickoffPlay).TotalSeconds < 1) return;
            }

            // The timestamp is set before playing, so a failed attempt still blocks another try
            // for one second.
            _lastKickoffPlay = DateTime.Now;

            try
            {
                _player.Stop();
                _player.Position = TimeSpan.Zero;

                // Open the file on each play, avoiding locking issues
                _player.Open(new Uri(_soundPath));

                // Read volume from Settings (0.0 to 1.0)
                double vol = SettingsService.Current.KickoffVolume;
                // The saved volume can hold any double. For example, 1.5 plays at 1 and -0.2 plays
                // at 0.
                if (vol < 0) vol = 0;
                if (vol > 1) vol = 1;
                _player.Volume = vol;

                _player.Play();
            }
            catch (Exception)
            {
                // Silently ignore file or sound play failure (e.g. audio device issue)
            }
        }
    }
}
