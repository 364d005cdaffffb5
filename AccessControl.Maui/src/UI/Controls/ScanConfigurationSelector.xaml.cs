/*
 * Shows the current scan configuration and exposes commands for changing the area, entrance or
 * events. A bindable ScanConfiguration drives the read-only title properties, which are computed
 * by converting it to an area or event configuration. When the bound object is replaced, the view
 * moves its PropertyChanged subscription from the old object to the new one and raises
 * notifications for every derived property. Later changes on the configuration are forwarded as
 * notifications for the matching title only.
 */
using System.ComponentModel;
using System.Windows.Input;
using AccessControl.ViewModels.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AccessControl.Maui.UI.Controls;

public partial class ScanConfigurationSelector : ContentView
{
    /// <summary>
    /// Defaults to null and binds one way; the changed callback keeps the event subscription and
    /// the derived properties in sync with the bound object.
    /// </summary>
    public static readonly BindableProperty ScanConfigurationProperty = BindableProperty.Create(
        nameof(ScanConfiguration),
        typeof(ScanConfiguration),
        typeof(ScanConfigurationSelector),
        null,
        BindingMode.OneWay,
        null,
        OnScanConfigurationChanged);

    public ScanConfiguration? ScanConfiguration
    {
        get => (ScanConfiguration?)GetValue(ScanConfigurationProperty);
        set => SetValue(ScanConfigurationProperty, value);
    }

    public static readonly BindableProperty ChangeAreaCommandProperty = BindableProperty.Create(
        nameof(ChangeAreaCommand),
        typeof(ICommand),
        typeof(NavigationButton));

    public ICommand? ChangeAreaCommand
    {
        get => (ICommand?)GetValue(ChangeAreaCommandProperty);
        set => SetValue(ChangeAreaCommandProperty, value);
    }

    public static readonly BindableProperty ChangeEntranceCommandProperty = BindableProperty.Create(
        nameof(ChangeEntranceCommand),
        typeof(ICommand),
        typeof(NavigationButton));

    public ICommand? ChangeEntranceCommand
    {
        get => (ICommand?)GetValue(ChangeEntranceCommandProperty);
        set => SetValue(ChangeEntranceCommandProperty, value);
    }

    public static readonly BindableProperty ChangeEventsCommandProperty = BindableProperty.Create(
        nameof(ChangeEventsCommand),
        typeof(ICommand),
        typeof(NavigationButton));

    public ICommand? ChangeEventsCommand
    {
        get => (ICommand?)GetValue(ChangeEventsCommandProperty);
        set => SetValue(ChangeEventsCommandProperty, value);
    }

    /// <summary>
    /// False both when no configuration is set and when it cannot convert, because the nullable
    /// result is compared with true.
    /// </summary>
    public bool IsAreaScanningMode => ScanConfiguration?.CanConvert<AreaScanConfiguration>() == true;

    /// <summary>
    /// Null when no configuration is set or it does not convert to an area configuration, for
    /// example when an event configuration is bound.
    /// </summary>
    public string? AreaTitle
        => ScanConfiguration is not null && ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration)
            ? areaScanConfiguration.AreaName
            : null;

    public string? EntranceTitle
        => ScanConfiguration is not null && ScanConfiguration.TryConvert<AreaScanConfiguration>(out var areaScanConfiguration)
            ? areaScanConfiguration.EntranceName
            : null;

    /// <summary>
    /// Same pattern as AreaTitle, but it reads from an event configuration instead.
    /// </summary>
    public string? EventsTitle
        => ScanConfiguration is not null && ScanConfiguration.TryConvert<EventScanConfiguration>(out var eventScanConfiguration)
            ? eventScanConfiguration.EventsTitle
            : null;

    public ScanConfigurationSelector()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The static callback required by BindableProperty.Create; the as casts turn null or
    /// non-ScanConfiguration values into null before forwarding.
    /// </summary>
    private static void OnScanConfigurationChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ScanConfigurationSelector)bindable).OnScanConfigurationChanged(
            oldValue as ScanConfiguration,
            newValue as ScanConfiguration);
    }

    private void OnScanConfigurationChanged(ScanConfiguration? oldValue, ScanConfiguration? newValue)
    {
        // Detaching means changes on a replaced configuration no longer refresh this view's
        // titles.
        if (oldValue is not null)
        {
            oldValue.PropertyChanged -= ScanConfiguration_PropertyChanged;
        }
        if (newValue is not null)
        {
            newValue.PropertyChanged += ScanConfiguration_PropertyChanged;
        }

        // Swapping the object can change every derived value, so all four notifications are raised
        // whichever configuration type arrives.
        OnPropertyChanged(nameof(IsAreaScanningMode));
        OnPropertyChanged(nameof(AreaTitle));
        OnPropertyChanged(nameof(EntranceTitle));
        OnPropertyChanged(nameof(EventsTitle));
    }

    private void ScanConfiguration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Maps configuration property names to this view's titles; any other name is ignored.
        switch (e.PropertyName)
        {
            case nameof(AreaScanConfiguration.AreaName):
                OnPropertyChanged(nameof(AreaTitle));
                break;
            case nameof(AreaScanConfiguration.EntranceName):
                OnPropertyChanged(nameof(EntranceTitle));
                break;
            case nameof(EventScanConfiguration.EventsTitle):
                OnPropertyChanged(nameof(EventsTitle));
                break;
        }
    }
}
