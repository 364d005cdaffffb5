/*
 * Constructs the lock page by loading its markup, binding the required view model, then passing
 * that model to AttachLifecycleToViewModel.
 */
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Pages.Scan
{
    public partial class LockPage
    {
        public LockPage(LockViewModel viewModel)
        {
            InitializeComponent();
            
            // A null view model throws here, before AttachLifecycleToViewModel runs.
            this.BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            this.AttachLifecycleToViewModel(viewModel);
        }
    }
}
