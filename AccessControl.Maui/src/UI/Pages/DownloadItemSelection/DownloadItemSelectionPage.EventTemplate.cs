/*
 * Builds the per-item template for the event list on the download selection page and exposes the
 * page's view model. The page takes its view model through the constructor and sets it as the
 * binding context, which the ItemViewModel property then reads back.
 * CreateEventSelectionItemTemplate returns a DataTemplate whose factory builds a fresh item view
 * each time it runs; every binding inside is resolved against that item's
 * EventSelectionItemViewModel. Styles, icon glyphs and colors for the template come from
 * FindResource, which checks the page's resources before the application's.
 */
namespace AccessControl.Maui.UI.Pages.DownloadItemSelection
{
    using AccessControl.Maui.UI.Controls;
    using AccessControl.ViewModels.DownloadItemSelection;
    using AccessControl.ViewModels.DownloadItemSelection.ListItems;
    using Microsoft.Extensions.Logging;

    public partial class DownloadItemSelectionPage : ContentPage
    {
        /// <summary>
        /// Re-read on every access; throws NotSupportedException when the binding context is null
        /// or of any other type.
        /// </summary>
        private DownloadItemSelectionViewModel ItemViewModel => BindingContext as DownloadItemSelectionViewModel ?? throw new NotSupportedException($"{nameof(BindingContext)} is not {nameof(DownloadItemSelectionViewModel)}");

        public DownloadItemSelectionPage(DownloadItemSelectionViewModel itemViewModel, ILogger logger)
        {
            InitializeComponent();
            // Setting the binding context here, after InitializeComponent, is what makes
            // ItemViewModel valid from then on.
            BindingContext = itemViewModel;
        }

        private DataTemplate CreateEventSelectionItemTemplate()
        {
            // The factory runs for each item view the list creates, so no control is shared
            // between items.
            return new DataTemplate(() =>
            {
                var itemLayout = new VerticalStackLayout
                {
                    Style = (Style?)FindResource("CollectionViewItemWithoutIcon"),
                };

                // The grid has three columns: a fixed 40 for the details button, a star column for
                // the text, and a fixed 80 for the actions. Its four equal rows stack the four
                // text labels.
                var itemGrid = new Grid
                {
                    Style = (Style?)FindResource("CollectionViewItemGrid"),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(new GridLength(40)),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(new GridLength(80)),
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star),
                    },
                };

                // Casts of looked-up resources yield null when the key is missing, leaving the
                // default style or empty text, but throw if the key holds another type.
                var detailsButton = new Button
                {
                    Text = (string?)FindResource("IconInfoCircle"),
                    Style = (Style?)FindResource("IconButtonStyle"),
                };
                detailsButton.SetBinding(Button.CommandProperty, nameof(EventSelectionItemViewModel.OpenEventDetails));
                itemGrid.Add(detailsButton, 0, 0);
                // Spanning all four rows keeps the button beside the whole text block instead of
                // the first row only.
                Grid.SetRowSpan(detailsButton, 4);

                var eventNameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = (Style?)FindResource("SecondaryHeaderLabelStyle"),
                };
                eventNameLabel.SetBinding(Label.TextProperty, nameof(EventSelectionItemViewModel.EventName));
                itemGrid.Add(eventNameLabel, 1, 0);

                var dateSpan = new Span();
                // Both spans bind the same Date. "m" is the month-day pattern and " {0:t}" adds
                // the short time after a space, so under en-US a date of 5 March at 14:30 reads
                // "March 5 2:30 PM".
                dateSpan.SetBinding(Span.TextProperty, new Binding(nameof(EventSelectionItemViewModel.Date), stringFormat: "{0:m}"));
                var timeSpan = new Span();
                timeSpan.SetBinding(Span.TextProperty, new Binding(nameof(EventSelectionItemViewModel.Date), stringFormat: " {0:t}"));
                var dateText = new FormattedString();
                dateText.Spans.Add(dateSpan);
                dateText.Spans.Add(timeSpan);

                var dateLabel = new Label
                {
                    Style = (Style?)FindResource("CaptionPrimaryLabelStyle"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FormattedText = dateText,
                };
                itemGrid.Add(dateLabel, 1, 1);

                var venueLabel = new Label
                {
                    Style = (Style?)FindResource("CaptionPrimaryLabelStyle"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                venueLabel.SetBinding(Label.TextProperty, nameof(EventSelectionItemViewModel.Venue));
                itemGrid.Add(venueLabel, 1, 2);

                var promoterLabel = new Label
                {
                    Style = (Style?)FindResource("CaptionSecondaryLabelStyle"),
                };
                promoterLabel.SetBinding(Label.TextProperty, nameof(EventSelectionItemViewModel.PromoterName));
                itemGrid.Add(promoterLabel, 1, 3);

                var actionsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                };

                var downloadedLabel = new Label
                {
                    Style = (Style?)FindResource("IconLabelStyle"),
                    Text = (string?)FindResource("IconDownload"),
                };
                // The first color applies in the light theme and the second in the dark theme.
                downloadedLabel.SetAppThemeColor(Label.TextColorProperty, (Color?)FindResource("Gray400"), (Color?)FindResource("Gray200"));
                // The icon shows only while the item reports IsDownloaded as true.
                downloadedLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(EventSelectionItemViewModel.IsDownloaded));
                actionsLayout.Children.Add(downloadedLabel);

                var removeButton = new Button
                {
                    Text = (string?)FindResource("IconTrash"),
                    Style = (Style?)FindResource("IconAccountButtonStyle"),
                    Margin = new Thickness(12, 0, 0, 0),
                };
                removeButton.SetBinding(Button.CommandProperty, nameof(EventSelectionItemViewModel.Remove));
                actionsLayout.Children.Add(removeButton);

                itemGrid.Add(actionsLayout, 2, 0);
                // Like the details button, the actions span every row and are centred vertically
                // in that column.
                Grid.SetRowSpan(actionsLayout, 4);

                itemLayout.Children.Add(itemGrid);
                // The separator follows the grid, so each item ends with its own divider line.
                itemLayout.Children.Add(new ContentSeparator());
                return itemLayout;
            });
        }

        private object? FindResource(string key)
        {
            // Page resources win over application resources that use the same key.
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Application.Current can be null, and the comparison with true makes that case return
            // null rather than throw.
            return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
        }
    }
}
