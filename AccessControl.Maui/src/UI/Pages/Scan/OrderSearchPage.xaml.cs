/*
 * Builds the order search page in code. It first registers the converters that the result rows
 * look up by key, then stacks the results area, the search bar and the footer in three rows, with
 * a settings bottom sheet on top. Prompts and results swap visibility on ShowResults.
 */
namespace AccessControl.Maui.UI.Pages.Scan;

using System.Collections.Generic;
using Controls;
using Controls.Scanning;
using CommunityToolkit.Mvvm.Input;
using Converters;
using AccessControl.Maui.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using ViewModels.Scan;

public partial class OrderSearchPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Converters go into Resources before any row is realized, because the row template resolves
    /// them by key.
    /// </summary>
    private void InitializeComponent()
    {
        SetBinding(TitleProperty, Localize("OrderDetails", "Label_SearchOrders_Title"));
        Style = GetStaticResource<Style>("FullWidthRootPageStyle");
        Padding = new Thickness(0);

        var inverseBooleanConverter = new InverseBooleanConverter();
        Resources.Add("InverseBooleanConverter", inverseBooleanConverter);

        var backgroundColourConverter = new BarcodeColourConverter();
        backgroundColourConverter.SetAppThemeColor(BarcodeColourConverter.DefaultColourProperty,
            GetStaticResource<Color>("Primary"), GetStaticResource<Color>("SecondaryDark"));
        backgroundColourConverter.SetValue(BarcodeColourConverter.ScannedColourProperty, Colors.Green);
        backgroundColourConverter.SetValue(BarcodeColourConverter.InvalidColourProperty, Colors.Transparent);
        Resources.Add("BarcodeBackgroundColourConverter", backgroundColourConverter);

        var primaryFontColourConverter = new BarcodeColourConverter();
        primaryFontColourConverter.SetAppThemeColor(BarcodeColourConverter.DefaultColourProperty,
            GetStaticResource<Color>("Gray950"), GetStaticResource<Color>("Gray050"));
        primaryFontColourConverter.SetValue(BarcodeColourConverter.ScannedColourProperty, Colors.White);
        primaryFontColourConverter.SetValue(BarcodeColourConverter.InvalidColourProperty, Colors.Red);
        Resources.Add("BarcodePrimaryFontColourConverter", primaryFontColourConverter);

        var primaryDarkFontColourConverter = new BarcodeColourConverter();
        primaryDarkFontColourConverter.SetAppThemeColor(BarcodeColourConverter.DefaultColourProperty,
            GetStaticResource<Color>("Gray950"), GetStaticResource<Color>("Gray050"));
        primaryDarkFontColourConverter.SetValue(BarcodeColourConverter.ScannedColourProperty, Colors.White);
        primaryDarkFontColourConverter.SetAppThemeColor(BarcodeColourConverter.InvalidColourProperty,
            GetStaticResource<Color>("Gray950"), GetStaticResource<Color>("Gray050"));
        Resources.Add("BarcodePrimaryDarkFontColourConverter", primaryDarkFontColourConverter);

        var secondaryFontColourConverter = new BarcodeColourConverter();
        secondaryFontColourConverter.SetAppThemeColor(BarcodeColourConverter.DefaultColourProperty,
            GetStaticResource<Color>("Gray900"), GetStaticResource<Color>("Gray100"));
        secondaryFontColourConverter.SetValue(BarcodeColourConverter.ScannedColourProperty, Colors.White);
        secondaryFontColourConverter.SetAppThemeColor(BarcodeColourConverter.InvalidColourProperty,
            GetStaticResource<Color>("Gray950"), GetStaticResource<Color>("Gray050"));
        Resources.Add("BarcodeSecondaryFontColourConverter", secondaryFontColourConverter);

        Resources.Add("BarcodeToTextConverter", new BarcodeToTextConverter());

        var mainGrid = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(68)),
                new RowDefinition(new GridLength(40)),
            },
        };

        // Prompts shown while there are no results to list
        var messageGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        Grid.SetRow(messageGrid, 0);
        messageGrid.SetBinding(IsVisibleProperty, "ShowResults", converter: inverseBooleanConverter);

        var startTypingLabel = new Label
        {
            Style = GetStaticResource<Style>("ContentPrimaryLabelStyle"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        startTypingLabel.SetBinding(IsVisibleProperty, "NoResults", converter: inverseBooleanConverter);
        startTypingLabel.SetBinding(Label.TextProperty, Localize("OrderDetails", "Label_StartTyping"));
        messageGrid.Children.Add(startTypingLabel);

        var noResultLabel = new Label
        {
            Style = GetStaticResource<Style>("ContentPrimaryLabelStyle"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        noResultLabel.SetBinding(IsVisibleProperty, "NoResults");
        noResultLabel.SetBinding(Label.TextProperty, Localize("OrderDetails", "Label_NoSearchResult"));
        messageGrid.Children.Add(noResultLabel);

        mainGrid.Children.Add(messageGrid);

        // Search results
        var activityContent = new ActivityContentControl
        {
            ControlTemplate = GetStaticResource<ControlTemplate>("ActivityContentControlTemplate"),
        };
        Grid.SetRow(activityContent, 0);
        activityContent.SetBinding(IsVisibleProperty, "ShowResults");
        activityContent.SetBinding(ActivityContentControl.IsLoadingProperty, "InfiniteScrollViewModel.IsLoading");

        var refreshView = new RefreshView();
        refreshView.SetBinding(RefreshView.CommandProperty, "InfiniteScrollViewModel.RefreshCommand");
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, "InfiniteScrollViewModel.IsRefreshing");

        var resultsCollection = new CollectionView
        {
            ItemTemplate = new DataTemplate(LoadSearchedBarcodeTemplate),
        };
        resultsCollection.SetBinding(ItemsView.ItemsSourceProperty, "InfiniteScrollViewModel.Items");
        resultsCollection.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "InfiniteScrollViewModel.ThresholdReachedCommand");
        resultsCollection.SetBinding(ItemsView.RemainingItemsThresholdProperty, "InfiniteScrollViewModel.RemainingItemsThreshold");

        var resultsGrid = new Grid();
        resultsGrid.Children.Add(resultsCollection);
        refreshView.Content = resultsGrid;
        activityContent.Content = refreshView;
        mainGrid.Children.Add(activityContent);

        // Search bar
        var searchPanel = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        Grid.SetRow(searchPanel, 1);
        searchPanel.SetAppThemeColor(BackgroundColorProperty,
            GetStaticResource<Color>("Primary"), GetStaticResource<Color>("SecondaryDark"));

        EntrySearch = new SearchBar
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            IsSpellCheckEnabled = false,
            IsTextPredictionEnabled = false,
            Keyboard = Keyboard.Default,
        };
        EntrySearch.SetBinding(SearchBar.TextProperty, "SearchTerm");
        EntrySearch.SetBinding(SearchBar.PlaceholderProperty, Localize("Shared", "Placeholder_SearchTerm"));
        EntrySearch.SetAppThemeColor(SearchBar.TextColorProperty,
            GetStaticResource<Color>("Black"), GetStaticResource<Color>("White"));
        searchPanel.Children.Add(EntrySearch);
        mainGrid.Children.Add(searchPanel);

        // Footer with sync status and settings
        var footerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(40)),
            },
        };
        Grid.SetRow(footerGrid, 2);
        footerGrid.SetAppThemeColor(BackgroundColorProperty,
            GetStaticResource<Color>("Primary"), GetStaticResource<Color>("SecondaryDark"));

        var syncPanel = new SyncPanel();
        Grid.SetColumn(syncPanel, 0);
        syncPanel.SetBinding(BindingContextProperty, "ScanSettings.SyncSettings");
        footerGrid.Children.Add(syncPanel);

        var settingsButton = new Button
        {
            Text = GetStaticResource<string>("IconChevronUp"),
            Style = GetStaticResource<Style>("IconButtonStyle"),
            HorizontalOptions = LayoutOptions.EndAndExpand,
        };
        Grid.SetColumn(settingsButton, 1);
        settingsButton.SetBinding(Button.CommandProperty, "OpenSettingsCommand");
        footerGrid.Children.Add(settingsButton);

        mainGrid.Children.Add(footerGrid);

        var rootGrid = new Grid();
        rootGrid.Children.Add(mainGrid);

        var bottomSheet = new BottomSheet();
        bottomSheet.SetBinding(BottomSheet.IsOpenProperty, "ScanSettings.IsOpen", BindingMode.TwoWay);

        var settingsPanel = new ScanPageSettingsPanel();
        settingsPanel.SetBinding(BindingContextProperty, "ScanSettings");
        bottomSheet.BottomSheetContent.Add(settingsPanel);
        rootGrid.Children.Add(bottomSheet);

        Content = rootGrid;
    }

    /// <summary>
    /// ProvideValue gets a null service provider, so the LocalizeExtension must not depend on one.
    /// </summary>
    private static BindingBase Localize(string section, string key) =>
        ((IMarkupExtension<BindingBase>)new LocalizeExtension { Key = key, Section = section }).ProvideValue(null);

    private T GetStaticResource<T>(string key)
    {
        // Looks in the page's own resources first, then the application's, so a page-level key
        // shadows an app-wide one of the same name.
        if (Resources.TryGetValue(key, out var value)
            || Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            // A stored value of another type throws InvalidCastException here; a boxed int will
            // not unbox as double.
            return (T)value;
        }

        // A missing key fails at build time of the page instead of leaving a style or colour null.
        throw new KeyNotFoundException($"Static resource '{key}' not found.");
    }
}
