/*
 * Packs the page's EventId and Barcode, in that order, into view model init args.
 */
#nullable enable

using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Pages.Scan;

public partial class OrderDetailsPage : ContentPage
{
    private OrderDetailsViewModelInitArgs CreateInitArgs()
    {
        return new(EventId, Barcode);
    }
}
