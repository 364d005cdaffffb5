/*
 * Wraps the access control API client's promoter search and partner site lookup, turning each
 * call's outcome into a FluentResults result. Failures are logged and returned as fixed error
 * codes instead of being thrown, and only the search lets cancellation escape as an exception.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources.Services;
using Error = AccessControl.Resources.Services.Error;
using FluentResults;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services;

public class PromoterService : IPromoterService
{
    private readonly IAccessControlApiClient _accessControlApiClient;
    private readonly ILogger<PromoterService> _logger;

    public PromoterService(IAccessControlApiClient accessControlApiClient, ILogger<PromoterService> logger)
    {
        _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// The page index is turned into the offset the API takes, with no range check here.
    /// </summary>
    public async Task<Result<PromoterSearchReponseDto>> SearchPromotersAsync(
        int partnerSiteId,
        string searchTerm,
        int pageIndex = 0,
        int pageSize = 10,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // For example, page 2 with size 10 asks for results starting at item 20.
            var result = await _accessControlApiClient.SearchPromotersAsync(
                partnerSiteId,
                searchTerm,
                pageIndex * pageSize,
                pageSize,
                cancellationToken);

            return Result.Ok(result);
        }
        catch (OperationCanceledException)
        {
            // A cancelled search reaches the caller as a cancellation rather than as
            // Promoters_GetFailed, because without this clause the general catch below would take
            // it.
            throw;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Get promoters failed");
            return Result.Fail(Error.Promoters_GetFailed);
        }
    }

    public async Task<Result<PartnerSitesResponseDto>> GetPartnerSitesForUserAsync(
        CancellationToken cancellationToken = default)
    {
        try
        {
            var res = await _accessControlApiClient.GetPartnerSitesAsync(cancellationToken);
            return Result.Ok(res);
        }
        catch (Exception e)
        {
            // With no separate cancellation clause, a cancelled request here is also logged and
            // returned as Partnersites_GetFailed.
            _logger.LogError(e, "Get partnersites failed");
            return Result.Fail(Error.Partnersites_GetFailed);
        }
    }
}
