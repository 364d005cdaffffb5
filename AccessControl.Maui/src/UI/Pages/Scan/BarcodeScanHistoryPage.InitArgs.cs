/*
 * Packs the page's event id and barcode, which Shell navigation query parameters set through the
 * QueryProperty attributes, into scan-history init arguments.
 */
using AccessControl.Core.UI;
using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(EventId), nameof(EventId))]
[QueryProperty(nameof(Barcode), nameof(Barcode))]
public partial class BarcodeScanHistoryPage : ContentPage
{
    /// <summary>
    /// Reads the properties when called, so the arguments hold query values only after Shell has
    /// applied them.
    /// </summary>
    private BarcodeScanHistoryInitArgs CreateInitArgs() => new BarcodeScanHistoryInitArgs(EventId, Barcode);
}
