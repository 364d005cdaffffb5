/*
 * In-memory description of an event, as passed to IEventInfoProvider; its string fields start
 * empty rather than null.
 */
namespace AccessControl.Core.Models;

public class EventInfo
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public TimeOnly DoorsOpen { get; set; }
    public string PromoterName { get; set; } = string.Empty;
    public string VenueName { get; set; } = string.Empty;
    public string VenueTown { get; set; } = string.Empty;
    public int? VenueNumber { get; set; }
    public bool Downloaded { get; set; }
}
