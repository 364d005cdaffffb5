/*
 * An entrance within one area, with its ticket restrictions and scans.
 */
using System.Collections.Generic;

namespace AccessControl.Data.Model;

public class Entrance
{
    public long Id { get; set; }

    public long AreaId { get; set; }

    /// <summary>
    /// required makes every object initializer set Name.
    /// </summary>
    public required string Name { get; set; }

    public virtual Area Area { get; set; }

    public List<EntranceRestriction> Restrictions { get; set; }

    public virtual ICollection<Scan> Scans { get; set; }
}
