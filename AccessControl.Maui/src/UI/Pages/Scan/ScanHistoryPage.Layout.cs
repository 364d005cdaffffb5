/*
 * Builds the scan history page in code: a caption, column headers, an infinite-scroll list inside
 * a refresh view and a loading indicator, a footer with sync status and a settings button, and a
 * settings bottom sheet. Every binding is a path string resolved against the page's binding
 * context, which must expose InfiniteScrollViewModel, ScanSettings and OpenSettingsCommand. List
 * rows are built on demand by ItemTemplateLoader, which reads a converter that the page registers
 * in its own resources.
 */
using AccessControl.Maui.Extensions;
using AccessControl.Maui.UI.Controls;
using AccessControl.Maui.UI.Controls.Scanning;
using AccessControl.Maui.UI.Converters;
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

    /// <summary>
    /// The result colour converter is added to the page resources before the item template is
    /// assigned, because each row looks it up there by key.
    /// </summary>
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
    /// Localized bindings use the ScanningHub section, and ProvideValue is given no service
    /// provider.
    /// </summary>
    private static BindingBase Localize(string key) =>
        ((IMarkupExtension<BindingBase>)new LocalizeExtension { Key = key, Section = "ScanningHub" }).ProvideValue(null);

    private static T GetResource<T>(string key)
    {
        // The result of TryGetValue is ignored, so a missing key leaves value null: reference
        // types come back null, and value types such as double throw on the cast.
        Application.Current.Resources.TryGetValue(key, out var value);
        return (T)value;
    }

    /// <summary>
    /// One row of the history: the scan's result colour, barcode, time, action, area, entrance and
    /// device, with a button to the barcode's own history when the scan has an event.
    /// </summary>
    private sealed class ItemTemplateLoader
    {
        internal object[] parentValues;
        internal ScanHistoryPage root;

        /// <summary>
        /// Runs once per realized row and returns a new tree. The grid has four columns and two
        /// rows: the button in column 0 spans both rows, barcode and time sit in columns 1 and 2,
        /// action and device sit in column 3, and area with entrance sits in column 1 of row 2.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 6,
                Padding = GetResource<double>("Space_S"),
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto), new ColumnDefinition(60), new ColumnDefinition(GridLength.Star) },
                RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star) },
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ScanResult", converter: (IValueConverter)root.Resources["ScanResultTypeToColorConverter"]));

            var historyButton = new Button { Text = GetResource<string>("IconClockRotateLeft"), Style = GetResource<Style>("IconButtonStyle"), TextColor = Colors.White };
            historyButton.SetBinding(VisualElement.IsVisibleProperty, "HasEvent");
            // The row's binding context is the scan item, so the command is taken from the nearest
            // ancestor ScanHistoryViewModel and receives BarcodeId as its parameter.
            historyButton.SetBinding(Button.CommandProperty, new Binding("GoToBarcodeScanHistoryCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ScanHistoryViewModel))));
            historyButton.SetBinding(Button.CommandParameterProperty, "BarcodeId");
            grid.Add(historyButton, 0, 0);
            Grid.SetRowSpan(historyButton, 2);

            grid.Add(Row("Barcode", "ContentPrimaryLabelStyle"), 1, 0);
            // The colon is escaped so the time shows as, for example, 14:05.
            grid.Add(Row("ScanDate", "ContentPrimaryLabelStyle", "{0:HH\\:mm}"), 2, 0);
            grid.Add(Row("ActionText", "CaptionPrimaryLabelStyle"), 3, 0);
            var place = new HorizontalStackLayout { Spacing = 4, Children = { Row("Area", "CaptionPrimaryLabelStyle"), Row("Entrance", "CaptionSecondaryLabelStyle") } };
            grid.Add(place, 1, 1);
            grid.Add(Row("Device", "CaptionPrimaryLabelStyle"), 3, 1);

            return new VerticalStackLayout { grid, new ContentSeparator() };
        }

        private static Label Row(string path, string styleKey, string stringFormat = null)
        {
            // White text keeps labels readable on the result-coloured row background.
            var label = new Label { Style = GetResource<Style>(styleKey), VerticalOptions = LayoutOptions.Center, TextColor = Colors.White };
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }
    }
}
