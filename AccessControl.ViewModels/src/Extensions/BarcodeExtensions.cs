/*
 * Builds display strings for barcode scan state and barcode details, falling back to empty text,
 * null or "-" when data is missing.
 */
using DorvoTia.Scanning.Services;
using AccessControl.Resources.Scanning;
using AccessControl.Data.Model;

namespace AccessControl.ViewModels.Extensions;

public static class BarcodeExtensions
{
    public static string GetStatusText(this BarcodeScanState barcodeScanState) 
        => $"{barcodeScanState.CurrentAttendance} {ScanningHub.BarcodeSettings_StatusOf} {barcodeScanState.MaximumScansAllowed}";

        public static string GetTicketInfoText(this Barcode barcode)
        {
            if (barcode.TicketType == null)
            {
                return string.Empty;
            }

            // Example: narrative "Adult" with no face value gives "Adult (-)".
            return barcode.TicketType.Narrative + " (" + (barcode.TicketType.FaceValue ?? "-") + ")";
        }

    /// <summary>
    /// With no order both names are null, which gives a single space.
    /// </summary>
    public static string GetCustomerInfoText(this Barcode barcode) => barcode.Order?.FirstName + " " + barcode.Order?.LastName;

    public static string? GetSeatInfoText(this Barcode barcode) 
    {
        if (!barcode.IsSeated)
        {
            return null;
        }

        // Example: block "A", row null and seat "12" give "A -/12"; Trim drops the leading space
        // when the block is empty.
        return $"{barcode.Block} {barcode.Row.NormalizeSeatInfo()}/{barcode.Seat.NormalizeSeatInfo()}".Trim();
    }

   static string NormalizeSeatInfo(this string? data)
   {
        if (!string.IsNullOrWhiteSpace(data)) 
        {
            return data;
        }

        return "-";
   }
}
