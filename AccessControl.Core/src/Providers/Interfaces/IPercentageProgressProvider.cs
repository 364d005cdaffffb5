/*
 * Plans download progress. From the item counts and page sizes for orders, the two barcode kinds
 * and scans, it returns a start percentage and one increment for each step; it also picks a page
 * size from a total count.
 */
namespace AccessControl.Core.Providers.Interfaces;

public interface IPercentageProgressProvider
{
    (double startPercentage,
        double eventMetaDataIncrement,
        double orderIncrement,
        double seeBarcodeIncrement,
        double externalBarcodeIncrement,
        double scanIncrement) DecideIncrements(
            int totalOrders,
            int seeBarcodeCount,
            int externalBarcodeCount,
            int totalScans,
            int ordersPageSize,
            int seeBarcodesPageSize,
            int externalBarcodesPageSize,
            int scansPageSize);

    int DecidePageSize(int totalCount);
}
