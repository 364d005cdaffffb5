/*
 * Immutable pair of event id and barcode used to initialize an order-details page.
 */
namespace AccessControl.ViewModels.Scan;

public class OrderDetailsViewModelInitArgs
{
    public OrderDetailsViewModelInitArgs(long eventId, string barcode)
    {
        EventId = eventId;
        Barcode = barcode;
    }

    public long EventId { get; }

    public string Barcode { get; }
}
