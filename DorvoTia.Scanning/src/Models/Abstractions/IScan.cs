/*
 * A recorded scan; its result and type are stored as Enumeration name strings.
 */
using System;

namespace DorvoTia.Scanning.Models.Abstractions
{
	public interface IScan
	{
		string BarcodeMatched { get; set; }
		string ScanResultType { get; set; }
		string ScanType { get; set; }
		DateTime RecordedDate { get; set; }
	}

}
