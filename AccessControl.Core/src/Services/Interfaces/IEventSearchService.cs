/*
 * Declares a paged event search for one partner site, with optional promoter, date and term
 * filters; offset and limit default to 0 and 10.
 */
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services.Interfaces
{
	public interface IEventSearchService
	{
		Task<FluentResults.Result<EventSearchResponseDto>> SearchEventsAsync(
			int partnerSiteId,
			int? promoterCode = null,
			DateTime? startDate = null,
			DateTime? endDate = null,
			string? searchTerm = null,
			int offset = 0,
			int limit = 10,
			CancellationToken cancellationToken = default);
	}
}
