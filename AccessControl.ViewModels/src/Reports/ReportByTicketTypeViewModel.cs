/*
 * Loads how many scans fell under each ticket type and exposes them as a bindable dictionary for a
 * report view. The inherited reload hook reads the current scan configuration and date filter,
 * asks the event reports service for the counts, and replaces ScansByTicketType; the generated
 * property's change notice also refreshes HasData.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AccessControl.ViewModels.Context;
using Microsoft.Extensions.Logging;
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Models;
using AccessControl.ViewModels.Reports.Context;
using AccessControl.ViewModels.Sync;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Scan;
using MediatR;
using System.Timers;

namespace AccessControl.ViewModels.Reports;

public partial class ReportByTicketTypeViewModel : ReportViewModel
{
    private readonly IEventReportsService _eventReportsService;

    /// <summary>
    /// True only when the dictionary holds at least one ticket type; a null or empty dictionary
    /// reads as no data.
    /// </summary>
    public bool HasData
    {
        get
        {
            return ScansByTicketType != null &&
                   ScansByTicketType.Count > 0;
        }
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasData))]
    private IDictionary<string, int> _scansByTicketType = new Dictionary<string, int>();

    public ReportByTicketTypeViewModel(
        IPopupManager popupManager,
        IEventReportsService eventReportsService,
        IMediator mediator,
        IReportContext reportContext,
        ISyncScheduler syncScheduler,
        ISchedulerProvider schedulerProvider,
        SyncPanelViewModel syncSettings,
        ILogger<ReportByTicketTypeViewModel> logger)
        : base(popupManager,
               mediator,
               reportContext,
               syncScheduler,
               schedulerProvider,
               syncSettings,
               logger)
    {
        _eventReportsService = eventReportsService ?? throw new ArgumentNullException(nameof(eventReportsService));
    }

    protected override async Task ReloadReportAsync(CancellationToken cancellationToken = default)
    {
        // Re-load report
        ScanConfiguration.TryConvert<EventScanConfiguration>(out var eventModel);
        // Each conversion leaves its model null when the configuration is the other kind, so the
        // null-conditional reads below pass null for whichever filter does not apply.
        ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaEntranceModel);

        // A freshly built FluentResults result carries no errors, so with an invalid configuration
        // it still counts as success with a null value, and the report is cleared to an empty
        // dictionary.
        var results = new FluentResults.Result<IReadOnlyDictionary<string, int>>();

        if (ScanConfiguration.IsValid())
        {
            results = await _eventReportsService.GetScansByTicketTypeAsync(
                eventModel?.Events?.Select(e => e.Id).ToArray(),
                areaEntranceModel?.AreaId,
                areaEntranceModel?.EntranceId,
                SelectedDateFilter.FilterType == Model.ReportDateFilterType.Today,
                cancellationToken);
        }

        if (results.IsSuccess)
        {
            // Copies the read-only result into a new mutable dictionary; on a failed result
            // nothing is assigned and the previous counts stay shown.
            ScansByTicketType = results.Value?.Count > 0
                ? results.Value.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
                : new Dictionary<string, int>();
        }

        OnPropertyChanged(nameof(IsInProgress));
    }
}
