/*
 * Builds pages of event rows that also show how many ticket types the user has selected for each
 * event. A page of events is fetched without a search term. For every event, the ticket types and
 * the user's saved event configuration are then looked up and combined into a summary text and a
 * selected count. Rows are awaited one after another in the service's order, so the page keeps
 * that order.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.EventManagement;
using Microsoft.Extensions.Logging;
using AccessControlResources = AccessControl.Resources;

namespace AccessControl.ViewModels.Collections.Sources;

public class EventWithTicketTypesSelectorIncrementalSource : IIncrementalSource<EventViewModel>
{
	private readonly IEventDashboardService _eventService;
	private readonly IUserEventConfigurationService _userEventConfigurationService;
	private readonly ILogger<EventSelectorIncrementalSource> _logger;

	public EventWithTicketTypesSelectorIncrementalSource(IEventDashboardService eventService, IUserEventConfigurationService userEventConfigurationService, ILogger<EventSelectorIncrementalSource> logger)
	{
		_eventService = eventService ?? throw new ArgumentNullException(nameof(eventService));
		_userEventConfigurationService = userEventConfigurationService ?? throw new ArgumentNullException(nameof(userEventConfigurationService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<(int totalCount, IEnumerable<EventViewModel> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
	{
		_logger.LogDebug("Loading events {pageIndex} with size {pageSize}", pageIndex, pageSize);

		// A null search term is passed, so this list is never filtered by text.
		var eventsResponse = await _eventService.GetPagedEventsAsync(pageIndex * pageSize, pageSize, null, cancellationToken);

		if (!eventsResponse.IsSuccess)
		{
			return (0, Enumerable.Empty<EventViewModel>());
		}

		// One task per event, created lazily. The lookups run once, one event at a time, as the
		// tasks are awaited below.
		var eventsWithAdditionalInformationTasks = eventsResponse.Value.data.Select(async e =>
		{
			// All ticket types are fetched again for each event and then filtered down to that
			// event's id.
			var ticketTypesResponse = await _eventService.GetTicketTypesAsync(cancellationToken);

			var eventTickets = ticketTypesResponse.Value.Where(t => t.EventId == e.Id).ToList();
			var eventConfiguration = await _userEventConfigurationService.GetUserEventConfigurationAsync(e.Id, cancellationToken);

			var ticketTypeSummaryText = AccessControlResources.EventManagement.EventDashboard.UI_Event_TicketTypeSelectionDisplayAll;
			// The formatted selection text replaces the display-all text only when a configuration
			// exists and carries a TicketTypeIds list.
			if (eventConfiguration?.TicketTypeIds != null)
			{
				ticketTypeSummaryText = string.Format(AccessControlResources.EventManagement.EventDashboard.UI_Event_TicketTypeSelectionDisplay, eventConfiguration.TicketTypeIds.Count, eventTickets.Count);
			}

			return new EventViewModel
			{
				Id = e.Id,
				Name = e.Name,
				SelectedTicketTypesCount = eventConfiguration?.TicketTypeIds?.Count ?? eventTickets.Count,
				TicketTypeSummaryText = ticketTypeSummaryText,
				EventDateAndTimeText = e.StartDate.ToString("dd/MM/yyyy - HH:mm")
			};
		});

		var eventsWithAdditionalInformation = new List<EventViewModel>();
		foreach (var eventWithAdditionalInformationTask in eventsWithAdditionalInformationTasks)
		{
			eventsWithAdditionalInformation.Add(await eventWithAdditionalInformationTask);
		}

		// The total is the service's event total, not the number of rows built for this page.
		return eventsResponse.IsSuccess ? (eventsResponse.Value.totalCount, eventsWithAdditionalInformation.AsEnumerable()) : (0, Enumerable.Empty<EventViewModel>());
	}
}
