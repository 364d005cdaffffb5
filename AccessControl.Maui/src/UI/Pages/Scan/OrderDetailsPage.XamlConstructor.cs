/*
 * Builds the order details page, with Shell navigation query values EventId and Barcode copied
 * into same-named properties.
 */
using AccessControl.Maui.Extensions;
using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty("EventId", "EventId")]
[QueryProperty("Barcode", "Barcode")]
public partial class OrderDetailsPage : ContentPage
{
	public OrderDetailsPage()
	{
		// Loads the page's XAML, so named elements exist only after this call.
		InitializeComponent();
	}
}
