using AccessControl.Core.Models;
using AccessControl.Data.Model;


namespace AccessControl.Core.Services.Interfaces;

public interface IBarcodeService
{
    /// <summary>
    /// Checks across all events, since the same barcode can exist in more than one.
    /// </summary>
    Task<bool> DoesBarcodeExistAsync(string barcode, CancellationToken cancellationToken = default);
    Task<IEnumerable<Barcode>> GetBarcodesAsync(string barcode, CancellationToken cancellationToken = default);
    Task<Barcode> GetBarcodeAsync(string barcode, long eventId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches for barcodes using criteria supplied
    /// </summary>
    /// <param name="eventIds" required="Yes">the event to restrict results to.</param>
    /// <param name="areaId" required="No">The area to restrict results to.</param>
    /// <param name="entranceId" required="No">The entrance to restrict results to.</param>
    /// <param name="searchTerm" required="No">The search term to restrict results to.</param>
    /// <param name="pageIndex" No="Yes">The page index to begin with.</param>
    /// <param name="pageSize" No="Yes">The pagination size i.e. the number of rows to return at a time / page size.</param>
    /// <param name="cancellationToken">The cancellation token (optional).</param>
    /// <returns><see cref="ValueTuple{int, int, ICollection{SearchedBarcode}}"/></returns>
    Task<(int, int, ICollection<SearchedBarcode>)> SearchBarcodesAsync(IReadOnlyCollection<long> eventIds, long? areaId, long? entranceId, string searchTerm, int pageIndex = 0, int pageSize = 10, CancellationToken cancellationToken = default);

    Task<RelatedBarcodes<CustomerInformation>> GetBarcodesForOrderAsync(int orderId, CancellationToken cancellationToken = default);
    Task<RelatedBarcodes<HoldInformation>> GetBarcodesForHoldTagAsync(string holdFlag, CancellationToken cancellationToken = default);
    /// <summary>
    /// Matches imported barcodes by their source plus customer name and postcode.
    /// </summary>
    Task<RelatedBarcodes<ExternalBarcodeInformation>> GetBarcodesForExternalSourceAsync(string source, string firstName, string lastName, string postCode, CancellationToken cancellationToken = default);
}
