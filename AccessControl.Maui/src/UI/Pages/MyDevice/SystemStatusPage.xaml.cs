/*
 * Binds the page to its system status view model and ties the page lifecycle to it. On each
 * appearance it shows a login button and hides the Shell navigation bar when no user is logged in.
 * After navigation it checks location permission.
 */
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.MyDevice;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Abstractions;

namespace AccessControl.Maui.UI.Pages.MyDevice;

public partial class SystemStatusPage : ContentPage
{
   
    private IAuthContext _authContext;
    public SystemStatusPage(SystemStatusViewModel viewModel, IAuthContext authContext)
    {
        InitializeComponent();
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        _authContext = authContext ?? throw new ArgumentNullException(nameof(authContext));
        //Lifecycle
        this.AttachLifecycleToViewModel(viewModel);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Re-evaluated on every appearance, so a login or logout made elsewhere shows when the
        // user returns.
        btnGoToLoginPage.IsVisible = !_authContext.IsLoggedIn;
        // Keeps the nav bar and the login button exclusive: a logged-out user sees the button and
        // no nav bar.
        Shell.SetNavBarIsVisible(this, !btnGoToLoginPage.IsVisible);
    }

    /// <summary>
    /// A permission request follows only when the location-when-in-use status is anything other
    /// than Granted.
    /// </summary>
    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
      
        //check for location permission
        if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
        {
            //Request permission
            var res = Permissions.RequestAsync<Permissions.LocationWhenInUse>().ConfigureAwait(false);
        }

    }
}
