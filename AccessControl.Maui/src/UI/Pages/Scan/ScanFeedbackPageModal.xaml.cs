/*
 * Shows a scan result and closes itself after a short countdown. Setting the ScanFeedback query
 * property runs DisplayScanFeedback, which fills and shows or hides the labels, picks a background
 * colour, plays an accept or reject sound and then restarts the countdown. The countdown updates
 * the remaining-seconds label each second and navigates back when it runs out. _cts is shared by
 * the display, Cancel and the dismiss button, and it is replaced for each new feedback so that
 * only the latest countdown can close the page.
 */
using AccessControl.Maui.Extensions;
using AccessControl.Maui.NotificationHandlers;
using AccessControl.Maui.UI.Controls;
using AccessControl.ViewModels.Infrastructure.Scanning;
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(ScanFeedback), nameof(ScanFeedback))]
public partial class ScanFeedbackPageModal : ContentPage
{
    private readonly IScanAudioFeedback _scanAudioFeedback;
    private CancellationTokenSource _cts;

    public bool IsFeedbackPageVisible { get; set; }
    public Color FeedbackErrorColor { get; set; }
    public Color FeedbackSuccessColor { get; set; }
    public Color FeedbackPassiveSuccessColor { get; set; }
    public Color FeedbackPartialSuccessColor { get; set; }
    /// <summary>
    /// With DURATION at 4, this defaults to four seconds.
    /// </summary>
    public TimeSpan FeedbackDisplayDuration { get; set; } = TimeSpan.FromSeconds(DURATION);

    public ScanFeedbackPageModal(IScanAudioFeedback scanAudioFeedback)
    {
        InitializeComponent();
        _scanAudioFeedback = scanAudioFeedback 
            ?? throw new ArgumentNullException(nameof(scanAudioFeedback));
        Application.Current.Resources.TryGetValue("Success", out var successColor);
        Application.Current.Resources.TryGetValue("PassiveSuccess", out var passiveSuccessColor);
        // The partial-success colour is read from the "Warning" resource.
        Application.Current.Resources.TryGetValue("Warning", out var partialSuccessColor);
        Application.Current.Resources.TryGetValue("Error", out var errorColor);
        
        FeedbackSuccessColor = (Color)successColor;
        FeedbackPassiveSuccessColor = (Color)passiveSuccessColor;
        FeedbackPartialSuccessColor = (Color)partialSuccessColor;
        FeedbackErrorColor = (Color)errorColor;

        // Created here so that Cancel works before any feedback has been shown.
        _cts = new CancellationTokenSource();

        // Kun et af de to felt vises. 
        EventGrid.IsVisible = false;
        AreaGrid.IsVisible = false;
    }

    public ScanFeedback ScanFeedback   // query parameter "ScanFeedback"
    {
        set
        {
            DisplayScanFeedback(value);
        }
    }

    public void Cancel()
    {
        _cts.Cancel();
    }

    /// <summary>
    /// The countdown counts whole seconds, so a duration of 4.9 s gives four ticks that show 4, 3,
    /// 2 and 1. A duration under one second closes the page at once.
    /// </summary>
    private async void StartCountdown(CancellationToken token)
    {
        try
        {
            var totalSeconds = (int)FeedbackDisplayDuration.TotalSeconds;
            for (var i = 0; i < totalSeconds; i++)
            {
                // A cancelled token is also honoured by Task.Delay, which throws the
                // TaskCanceledException caught below.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var remaining = totalSeconds - i;
                // The label change is sent to the UI thread through the dispatcher.
                Dispatcher.Dispatch(() =>
                {
                    labelRemaining.Text = string
                        .Format(AccessControl.Resources.Scanning.ScanningHub.XSecondsRemaining, remaining);
                });
                await Task
                    .Delay(1000, token);
            }
            await ClosePageAsync();
        }
        catch (TaskCanceledException)
        {
            // Countdown was cancelled - ignore this expected exception
        }
    }

    private async Task ClosePageAsync()
    {
        await Dispatcher.DispatchAsync(async () =>
        {
            // ".." pops this page and returns to the page below it.
            await Shell.Current.GoToAsync("..");
        });
    }

    private async Task DisplayScanFeedback(ScanFeedback feedback) 
    {
        eventLabel.Text = feedback.EventName ?? AccessControl.Resources.Scanning.ScanContext.Label_NoEventDisplay;
        areaLabel.Text = feedback.AreaName ?? AccessControl.Resources.Scanning.ScanContext.Label_NoAreaDisplay;
        entranceLabel.Text = feedback.EntranceName ?? AccessControl.Resources.Scanning.ScanContext.Label_NoEntranceDisplay;

        // A non-empty area name shows the area grid. Otherwise the event grid is shown.
        AreaGrid.IsVisible = !string.IsNullOrEmpty(feedback.AreaName);
        EventGrid.IsVisible = !AreaGrid.IsVisible;

        resultLabel.Text = feedback.ScanResultTitle;
        scanModeLabel.Text = feedback.ScanModeDisplay;
        scanModeLabel.IsVisible = !string.IsNullOrEmpty(feedback.ScanModeDisplay);
        barcodeLabel.Text = feedback.Barcode;
        barcodeLabel.IsVisible = !string.IsNullOrEmpty(feedback.Barcode);
        statusLabel.Text = feedback.ScanStatusDisplay ?? string.Empty;
        statusLabel.IsVisible = !string.IsNullOrEmpty(feedback.ScanStatusDisplay);
        messageLabel.Text = feedback.Message ?? string.Empty;
        messageLabel.IsVisible = !string.IsNullOrEmpty(feedback.Message);
        ticketInfoLabel.Text = feedback.TicketInfo ?? string.Empty;
        ticketInfoPanel.IsVisible = !string.IsNullOrEmpty(feedback.TicketInfo);
        seatInfoLabel.Text = feedback.SeatInfo ?? string.Empty;
        seatInfoLabel.IsVisible = !string.IsNullOrEmpty(feedback.SeatInfo);
        customerLabel.Text = feedback.CustomerName ?? string.Empty;
        // The check trims the name, so a name of only spaces hides the customer panel. The other
        // fields are checked without trimming.
        customerPanel.IsVisible = !string.IsNullOrEmpty(feedback.CustomerName?.Trim());

        // Success with IsPassive uses the passive colour. Success without it uses the success
        // colour. Every failure uses the error colour.
        var backgroundColor = feedback.IsSuccess
            ? feedback.IsPassive
                ? FeedbackPassiveSuccessColor
                : FeedbackSuccessColor
            : FeedbackErrorColor;

        mainGrid.BackgroundColor = backgroundColor;
            
        // Only an active success plays the accept sound. A passive success plays the reject sound,
        // the same as a failure.
        await (feedback.IsSuccess && !feedback.IsPassive ? _scanAudioFeedback.Accept() : _scanAudioFeedback.Reject());

        // The full duration is shown here before the first tick replaces it.
        labelRemaining.Text = string
            .Format(AccessControl.Resources.Scanning.ScanningHub.XSecondsRemaining, 
                (int)FeedbackDisplayDuration.TotalSeconds);

        // The previous countdown is stopped so that a second feedback restarts the timer instead
        // of letting the old countdown close the page early.
        _cts.Cancel();
        _cts = new CancellationTokenSource();
        StartCountdown(_cts.Token);
    }

    private async void Dismiss_Clicked(object sender, EventArgs e)
    {
        // The countdown is cancelled first so that it cannot also navigate back after this close.
        Cancel();
        await ClosePageAsync();
    }

#region Constants

    private const int DURATION = 4;

#endregion
}
