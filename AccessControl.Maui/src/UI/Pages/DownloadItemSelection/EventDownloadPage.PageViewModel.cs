/*
 * Builds the page that lists download jobs for events and keeps its list scrolled to the top
 * whenever the view model replaces the Events collection. The view model comes in through the
 * constructor and becomes the binding context, so every item binding resolves against one job
 * object. Resources are looked up first in the page dictionary and then in the application
 * dictionary. The row template, built in code, lays each job out in a three-row grid. Its last
 * column stacks a spinner, a retry button and a tick, and the job's Status decides which of them
 * is active.
 */
using AccessControl.Maui.UI.Controls;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty("Events", "Events")]
[QueryProperty("AreaConfigurationId", "AreaConfigurationId")]
public partial class EventDownloadPage : ContentPage
{
	public EventDownloadPage(
        EventDownloadPageViewModel viewModel
        )
	{
		InitializeComponent();

        // The handler is attached before BindingContext is set, so any Events change raised from
        // the moment the binding starts also resets the scroll position.
        viewModel.PropertyChanged += (sender, e) =>
        {
            // scroll to top of list when changing 
            if (e.PropertyName == nameof(EventDownloadPageViewModel.Events))
            {
                // Index 0 brings the first row of the new list into view, so the list does not
                // keep the offset it had in the previous list.
                listView.ScrollTo(0);
            }
        };

        BindingContext = viewModel;
	}

    /// <summary>
    /// Returns null when neither dictionary has the key. Every key used by the template must
    /// therefore exist, because the casts to double, Thickness and Color cannot unbox a null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // The null-conditional call gives a bool?, so comparing it with true also covers a missing
        // Application.Current, which returns null.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }

    private DataTemplate CreateDownloadJobTemplate()
    {
        // The factory runs each time the list creates a row, so every resource lookup and control
        // below is repeated per row rather than shared.
        return new DataTemplate(() =>
        {
            // This converter compares the bound Status with its JobStatus parameter. It drives the
            // spinner, the retry button and the tick.
            var enumEqualityConverter = (IValueConverter)FindResource("EnumEqualityConverter");

            // With 330 units of width and no spacing, the columns come out as 200, 100 and 30. The
            // fixed last column holds the status controls.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(30))
                },
                ColumnSpacing = (double)FindResource("Space_S"),
                Padding = (Thickness)FindResource("Space_SM"),
                RowSpacing = (double)FindResource("Space_XS")
            };

            var titleLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)FindResource("HeaderLabelStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(IDownloadJob.Title));
            Grid.SetRow(titleLabel, 0);
            // Spanning the two star columns keeps the title clear of the fixed status column, and
            // tail truncation cuts off overflow there.
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var dateLabel = new Label
            {
                Style = (Style)FindResource("ContentSecondaryLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 0);
            dateLabel.SetBinding(Label.TextProperty, nameof(IDownloadJob.DateTimeDisplay));
            grid.Children.Add(dateLabel);

            var itemsLabel = new Label
            {
                Style = (Style)FindResource("ContentSecondaryLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(itemsLabel, 1);
            Grid.SetColumn(itemsLabel, 1);
            itemsLabel.SetBinding(Label.TextProperty, nameof(IDownloadJob.NumberOfItemsDisplay));
            grid.Children.Add(itemsLabel);

            var downloadLayout = new HorizontalStackLayout
            {
                Spacing = (double)FindResource("Space_S")
            };
            Grid.SetRow(downloadLayout, 2);
            Grid.SetColumn(downloadLayout, 0);

            var downloadIcon = new Label
            {
                Style = (Style)FindResource("IconLabelStyle"),
                Text = (string)FindResource("IconDownload"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            downloadLayout.Children.Add(downloadIcon);

            var downloadPercentageLabel = new Label
            {
                Style = (Style)FindResource("ContentSecondaryLabelStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            // The f0 format rounds to a whole number, so 42.6 shows as "43%".
            downloadPercentageLabel.SetBinding(Label.TextProperty, new Binding(nameof(IDownloadJob.DownloadPercentage), stringFormat: "{0:f0}%"));
            downloadLayout.Children.Add(downloadPercentageLabel);
            grid.Children.Add(downloadLayout);

            var installLayout = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Spacing = (double)FindResource("Space_S")
            };
            Grid.SetRow(installLayout, 2);
            Grid.SetColumn(installLayout, 1);

            var installIcon = new Label
            {
                Style = (Style)FindResource("IconLabelStyle"),
                Text = (string)FindResource("IconDatabase"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            installLayout.Children.Add(installIcon);

            var installPercentageLabel = new Label
            {
                Style = (Style)FindResource("ContentSecondaryLabelStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            // The install percentage uses the same whole-number format as the download percentage,
            // beside the database icon.
            installPercentageLabel.SetBinding(Label.TextProperty, new Binding(nameof(IDownloadJob.InstallPercentage), stringFormat: "{0:f0}%"));
            installLayout.Children.Add(installPercentageLabel);
            grid.Children.Add(installLayout);

            var activityIndicator = new ActivityIndicator
            {
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The spinner, retry button and completed layout all sit in column 2 across all three
            // rows, so they share one cell.
            Grid.SetRow(activityIndicator, 0);
            Grid.SetRowSpan(activityIndicator, 3);
            Grid.SetColumn(activityIndicator, 2);
            // IsRunning is true only while Status equals InProgress.
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IDownloadJob.Status), converter: enumEqualityConverter, converterParameter: JobStatus.InProgress));
            // Gray900 is used in the light theme and Gray050 in the dark theme.
            activityIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, (Color)FindResource("Gray900"), (Color)FindResource("Gray050"));
            grid.Children.Add(activityIndicator);

            var retryButton = new Button
            {
                Style = (Style)FindResource("IconButtonStyle"),
                Text = (string)FindResource("IconTimes"),
                TextColor = (Color)FindResource("Error"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(retryButton, 0);
            Grid.SetRowSpan(retryButton, 3);
            Grid.SetColumn(retryButton, 2);
            // The tap runs the RetryCommand of the row's own job.
            retryButton.SetBinding(Button.CommandProperty, nameof(IDownloadJob.RetryCommand));
            // The multi-binding passes two equality results to the OR converter, so the button
            // shows when Status is Failed or Cancelled. For example, Cancelled gives false and
            // true, which yields visible.
            retryButton.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindResource("BooleanOrConverter"),
                Bindings =
                {
                    new Binding(nameof(IDownloadJob.Status), converter: enumEqualityConverter, converterParameter: JobStatus.Failed),
                    new Binding(nameof(IDownloadJob.Status), converter: enumEqualityConverter, converterParameter: JobStatus.Cancelled)
                }
            });
            grid.Children.Add(retryButton);

            var completedLayout = new StackLayout();
            Grid.SetRow(completedLayout, 0);
            Grid.SetRowSpan(completedLayout, 3);
            Grid.SetColumn(completedLayout, 2);
            // The tick is visible only when Status equals Completed, so it does not show together
            // with the retry button.
            completedLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(IDownloadJob.Status), converter: enumEqualityConverter, converterParameter: JobStatus.Completed));

            var completedIcon = new Label
            {
                Style = (Style)FindResource("IconAccentLabelStyle"),
                HorizontalOptions = LayoutOptions.Center,
                Text = (string)FindResource("IconTick"),
                TextColor = (Color)FindResource("Success"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            completedLayout.Children.Add(completedIcon);
            grid.Children.Add(completedLayout);

            // Each row wraps the grid together with a separator drawn below it.
            var itemLayout = new VerticalStackLayout
            {
                Style = (Style)FindResource("CollectionViewItemWithoutIcon")
            };
            itemLayout.Children.Add(grid);
            itemLayout.Children.Add(new ContentSeparator());

            return itemLayout;
        });
    }
}
