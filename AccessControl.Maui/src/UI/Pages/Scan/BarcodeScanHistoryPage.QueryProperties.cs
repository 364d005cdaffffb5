/*
 * Shell navigation fills Barcode and EventId from matching query parameters on this scan history
 * page.
 */
using AccessControl.ViewModels.Scan;
using Microsoft.Extensions.Localization;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(nameof(Barcode), "Barcode")]
[QueryProperty(nameof(EventId), "EventId")]
public partial class BarcodeScanHistoryPage
{
    public string Barcode { get; set; }
    public int EventId { get; set; }

    public BarcodeScanHistoryPage()
    {
        // Runs before Shell assigns the query properties.
        InitializeComponent();
    }
}
