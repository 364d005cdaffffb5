/*
 * Supplies pages of area configurations to an incrementally loading list. Each call reads the
 * filter properties as they stand at that moment, searches by offset and maps every returned item
 * to a list item with its id and name. A failed search yields an empty page with a total of zero,
 * so the list never sees the error.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Collections.Sources;

public class AreaConfigurationSearchIncrementalSource : IIncrementalSource<AreaConfigurationListItem>
{
	private readonly IAreaConfigurationSearchService _areaConfigurationSearchService;
	private readonly ILogger<AreaConfigurationSearchIncrementalSource> _logger;

	public int PartnerSiteId { get; set; }
	public int? PromoterId { get; set; }
	public string SearchTerm { get; set; }

	public AreaConfigurationSearchIncrementalSource(IAreaConfigurationSearchService eventService, ILogger<AreaConfigurationSearchIncrementalSource> logger)
	{
		_areaConfigurationSearchService = eventService ?? throw new ArgumentNullException(nameof(eventService));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<(int totalCount, IEnumerable<AreaConfigurationListItem> data)> GetPagedItemsAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
	{
		_logger.LogDebug("Loading {pageIndex} with size {pageSize}", pageIndex, pageSize);

		// The offset is pageIndex * pageSize, so page 2 of size 20 starts at item 40; a PromoterId
		// of 0 is sent as null, the same as no promoter filter.
		var eventsResponse = await _areaConfigurationSearchService.SearchAsync(PartnerSiteId, PromoterId == 0 ? null : PromoterId, SearchTerm, pageIndex * pageSize, pageSize, cancellationToken);

		if (eventsResponse.IsSuccess)
		{
			var data = eventsResponse.Value.Items.Select(sourceItem => new AreaConfigurationListItem
			{
				Id = sourceItem.Id!.Value,
				Name = sourceItem.Name
			});

			// The mapping is deferred, so a null Id throws only when the page is enumerated; a
			// missing total counts as zero.
			return (eventsResponse.Value.TotalCount ?? 0, data);
		}

		return (0, Enumerable.Empty<AreaConfigurationListItem>());
	}
}
