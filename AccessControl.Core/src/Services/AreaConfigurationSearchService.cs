/*
 * Wraps a remote area configuration search in a FluentResults Result. SearchAsync passes the
 * filters and paging values to the API client unchanged. A response becomes a successful result
 * and cancellation propagates as an exception. Any other exception is logged and turned into a
 * failed result carrying Event_SearchFailed.
 */
using FluentResults;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources.Services;
using Error = AccessControl.Resources.Services.Error;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.Core.Services
{
    /// <summary>
    /// Service for searching area configurations
    /// </summary>
    public class AreaConfigurationSearchService : IAreaConfigurationSearchService
    {
        private readonly IAccessControlApiClient _accessControlApiClient;
        private readonly ILogger<AreaConfigurationSearchService> _logger;

        public AreaConfigurationSearchService(
            IAccessControlApiClient accessControlApiClient,
            ILogger<AreaConfigurationSearchService> logger)
        {
            // Both dependencies are required; a null fails construction at once instead of failing
            // on the first search.
            _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Search area configurations
        /// </summary>
        /// <param name="partnerSiteId">Filter by partner site ID</param>
        /// <param name="promoterCode">Optional filter by promoter code</param>
        /// <param name="searchTerm">Optional search term</param>
        /// <param name="offset">Pagination offset (default: 0)</param>
        /// <param name="limit">Pagination limit (default: 10)</param>
        /// <returns>Search results with available configurations</returns>
        public async Task<Result<DorvoTia.ApiClient.AccessControl.AreaConfigurationSearchResponseDto>> SearchAsync(
            int partnerSiteId,
            int? promoterCode = null,
            string searchTerm = null,
            int offset = 0,
            int limit = 10,
            CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _accessControlApiClient.GetAreaConfigurationsAsync(
                    partnerSiteId,
                    promoterCode,
                    searchTerm,
                    offset,
                    limit,
                    cancellationToken);

                return Result.Ok(response);
            }
            catch (OperationCanceledException)
            {
                // Rethrown instead of becoming a failed result, so callers that cancel see the
                // cancellation rather than a search error. This handler must stay ahead of the
                // general Exception handler for that to hold.
                throw;
            }
            catch (Exception ex)
            {
                // Logged here because the returned failure carries only the fixed error, not the
                // exception details.
                _logger.LogError(ex, "AreaConfiguration search failed");
                return Result.Fail<DorvoTia.ApiClient.AccessControl.AreaConfigurationSearchResponseDto>(Error.Event_SearchFailed);
            }
        }
    }
}
