using AccessControl.Maui.UI.Pages.Scan;
using AccessControl.ViewModels.Scan;
using Android.Media;
using DorvoTia.Scanning.Models;

namespace AccessControl.Tests;

/// <summary>Scanning, its feedback and the order pages.</summary>
public class ScanTests
{
    private static void WaitForFeedback(RunningApp app, params string[] texts)
    {
        app.WaitFor(() => app.Device.CurrentPage is ScanFeedbackPageModal && texts.All(app.Screen().Contains));
    }

    /// <summary>Scans, then waits until the feedback page has been shown and dismissed.</summary>
    private static void ScanAndWaitForFeedback(RunningApp app, Action scan)
    {
        var shown = app.Device.Visited.Count(route => route.EndsWith("/ScanFeedback"));
        scan();
        app.WaitFor(() => app.Device.Visited.Count(route => route.EndsWith("/ScanFeedback")) > shown && app.Device.CurrentPage is not ScanFeedbackPageModal);
    }

    [Fact]
    public void HardwareScanIsValidatedStoredShownAndDismissed()
    {
        using var app = Steps.Downloaded("Winter Concert");
        ToneGenerator.Played.Clear();

        app.Device.Scan("7000001");

        WaitForFeedback(app, "Winter Concert", "Lee");
        app.WaitFor(() => app.Device.CurrentPage is not ScanFeedbackPageModal, 10);
        Assert.Equal("//Scan/Scanning", app.Route);
        Assert.Contains(Tone.PropAck, ToneGenerator.Played);
        using (var db = app.Database())
        {
            Assert.Equal("success", db.Scans.Single(s => s.BarcodeMatched == "7000001").ScanResultType);
        }

        app.Device.Scan("7000001");
        app.WaitFor(() => app.Database().Scans.Count(s => s.BarcodeMatched == "7000001") == 2);
        app.WaitFor(() => ToneGenerator.Played.Contains(Tone.SupError));
        Assert.Equal(1, app.Database().Scans.Count(s => s.BarcodeMatched == "7000001" && s.ScanResultType == "success"));
    }

    [Fact]
    public void SunmiNfcAndTypedCodesAreScanned()
    {
        using var app = RunningApp.SignedIn(options: new AndroidHost.DeviceOptions { Brand = "SUNMI" });
        app.Try(() => { app.AddEvents("Winter Concert"); app.DownloadAndStartScanning(); });
        using (var settings = app.Database())
        {
            // NFC as switched on in the device settings; the scanning page reads it when shown again.
            settings.UserConfigurations.Single().UseNfc = true;
            settings.SaveChanges();
        }

        var hub = app.ViewModel<ScanningHubViewModel>();

        ScanAndWaitForFeedback(app, () => app.Device.Scan("7000001"));
        ScanAndWaitForFeedback(app, () => app.Device.Nfc("0A0B0C0D"));
        ScanAndWaitForFeedback(app, () => app.Device.Do(() => hub.ProcessScanCommand.Execute("7000003")));

        using var db = app.Database();
        Assert.Equal(["0A0B0C0D", "7000001", "7000003"], db.Scans.Where(s => s.DeviceId != 99).Select(s => s.BarcodeMatched).Order());
    }

    [Fact]
    public void ViewOrderModeOpensTheOrderDetailsOfTheScannedTicket()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var hub = app.ViewModel<ScanningHubViewModel>();

        app.Device.Do(() => hub.ChangeScanTypeCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/ScanModeSelection"));
        app.Device.Do(() => app.ViewModel<ScanModeSelectorViewModel>().FinalizeSelectionCommand.Execute(ScanMode.ViewOrder));
        app.WaitFor(() => app.Route == "//Scan/Scanning" && hub.ScanSettings.ScanConfiguration.ScanMode == ScanMode.ViewOrder);

        app.Device.Do(() => hub.ProcessScanCommand.Execute("7000001"));

        app.WaitFor(() => app.Route.EndsWith("/OrderDetails"));
        var order = app.ViewModel<OrderDetailsViewModel>();
        app.WaitFor(() => order.InfiniteScrollViewModel.Items.Count == 3);
        Assert.Equal(["7000001", "7000002", "7000003"], order.InfiniteScrollViewModel.Items.Select(b => b.Barcode).Order());
        Assert.Empty(app.Database().Scans.Where(s => s.BarcodeMatched == "7000001"));
    }

    [Fact]
    public void LockTheScanModeWithAPasscodeThenUnlockIt()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var hub = app.ViewModel<ScanningHubViewModel>();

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
        EnterPasscode("1234");
        EnterPasscode("1234");
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        app.WaitFor(() => hub.ScanModeLocked && !hub.ChangeScanTypeCommand.CanExecute(null));
        Assert.True(app.Database().UserConfigurations.Single().ScanModeLocked);

        app.Device.Navigate("//Scan/Scanning");
        app.Device.Do(() => hub.ToggleScanModeLockCommand.Execute(null));
        app.WaitFor(() => app.Route.EndsWith("/Lock") && app.ViewModel<LockViewModel>().Mode == LockMode.Unlock);
        EnterPasscode("9999");
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        Assert.True(app.Database().UserConfigurations.Single().ScanModeLocked);

        EnterPasscode("1234");
        app.WaitFor(() => app.Device.Alerts.Count == 1);
        app.Device.Answer(app.Device.Alerts[0].Accept);
        app.WaitFor(() => !hub.ScanModeLocked);
        Assert.False(app.Database().UserConfigurations.Single().ScanModeLocked);
    }

    [Fact]
    public void ScanHistoryListsTheRecentScansAndOneBarcodesHistory()
    {
        using var app = Steps.Downloaded("Winter Concert");
        ScanAndWaitForFeedback(app, () => app.Device.Scan("7000001"));

        app.Device.Navigate("//Scan/ScanHistory");
        app.WaitFor(() => app.Route == "//Scan/ScanHistory" && app.Screen().Contains("7000001"));
        var history = app.ViewModel<ScanHistoryViewModel>();

        app.Device.Do(() => history.GoToBarcodeScanHistoryCommand.Execute(("7000001", 7L)));

        app.WaitFor(() => app.Route.EndsWith("/BarcodeScanHistory"));
        var barcodeHistory = app.ViewModel<BarcodeScanHistoryViewModel>();
        app.WaitFor(() => barcodeHistory.BarcodeScanHistoryItems.Count == 1 && barcodeHistory.BaseMaxScans == 1);
    }

    [Fact]
    public void ResetTheHardwareScannerFromTheSettingsPanelThenScan()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var settings = app.ViewModel<ScanningHubViewModel>().ScanSettings;

        app.Device.Do(() => settings.ResetExternalScannerCommand.Execute(null));
        app.Device.Do(() => settings.RestartExternalScannerCommand.Execute(null));

        ScanAndWaitForFeedback(app, () => app.Device.Scan("7000001"));
        Assert.Equal("success", app.Database().Scans.Single(s => s.BarcodeMatched == "7000001").ScanResultType);
    }

    [Fact]
    public void CameraFrameOfACode128LabelDecodes()
    {
        var matrix = new ZXing.OneD.Code128Writer().encode("X700001", ZXing.BarcodeFormat.CODE_128, 640, 480);
        var luminance = new byte[640 * 480 * 3 / 2];
        for (var y = 0; y < 480; y++)
        {
            for (var x = 0; x < 640; x++)
            {
                luminance[y * 640 + x] = matrix[x, y] ? (byte)0 : (byte)255;
            }
        }

        var reader = new DorvoTia.Maui.Barcode.ZXingBarcodeReader { Options = new() { AutoRotate = true, Multiple = false } };

        var results = reader.Decode(new DorvoTia.Maui.Camera.Analysis.FramePixelBuffer { Data = Java.Nio.ByteBuffer.Wrap(luminance), Size = new Size(640, 480) });

        Assert.Equal("X700001", results!.Single()!.Value);
    }
}
