/*
 * Named grouping of events and areas, with its last modification time in Unix seconds.
 */
namespace AccessControl.Data.Model;

public class AreaConfiguration
{
    public long Id { get; set; }

    public string? Name { get; set; }

    public long LastModifiedUnixTimeSeconds { get; set; }

    public virtual ICollection<Event> Events { get; set; }

    public virtual ICollection<Area> Areas { get; set; }
}
