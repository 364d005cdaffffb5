/*
 * Event details such as dates, venue and currency; ScanValidator reads only PassOutEnabled, and a
 * missing event counts as pass-out disabled.
 */
using System;

namespace DorvoTia.Scanning.Models.Abstractions
{
	public interface IEvent
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public TimeOnly DoorsOpen { get; set; }
		public string Currency { get; set; }
		public string? PromoterName { get; set; }
		public string? VenueName { get; set; }
		public string? VenueTown { get; set; }
		public int? VenueNumber { get; set; }
		public bool PassOutEnabled { get; set; }
	}
}
