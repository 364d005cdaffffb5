/*
 * Wraps the API client's event search in a FluentResults Result. Every filter and paging argument
 * is passed to the client unchanged, and a successful response is returned as Ok. Any exception
 * other than cancellation is logged and turned into a failed Result that carries a resource
 * message. Cancellation is rethrown, so callers see it as an exception and not as a failed search.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources.Services;
using FluentResults;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.Core.Services;

/// <summary>
/// Service for searching events via AccessControl API
/// </summary>
public class EventSearchService : IEventSearchService
{
    private readonly IAccessControlApiClient _accessControlApiClient;
    private readonly ILogger<EventSearchService> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="EventSearchService"/> class
    /// </summary>
    /// <param name="accessControlApiClient">AccessControl API client</param>
    /// <param name="logger">Logger</param>
    public EventSearchService(
        IAccessControlApiClient accessControlApiClient,
        ILogger<EventSearchService> logger)
    {
        // Both dependencies are checked once here, so the search method can use them without null
        // checks.
        _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <inheritdoc />
    public async Task<Result<EventSearchResponseDto>> SearchEventsAsync(
        int partnerSiteId,
        int? promoterCode = null,
        DateTime? startDate = null,
        DateTime? endDate = null,
        string? searchTerm = null,
        int offset = 0,
        int limit = 10,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var result = await _accessControlApiClient.SearchEventsAsync(
                partnerSiteId,
                promoterCode,
                startDate,
                endDate,
                searchTerm,
                offset,
                limit,
                cancellationToken);

            return Result.Ok(result);
        }
        catch (OperationCanceledException)
        {
            // This catch must stay ahead of the general one; otherwise a cancelled search would be
            // logged as an error and returned as a failure.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Event search failed");
            // The failure carries only the resource message, so the exception details are
            // available only in the log.
            return Result.Fail(AccessControl.Resources.Services.Error.Event_SearchFailed);
        }
    }
}
