/*
 * An area ties one configuration to its entrances and recorded scans.
 */
using System.Collections.Generic;

namespace AccessControl.Data.Model;

public class Area
{
    public long Id { get; set; }

    /// <summary>
    /// Defaults to empty, so a new Area never starts with a null name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    public long AreaConfigurationId { get; set; }

    public virtual AreaConfiguration AreaConfiguration { get; set; }

    public virtual ICollection<Entrance> Entrances { get; set; }

    public virtual ICollection<Scan> Scans { get; set; }
}
