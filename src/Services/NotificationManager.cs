/*
 * Shows match toasts stacked upward from the bottom-right of the work area, each closing after 10
 * seconds unless the mouse is over it. ShowNotification adds a window to a shared list and
 * restacks the list. A timer later removes the window, fades it out and restacks again. The timer
 * fires on a pool thread, so its work goes back through the dispatcher, as does the opening of
 * each toast.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using TradeBeacon.Models;
using TradeBeacon.Views;

namespace TradeBeacon.Services
{
    public static class NotificationManager
    {
        /// <summary>
        /// List order is stacking order: index 0 sits lowest, and each later toast sits one slot
        /// higher.
        /// </summary>
        private static readonly List<NotificationWindow> ActiveNotifications = new();
        private const int Offset = 10;
        private const int TimeoutMs = 10000;

        public static void ShowNotification(MatchEvent match, bool isStart)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var notification = new NotificationWindow();
                notification.SetContent(match, isStart);
                notification.Show();

                ActiveNotifications.Add(notification);
                UpdatePositions();

                // Setup auto-close timer
                var timer = new System.Timers.Timer(TimeoutMs);
                notification.MouseEnter += (s, e) => notification.IsMouseOverToast = true;
                notification.MouseLeave += (s, e) => notification.IsMouseOverToast = false;

                // The timer repeats, so a hovered toast makes the tick return without stopping it.
                // The toast then closes on the first 10-second tick that finds the mouse away.
                timer.Elapsed += (s, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (notification.IsMouseOverToast) return; // Pause on hover

                        timer.Stop();
                        timer.Dispose();
                        // This check skips a toast that is already gone from the list, so it is
                        // not faded twice.
                        if (ActiveNotifications.Contains(notification))
                        {
                            ActiveNotifications.Remove(notification);
                            FadeOut(notification);
                            // Restacking now, before the fade ends, lets the remaining toasts
                            // close the gap at once.
                            UpdatePositions();
                        }
                    });
                };
                timer.Start();
            });
        }

        private static void UpdatePositions()
        {
            double workAreaBottom = SystemParameters.WorkArea.Bottom;
            double workAreaRight = SystemParameters.WorkArea.Right;

            for (int i = 0; i < ActiveNotifications.Count; i++)
            {
                var win = ActiveNotifications[i];
                win.Left = workAreaRight - win.Width - Offset;
                // With work-area bottom 1040, Height 100 and Offset 10, index 0 gets Top 930 and
                // index 1 gets Top 820.
                win.Top = workAreaBottom - ((win.Height + Offset) * (i + 1));
            }
        }

        private static void FadeOut(NotificationWindow win)
        {
            var fadeAnim = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));
            fadeAnim.Completed += (s, e) =>
            {
                // The timer has usually removed the window already; the check keeps this second
                // removal harmless.
                if (ActiveNotifications.Contains(win)) ActiveNotifications.Remove(win);
                win.Close();
                UpdatePositions();
            };
            win.BeginAnimation(UIElement.OpacityProperty, fadeAnim);
        }
    }
}
