/*
 * Holds a scan configuration and the scan mode for a request. Area, entrance and event details are
 * worked out from the configuration's concrete kind each time they are read.
 */
using AccessControl.Data.Model;
using AccessControl.ViewModels.Models;
using JetBrains.Annotations;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Requests;

public abstract class ScanRequestedBase
{
    private readonly ScanConfiguration _scanConfiguration;

    public ScanRequestedBase([NotNull] ScanConfiguration scanConfiguration,
        ScanMode scanMode = null)
    {
        _scanConfiguration = scanConfiguration ?? throw new ArgumentNullException(nameof(scanConfiguration));
        // An explicit mode wins, and null falls back to the configuration's mode.
        ScanMode = scanMode ?? _scanConfiguration.ScanMode;
    }

    public ScanMode ScanMode { get; }
    /// <summary>
    /// A configuration that does not convert to AreaScanConfiguration yields null for all four area
    /// and entrance values.
    /// </summary>
    public long? AreaId => _scanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration) ?
        areaScanConfiguration.AreaId :
        null;
    public string AreaName => _scanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration) ?
        areaScanConfiguration.AreaName :
        null;
    public long? EntranceId => _scanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration) ?
        areaScanConfiguration.EntranceId :
        null;
    public string EntranceName => _scanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration) ?
        areaScanConfiguration.EntranceName :
        null;
    /// <summary>
    /// An event configuration is checked first, then an area configuration. Any other kind yields
    /// null.
    /// </summary>
    public IReadOnlyCollection<Event> Events =>
        _scanConfiguration.TryConvert<EventScanConfiguration>(out var eventConfiguration) ?
            eventConfiguration.Events :
            _scanConfiguration.TryConvert<AreaScanConfiguration>(out var areaConfiguration) ?
                areaConfiguration.Events :
                null;

    /// <summary>
    /// This delegates to the configuration's IsValid(false), and derived requests can add
    /// conditions on top.
    /// </summary>
    public virtual bool IsValid => _scanConfiguration.IsValid(false);
}
