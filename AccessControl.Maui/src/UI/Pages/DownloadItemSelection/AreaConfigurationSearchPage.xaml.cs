/*
 * Builds the area configuration search page in code and binds it to its view model: a promoter
 * picker and search bar, a total count, an incrementally loading result list that swaps with a
 * no-result panel on HasNoEvents, and an add-to-download button. Shell passes the chosen promoter
 * back through the SelectedPromoter query property.
 */
using AccessControl.Maui.Extensions;
using AccessControl.Maui.UI.Converters;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using Microsoft.Maui.Controls.Xaml;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty(nameof(AreaConfigurationSearchViewModel.SelectedPromoter), nameof(AreaConfigurationSearchViewModel.SelectedPromoter))]
public partial class AreaConfigurationSearchPage : ContentPage
{
    public AreaConfigurationSearchPage(AreaConfigurationSearchViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        this.AttachLifecycleToViewModel(viewModel);
    }

    /// <summary>
    /// Set by Shell navigation when a promoter is chosen on the promoter page.
    /// </summary>
    public PromoterSearchResultItemViewModel SelectedPromoter
    {
        set
        {
            if (BindingContext is AreaConfigurationSearchViewModel viewModel)
            {
                // Only forwarded when the binding context is the expected view model; otherwise
                // the value is dropped.
                viewModel.SetPromoter(value);
            }
        }
    }

    /// <summary>
    /// The DataTemplate calls this factory once for each item container it creates.
    /// </summary>
    private object LoadAreaConfigurationItemTemplate() => new AreaConfigurationItemTemplate().LoadDataTemplate();

    private void InitializeComponent()
    {
        NavigationPage.SetHasNavigationBar(this, true);
        Shell.SetNavBarIsVisible(this, true);
        SetBinding(TitleProperty, Localize("AreaConfigurationSearch", "Page_Title"));
        Style = (Style)GetResource("FullWidthRootPageStyle");

        var backButtonBehavior = new BackButtonBehavior();
        backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "GoBackCommand");
        backButtonBehavior.IsEnabled = true;
        Shell.SetBackButtonBehavior(this, backButtonBehavior);

        Resources.Add("EventVenueAndDateConverter", new EventVenueAndDateConverter());
        Resources.Add("InverseBooleanConverter", new InverseBooleanConverter());

        var accentDatePickerStyle = new Style(typeof(DatePicker));
        accentDatePickerStyle.Setters.Add(new Setter { Property = DatePicker.TextColorProperty, Value = GetResource("Tertiary") });
        accentDatePickerStyle.Setters.Add(new Setter { Property = DatePicker.FontFamilyProperty, Value = GetResource("FontRobotoRegular") });
        accentDatePickerStyle.Setters.Add(new Setter { Property = DatePicker.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Body, typeof(Setter)) });
        Resources.Add("AccentDatePicketStyle", accentDatePickerStyle);

        var rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(),
                new RowDefinition(GridLength.Auto)
            }
        };

        var headerBorder = new Border();
        Grid.SetRow(headerBorder, 0);
        headerBorder.Style = (Style)GetResource("PrimaryContentBorderStyle");
        headerBorder.Margin = new Thickness(
            (double)GetResource("Space_S"),
            0d,
            (double)GetResource("Space_S"),
            (double)GetResource("Space_SM"));

        var headerStack = new StackLayout
        {
            Padding = new Thickness(
                (double)GetResource("Space_S"),
                (double)GetResource("Space_S"),
                (double)GetResource("Space_S"),
                0d)
        };

        var promoterGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(140d)),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var promoterLabel = new Label();
        Grid.SetColumn(promoterLabel, 0);
        promoterLabel.SetBinding(Label.TextProperty, Localize("AreaConfigurationSearch", "Label_Promoter"));
        promoterLabel.Style = (Style)GetResource("ContentPrimaryLabelStyle");
        promoterGrid.Children.Add(promoterLabel);

        var selectedPromoterLabel = new Label();
        Grid.SetColumn(selectedPromoterLabel, 1);
        selectedPromoterLabel.SetBinding(Label.TextProperty, "SelectedPromoter.Name");
        selectedPromoterLabel.Style = (Style)GetResource("ActionLabelStyle");
        selectedPromoterLabel.FontFamily = (string)GetResource("FontRobotoMedium");
        selectedPromoterLabel.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
        selectedPromoterLabel.LineBreakMode = LineBreakMode.TailTruncation;
        selectedPromoterLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
        selectedPromoterLabel.HorizontalTextAlignment = TextAlignment.End;
        var selectPromoterGesture = new TapGestureRecognizer();
        selectPromoterGesture.SetBinding(TapGestureRecognizer.CommandProperty, "SelectPromoterCommand");
        selectedPromoterLabel.GestureRecognizers.Add(selectPromoterGesture);
        promoterGrid.Children.Add(selectedPromoterLabel);

        headerStack.Children.Add(promoterGrid);

        var searchBar = new SearchBar();
        searchBar.SetBinding(SearchBar.TextProperty, "SearchTerm");
        searchBar.SetBinding(SearchBar.PlaceholderProperty, Localize("Shared", "Placeholder_SearchTerm"));
        headerStack.Children.Add(searchBar);

        headerBorder.Content = headerStack;
        rootGrid.Children.Add(headerBorder);

        var totalStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.Start,
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness((double)GetResource("Space_SM"), 0d, 0d, 0d)
        };
        Grid.SetRow(totalStack, 1);

        var totalLabel = new Label();
        totalLabel.SetBinding(Label.TextProperty, Localize("AreaConfigurationSearch", "Label_Total"));
        totalLabel.HorizontalOptions = LayoutOptions.Start;
        totalLabel.Style = (Style)GetResource("CaptionSecondaryLabelStyle");
        totalStack.Children.Add(totalLabel);

        var totalCountLabel = new Label();
        totalCountLabel.SetBinding(Label.TextProperty, "AreaConfigurations.Total");
        totalCountLabel.HorizontalOptions = LayoutOptions.Start;
        totalCountLabel.Style = (Style)GetResource("CaptionSecondaryLabelStyle");
        totalStack.Children.Add(totalCountLabel);

        rootGrid.Children.Add(totalStack);

        var areaConfigurationsView = new CollectionView();
        Grid.SetRow(areaConfigurationsView, 2);
        areaConfigurationsView.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("HasNoEvents", converter: (IValueConverter)GetResource("InverseBooleanConverter")));
        areaConfigurationsView.SetBinding(ItemsView.ItemsSourceProperty, "AreaConfigurations");
        areaConfigurationsView.SelectionMode = SelectionMode.Single;
        areaConfigurationsView.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedAreaConfiguration");
        areaConfigurationsView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "AreaConfigurations.LoadMoreItemsCommand");
        areaConfigurationsView.SetBinding(ItemsView.RemainingItemsThresholdProperty, "AreaConfigurations.LoadMoreItemsTreshold");
        areaConfigurationsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        areaConfigurationsView.ItemTemplate = new DataTemplate(LoadAreaConfigurationItemTemplate);
        rootGrid.Children.Add(areaConfigurationsView);

        var noResultStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(noResultStack, 2);
        noResultStack.SetBinding(VisualElement.IsVisibleProperty, "HasNoEvents");

        var noResultHeaderLabel = new Label();
        noResultHeaderLabel.SetBinding(Label.TextProperty, Localize("Shared", "Label_NoSearchResult_Line1"));
        noResultHeaderLabel.Style = (Style)GetResource("ContentHeaderLabelStyle");
        noResultHeaderLabel.HorizontalOptions = LayoutOptions.Fill;
        noResultHeaderLabel.HorizontalTextAlignment = TextAlignment.Center;
        noResultStack.Children.Add(noResultHeaderLabel);

        var noResultHintLabel = new Label();
        noResultHintLabel.Style = (Style)GetResource("ContentPrimaryLabelStyle");
        noResultHintLabel.SetBinding(Label.TextProperty, Localize("Shared", "Label_NoSearchResult_Line2"));
        noResultHintLabel.FontAttributes = FontAttributes.Italic;
        noResultHintLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        noResultHintLabel.HorizontalOptions = LayoutOptions.Fill;
        noResultHintLabel.HorizontalTextAlignment = TextAlignment.Center;
        noResultStack.Children.Add(noResultHintLabel);

        rootGrid.Children.Add(noResultStack);

        var addToDownloadButton = new Button();
        Grid.SetRow(addToDownloadButton, 3);
        addToDownloadButton.Margin = new Thickness(12d);
        addToDownloadButton.SetBinding(Button.TextProperty, Localize("AreaConfigurationSearch", "Add_To_Download"));
        addToDownloadButton.Style = (Style)GetResource("AccentButtonStyle");
        addToDownloadButton.SetBinding(Button.CommandProperty, "FinalizeSelectionCommand");
        rootGrid.Children.Add(addToDownloadButton);

        Content = rootGrid;
    }

    private static BindingBase Localize(string section, string key) =>
        ((IMarkupExtension<BindingBase>)new LocalizeExtension { Key = key, Section = section }).ProvideValue(null);

    /// <summary>
    /// Page resources are checked first, so converters added earlier in InitializeComponent are
    /// found before the application dictionary is consulted.
    /// </summary>
    private object GetResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key];
}
