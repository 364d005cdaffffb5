using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Server-side lookups of partner sites and promoters. Every call returns a FluentResults
	/// result.
	/// </summary>
	public interface IPromoterService
	{
		/// <summary>
		/// Get list of all partner sites user has access to.
		/// </summary>
		Task<FluentResults.Result<PartnerSitesResponseDto>> GetPartnerSitesForUserAsync(CancellationToken cancellationToken = default);

		/// <summary>
		/// Search for promoters by name or code.
		/// </summary>
		/// <param name="partnerSiteId">ID of partner site to search promoters for.</param>
		/// <param name="searchTerm">Optional search term to filter promoters.</param>
		/// <param name="pageIndex">Index of the page to get, starting from zero.</param>
		/// <param name="pageSize">Size of each page.</param>
		/// <param name="cancellationToken">Cancellation token</param>
		Task<FluentResults.Result<PromoterSearchReponseDto>> SearchPromotersAsync(
			int partnerSiteId,
			string searchTerm,
			int pageIndex = 0,
			int pageSize = 10,
			CancellationToken cancellationToken = default);
	}
}
