/*
 * Ties an entrance to one ticket type of one event.
 */
namespace AccessControl.Data.Model;

public class EntranceRestriction
{
    public long Id { get; set; }

    public long EntranceId { get; set; }

    /// <summary>
    /// String key matching TicketType.Id, unlike the long keys beside it.
    /// </summary>
    public string TicketTypeId { get; set; }

    public long EventId { get; set; }

    public virtual Entrance Entrance { get; set; }

    public virtual TicketType TicketType { get; set; }

    public virtual Event Event { get; set; }
}
