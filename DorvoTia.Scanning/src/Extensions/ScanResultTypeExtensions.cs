/*
 * Reports whether a result is one of the two scan-limit outcomes, area or barcode.
 */
using DorvoTia.Scanning.Models;

namespace DorvoTia.Scanning.Extensions
{
	public static class ScanResultTypeExtensions
	{
		public static bool IsScanLimitResult(this ScanResultType resultType)
		{
			return resultType == ScanResultType.AreaScanLimitReached || resultType == ScanResultType.BarcodeScanLimitReached;
		}
	}
}
