/*
 * Tests scanning end to end: codes arrive from the hardware scanner, NFC, a camera frame or the
 * hub's command, and the tests wait for the feedback page and read the scans stored in the
 * database. The helpers build on each other. WaitForFeedback polls the screen while a scan runs on
 * another task. ScanAndWaitForFeedback waits for a new visit to the feedback route and for that
 * page to close. ScanResults chains these for several codes and returns each code's stored result
 * type. The remaining tests cover view-order mode and the order search, the passcode lock, scan
 * history, and restrictions by event, area, entrance and ticket type, then scanner reset and the
 * camera.
 */
using AccessControl.Maui.UI.Pages.Scan;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using AccessControl.ViewModels.EventManagement;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Scan;
using Android.Media;
using DorvoTia.Scanning.Models;

namespace AccessControl.Tests;

/// <summary>Scanning, its feedback and the order pages.</summary>
public class ScanTests
{
    private static void WaitForFeedback(RunningApp app, Action scan, params string[] texts)
    {
        // Polled from the moment the scan is sent, while the scan itself lets the app settle, so the
        // four seconds the feedback shows are not missed.
        var scanning = Task.Run(scan);
        // The loop gives up after twenty seconds, and its failure message includes the current
        // screen so that it shows what was on display instead.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        // Both the page type and every expected text must be present in the same poll, so feedback
        // from a different scan does not match.
        while (!(app.Device.CurrentPage is ScanFeedbackPageModal && texts.All(app.Screen().Contains)))
        {
            Assert.True(DateTime.UtcNow < deadline, $"No feedback showing {string.Join(", ", texts)}:{Environment.NewLine}{app.Screen()}");
            Thread.Sleep(100);
        }

        // Wait also surfaces any exception the scan threw on its task, wrapped in an
        // AggregateException.
        scanning.Wait();
    }

    /// <summary>Scans, then waits until the feedback page has been shown and dismissed.</summary>
    private static void ScanAndWaitForFeedback(RunningApp app, Action scan)
    {
        // Visits are counted before scanning, so an earlier feedback visit cannot satisfy the
        // wait. For example, with one earlier visit the wait needs a second one.
        var shown = app.Device.Visited.Count(route => route.EndsWith("/ScanFeedback"));
        scan();
        // The wait also requires the feedback page to be gone, so that the next scan does not land
        // while it is still shown.
        app.WaitFor(() => app.Device.Visited.Count(route => route.EndsWith("/ScanFeedback")) > shown && app.Device.CurrentPage is not ScanFeedbackPageModal);
    }

    /// <summary>Scans each code on the hardware scanner in turn and gives the result stored for each.</summary>
    private static string[] ScanResults(RunningApp app, params string[] codes)
    {
        // Codes are scanned one at a time, each waiting for its feedback to close before the next
        // is sent.
        foreach (var code in codes)
        {
            ScanAndWaitForFeedback(app, () => app.Device.Scan(code));
        }

        using var db = app.Database();
        // Single throws unless each code has exactly one stored scan, so the codes passed here
        // must be distinct and scanned only once.
        return codes.Select(code => db.Scans.Single(s => s.BarcodeMatched == code).ScanResultType).ToArray();
    }

    [Fact]
    public void HardwareScanIsValidatedStoredShownAndDismissed()
    {
        using var app = Steps.Downloaded("Winter Concert");
        // Played is static, so it is cleared to keep tones from earlier tests out of the check.
        ToneGenerator.Played.Clear();

        WaitForFeedback(app, () => app.Device.Scan("7000001"), "Winter Concert", "Lee");
        // The second argument gives this wait a ten second limit, covering the time the feedback
        // page stays up.
        app.WaitFor(() => app.Device.CurrentPage is not ScanFeedbackPageModal && app.Route == "//Scan/Scanning", 10);
        Assert.Contains(Tone.PropAck, ToneGenerator.Played);
        using (var db = app.Database())
        {
            Assert.Equal("success", db.Scans.Single(s => s.BarcodeMatched == "7000001").ScanResultType);
        }

        // A second scan of the same ticket is stored as a second row. Only the first counts as a
        // success, and the error tone is played for the repeat.
        app.Device.Scan("7000001");
        app.WaitFor(() => app.Database().Scans.Count(s => s.BarcodeMatched == "7000001") == 2);
        app.WaitFor(() => ToneGenerator.Played.Contains(Tone.SupError));
        Assert.Equal(1, app.Database().Scans.Count(s => s.BarcodeMatched == "7000001" && s.ScanResultType == "success"));
    }

    [Fact]
    public void SunmiNfcAndTypedCodesAreScanned()
    {
        // The device options make the host report the SUNMI brand.
        using var app = RunningApp.SignedIn(options: new AndroidHost.DeviceOptions { Brand = "SUNMI" });
        app.Try(() => { app.AddEvents("Winter Concert"); app.DownloadAndStartScanning(); });
        using (var settings = app.Database())
        {
            // NFC as switched on in the device settings; the scanning page reads it when shown again.
            settings.UserConfigurations.Single().UseNfc = true;
            // The change is saved through the test's own database context, outside the app.
            settings.SaveChanges();
        }

        var hub = app.ViewModel<ScanningHubViewModel>();

        ScanAndWaitForFeedback(app, () => app.Device.Scan("7000001"));
        ScanAndWaitForFeedback(app, () => app.Device.Nfc("0A0B0C0D"));
        // A typed code goes through the hub's command rather than through a device input.
        ScanAndWaitForFeedback(app, () => app.Device.Do(() => hub.ProcessScanCommand.Execute("7000003")));

        using var db = app.Database();
        // Scans with DeviceId 99 are left out. The codes from the three input paths are sorted
        // before they are compared.
        Assert.Equal(["0A0B0C0D", "7000001", "7000003"], db.Scans.Where(s => s.DeviceId != 99).Select(s => s.BarcodeMatched).Order());
    }

    /// <summary>
    /// Switches the hub to view-order mode through the mode selection page, and returns once the
    /// hub's configuration reports that mode.
    /// </summary>
    private static void ChangeToViewOrder(RunningApp app, ScanningHubViewModel hub)
    {
        app.Device.Do(() => hub.ChangeScanTypeCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/ScanModeSelection"));
        app.Device.Do(() => app.ViewModel<ScanModeSelectorViewModel>().FinalizeSelectionCommand.Execute(ScanMode.ViewOrder));
        app.WaitFor(() => app.Route == "//Scan/Scanning" && hub.ScanSettings.ScanConfiguration.ScanMode == ScanMode.ViewOrder);
    }

    [Fact]
    public void ViewOrderModeOpensTheOrderDetailsOfTheScannedTicketAndValidatesTheSelectedOnes()
    {
        // The seed disables ticket 7000002, so the order page must show that ticket's own state.
        using var app = RunningApp.SignedIn(seed => seed.Events[0].Barcodes.Single(b => b.Barcode == "7000002").IsEnabled = false);
        app.Try(() => { app.AddEvents("Winter Concert"); app.DownloadAndStartScanning(); });
        var hub = app.ViewModel<ScanningHubViewModel>();
        // The order search opens only with a code to search for: it is no tab of the scanning section.
        Assert.Equal(["Scanning", "ScanHistory"], app.Device.Main.Invoke(() => ((IShellItemController)app.Device.Shell.CurrentItem).GetItems().Select(tab => tab.CurrentItem.Route).ToList()));
        ChangeToViewOrder(app, hub);

        // In view-order mode a scan opens the order instead of validating the code, so the check
        // below finds no scan stored for it.
        app.Device.Do(() => hub.ProcessScanCommand.Execute("7000001"));

        app.WaitFor(() => app.Route.EndsWith("/OrderDetails"));
        var order = app.ViewModel<OrderDetailsViewModel>();
        app.WaitFor(() => order.InfiniteScrollViewModel.Items.Count == 3);
        Assert.Equal(["7000001", "7000002", "7000003"], order.InfiniteScrollViewModel.Items.Select(b => b.Barcode).Order());
        Assert.Empty(app.Database().Scans.Where(s => s.BarcodeMatched == "7000001"));
        // The page shows the show, the order and its tickets.
        app.WaitFor(() => new[] { "Winter Concert", "Ms Ann Lee", "LS1 1AA", "5001", "£60.00", "7000001", "7000002", "7000003", "Validate In" }.All(app.Screen().Contains));
        // Each ticket shows its own state, not that of the code that opened the order.
        Assert.Equal(["7000001:True", "7000002:False", "7000003:True"], order.InfiniteScrollViewModel.Items.Select(b => b.Barcode + ":" + b.IsEnabled).Order());

        // Tapping 7000003 selects it, and "Validate In" raises a confirmation alert that the test
        // accepts.
        Assert.True(app.Device.Tap("7000003"));
        Assert.True(app.Device.Tap("Validate In"));
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        app.WaitFor(() => app.Database().Scans.Count(s => s.DeviceId != 99) == 2);
        // The code that opened the order is validated together with the tapped ticket, while the
        // disabled 7000002 gets no scan.
        Assert.Equal(["7000001:success", "7000003:success"], app.Database().Scans.Where(s => s.DeviceId != 99).Select(s => s.BarcodeMatched + ":" + s.ScanResultType).Order());
    }

    [Fact]
    public void ACodeOfSeveralEventsOpensTheOrderSearchWhoseResultOpensItsOrder()
    {
        // The seed adds the same code to the second event, under show code 8 and order 5002, so
        // the code matches in two events.
        using var app = RunningApp.SignedIn(seed => seed.Events[1].Barcodes.Add(new() { Barcode = "7000001", ShowCode = 8, TicketTypeId = "8-S", OrderId = 5002, MaxScans = 1, IsEnabled = true, IsValid = true }));
        app.Try(() => { app.AddEvents("Winter Concert", "New Year Gala"); app.DownloadAndStartScanning(); });
        var hub = app.ViewModel<ScanningHubViewModel>();
        // The order search opens only with a code to search for: it is no tab of the scanning section.
        Assert.Equal(["Scanning", "ScanHistory"], app.Device.Main.Invoke(() => ((IShellItemController)app.Device.Shell.CurrentItem).GetItems().Select(tab => tab.CurrentItem.Route).ToList()));
        ChangeToViewOrder(app, hub);

        app.Device.Do(() => hub.ProcessScanCommand.Execute("7000001"));

        // Because the code matches in two events, the scan opens the order search instead of one
        // order.
        app.WaitFor(() => app.Route.EndsWith("/OrderSearch"));
        var search = app.ViewModel<OrderSearchViewModel>();
        app.WaitFor(() => search.InfiniteScrollViewModel.Items.Count == 2 && app.Screen().Contains("New Year Gala"));
        // The search result from event 8 is chosen, so the order page shows that event's order.
        app.Device.Do(() => search.GoToOrderDetailsCommand.Execute(search.InfiniteScrollViewModel.Items.Single(b => b.EventId == 8)));
        app.WaitFor(() => app.Route.EndsWith("/OrderDetails"));
        var order = app.ViewModel<OrderDetailsViewModel>();
        app.WaitFor(() => order.InfiniteScrollViewModel.Items.Count == 2);
        Assert.Equal(["7000001", "8000001"], order.InfiniteScrollViewModel.Items.Select(b => b.Barcode).Order());
        Assert.Equal("New Year Gala", order.ShowName);

        // A code read later opens a search of its own.
        app.Device.Navigate("//Scan/Scanning");
        app.WaitFor(() => app.Route == "//Scan/Scanning");
        app.Device.Scan("7000002");
        // The order search opens at its own absolute route, and the scanned code appears in angle
        // brackets, which is how the screen text marks an entry.
        app.WaitFor(() => app.Route == "//OrderSearch" && app.Screen().Contains("<7000002>"));
    }

    [Fact]
    public void LockTheScanModeWithAPasscodeThenUnlockIt()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var hub = app.ViewModel<ScanningHubViewModel>();

        // The lock view model is fetched again on each call, so each entry acts on the lock page
        // currently shown. Digits are sent one at a time.
        void EnterPasscode(string passcode)
        {
            var lockPage = app.ViewModel<LockViewModel>();
            foreach (var digit in passcode)
            {
                app.Device.Do(() => lockPage.EnterDigitCommand.Execute(digit.ToString()));
            }
        }

        app.Device.Do(() => hub.ToggleScanModeLockCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/Lock"));
        // The passcode is entered twice to set the lock and confirm it. The alert that follows is
        // accepted before the lock takes effect.
        EnterPasscode("1234");
        EnterPasscode("1234");
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        // While locked, the hub no longer lets the scan type be changed, and the lock is stored in
        // the user configuration.
        app.WaitFor(() => hub.ScanModeLocked && !hub.ChangeScanTypeCommand.CanExecute(null));
        Assert.True(app.Database().UserConfigurations.Single().ScanModeLocked);

        app.Device.Navigate("//Scan/Scanning");
        app.Device.Do(() => hub.ToggleScanModeLockCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/Lock") && app.ViewModel<LockViewModel>().Mode == LockMode.Unlock);
        // A wrong passcode in unlock mode raises an alert and leaves the stored lock on.
        EnterPasscode("9999");
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        Assert.True(app.Database().UserConfigurations.Single().ScanModeLocked);

        // The correct passcode, entered on the same lock page, clears the lock both in the hub and
        // in the database.
        EnterPasscode("1234");
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        app.WaitFor(() => !hub.ScanModeLocked);
        Assert.False(app.Database().UserConfigurations.Single().ScanModeLocked);
    }

    [Fact]
    public void ScanHistoryListsTheRecentScansAndOneBarcodesHistory()
    {
        // A ticket of two admissions, scanned twice.
        using var app = RunningApp.SignedIn(seed => seed.Events[0].Barcodes.Single(b => b.Barcode == "7000001").MaxScans = 2);
        // The ticket allows two admissions, so both scans succeed.
        app.Try(() => { app.AddEvents("Winter Concert"); app.DownloadAndStartScanning(); });
        ScanAndWaitForFeedback(app, () => app.Device.Scan("7000001"));
        ScanAndWaitForFeedback(app, () => app.Device.Scan("7000001"));

        app.Device.Navigate("//Scan/ScanHistory");
        app.WaitFor(() => app.Route == "//Scan/ScanHistory" && app.Screen().Contains("Success (2 of 2)"));

        // The history icon's glyph reads as its resource key. The phrase "in 7000001" limits the
        // tap to that barcode's row.
        Assert.True(app.Device.Tap("IconClockRotateLeft in 7000001"));

        app.WaitFor(() => app.Route.EndsWith("/BarcodeScanHistory"));
        var barcodeHistory = app.ViewModel<BarcodeScanHistoryViewModel>();
        // Each scan counts the scans up to it; the status counts them all.
        app.WaitFor(() => barcodeHistory.StatusDisplay == "2 of 2" && new[] { "Success (1 of 2)", "Success (2 of 2)" }.All(app.Screen().Contains));
    }

    [Fact]
    public void ChooseTheEventsToScanForAndTicketsOfAnotherEventAreRefused()
    {
        using var app = Steps.Downloaded("Winter Concert", "New Year Gala");
        var hub = app.ViewModel<ScanningHubViewModel>();

        app.Device.Do(() => hub.ChangeEventsCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/EventSelector"));
        var selector = app.ViewModel<EventSelectorViewModel>();
        app.WaitFor(() => selector.Initialized && selector.SelectedEvents.Count == 2);
        // Both events start out selected, and tapping event 8 deselects it, leaving one event to
        // scan for.
        app.Device.Do(() => selector.ItemTappedCommand.Execute(8L));
        app.Device.Do(() => selector.SaveEventsCommand.Execute(null));
        app.WaitFor(() => app.Route == "//Scan/Scanning" && hub.ScanSettings.ScanConfiguration is EventScanConfiguration { Events.Count: 1 });

        // A ticket of the deselected event is stored as unknown_barcode, while a ticket of the
        // kept event passes.
        Assert.Equal(["unknown_barcode", "success"], ScanResults(app, "8000001", "7000001"));
    }

    [Fact]
    public void ChooseTheAreaAndEntranceAndOnlyItsTicketTypesPass()
    {
        using var app = RunningApp.SignedIn();
        app.Try(() =>
        {
            app.Device.Do(() => app.ViewModel<DownloadItemSelectionViewModel>().AddToSelection(new AreaConfigurationListItem { Id = 300, Name = "City Hall doors" }));
            app.DownloadAndStartScanning();
        });
        var hub = app.ViewModel<ScanningHubViewModel>();
        // The area configuration object is kept, and its AreaName and EntranceName are read after
        // each change, so the changes are expected in that same object.
        var area = (AreaScanConfiguration)hub.ScanSettings.ScanConfiguration;

        app.Device.Do(() => hub.ChangeAreaCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/AreaSelection"));
        var areas = app.ViewModel<AreaSelectorViewModel>();
        app.WaitFor(() => areas.Initialized && areas.Areas?.Count == 1);
        app.Device.Do(() => areas.SelectAreaCommand.Execute(areas.Areas.Single()));
        app.WaitFor(() => app.Route == "//Scan/Scanning" && area.AreaName == "Main hall");

        app.Device.Do(() => hub.ChangeEntranceCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/EntranceSelection"));
        var entrances = app.ViewModel<EntranceSelectorViewModel>();
        app.WaitFor(() => entrances.Initialized && entrances.Entrances?.Count == 2);
        // The entrance is chosen by name, out of the two entrances that the area configuration
        // downloaded.
        app.Device.Do(() => entrances.SelectEntranceCommand.Execute(entrances.Entrances.Single(e => e.Name == "VIP door")));
        app.WaitFor(() => app.Route == "//Scan/Scanning" && area.EntranceName == "VIP door");

        // At the chosen entrance, ticket 7000001 is refused for its price type while X700001
        // passes.
        Assert.Equal(["area_disallowed_price_type", "success"], ScanResults(app, "7000001", "X700001"));
        var configuration = app.Database().UserConfigurations.Single();
        // The ids are compared with ?? 0, so an unstored selection shows up as 0 in the failure.
        Assert.Equal((31L, 312L), (configuration.SelectedAreaId ?? 0, configuration.SelectedEntranceId ?? 0));
    }

    [Fact]
    public void TicketTypesTakenOffAnEventOnTheDashboardAreRefused()
    {
        using var app = Steps.Downloaded("Winter Concert");
        app.Device.Navigate("//EventManagement");
        app.WaitFor(() => app.Route == "//EventManagement");
        var dashboard = app.ViewModel<EventDashboardViewModel>();
        app.WaitFor(() => dashboard.Events.Count == 1);

        app.Device.Do(() => dashboard.ChangeTicketTypesCommand.Execute(dashboard.Events[0]));
        app.WaitFor(() => app.Route.EndsWith("/TicketTypeSelection"));
        var selector = app.ViewModel<TicketTypeSelectorViewModel>();
        app.WaitFor(() => selector.TicketTypes.Count == 3 && selector.TicketTypes.All(t => t.IsSelected));
        // All three ticket types start out selected, and tapping "7-C" deselects it, which is why
        // the summary reads 2 of 3.
        app.Device.Do(() => selector.ItemTappedCommand.Execute("7-C"));
        app.Device.Do(() => selector.FinalizeSelectionCommand.Execute(null));
        app.WaitFor(() => app.Route == "//EventManagement");
        app.WaitFor(() => app.ViewModel<EventDashboardViewModel>().Events.FirstOrDefault()?.TicketTypeSummaryText == "2 of 3 ticket types allowed");

        app.Device.Navigate("//Scan/Scanning");
        app.WaitFor(() => app.Route == "//Scan/Scanning");
        // Ticket 7000003 is then refused as device_disallowed_price_type, while 7000001 still
        // passes.
        Assert.Equal(["device_disallowed_price_type", "success"], ScanResults(app, "7000003", "7000001"));
    }

    [Fact]
    public void ResetTheHardwareScannerFromTheSettingsPanelThenScan()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var settings = app.ViewModel<ScanningHubViewModel>().ScanSettings;

        // The scanner is reset and then restarted, and a later scan must still be stored as a
        // success.
        app.Device.Do(() => settings.ResetExternalScannerCommand.Execute(null));
        app.Device.Do(() => settings.RestartExternalScannerCommand.Execute(null));

        Assert.Equal(["success"], ScanResults(app, "7000001"));
    }

    [Fact]
    public void CameraTurnedOnReadsCode128AndQrFramesAndScansThem()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var hub = app.ViewModel<ScanningHubViewModel>();
        // The reader and the camera view are looked up by name on the main thread.
        var reader = app.Device.Main.Invoke(() => app.Page<ScanningHubPage>().FindByName<DorvoTia.Maui.Barcode.Controls.BarcodeReaderView>("BarcodeReaderView"));
        var camera = app.Device.Main.Invoke(() => reader.FindByName<DorvoTia.Maui.Camera.Controls.CameraView>("CameraView"));
        // The reader stays inactive until the hub's camera toggle turns it and the camera on.
        Assert.False(reader.IsActive);

        app.Device.Do(() => hub.ToggleCameraCommand.Execute(null));
        app.WaitFor(() => reader.IsActive && camera.IsOn);

        // Camera returns false when no camera is on, so asserting it inside the scan action makes
        // the test fail fast. This frame is read as CODE_128.
        ScanAndWaitForFeedback(app, () => Assert.True(app.Device.Camera("7000001", ZXing.BarcodeFormat.CODE_128)));
        Assert.Equal("success", app.Database().Scans.Single(s => s.BarcodeMatched == "7000001").ScanResultType);

        // A QR code is read from every row, so rows padded past the frame's width must be stepped over.
        ScanAndWaitForFeedback(app, () => Assert.True(app.Device.Camera("7000003")));
        Assert.Equal("success", app.Database().Scans.Single(s => s.BarcodeMatched == "7000003").ScanResultType);
    }
}
