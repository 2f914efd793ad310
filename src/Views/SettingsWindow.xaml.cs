/*
 * Edits a loaded settings object through checkboxes and a volume slider, and writes it back only
 * when Save is clicked. Closing the window without saving discards the changes, and the test
 * button can play the sound at an unsaved volume.
 */
using System.Windows;
using TradeBeacon.Models;
using TradeBeacon.Services;

namespace TradeBeacon.Views
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// This object is filled from SettingsService.Load and changed only in the Save handler.
        /// </summary>
        private readonly AppSettings _settings;

        public SettingsWindow()
        {
            InitializeComponent();
            _settings = SettingsService.Load();

            SoundCheckBox.IsChecked = _settings.PlaySound;
            RemindersCheckBox.IsChecked = _settings.PostStartRemindersEnabled;
            AutoStartCheckBox.IsChecked = _settings.AutoStartEnabled;
            VolumeSlider.Value = _settings.KickoffVolume;

            // The cast truncates, so 0.305 shows as 30%.
            VolumeLabel.Text = $"{(int)(_settings.KickoffVolume * 100)}%";
            VolumeSlider.ValueChanged += (s, e) =>
            {
                VolumeLabel.Text = $"{(int)(VolumeSlider.Value * 100)}%";
            };
        }

        private void SaveSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; comparing with true turns an indeterminate null into false.
            _settings.PlaySound = SoundCheckBox.IsChecked == true;
            _settings.PostStartRemindersEnabled = RemindersCheckBox.IsChecked == true;
            _settings.AutoStartEnabled = AutoStartCheckBox.IsChecked == true;
            _settings.KickoffVolume = VolumeSlider.Value;

            SettingsService.Save(_settings);
            MessageBox.Show("Settings saved!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            this.Close();
        }

        private void TestSoundButton_Click(object sender, RoutedEventArgs e)
        {
            // This sets the live volume only for this play, so the test plays at the slider's value
            // before it is saved.
            var savedVolume = SettingsService.Current.KickoffVolume;
            SettingsService.Current.KickoffVolume = VolumeSlider.Value;
            // Without force, a second click within one second of the last play is ignored.
            SoundService.PlayKickoffWhistle(force: false);
            // Restores the saved volume right after play starts, so the live setting keeps its
            // saved value.
            SettingsService.Current.KickoffVolume = savedVolume;
        }
    }
}
