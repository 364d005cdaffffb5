using AccessControl.Maui.Extensions;
using AccessControl.Maui.UI.Controls;
using AccessControl.Maui.UI.Controls.Scanning;
using AccessControl.Maui.UI.Converters;
using AccessControl.Maui.UI.Pages.Base;
using AccessControl.Maui.UI.Pages.Menu;
using AccessControl.ViewModels.Scan;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace AccessControl.Maui.UI.Pages.Scan;

public partial class ScanHistoryPage : ContentPage, IQueryAttributable
{
    private CollectionView cv;

    public ScanHistoryPage()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        Style = GetResource<Style>("FullWidthRootPageStyle");
        Padding = new Thickness(0);
        SetBinding(TitleProperty, Localize("ScanHistory_Title"));
        Resources.Add("ScanResultTypeToColorConverter", new ScanResultTypeToColorConverter());

        var rootGrid = new Grid
        {
            IgnoreSafeArea = true,
        };

        var contentGrid = new Grid
        {
            RowSpacing = 0,
        };
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(40)));
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(40)));
        contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        // Scans in the last hour
        var scansInLastHourLabel = new Label
        {
            Style = GetResource<Style>("ContentSecondaryLabelStyle"),
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(8, 0),
        };
        Grid.SetRow(scansInLastHourLabel, 0);
        scansInLastHourLabel.SetBinding(Label.TextProperty, Localize("ScanHistory_Label_ScansInLastHour"));
        contentGrid.Children.Add(scansInLastHourLabel);

        // Column headers
        var headerGrid = new Grid
        {
            Margin = new Thickness(
                GetResource<double>("Space_SM"),
                GetResource<double>("Space_SM"),
                GetResource<double>("Space_SM"),
                GetResource<double>("Space_XS")),
        };
        Grid.SetRow(headerGrid, 1);
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        var barcodeHeaderLabel = new Label
        {
            Style = GetResource<Style>("SecondaryHeaderLabelStyle"),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
        };
        Grid.SetColumn(barcodeHeaderLabel, 0);
        barcodeHeaderLabel.SetBinding(Label.TextProperty, Localize("ScanHistory_Label_Barcode"));
        headerGrid.Children.Add(barcodeHeaderLabel);

        var actionHeaderLabel = new Label
        {
            Style = GetResource<Style>("SecondaryHeaderLabelStyle"),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
        };
        Grid.SetColumn(actionHeaderLabel, 1);
        actionHeaderLabel.SetBinding(Label.TextProperty, Localize("ScanHistory_Label_Action"));
        headerGrid.Children.Add(actionHeaderLabel);

        contentGrid.Children.Add(headerGrid);

        // Scan list
        var activityContent = new ActivityContentControl
        {
            ControlTemplate = GetResource<ControlTemplate>("ActivityContentControlTemplate"),
        };
        Grid.SetRow(activityContent, 2);
        activityContent.SetBinding(ActivityContentControl.IsLoadingProperty, "InfiniteScrollViewModel.IsLoading");

        var refreshView = new RefreshView();
        refreshView.SetBinding(RefreshView.CommandProperty, "InfiniteScrollViewModel.RefreshCommand");
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, "InfiniteScrollViewModel.IsRefreshing");

        cv = new CollectionView
        {
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical),
        };
        cv.SetBinding(ItemsView.ItemsSourceProperty, "InfiniteScrollViewModel.Items");
        cv.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "InfiniteScrollViewModel.ThresholdReachedCommand");
        cv.SetBinding(ItemsView.RemainingItemsThresholdProperty, "InfiniteScrollViewModel.RemainingItemsThreshold");

        var itemTemplate = new DataTemplate();
        var itemTemplateLoader = new ItemTemplateLoader
        {
            root = this,
            parentValues = new object[] { itemTemplate, cv, refreshView, activityContent, contentGrid, rootGrid, this },
        };
        itemTemplate.LoadTemplate = itemTemplateLoader.LoadDataTemplate;
        cv.ItemTemplate = itemTemplate;

        var noScansLabel = new Label
        {
            Style = GetResource<Style>("ContentPrimaryLabelStyle"),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
        };
        noScansLabel.SetBinding(Label.TextProperty, Localize("ScanHistory_Label_NoScansYet"));
        cv.EmptyView = new ContentView
        {
            Content = noScansLabel,
        };

        refreshView.Content = cv;
        activityContent.Content = refreshView;
        contentGrid.Children.Add(activityContent);

        // Footer with sync status and settings button
        var footerGrid = new Grid();
        Grid.SetRow(footerGrid, 3);
        footerGrid.SetAppThemeColor(
            VisualElement.BackgroundColorProperty,
            GetResource<Color>("Primary"),
            GetResource<Color>("SecondaryDark"));
        footerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        footerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));

        var syncPanel = new SyncPanel();
        Grid.SetColumn(syncPanel, 0);
        syncPanel.SetBinding(BindableObject.BindingContextProperty, "ScanSettings.SyncSettings");
        footerGrid.Children.Add(syncPanel);

        var settingsButton = new Button
        {
            Text = GetResource<string>("IconChevronUp"),
            Style = GetResource<Style>("IconButtonStyle"),
            HorizontalOptions = LayoutOptions.EndAndExpand,
        };
        Grid.SetColumn(settingsButton, 1);
        settingsButton.SetBinding(Button.CommandProperty, "OpenSettingsCommand");
        footerGrid.Children.Add(settingsButton);

        contentGrid.Children.Add(footerGrid);
        rootGrid.Children.Add(contentGrid);

        // Settings bottom sheet
        var bottomSheet = new BottomSheet();
        bottomSheet.SetBinding(BottomSheet.IsOpenProperty, "ScanSettings.IsOpen", BindingMode.TwoWay);

        var settingsPanel = new ScanPageSettingsPanel();
        settingsPanel.SetBinding(BindableObject.BindingContextProperty, "ScanSettings");
        bottomSheet.BottomSheetContent.Add(settingsPanel);

        rootGrid.Children.Add(bottomSheet);

        Content = rootGrid;
    }

    /// <summary>
    /// Every key resolves in the ScanningHub section; ProvideValue gets no service provider.
    /// </summary>
    private static BindingBase Localize(string key) =>
        ((IMarkupExtension<BindingBase>)new LocalizeExtension { Key = key, Section = "ScanningHub" }).ProvideValue(null);

    private static T GetResource<T>(string key)
    {
        // Missing keys are not caught here: value stays null, so a value-type T such as double
        // throws on the cast and a reference type comes back null.
        Application.Current.Resources.TryGetValue(key, out var value);
        return (T)value;
    }
}
