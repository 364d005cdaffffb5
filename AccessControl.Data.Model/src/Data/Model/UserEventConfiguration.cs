/*
 * Ticket type ids chosen for one event.
 */
namespace AccessControl.Data.Model;

public class UserEventConfiguration
{
    public int Id { get; set; }

    public long EventId { get; set; }

    public List<string> TicketTypeIds { get; set; }
}
