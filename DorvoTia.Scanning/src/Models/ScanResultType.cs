/*
 * Possible outcomes of validating a scan, each with an id, a stored name and an IsSuccess flag.
 * Success is the only value with IsSuccess true, and its name is what the barcode extensions match
 * in stored scans to count successful passes.
 */
namespace DorvoTia.Scanning.Models
{
	public class ScanResultType : Enumeration
	{
		/// <summary>
		/// The constructor is public, unlike ScanMode's, so further instances can be made;
		/// Enumeration.GetAll still lists only the static fields.
		/// </summary>
		public ScanResultType(int value, string name, bool isSuccess) : base(value, name)
		{
			IsSuccess = isSuccess;
		}

		public bool IsSuccess { get; }

		public static readonly ScanResultType UnknownBarcode = new(1, "unknown_barcode", false);
		public static readonly ScanResultType DeviceDisallowedPriceType = new(2, "device_disallowed_price_type", false);
		public static readonly ScanResultType AreaDisallowedPriceType = new(3, "area_disallowed_price_type", false);
		public static readonly ScanResultType BarcodeScanLimitReached = new(4, "barcode_scan_limit_reached", false);
		public static readonly ScanResultType AreaScanLimitReached = new(5, "area_scan_limit_reached", false);
		public static readonly ScanResultType CannotPassout = new(6, "cannot_passout", false);
		public static readonly ScanResultType AlreadyPassedOut = new(7, "already_passed_out", false);
		public static readonly ScanResultType Success = new(8, "success", true);
		public static readonly ScanResultType Cancelled = new(9, "cancelled", false);
		public static readonly ScanResultType InvalidAreaScanConfiguration = new(10, "invalid_area_scanconfiguration", false);
	}
}
