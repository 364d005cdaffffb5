/*
 * Registers six bindable properties on the shell, each with a two-way default binding mode so
 * bound view models can both read and write them. The four boolean flags other than
 * ShowReportsPage default to false, ShowReportsPage defaults to true and PageTitle starts as an
 * empty string.
 */
namespace AccessControl.Maui;

public partial class AppShell : Shell
{
    /// <summary>
    /// The presenter sets this to true on EventConfigurationChanged when DownloadedEventCount is
    /// above zero.
    /// </summary>
    public static readonly BindableProperty DownloadDependentPagesProperty = BindableProperty.Create(
        nameof(DownloadDependentPages),
        typeof(bool),
        typeof(AppShell),
        false, BindingMode.TwoWay);

    public static readonly BindableProperty EventDependentPagesProperty = BindableProperty.Create(
        nameof(EventDependentPages),
        typeof(bool),
        typeof(AppShell),
        false, BindingMode.TwoWay);

    public static readonly BindableProperty ShowSettingsPageProperty = BindableProperty.Create(
        nameof(ShowSettingsPage),
        typeof(bool),
        typeof(AppShell),
        false, BindingMode.TwoWay);

    /// <summary>
    /// Unlike every other flag here, this one starts true.
    /// </summary>
    public static readonly BindableProperty ShowReportsPageProperty = BindableProperty.Create(
        nameof(ShowReportsPage),
        typeof(bool),
        typeof(AppShell),
        true, BindingMode.TwoWay);

    public static readonly BindableProperty PageTitleProperty = BindableProperty.Create(
        nameof(PageTitle),
        typeof(string),
        typeof(AppShell),
        string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// The presenter sets this on AppLocked and clears it on AppUnlocked.
    /// </summary>
    public static readonly BindableProperty ScanModeLockedProperty = BindableProperty.Create(
        nameof(ScanModeLocked),
        typeof(bool),
        typeof(AppShell),
        false, BindingMode.TwoWay);
}
