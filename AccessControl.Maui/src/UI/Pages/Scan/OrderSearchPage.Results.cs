/*
 * Shows search results for a barcode passed in through navigation, binding a newly resolved search
 * view model and tying the page lifecycle to it with that barcode. Each result row is built in
 * code as a data template: a tappable stack holding a two-column, three-row grid of labels,
 * followed by a separator. Tapping a row runs the view model's details command with the row's item
 * as its parameter. Styles, spacing and value converters are looked up by key, first in the page's
 * resources and then in the application's, and a missing key throws.
 */
using AccessControl.Maui.UI.Controls;
using AccessControl.Maui.UI.Lifecycle;
using AccessControl.ViewModels.Scan;
using DorvoTia.Scanning;

namespace AccessControl.Maui.UI.Pages.Scan;

[QueryProperty(name: nameof(Barcode), queryId: nameof(Barcode))]
public partial class OrderSearchPage : ContentPage, IQueryAttributable
{
    public OrderSearchPage()
    {
        InitializeComponent();
    }


    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A Barcode entry that is null or not a string stops navigation here with an exception, so
        // the view model is never resolved or bound.
        if (query[key: nameof(Barcode)] is not string barcode)
        {
            throw new ArgumentNullException(nameof(query));
        }

        // A new view model is resolved for each navigation, so returning with another barcode
        // replaces the previous search rather than reusing it.
        var viewModel = AccessControl.Maui.Extensions.ServiceProvider.GetService<OrderSearchViewModel>();
        BindingContext = viewModel;
        // The lambda returns the barcode captured from this query, not the Barcode property, so
        // the lifecycle always sees the value from the current navigation.
        this.AttachLifecycleToViewModel(viewModel, () => barcode);
    }

    public string Barcode { get; set; }

    private SearchBar EntrySearch;

    /// <summary>
    /// Each call builds a new template and creates one new content instance from it, so no row
    /// layout is shared between calls.
    /// </summary>
    private object LoadSearchedBarcodeTemplate() => CreateSearchedBarcodeTemplate().CreateContent();

    private void TapGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
    {
    }

    private DataTemplate CreateSearchedBarcodeTemplate()
    {
        return new DataTemplate(() =>
        {
            var itemLayout = new VerticalStackLayout
            {
                Style = GetResource<Style>("CollectionViewItemWithoutIcon"),
                Padding = new Thickness(0)
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Inside a row the binding context is the result item, so the command is found by
            // walking up to the nearest ancestor whose binding context is an OrderSearchViewModel.
            tapGestureRecognizer.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding(
                    path: "GoToOrderDetailsCommand",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(OrderSearchViewModel))));
            // The "." path passes the whole result item to the command, not a single property of
            // it.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            itemLayout.GestureRecognizers.Add(tapGestureRecognizer);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)
                },
                Padding = GetResource<double>("Space_S"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = GetResource<double>("Space_XS")
            };
            // Like the label colours below, the background converter receives the whole item, so
            // any item property can decide the colour.
            grid.SetBinding(
                VisualElement.BackgroundColorProperty,
                new Binding(".", converter: GetResource<IValueConverter>("BarcodeBackgroundColourConverter")));

            // Column 0 holds left-aligned values and column 1 right-aligned ones, so each row
            // pairs a left detail with a right detail: barcode with primary display, ticket type
            // with secondary display, event name with seat info.
            var barcodeLabel = CreateItemLabel(0, 0, "PrimaryHeaderLabelStyle", "BarcodePrimaryFontColourConverter");
            barcodeLabel.SetBinding(
                Label.TextProperty,
                new Binding(".", converter: GetResource<IValueConverter>("BarcodeToTextConverter")));
            barcodeLabel.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(barcodeLabel);

            var primaryDisplayLabel = CreateItemLabel(0, 1, "PrimaryHeaderLabelStyle", "BarcodePrimaryDarkFontColourConverter");
            primaryDisplayLabel.SetBinding(Label.TextProperty, new Binding("PrimaryDisplay"));
            primaryDisplayLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            // Long primary display text is cut at the end so it stays on its grid row and doesn't
            // push into the barcode column.
            primaryDisplayLabel.LineBreakMode = LineBreakMode.TailTruncation;
            grid.Children.Add(primaryDisplayLabel);

            var ticketTypeLabel = CreateItemLabel(1, 0, "ContentPrimaryLabelStyle", "BarcodeSecondaryFontColourConverter");
            ticketTypeLabel.SetBinding(Label.TextProperty, new Binding("TicketType"));
            ticketTypeLabel.LineBreakMode = LineBreakMode.TailTruncation;
            ticketTypeLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            ticketTypeLabel.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(ticketTypeLabel);

            var secondaryDisplayLabel = CreateItemLabel(1, 1, "ContentPrimaryLabelStyle", "BarcodeSecondaryFontColourConverter");
            secondaryDisplayLabel.SetBinding(Label.TextProperty, new Binding("SecondaryDisplay"));
            secondaryDisplayLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            grid.Children.Add(secondaryDisplayLabel);

            var eventNameLabel = CreateItemLabel(2, 0, "ContentSecondaryLabelStyle", "BarcodeSecondaryFontColourConverter");
            eventNameLabel.SetBinding(Label.TextProperty, new Binding("EventName"));
            eventNameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            grid.Children.Add(eventNameLabel);

            var seatInfoLabel = CreateItemLabel(2, 1, "ContentSecondaryLabelStyle", "BarcodeSecondaryFontColourConverter");
            seatInfoLabel.SetBinding(Label.TextProperty, new Binding("SeatInfo"));
            seatInfoLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            grid.Children.Add(seatInfoLabel);

            itemLayout.Children.Add(grid);
            itemLayout.Children.Add(new ContentSeparator());

            return itemLayout;
        });
    }

    /// <summary>
    /// Row and column must fall inside the three-row, two-column grid of the template. The text
    /// colour comes from the named converter, which receives the whole bound item.
    /// </summary>
    private Label CreateItemLabel(int row, int column, string styleKey, string colourConverterKey)
    {
        var label = new Label
        {
            Style = GetResource<Style>(styleKey)
        };
        Grid.SetRow(label, row);
        Grid.SetColumn(label, column);
        label.SetBinding(
            Label.TextColorProperty,
            new Binding(".", converter: GetResource<IValueConverter>(colourConverterKey)));

        return label;
    }

    /// <summary>
    /// Page resources take precedence over application resources with the same key. The cast must
    /// match the stored type exactly for value types: if "Space_S" were stored as an int, unboxing
    /// it as double would throw InvalidCastException.
    /// </summary>
    private T GetResource<T>(string key)
    {
        if (Resources.TryGetValue(key, out var value)
            || (Application.Current is not null && Application.Current.Resources.TryGetValue(key, out value)))
        {
            return (T)value;
        }

        // Reached when neither dictionary holds the key, or when no application is running and the
        // page lacks it.
        throw new KeyNotFoundException(key);
    }
}
