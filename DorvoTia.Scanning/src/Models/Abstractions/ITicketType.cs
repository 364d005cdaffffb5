/*
 * Ticket type settings; a ticket type can switch off pass-out and re-entry, and when it is missing
 * during validation both count as enabled.
 */
namespace DorvoTia.Scanning.Models.Abstractions
{
	public interface ITicketType
	{
		public string Id { get; set; }
		public long EventId { get; set; }
		public string Narrative { get; set; }
		public string? Source { get; set; }
		public string FaceValue { get; set; }
		public bool IsImported { get; set; }
		public bool PassOutEnabled { get; set; }
		public bool ReentryEnabled { get; set; }
	}
}
