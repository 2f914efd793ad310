/*
 * Runs the app from the notification area: an icon whose menu and double-click restore the main
 * window, open settings or exit. Exit is the only path here that ends the process. It hides and
 * disposes the icon before calling Shutdown.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using TradeBeacon.Views;

namespace TradeBeacon;

public partial class App : System.Windows.Application
{
    private NotifyIcon? _trayIcon;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        _trayIcon = new NotifyIcon
        {
            Icon = new Icon(GetResourceStream(new Uri("pack://application:,,,/Assets/tradebeacon.ico")).Stream),
            Visible = true,
            Text = "Trade Beacon — Running"
        };
        _trayIcon.ContextMenuStrip = new ContextMenuStrip();
        _trayIcon.ContextMenuStrip.Items.Add("Show", null, (s, ev) => ShowMainWindow());
        // Each click builds a new non-modal settings window on the WPF dispatcher. The main
        // window's own button opens one as an owned dialog instead.
        _trayIcon.ContextMenuStrip.Items.Add("Settings...", null, (s, ev) =>
            Current.Dispatcher.Invoke(() =>
            {
                var win = new SettingsWindow();
                win.Show();
                win.Activate();
            }));
        _trayIcon.ContextMenuStrip.Items.Add("Exit", null, (s, ev) => ExitApplication());
        _trayIcon.DoubleClick += (s, ev) => ShowMainWindow();
    }

    private void ShowMainWindow()
    {
        if (Current.MainWindow == null) return;
        Current.MainWindow.Show();
        Current.MainWindow.WindowState = WindowState.Normal;
        Current.MainWindow.Activate();
    }

    private void ExitApplication()
    {
        _trayIcon!.Visible = false;
        _trayIcon.Dispose();
        Shutdown();
    }
}
