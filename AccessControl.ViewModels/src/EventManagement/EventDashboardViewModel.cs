/*
 * Shows a paged list of events with their ticket type summaries and lets the user open ticket type
 * selection for one event. The events collection pulls pages from an injected incremental source,
 * using the page size and load-ahead threshold from EventSelectorOptions, and shows a fixed error
 * popup when loading fails. Each initialization clears the list and starts a reload, and choosing
 * an event publishes a notification carrying its id.
 */
using AccessControl.Core.Configuration;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.EventManagement;
using AccessControl.ViewModels.Notifications.Scanning;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace AccessControl.ViewModels.EventManagement;

/// <summary>
/// Display row for one event, holding preformatted texts ready for binding.
/// </summary>
public class EventViewModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public int SelectedTicketTypesCount { get; set; }
    public string TicketTypeSummaryText { get; set; }
    public string EventDateAndTimeText { get; set; }
}

public partial class EventDashboardViewModel : PageViewModel<Empty>
{
    private readonly IOptions<EventSelectorOptions> _options;
    private readonly IMediator _mediator;

    public IncrementalLoadingCollection<EventWithTicketTypesSelectorIncrementalSource, EventViewModel> Events { get; }

    public EventDashboardViewModel(
        EventWithTicketTypesSelectorIncrementalSource eventIncrementalSource,
        IMediator mediator,
        IPopupManager popupManager,
        IOptions<EventSelectorOptions> options,
        ILogger<EventDashboardViewModel> logger) : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _options = options ?? throw new ArgumentNullException(nameof(options));
        // Page size and threshold are read once here; the error callback ignores the exception and
        // always shows the same title and text.
        Events = new IncrementalLoadingCollection<EventWithTicketTypesSelectorIncrementalSource, EventViewModel>(
            source: eventIncrementalSource,
            itemsPerPage: _options.Value.PagingOptions.PageSize,
            onError: ex => PopupManager.AlertAsync(
                title: Resources.Shared.Error_Title,
                text: Resources.Shared.ApplicationException),
            loadMoreItemsTreshold: _options.Value.PagingOptions.RemainingItemsThreshold
        );
    }

    protected override bool CanReInitialize => true;

    protected override async Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        // Clearing first keeps rows from a previous visit from showing; RefreshAsync is not
        // awaited, so initialization returns before the first page arrives.
        Events.Clear();
        Events.RefreshAsync();
    }

    [RelayCommand]
    private async Task ChangeTicketTypesAsync(EventViewModel eventViewModel)
    {
        // Only the event id is passed on.
        await _mediator.Publish(new TicketTypeSelectionViewRequested(eventViewModel.Id));
    }
}
