/*
 * Plain event summary with auto-properties that, unlike the list rows, raise no change
 * notifications.
 */
namespace AccessControl.ViewModels.DownloadItemSelection.Model;

public class EventHeader
{
    /// <summary>
    /// Null when the event has no area configuration linked.
    /// </summary>
    public long? AreaConfigurationId { get; set; }
    public long EventId { get; set; }
    public string? EventName { get; set; }
    public DateTime? Start { get; set; }
    public ICollection<string>? TicketTypes { get; set; }
}
