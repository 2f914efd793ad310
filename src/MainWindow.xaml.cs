/*
 * Holds the scheduled match events and lets the user add, edit, delete and open them, keeping the
 * list sorted by start time and saving it after each change. A scheduler service gets a delegate
 * that copies the list, plus two callbacks it uses to raise alerts and to drop events. Both
 * callbacks move onto the UI thread before they touch the collection. The entry form doubles as an
 * editor: while _eventBeingEdited is set, the add button saves changes until ResetForm clears it.
 * Closing or minimizing the window only hides it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Diagnostics;

using TradeBeacon.Models;
using TradeBeacon.Services;
using TradeBeacon.Views;

namespace TradeBeacon;

public partial class MainWindow : Window
{
    /// <summary>
    /// Bound to the grid. Reordering clears and refills this same instance so the binding keeps
    /// tracking it.
    /// </summary>
    private ObservableCollection<MatchEvent> _events = new();
    private EventSchedulerService _scheduler;
    /// <summary>
    /// When non-null, the form edits this event and the add button saves into it instead of
    /// creating a new one.
    /// </summary>
    private MatchEvent? _eventBeingEdited = null;

    public MainWindow()
    {
        InitializeComponent();

        InitializeTimePickers();
        // LoadEvents replaces _events with a new collection. The scheduler's delegate reads the
        // field each time it runs, so it always sees the current collection.
        LoadEvents();
        EventsGrid.ItemsSource = _events;

        StateChanged += (s, e) =>
        {
            if (WindowState == WindowState.Minimized)
            {
                Hide(); // Minimize to tray instead
            }
        };

        // getEvents hands back a copy, so the scheduler can walk it while the UI thread adds or
        // removes items.
        _scheduler = new EventSchedulerService(
            getEvents: () => _events.ToList(),
            triggerAlert: (match, isStart) =>
            {
                // Dispatcher.Invoke runs the alert on the UI thread whatever thread the scheduler
                // calls from. The whole list is then saved, so its current state is written after
                // every alert.
                Dispatcher.Invoke(() =>
                {
                    Notify(match, isStart);
                    SaveEvents();
                });
            },
            removeEvent: (match) =>
            {
                // Removal and the save after it run on the UI thread, which owns the bound
                // collection.
                Dispatcher.Invoke(() =>
                {
                    _events.Remove(match);
                    SaveEvents();
                });
            });
    }

    private void InitializeTimePickers()
    {
        HourComboBox.Items.Clear();
        MinuteComboBox.Items.Clear();

        for (int i = 0; i < 24; i++)
        {
            HourComboBox.Items.Add(i.ToString("D2"));
        }

        for (int i = 0; i < 60; i++)
        {
            MinuteComboBox.Items.Add(i.ToString("D2"));
        }

        PreAlertComboBox.Items.Clear();
        // Pre-alert choices are 1 to 10 minutes, then 15 to 60 in steps of 5, twenty items in all,
        // with 10 selected by default.
        for (int i = 1; i <= 10; i++)
            PreAlertComboBox.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = i.ToString() });

        for (int i = 15; i <= 60; i += 5)
            PreAlertComboBox.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = i.ToString() });

        PreAlertComboBox.SelectedItem = PreAlertComboBox.Items
            .Cast<System.Windows.Controls.ComboBoxItem>()
            .FirstOrDefault(i => i.Content.ToString() == "10");
        
        // Default to current time + 5 minutes, rounded down to a 5-minute interval
        var defaultTime = DateTime.Now.AddMinutes(5);
        // For example, at 14:37 the default becomes 14:42 and then 14:40, with seconds dropped. At
        // 23:57 it crosses midnight and the date picker shows the next day.
        defaultTime = new DateTime(defaultTime.Year, defaultTime.Month, defaultTime.Day, 
            defaultTime.Hour, (defaultTime.Minute / 5) * 5, 0);
        
        // Selection matches by string, because the hour and minute items are the same two-digit
        // strings added above.
        HourComboBox.SelectedItem = defaultTime.Hour.ToString("D2");
        MinuteComboBox.SelectedItem = defaultTime.Minute.ToString("D2");
        DatePicker.SelectedDate = defaultTime.Date;
    }

    private void LoadEvents()
    {
        var loaded = EventStorageService.LoadEvents();
        // Sorted so the grid shows the earliest event first.
        loaded = loaded.OrderBy(e => e.StartTime).ToList();
        _events = new ObservableCollection<MatchEvent>(loaded);
        EventsGrid.ItemsSource = _events;
    }

    private void SaveEvents()
    {
        EventStorageService.SaveEvents(_events.ToList());
    }

    private void AddEventButton_Click(object sender, RoutedEventArgs e)
    {
        // In edit mode the button saves the edited event and skips every add-only check below.
        if (_eventBeingEdited != null)
        {
            SaveEditedEvent();
            return;
        }
        
        if (string.IsNullOrWhiteSpace(TitleTextBox.Text))
        {
            MessageBox.Show("Please enter an event title.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (DatePicker.SelectedDate == null)
        {
            MessageBox.Show("Please select a date.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (HourComboBox.SelectedItem == null || MinuteComboBox.SelectedItem == null)
        {
            MessageBox.Show("Please select a time (hour and minute).", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Items are two-digit strings, so "07" parses to 7.
        var hours = int.Parse(HourComboBox.SelectedItem.ToString()!);
        var minutes = int.Parse(MinuteComboBox.SelectedItem.ToString()!);
        var startTime = new DateTime(
            DatePicker.SelectedDate.Value.Year,
            DatePicker.SelectedDate.Value.Month,
            DatePicker.SelectedDate.Value.Day,
            hours,
            minutes,
            0);

        // A start at the current minute or earlier is rejected.
        if (startTime <= DateTime.Now)
        {
            MessageBox.Show("Start time must be in the future.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // With no pre-alert selected, or text that does not parse, 10 minutes is used.
        int preAlertMins = 10;
        var preAlertSelected = PreAlertComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
        if (preAlertSelected != null && int.TryParse(preAlertSelected.Content.ToString(), out int parsed))
        {
            preAlertMins = parsed;
        }

        // With no sport selected, Football is used. A blank platform becomes Unknown.
        string selectedSport = (SportComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Content?.ToString() ?? "Football";
        string platform = PlatformComboBox.Text;
        if (string.IsNullOrWhiteSpace(platform)) platform = "Unknown";

        // Duplicates match on title ignoring case and on exact start time. So "Derby" and "derby"
        // at the same minute are rejected, while the same title at another time is allowed.
        if (_events.Any(ev => ev.Title.Equals(TitleTextBox.Text.Trim(), StringComparison.OrdinalIgnoreCase) && ev.StartTime == startTime))
        {
            MessageBox.Show("An event with this title and start time already exists.", "Duplicate Event", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var matchEvent = new MatchEvent
        {
            Title = TitleTextBox.Text.Trim(),
            Sport = selectedSport,
            Platform = platform.Trim(),
            Strategy = string.IsNullOrWhiteSpace(StrategyTextBox.Text) ? null : StrategyTextBox.Text.Trim(),
            Url = string.IsNullOrWhiteSpace(UrlTextBox.Text) ? null : UrlTextBox.Text.Trim(),
            StartTime = startTime,
            PreAlertMinutes = preAlertMins
        };

        _events.Add(matchEvent);
        // Sorting into a separate list, then clearing and re-adding, keeps the same collection
        // instance bound to the grid.
        var sorted = _events.OrderBy(e => e.StartTime).ToList();
        _events.Clear();
        foreach (var ev in sorted) _events.Add(ev);

        SaveEvents();
    }

    private void SaveEditedEvent()
    {
        if (_eventBeingEdited == null) return;

        // Edits only require a title, date, hour and minute. The event object is changed in place,
        // so the grid and the scheduler's next copy see the new values.
        if (string.IsNullOrWhiteSpace(TitleTextBox.Text) || DatePicker.SelectedDate == null || HourComboBox.SelectedItem == null || MinuteComboBox.SelectedItem == null)
        {
            MessageBox.Show("Please enter an event title, date and time.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        
        _eventBeingEdited.Title = TitleTextBox.Text.Trim();
        // With no sport item selected, the event keeps its previous sport.
        _eventBeingEdited.Sport = (SportComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem)?.Content?.ToString() ?? _eventBeingEdited.Sport;
        _eventBeingEdited.Strategy = string.IsNullOrWhiteSpace(StrategyTextBox.Text) ? null : StrategyTextBox.Text.Trim();
        _eventBeingEdited.Url = string.IsNullOrWhiteSpace(UrlTextBox.Text) ? null : UrlTextBox.Text.Trim();
        _eventBeingEdited.Platform = PlatformComboBox.Text.Trim();
        
        // Extract time from the separate hour/minute dropdowns
        int hours = int.Parse(HourComboBox.SelectedItem.ToString()!);
        int minutes = int.Parse(MinuteComboBox.SelectedItem.ToString()!);
        var newTime = new DateTime(DatePicker.SelectedDate.Value.Year, DatePicker.SelectedDate.Value.Month, 
            DatePicker.SelectedDate.Value.Day, hours, minutes, 0);
        
        _eventBeingEdited.StartTime = newTime;
        
        var preAlertSelected = PreAlertComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
        if (preAlertSelected != null && int.TryParse(preAlertSelected.Content.ToString(), out int newPreAlert))
        {
            _eventBeingEdited.PreAlertMinutes = newPreAlert;
        }
        
        // Reset notifications since time or settings may have changed
        _eventBeingEdited.PreAlertTriggered = false;
        _eventBeingEdited.StartAlertTriggered = false;
        
        // Re-sorted because the new start time may move the event in the list.
        var sorted = _events.OrderBy(e => e.StartTime).ToList();
        _events.Clear();
        foreach (var ev in sorted) _events.Add(ev);
        
        SaveEvents();
        // ResetForm leaves edit mode and restores the button label, while the date, time and
        // pre-alert selections keep their last values.
        ResetForm();
    }

    private void DeleteEventButton_Click(object sender, RoutedEventArgs e)
    {
        if (EventsGrid.SelectedItem is not MatchEvent selected) return;
        // The confirmation shows the title and the start time in day/month/year, 24-hour form.
        var result = MessageBox.Show($"Are you sure you want to delete this event?\n\n{selected.Title}\n{selected.StartTime:dd/MM/yyyy HH:mm}", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
        if (result != MessageBoxResult.Yes) return;
        _events.Remove(selected);
        SaveEvents();
    }

    private void EditEventButton_Click(object sender, RoutedEventArgs e)
    {
        if (EventsGrid.SelectedItem is not MatchEvent selected) return;
        
        _eventBeingEdited = selected;
        
        TitleTextBox.Text = selected.Title;
        StrategyTextBox.Text = selected.Strategy;
        UrlTextBox.Text = selected.Url;
        
        // If no sport item's text equals the stored sport, the selection becomes null.
        SportComboBox.SelectedItem = SportComboBox.Items
            .Cast<System.Windows.Controls.ComboBoxItem>()
            .FirstOrDefault(i => i.Content.ToString() == selected.Sport);
            
        PlatformComboBox.Text = selected.Platform;
        
        // Set the date picker to the event's date
        DatePicker.SelectedDate = selected.StartTime.Date;
        
        // Set hour and minute dropdowns to the event's time
        HourComboBox.SelectedItem = selected.StartTime.Hour.ToString("D2");
        MinuteComboBox.SelectedItem = selected.StartTime.Minute.ToString("D2");
        
        var preItem = PreAlertComboBox.Items
            .Cast<System.Windows.Controls.ComboBoxItem>()
            .FirstOrDefault(i => i.Content.ToString() == selected.PreAlertMinutes.ToString());
        // A stored pre-alert value that is not among the list items leaves the current selection
        // as it is.
        if (preItem != null) PreAlertComboBox.SelectedItem = preItem;
        
        AddEventButton.Content = "Save Changes";
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);
        // Cancel is set after the base call, so closing always just hides the window and the app
        // keeps running in the tray.
        e.Cancel = true;
        Hide(); // Hide to tray instead of closing
    }

    private void Notify(MatchEvent match, bool isStart)
    {
        // The whistle plays only at kick-off. Pre-alerts show just the notification.
        // It also needs "Play kickoff sound" on in the settings.
        if (isStart && SettingsService.Current.PlaySound)
        {
            SoundService.PlayKickoffWhistle();
        }
        
        NotificationManager.ShowNotification(match, isStart);
    }

    private void ResetForm()
    {
        TitleTextBox.Clear();
        StrategyTextBox.Clear();
        UrlTextBox.Clear();
        
        AddEventButton.Content = "Add Event";
        _eventBeingEdited = null;
    }

    private void OpenEventButton_Click(object sender, RoutedEventArgs e)
    {
        if (EventsGrid.SelectedItem is not MatchEvent selected) return;
        
        if (string.IsNullOrWhiteSpace(selected.Url))
        {
            MessageBox.Show("No link available for this event.", "No Link", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = selected.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? selected.Url : "https://" + selected.Url,
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            // Any failure to launch is shown to the user instead of propagating.
            MessageBox.Show("Failed to open link:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void SettingsButton_Click(object sender, RoutedEventArgs e)
    {
        // Owner plus ShowDialog makes the settings window modal over this window.
        var win = new SettingsWindow { Owner = this };
        win.ShowDialog();
    }
}
