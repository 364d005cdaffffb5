/*
 * Supplies pages of ticket types for one event, searched by term, and marks each one as selected
 * or not from the user's settings held in EventSettings. The dashboard service is queried by
 * offset, and each item is mapped lazily. EventSettings is therefore read when the page is
 * enumerated, not when it is fetched.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.ViewModels.EventManagement;
using AccessControlResources = AccessControl.Resources;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Collections.Sources;

public class TicketTypesIncrementalSource : IIncrementalSource<TicketTypeItemViewModel>
{
	private readonly IEventDashboardService _eventDashboardService;
	private readonly ILogger<TicketTypesIncrementalSource> _logger;

	public long EventId { get; set; }

	private static bool IsDefaultArea(int areaId)
	{
		return areaId < 0;
	}

	public UserEventConfiguration EventSettings { get; set; }
	public string SearchTerm { get; set; }

	public TicketTypesIncrementalSource(IEventDashboardService eventDashboardService, IUserEventConfigurationService userEventConfigurationService, ILogger<TicketTypesIncrementalSource> logger)
	{
		_eventDashboardService = eventDashboardService ?? throw new ArgumentNullException(nameof(eventDashboardService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<(int totalCount, IEnumerable<TicketTypeItemViewModel> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
	{
		// The offset is pageIndex * pageSize, so page 1 of size 25 starts at item 25.
		var ticketTypesResponse = await _eventDashboardService.GetTicketTypesByEventIdAsync(EventId, SearchTerm, pageIndex * pageSize, pageSize, cancellationToken);

		if (ticketTypesResponse.IsSuccess)
		{
			var data = ticketTypesResponse.Value.items.Select(t => new TicketTypeItemViewModel
			{
				Id = t.Id,
				Narrative = t.Narrative,
				SourceDescription = t.IsImported ? AccessControlResources.EventManagement.TicketTypeSelector.UI_Label_Imported + ": " + t.Source : AccessControlResources.EventManagement.TicketTypeSelector.UI_Label_SoldBySee,
				IsSelected = (EventSettings?.TicketTypeIds == null || EventSettings.TicketTypeIds.Any(x => x == t.Id))
			});

			return (ticketTypesResponse.Value.totalCount, data);
		}

		return (0, Enumerable.Empty<TicketTypeItemViewModel>());
	}
}
