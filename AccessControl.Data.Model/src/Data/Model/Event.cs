using DorvoTia.Scanning.Models.Abstractions;

namespace AccessControl.Data.Model;

public class Event : IEvent
{
    /// <summary>
    /// The server's show code.
    /// </summary>
    public long Id { get; set; }

    public string Name { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    /// <summary>
    /// DoorsOpen holds a time of day only. The date has to come from elsewhere, such as StartDate.
    /// </summary>
    public TimeOnly DoorsOpen { get; set; }

    public string Currency { get; set; }

    public string? PromoterName { get; set; }

    public string? VenueName { get; set; }

    public string? VenueTown { get; set; }

    public int? VenueNumber { get; set; }

    public bool PassOutEnabled { get; set; }

    /// <summary>
    /// VenueTimeZone is optional. StartDate and EndDate store no zone of their own.
    /// </summary>
    public string? VenueTimeZone { get; set; }

    public virtual ICollection<TicketType> TicketTypes { get; set; }

    public virtual ICollection<EntranceRestriction> EntranceRestrictions { get; set; }
}
