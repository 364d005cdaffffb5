/*
 * Counts a barcode's successful pass-in and pass-out scans, which ScanValidator subtracts to get
 * attendance. Scans match on code and on the stored names of ScanType and ScanResultType, and a
 * null list counts as zero.
 */
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;

namespace DorvoTia.Scanning.Extensions
{
	public static class BarcodeExtensions
	{
		public static int GetSuccessfulPassInCount(this IBarcode barcode, IEnumerable<IScan>? scans)
		{
			if (scans == null)
			{
				return 0;
			}

			return scans.Count(w => w.BarcodeMatched == barcode.Code && w.ScanType == ScanType.PassIn.Name && w.ScanResultType == ScanResultType.Success.Name);
		}

		public static int GetSuccessfulPassOutCount(this IBarcode barcode, IEnumerable<IScan>? scans)
		{
			if (scans == null)
			{
				return 0;
			}

			return scans.Count(w => w.BarcodeMatched == barcode.Code && w.ScanType == ScanType.PassOut.Name && w.ScanResultType == ScanResultType.Success.Name);
		}

		/// <summary>
		/// A null MaxScans gives 0 here, whereas ScanValidator falls back to 1.
		/// </summary>
		public static int GetBaseMaxScans(this IBarcode barcode) => barcode.MaxScans.GetValueOrDefault();
	}
}
