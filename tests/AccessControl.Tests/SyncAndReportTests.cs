using AccessControl.ViewModels.Reports;
using AccessControl.ViewModels.Scan;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Tests;

/// <summary>Sync with the server and the reports over the synced scans.</summary>
public class SyncAndReportTests
{
    [Fact]
    public void SyncNowSendsTheDevicesScansAndMergesOtherDevicesScans()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var hub = app.ViewModel<ScanningHubViewModel>();
        app.Device.Do(() => hub.ProcessScanCommand.Execute("7000001"));
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000001"));
        var gate = app.Store.Event(7)!;
        var otherScan = new ScanDto { Id = 900, Barcode = "7000003", ShowCode = 7, DeviceId = 98, DeviceDisplay = "Gate 3", RecordedDate = DateTime.Now, ScanResultType = "success", ScanType = "pass_in", UserId = 7 };
        app.Store.Change(() => gate.Scans.Add(otherScan), otherScan);

        var sync = hub.ScanSettings.SyncSettings;
        app.Device.Do(() => sync.SyncCommand.Execute(null));

        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000003" && s.DeviceId == 98));
        app.WaitFor(() => app.Database().Scans.Single(s => s.BarcodeMatched == "7000001").Synced);
        Assert.Contains(app.Store.Read(() => gate.Scans.ToList()), s => s.Barcode == "7000001" && s.DeviceId != 99 && s.DeviceId != 98);
        Assert.True(sync.LastSyncSuccess);
    }

    [Fact]
    public void ReportTotalsCountTheValidatedTickets()
    {
        using var app = Steps.Downloaded("Winter Concert");
        app.Device.Do(() => app.ViewModel<ScanningHubViewModel>().ProcessScanCommand.Execute("7000001"));
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000001"));

        app.Device.Navigate("//Reports/ReportTotal");
        app.WaitFor(() => app.Route == "//Reports/ReportTotal");
        var report = app.ViewModel<ReportTotalsViewModel>();

        app.Device.Do(() => report.SwitchToAllCommand.Execute(null));
        app.WaitFor(() => report.Stats.ValidatedTickets == 2);
    }

    [Fact]
    public void SyncHistoryListsTheSyncs()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var settings = app.ViewModel<ScanningHubViewModel>().ScanSettings;
        app.Device.Do(() => settings.SyncSettings.SyncCommand.Execute(null));
        app.WaitFor(() => app.Database().Syncs.Any());

        app.Device.Do(() => settings.ShowSyncHistoryCommand.Execute(null));

        app.WaitFor(() => app.Route.EndsWith("/SyncHistory"));
        var history = app.ViewModel<SyncHistoryViewModel>();
        app.WaitFor(() => history.HasData && history.Syncs.Count > 0);
    }
}
