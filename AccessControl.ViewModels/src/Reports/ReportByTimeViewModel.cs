/*
 * Loads scan counts keyed by time for a report chart and exposes them as ScansByTime. The
 * inherited reload hook turns the current scan configuration into event ids or an area and
 * entrance, asks the event reports service for the series, and swaps in a fresh dictionary; a
 * failed call leaves the last series in place.
 */
using System.Collections.Concurrent;
using System.Timers;
using AccessControl.Core.Services;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources;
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

public partial class ReportByTimeViewModel : ReportViewModel
{
    private readonly IEventReportsService _eventReportsService;

    [ObservableProperty]
    private IDictionary<DateTime, int> _scansByTime = new Dictionary<DateTime, int>();

    public ReportByTimeViewModel(
        IPopupManager popupManager,
        IEventReportsService eventReportsService,
        IMediator mediator,
        IReportContext reportContext,
        ISyncScheduler syncScheduler,
        ISchedulerProvider schedulerProvider,
        SyncPanelViewModel syncSettings,
        ILogger<ReportByTimeViewModel> logger)
        : base(popupManager,
               mediator,
               reportContext,
               syncScheduler,
               schedulerProvider,
               syncSettings,
               logger)
    {
        _eventReportsService = eventReportsService;
    }

    protected override async Task ReloadReportAsync(CancellationToken cancellationToken = default)
    {
        // Re-load report
        ScanConfiguration.TryConvert<EventScanConfiguration>(out var eventModel);
        ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaEntranceModel);

        // With no errors attached, this default result counts as success with a null value, so an
        // invalid configuration falls through to the placeholder series below.
        var results = new FluentResults.Result<IReadOnlyDictionary<DateTime, int>>();

        if (ScanConfiguration.IsValid())
        {
            // The last flag is true only when the date filter is Today; every other filter type
            // sends false.
            results = await _eventReportsService.GetScansByTimeAsync(
                eventModel?.Events?.Select(e => e.Id).ToArray(),
                areaEntranceModel?.AreaId,
                areaEntranceModel?.EntranceId,
                SelectedDateFilter.FilterType == Model.ReportDateFilterType.Today,
                cancellationToken);
        }

        if (results.IsSuccess)
        {
            // When the service returns no entries, the series holds a single point at today's UTC
            // midnight with zero scans instead of being empty, so the chart always has at least
            // one value to plot.
            ScansByTime =
                (results.Value?.Count > 0
                    ? results.Value?
                             .ToDictionary(kvp => kvp.Key,
                                           kvp => kvp.Value)
                    : new Dictionary<DateTime, int>
                    {
                        { DateTime.UtcNow.Date,
                          0 }
                    })!;
        }

        OnPropertyChanged(nameof(IsInProgress));
    }
}
