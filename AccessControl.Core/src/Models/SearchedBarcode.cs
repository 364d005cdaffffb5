/*
 * Shapes one barcode search hit for display. The constructor copies the identity fields and works
 * out two display lines from the barcode's origin. Imported barcodes show the source, then the
 * customer name. Holds show the localised hold label, then the source, and every other barcode
 * shows the customer name, then the postcode.
 */
using AccessControl.Resources.Scanning;

namespace AccessControl.Core.Models;

public class SearchedBarcode
{
    public SearchedBarcode(
        long eventId,
        string eventName,
        string seatInfo,
        string barcode,
        string ticketType,
        string source,
        string customerName,
        string customerPostcode,
        bool isImported,
        bool isHold,
        bool isEnabled,
        bool isValid)
    {
        EventId = eventId;
        EventName = eventName;
        SeatInfo = seatInfo;
        Barcode = barcode;
        TicketType = ticketType;
        IsEnabled = isEnabled;
        IsValid = isValid;

        // When isImported and isHold are both true, the imported branch wins. A null name or
        // postcode becomes an empty string, but source is passed through as given and so may still
        // be null.
        if (isImported)
        {
            PrimaryDisplay = source;
            SecondaryDisplay = customerName ?? string.Empty;
        }
        else if (isHold)
        {
            PrimaryDisplay = OrderDetails.Label_Hold;
            SecondaryDisplay = source;
        }
        else
        {
            PrimaryDisplay = customerName ?? string.Empty;
            SecondaryDisplay = customerPostcode ?? string.Empty;
        }
    }

    public long EventId { get; private set; }

    public string EventName { get; private set; }

    public string Barcode { get; set; }

    public string SeatInfo { get; private set; }

    public string TicketType { get; private set; }

    public string PrimaryDisplay { get; private set; }

    public string SecondaryDisplay { get; private set; }

    /// <summary>
    /// The constructor never sets ScanCount, so it stays zero until a caller assigns it.
    /// </summary>
    public int ScanCount { get; set; }

    // Determines if barcode can be selected
    public bool IsEnabled { get; set; }

    // Determines if barcode is valid which is used to show / hide scan history etc
    public bool IsValid { get; set; }
}
