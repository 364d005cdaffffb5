/*
 * Code-behind for the device settings page. It binds the injected MyDeviceViewModel, ties the page
 * lifecycle to it and shows the app version. Each button click handler reads the chosen value from
 * the button's ClassId, passes it to the view model, then asks the sibling buttons' handlers to
 * re-map Background so that selected and unselected looks update. A language passed as a
 * navigation query parameter goes to the view model, and then all translated bindings are
 * invalidated.
 */
namespace AccessControl.Maui.UI.Pages.MyDevice;

using Data.Model;
using AccessControl.Maui.Extensions;
using ServiceProvider = AccessControl.Maui.Extensions.ServiceProvider;
using Infrastructure;
using Lifecycle;
using ViewModels.MyDevice;

[QueryProperty(nameof(SelectedLanguage), nameof(SelectedLanguage))]
public partial class MyDevicePage : ContentPage
{
    private readonly IAppVersionProvider _appVersionProvider;

    public MyDevicePage(MyDeviceViewModel viewModel, IAppVersionProvider appVersionProvider)
    {
        if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));

        _appVersionProvider = appVersionProvider ?? throw new ArgumentNullException(nameof(appVersionProvider));

        // InitializeComponent must run first, because it creates VersionLabel, which
        // SetVersionLabel writes to.
        InitializeComponent();
        BindingContext = viewModel;
        this.AttachLifecycleToViewModel(viewModel);

        SetVersionLabel();
    }

    /// <summary>
    /// Set by Shell navigation through the QueryProperty attribute. If BindingContext is not a
    /// MyDeviceViewModel, the value is ignored.
    /// </summary>
    public Language SelectedLanguage
    {
        set
        {
            var bindingContext = BindingContext as MyDeviceViewModel;
            if (bindingContext != null)
            {
                bindingContext.SetLanguage(value);
                RefreshAllTranslatedControl();
            }
        }
    }

    private void RefreshAllTranslatedControl()
    {
        // Invalidate runs after SetLanguage so that translated bindings pick up the new language.
        var translationBinder = ServiceProvider.GetService<TranslationBinder>();
        if (translationBinder == null)
        {
            throw new Exception(nameof(translationBinder));
        }
        translationBinder.Invalidate();
    }

    void SelectApplicationThemeEventHandler(object sender, EventArgs e)
    {
        if (BindingContext is MyDeviceViewModel viewModel)
        {
            var selectedButton = (Button)sender;

            // ClassId must be an ApplicationTheme member name, or Enum.Parse throws.
            var selectedApplicationTheme =
                (ApplicationTheme)Enum.Parse(typeof(ApplicationTheme), selectedButton.ClassId);

            viewModel.SelectedApplicationTheme = selectedApplicationTheme;
            viewModel.SetApplicationTheme(selectedApplicationTheme);

            // The parent must be an IBindableLayout whose children are all Buttons, or the casts
            // throw.
            var buttons =
                ((IBindableLayout)selectedButton.Parent).Children.Cast<Button>();

            var remoteSyncRateButtons =
                ((IBindableLayout)selectedButton.FindByName("RemoteSyncRateGrid")).Children.Cast<Button>();

            selectedButton?.Handler?.UpdateValue("Background");

            // The sync rate buttons also get refreshed, except the one for the current rate. For
            // example, with a rate of 15, the button with ClassId "15" is skipped.
            var selectedRemoteSyncRate = ((MyDeviceViewModel)BindingContext).SelectedRemoteSyncRate.ToString();

            ApplyStyles(buttons.Where(b => b.Id != selectedButton.Id));
            ApplyStyles(remoteSyncRateButtons.Where(b => b.ClassId != selectedRemoteSyncRate));
        }
    }

    void SelectedRemoteSyncRateEventHandler(object sender, EventArgs e)
    {
        if (BindingContext is MyDeviceViewModel viewModel)
        {
            var selectedButton = (Button)sender;
            // ClassId holds the rate as digits, so "30" becomes 30.
            var selectedRemoteSyncRate = Convert.ToInt32(selectedButton.ClassId);

            viewModel.SelectedRemoteSyncRate = selectedRemoteSyncRate;

            var buttons =
                ((IBindableLayout)selectedButton.Parent).Children.Cast<Button>();

            selectedButton?.Handler?.UpdateValue("Background");

            ApplyStyles(buttons.Where(b => b.Id != selectedButton.Id));
        }
    }

    void SelectedEventConfigurationSyncRateEventHandler(object sender, EventArgs e)
    {
        if (BindingContext is MyDeviceViewModel viewModel)
        {
            var selectedButton = (Button)sender;
            var selectedEventConfigurationSyncRate = Convert.ToInt32(selectedButton.ClassId);

            viewModel.SelectedEventConfigurationSyncRate = selectedEventConfigurationSyncRate;

            var buttons =
                ((IBindableLayout)selectedButton.Parent).Children.Cast<Button>();

            selectedButton?.Handler?.UpdateValue("Background");

            ApplyStyles(buttons.Where(b => b.Id != selectedButton.Id));
        }
    }

    /// <summary>
    /// Buttons with no handler yet are skipped.
    /// </summary>
    private static void ApplyStyles(IEnumerable<Button> buttons)
    {
        foreach (var button in buttons)
        {
            button?.Handler?.UpdateValue("Background");
        }
    }

    void SetVersionLabel()
    {
        VersionLabel.Text = _appVersionProvider.GetCurrentAppVersion();
    }
}
