/*
 * Barcode as the validator reads it; a disabled or invalid barcode is rejected as cancelled.
 */
namespace DorvoTia.Scanning.Models.Abstractions
{
	public interface IBarcode
	{
		public string Code { get; set; }
		public long EventId { get; set; }
		public string TicketTypeId { get; set; }
		public int? MaxScans { get; set; }
		public bool IsEnabled { get; set; }
		public bool IsValid { get; set; }
	}
}
