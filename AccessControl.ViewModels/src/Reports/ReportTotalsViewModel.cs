/*
 * Builds the report's totals panel from EventScanStats fetched through the totals provider. The
 * inherited reload hook delegates to GenerateReportsTotals, which filters by the scan
 * configuration's event ids or area and entrance and by whether the date filter is Today. It then
 * replaces Stats and raises change notices for Stats, HasAttendence and IsInProgress.
 */
using System.Timers;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Reports.Context;
using AccessControl.ViewModels.Scan;
using AccessControl.ViewModels.Sync;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using MediatR;

namespace AccessControl.ViewModels.Reports;

public partial class ReportTotalsViewModel : ReportViewModel
{
    private readonly IReportsTotalsProvider _reportsTotalsProvider;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasAttendence))]
    private EventScanStats _stats;

    /// <summary>
    /// Reads Stats directly, so Stats must not be null; the constructor's starting value sets
    /// Attendance to 0, which makes this true before the first reload.
    /// </summary>
    public bool HasAttendence
    {
        get
        {
            return Stats.Attendance.HasValue;
        }
    }

    public ReportTotalsViewModel(
        IPopupManager popupManager,
        IMediator mediator,
        IReportContext reportContext,
        IReportsTotalsProvider reportsTotalsProvider,
        ISyncScheduler syncScheduler,
        ISchedulerProvider schedulerProvider,
        SyncPanelViewModel syncSettings,
        ILogger<ReportTotalsViewModel> logger)
        : base(popupManager,
               mediator,
               reportContext,
               syncScheduler,
               schedulerProvider,
               syncSettings,
               logger)
    {
        _reportsTotalsProvider = reportsTotalsProvider ?? throw new ArgumentNullException(nameof(reportsTotalsProvider));

        // Starting stats shown before any reload: one allowed scan per ticket and zero attendance
        // and validated tickets.
        _stats = new EventScanStats()
        {
            MaximumTicketScansAllowed = 1,
            Attendance = 0,
            ValidatedTickets = 0
        };
    }

    protected override Task ReloadReportAsync(CancellationToken cancellationToken)
    {
        return GenerateReportsTotals(cancellationToken);
    }

    private async Task GenerateReportsTotals(CancellationToken cancellationToken = default)
    {
        ScanConfiguration.TryConvert<EventScanConfiguration>(out var eventModel);
        ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaEntranceModel);

        // Re-load the stats
        if (ScanConfiguration.IsValid())
        {
            Stats =
                await _reportsTotalsProvider.GetStats(
                    SelectedDateFilter.FilterType ==
                    Model.ReportDateFilterType.Today,
                    eventModel?.Events?.Select(e => e.Id).ToArray(),
                    areaEntranceModel?.AreaId,
                    areaEntranceModel?.EntranceId,
                    cancellationToken);
        }
        else
        {
            // An invalid configuration resets to default-constructed stats instead of keeping the
            // previous totals.
            Stats = new EventScanStats();
        }

        // These notices are raised explicitly as well because the generated Stats setter skips
        // notification when the new value compares equal to the old one, for example when the
        // provider hands back the same instance.
        OnPropertyChanged(nameof(Stats));
        OnPropertyChanged(nameof(HasAttendence));
        OnPropertyChanged(nameof(IsInProgress));
    }
}
