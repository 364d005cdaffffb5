/*
 * Loads pages of event search results for an incrementally loading list, filtered by partner site,
 * optional promoter, date range and search term as read from the properties at call time. Results
 * are fetched by offset and mapped lazily to row view models, and a failed search gives an empty
 * page with a zero total.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using Microsoft.Extensions.Logging;
using DorvoTia.BaseExtensions;

namespace AccessControl.ViewModels.Collections.Sources;

public class EventSearchIncrementalSource : IIncrementalSource<EventSearchResultItemViewModel>
{
	private readonly IEventSearchService _eventService;
	private readonly ILogger<EventSearchIncrementalSource> _logger;

	public int PartnerSiteId { get; set; }
	public int? PromoterId { get; set; }
	public DateTime StartDate { get; set; }
	public DateTime EndDate { get; set; }
	public string SearchTerm { get; set; }

	public EventSearchIncrementalSource(IEventSearchService eventService, ILogger<EventSearchIncrementalSource> logger)
	{
		_eventService = eventService ?? throw new ArgumentNullException(nameof(eventService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<(int totalCount, IEnumerable<EventSearchResultItemViewModel> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
	{
		_logger.LogDebug("Loading {pageIndex} with size {pageSize}", pageIndex, pageSize);

		// Both dates go through ConvertToGMT before the call, a PromoterId of 0 is sent as null,
		// and the offset is pageIndex * pageSize.
		var eventsResponse = await _eventService.SearchEventsAsync(PartnerSiteId, PromoterId == 0 ? null : PromoterId, StartDate.ConvertToGMT(), EndDate.ConvertToGMT(), SearchTerm, pageIndex * pageSize, pageSize, cancellationToken);

		if (eventsResponse.IsSuccess)
		{
			var data = eventsResponse.Value.Items.Select(sourceItem => new EventSearchResultItemViewModel
			{
				Date = sourceItem.ShowDate!.Value.Date.AddHours(sourceItem.ShowTime!.Value.Hour).AddMinutes(sourceItem.ShowTime.Value.Minute),
				EventName = sourceItem.Name,
				PromoterName = sourceItem.PromoterName,
				ShowCode = sourceItem.Code.GetValueOrDefault(),
				Venue = sourceItem.VenueName,
				DoorsOpen = TimeOnly.Parse(sourceItem.DoorsOpen!),
				VenueNumber = sourceItem.VenueNumber,
				VenueTown = sourceItem.VenueTown
			});

			return (eventsResponse.Value.TotalCount ?? 0, data);
		}

		return (0, Enumerable.Empty<EventSearchResultItemViewModel>());
	}
}
