/*
 * Loads the sync history page's XAML and, when given a view model, binds it and attaches the page
 * lifecycle to it.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;
namespace AccessControl.Maui.UI.Pages.Scan;

public partial class SyncHistoryPage {
    #region Constructors

    public SyncHistoryPage() {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to this() so the XAML loads before binding; a null view model throws.
    /// </summary>
    public SyncHistoryPage(SyncHistoryViewModel viewModel) : this() {
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        this.AttachLifecycleToViewModel(viewModel);
    }

    #endregion
}
