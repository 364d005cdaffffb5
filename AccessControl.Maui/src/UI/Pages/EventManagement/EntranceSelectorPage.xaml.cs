/*
 * Page that takes an area id and an entrance id from navigation query parameters and passes them
 * to its view model as init arguments when the attached lifecycle asks for them.
 */
using AccessControl.Maui.Extensions;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.EventManagement;

namespace AccessControl.Maui.UI.Pages.EventManagement;

[QueryProperty(nameof(AreaId), nameof(AreaId))]
[QueryProperty(nameof(EntranceId), nameof(EntranceId))]
public partial class EntranceSelectorPage
{
    public long AreaId { get; set; }

    public long EntranceId { get; set; }

    public EntranceSelectorPage() { InitializeComponent(); }

    public EntranceSelectorPage(EntranceSelectorViewModel viewModel) : this()
    {
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        // The lambda reads AreaId and EntranceId when invoked, not at construction; an EntranceId
        // of zero or below becomes null.
        this.AttachLifecycleToViewModel(viewModel, () => new EntranceSelectorViewModelInitArgs(AreaId, EntranceId > 0 ? EntranceId : null));
    }
}
