/*
 * Fetches pages of events from the dashboard service by offset and search term, and passes the
 * service's own total and items straight through. A failed call gives an empty page with a zero
 * total.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Collections.Sources;

public class EventSelectorIncrementalSource : IIncrementalSource<Event>
{
	private readonly IEventDashboardService _eventService;
	private readonly ILogger<EventSelectorIncrementalSource> _logger;

	public string SearchTerm { get; set; }

	public EventSelectorIncrementalSource(IEventDashboardService eventService, ILogger<EventSelectorIncrementalSource> logger)
	{
		_eventService = eventService ?? throw new ArgumentNullException(nameof(eventService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<(int totalCount, IEnumerable<Event> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
	{
		_logger.LogDebug("Loading events {pageIndex} with size {pageSize}", pageIndex, pageSize);

		// The offset is pageIndex * pageSize, and a null SearchTerm is passed on unchanged.
		var eventsResponse = await _eventService.GetPagedEventsAsync(pageIndex * pageSize, pageSize, SearchTerm, cancellationToken);

		return eventsResponse.IsSuccess ? (eventsResponse.Value.totalCount, eventsResponse.Value.data) : (0, Enumerable.Empty<Event>());
	}
}
