/*
 * Login page that binds to an injected view model and, during construction, shows the provider's
 * current app version in an environment label; null dependencies throw at once.
 */
using AccessControl.Maui.Infrastructure;
using AccessControl.ViewModels.Auth;

namespace AccessControl.Maui.UI.Pages.Auth;

public partial class LoginPage : ContentPage
{
    private readonly IAppVersionProvider _appVersionProvider;

    public LoginPage(LoginViewModel viewModel, IAppVersionProvider appVersionProvider)
    {
        // Must run first, because it creates the XAML-named elements such as LabelEnvironment that
        // SetEnvironmentLabel writes to.
        InitializeComponent();
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        _appVersionProvider = appVersionProvider ?? throw new ArgumentNullException(nameof(appVersionProvider));

        SetEnvironmentLabel();
    }

    private void SetEnvironmentLabel()
    {
        // Forced visible whatever the XAML sets, so the version string is always shown.
        LabelEnvironment.IsVisible = true;
        LabelEnvironment.Text = _appVersionProvider.GetCurrentAppVersion();
    }
}
