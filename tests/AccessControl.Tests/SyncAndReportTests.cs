/*
 * Downloads "Winter Concert", which is event 7 on the server, makes scans on the scanning hub and
 * checks sync with the server and the reports built from local scans. Server-side data is changed
 * and read through Store.Change and Store.Read. A pass-in from another device, id 98, is inserted
 * to show that scans from other devices are merged into the local database.
 */
using AccessControl.ViewModels.Reports;
using AccessControl.ViewModels.Scan;
using AccessControl.ViewModels.MyDevice;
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
        // The command takes the code as if it had been read by the scanner.
        app.Device.Do(() => hub.ProcessScanCommand.Execute("7000001"));
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000001"));
        var gate = app.Store.Event(7)!;
        var otherScan = new ScanDto { Id = 900, Barcode = "7000003", ShowCode = 7, DeviceId = 98, DeviceDisplay = "Gate 3", RecordedDate = DateTime.Now, ScanResultType = "success", ScanType = "pass_in", UserId = 7 };
        app.Store.Change(() => gate.Scans.Add(otherScan), otherScan);

        var sync = hub.ScanSettings.SyncSettings;
        app.Device.Do(() => sync.SyncCommand.Execute(null));

        // The other device's scan arrives with that device's id kept.
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000003" && s.DeviceId == 98));
        app.WaitFor(() => app.Database().Scans.Single(s => s.BarcodeMatched == "7000001").Synced);
        // The device's own scan reaches the server's event with an id other than the two ids
        // excluded here.
        Assert.Contains(app.Store.Read(() => gate.Scans.ToList()), s => s.Barcode == "7000001" && s.DeviceId != 99 && s.DeviceId != 98);
        Assert.True(sync.LastSyncSuccess);
    }

    [Fact]
    public void BackgroundSyncOnItsTwoTimersMergesScansAndEventChanges()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var gate = app.Store.Event(7)!;
        var otherScan = new ScanDto { Id = 901, Barcode = "7000003", ShowCode = 7, DeviceId = 98, DeviceDisplay = "Gate 3", RecordedDate = DateTime.Now, ScanResultType = "success", ScanType = "pass_in", UserId = 7 };
        app.Store.Change(() => { gate.Scans.Add(otherScan); gate.Info.Name = "Winter Concert (moved)"; }, otherScan);

        // Faster rates set on the device settings page restart the timers when the page is left.
        app.Device.Navigate("//MyDevice");
        app.WaitFor(() => app.Route == "//MyDevice");
        var settings = app.ViewModel<MyDeviceViewModel>();
        app.WaitFor(() => settings.SelectedRemoteSyncRate > 0);
        app.Device.Do(() => (settings.SelectedRemoteSyncRate, settings.SelectedEventConfigurationSyncRate) = (1, 1));
        app.Device.Navigate("//Scan/Scanning");

        // The scan arrives through the remote sync timer and the renamed event through the event
        // configuration timer.
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000003" && s.DeviceId == 98));
        app.WaitFor(() => app.Database().Events.Single().Name == "Winter Concert (moved)");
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
        // All days counts 2 validated tickets although this test made only one scan.
        app.WaitFor(() => report.Stats.ValidatedTickets == 2);
    }

    [Fact]
    public void ReportsByTicketTypeAndByTimeCountTheScansOfAllDaysOrToday()
    {
        using var app = Steps.Downloaded("Winter Concert");
        app.Device.Do(() => app.ViewModel<ScanningHubViewModel>().ProcessScanCommand.Execute("7000003"));
        app.WaitFor(() => app.Database().Scans.Any(s => s.BarcodeMatched == "7000003"));

        app.Device.Navigate("//Reports/ReportByTicketType");
        app.WaitFor(() => app.Route == "//Reports/ReportByTicketType");
        var byTicketType = app.ViewModel<ReportByTicketTypeViewModel>();
        app.Device.Do(() => byTicketType.SwitchToAllCommand.Execute(null));
        // Over all days, the scans fall under two ticket types, with one under "Adult"; today
        // holds only the scan of "7000003", filed under "Child".
        app.WaitFor(() => byTicketType.ScansByTicketType.Count == 2);
        Assert.Equal(1, byTicketType.ScansByTicketType["Adult"]);
        app.Device.Do(() => byTicketType.SwitchToTodayCommand.Execute(null));
        app.WaitFor(() => byTicketType.ScansByTicketType.Keys.SequenceEqual(["Child"]));

        app.Device.Navigate("//Reports/ReportByTime");
        app.WaitFor(() => app.Route == "//Reports/ReportByTime");
        var byTime = app.ViewModel<ReportByTimeViewModel>();
        app.Device.Do(() => byTime.SwitchToAllCommand.Execute(null));
        // Over all days, the buckets include 18:00 on 24 December 2026 and hold 2 scans in total.
        app.WaitFor(() => byTime.ScansByTime.ContainsKey(new DateTime(2026, 12, 24, 18, 0, 0)) && byTime.ScansByTime.Values.Sum() == 2);
        app.Device.Do(() => byTime.SwitchToTodayCommand.Execute(null));
        // Today leaves a single bucket, the one holding the scan just made.
        app.WaitFor(() => byTime.ScansByTime.Count == 1 && byTime.ScansByTime.Single().Key.Date == DateTime.Today);
    }

    [Fact]
    public void SyncHistoryListsTheSyncs()
    {
        using var app = Steps.Downloaded("Winter Concert");
        var settings = app.ViewModel<ScanningHubViewModel>().ScanSettings;
        app.Device.Do(() => settings.SyncSettings.SyncCommand.Execute(null));
        // The history is opened only after a sync row exists, so the list has data to show.
        app.WaitFor(() => app.Database().Syncs.Any());

        app.Device.Do(() => settings.ShowSyncHistoryCommand.Execute(null));

        app.WaitFor(() => app.Route.EndsWith("/SyncHistory"));
        var history = app.ViewModel<SyncHistoryViewModel>();
        app.WaitFor(() => history.HasData && history.Syncs.Count > 0);
    }
}
