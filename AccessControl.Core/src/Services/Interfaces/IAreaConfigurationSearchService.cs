using FluentResults;
using DorvoTia.ApiClient.AccessControl;


namespace AccessControl.Core.Services.Interfaces;

public interface IAreaConfigurationSearchService
{
    /// <summary>
    /// Attempts to search the API for area configurations utilising (optional) parameters where possible.
    /// </summary>
    /// <param name="partnerSiteId" required="Yes">The partner site identifier to restrict results to.</param>
    /// <param name="promoterCode" required="No">The promoter code to restrict results to.</param>
    /// <param name="searchTerm" required="No">The search term to restrict results to.</param>
    /// <param name="offset" required="No">The pagination offset i.e. number of records to skip before beginning to return results. Defaults to 0.</param>
    /// <param name="limit" required="No">The pagination limit i.e. the number of rows to return at a time / page size. Defaults to 10.</param>
    /// <param name="cancellationToken">The cancellation token (optional).</param>
    /// <returns>An instance of <see cref="AreaConfigurationSearchResponseDto"/> encapsulated in an instance of <see cref="Result"/>.</returns>
    Task<Result<AreaConfigurationSearchResponseDto>> SearchAsync(int partnerSiteId, int? promoterCode = default, string searchTerm = default, int offset = 0, int limit = 10, CancellationToken cancellationToken = default);
}
