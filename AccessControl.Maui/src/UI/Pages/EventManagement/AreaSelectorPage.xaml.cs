/*
 * Page for choosing an area that takes an optional area id from the navigation query "AreaId" and
 * passes it to its view model through lifecycle init args.
 */
namespace AccessControl.Maui.UI.Pages.EventManagement;

using ViewModels.EventManagement;
using UI.Lifecycle;

[ QueryProperty(nameof(AreaId), "AreaId")]
public partial class AreaSelectorPage : ContentPage
{
	public long AreaId { get; set; }

    public AreaSelectorPage()
    {
		InitializeComponent();
	}

    public AreaSelectorPage(AreaSelectorViewModel viewModel) : this()
    {
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
		// Any AreaId of zero or below is passed as null; the factory reads AreaId each time it
		// runs, not when the page is constructed.
		this.AttachLifecycleToViewModel(viewModel, () => new AreaSelectorViewModelInitArgs(AreaId > 0 ? AreaId : null));
    }    
}
