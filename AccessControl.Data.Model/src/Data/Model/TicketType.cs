/*
 * Ticket type of one event, implementing ITicketType, with import, pass-out and reentry flags and
 * the entrance restrictions that reference it.
 */
using DorvoTia.Scanning.Models.Abstractions;

namespace AccessControl.Data.Model;

public class TicketType : ITicketType
{
    /// <summary>
    /// String key, referenced by EntranceRestriction.TicketTypeId.
    /// </summary>
    public string Id { get; set; }

    public long EventId { get; set; }

    public string Narrative { get; set; }

    public string Source { get; set; }

    public string FaceValue { get; set; }

    public bool IsImported { get; set; }

    public bool PassOutEnabled { get; set; }

    public bool ReentryEnabled { get; set; }

    public virtual Event Event { get; set; }

    public virtual ICollection<EntranceRestriction> EntranceRestrictions { get; set; }
}
