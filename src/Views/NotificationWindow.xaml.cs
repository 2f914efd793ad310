/*
 * A toast window that shows one match's alert text and platform line. Clicking it opens the
 * match's link with the system's default handler, or reports that there is no link. The window
 * closes after the click in every case.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using TradeBeacon.Models;

namespace TradeBeacon.Views
{
    public partial class NotificationWindow : Window
    {
        public string? Url { get; set; }
        public bool IsMouseOverToast { get; set; } = false;

        public NotificationWindow()
        {
            InitializeComponent();
            // A pack URI loads the icon from the assembly's resources rather than from disk.
            IconImage.Source = new BitmapImage(new Uri("pack://application:,,,/TradeBeacon;component/Assets/tradebeacon.png"));
        }

        public void SetContent(MatchEvent match, bool isStart)
        {
            TitleText.Text = match.Sport;

            var now = DateTime.Now;
            // The start flag wins. Before the start, the message shows the configured
            // PreAlertMinutes, not the actual time left. After the start, it shows the floored
            // minutes since start.
            if (isStart)
            {
                MessageText.Text = $"{match.Title} is starting now!";
            }
            else if (now < match.StartTime)
            {
                MessageText.Text = $"{match.Title} starts in {match.PreAlertMinutes} minutes";
            }
            else
            {
                int actualMins = (int)Math.Floor((now - match.StartTime).TotalMinutes);
                // Clamps to 1 so a reminder in the first minute never reads "0 minutes ago"; 2.7
                // minutes after start reads "2 minutes ago".
                if (actualMins < 1) actualMins = 1;
                MessageText.Text = $"{match.Title} started {actualMins} minutes ago";
            }

            var platformSub = match.Platform;
            if (!string.IsNullOrWhiteSpace(match.Strategy))
            {
                // Appends the strategy only when it has visible text, giving for example "Betfair
                // |  Lay the draw".
                platformSub += "  |  " + match.Strategy;
            }
            PlatformText.Text = platformSub;

            Url = match.Url;
        }

        private void RootBorder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Url))
            {
                MessageBox.Show("No link available for this event.", "No Link", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
                return;
            }

            try
            {
                // Add https if no scheme is given
                var formattedUrl = Url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? Url : "https://" + Url;
                // With UseShellExecute set, the operating system opens the URL with its default
                // handler instead of running it as a program.
                var psi = new ProcessStartInfo
                {
                    FileName = formattedUrl,
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to open link:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Closes whether or not the launch succeeded, after any error box has been dismissed.
            this.Close();
        }
    }
}
