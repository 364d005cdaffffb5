using AccessControl.Maui.UI.Pages.Scan;
using AccessControl.ViewModels.Scan;
using Android.Media;

namespace AccessControl.Tests;

/// <summary>Scanning, its feedback and the order pages.</summary>
public class ScanTests
{
    private static void WaitForFeedback(RunningApp app, string text)
    {
        app.WaitFor(() => app.Device.CurrentPage is ScanFeedbackPageModal && app.Screen().Contains(text));
    }

    [Fact]
    public void HardwareScanIsValidatedStoredShownAndDismissed()
    {
        using var app = Steps.Downloaded("Winter Concert");
        ToneGenerator.Played.Clear();

        app.Device.Scan("7000001");

        WaitForFeedback(app, "Winter Concert");
        Assert.Contains("Lee", app.Screen());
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
}
