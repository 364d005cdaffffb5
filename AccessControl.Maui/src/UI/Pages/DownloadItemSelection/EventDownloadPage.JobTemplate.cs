/*
 * Builds in code the view for one download job: a title, a line with date-time and item count,
 * download and install percentages, and a status column on the right. The nested
 * DownloadJobTemplate keeps a reference to the page only to look up styles, spacing, icon glyphs,
 * colors and converters. It checks the page's resources first and then the application's. Every
 * binding is a bare path to an IDownloadJob member, so the built tree shows whichever job becomes
 * its BindingContext. The page takes its AreaConfigurationId and Events values from Shell
 * navigation query parameters of the same names.
 */
using AccessControl.Maui.UI.Controls;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection
{
    [QueryProperty("AreaConfigurationId", "AreaConfigurationId")]
    [QueryProperty("Events", "Events")]
    public partial class EventDownloadPage : ContentPage
    {
        /// <summary>
        /// Loads the XAML-defined part of the page, which must happen before anything reads
        /// elements or resources declared there.
        /// </summary>
        public EventDownloadPage()
        {
            InitializeComponent();
        }

        private sealed partial class DownloadJobTemplate
        {
            /// <summary>
            /// May be null, in which case Resource&lt;T&gt; skips the page and reads straight from
            /// the application resources.
            /// </summary>
            private readonly EventDownloadPage _page;

            internal DownloadJobTemplate(EventDownloadPage page)
            {
                _page = page;
            }

            /// <summary>
            /// Builds a fresh tree of controls on each call, so items never share controls; it
            /// returns object, the form a DataTemplate factory delegate expects. Resources are
            /// resolved once here, when the tree is built, while job values reach the controls
            /// later through the bindings.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new VerticalStackLayout
                {
                    Style = Resource<Style>("CollectionViewItemWithoutIcon")
                };

                // The 30-unit third column is taken first and the rest splits 2:1, so 270 units
                // left after padding and spacing give 180 and 90. The three rows share the height
                // equally.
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
                    ColumnSpacing = Resource<double>("Space_S"),
                    Padding = Resource<double>("Space_SM"),
                    RowSpacing = Resource<double>("Space_XS")
                };

                var titleLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = Resource<Style>("HeaderLabelStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                titleLabel.SetBinding(Label.TextProperty, nameof(IDownloadJob.Title));
                Grid.SetRow(titleLabel, 0);
                // Spans both text columns, so a long title is cut off at its tail before it
                // reaches the status column.
                Grid.SetColumnSpan(titleLabel, 2);
                grid.Children.Add(titleLabel);

                var dateTimeLabel = new Label
                {
                    Style = Resource<Style>("ContentSecondaryLabelStyle"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                // Row 1 puts the date-time on the left of the wide column and, below, the item
                // count at the right of the narrower one.
                Grid.SetRow(dateTimeLabel, 1);
                Grid.SetColumn(dateTimeLabel, 0);
                dateTimeLabel.SetBinding(Label.TextProperty, nameof(IDownloadJob.DateTimeDisplay));
                grid.Children.Add(dateTimeLabel);

                var numberOfItemsLabel = new Label
                {
                    Style = Resource<Style>("ContentSecondaryLabelStyle"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow(numberOfItemsLabel, 1);
                Grid.SetColumn(numberOfItemsLabel, 1);
                numberOfItemsLabel.SetBinding(Label.TextProperty, nameof(IDownloadJob.NumberOfItemsDisplay));
                grid.Children.Add(numberOfItemsLabel);

                var downloadLayout = new HorizontalStackLayout
                {
                    Spacing = Resource<double>("Space_S")
                };
                Grid.SetRow(downloadLayout, 2);
                Grid.SetColumn(downloadLayout, 0);

                var downloadIcon = new Label
                {
                    Style = Resource<Style>("IconLabelStyle"),
                    Text = Resource<string>("IconDownload")
                };
                // Set after Style, so this local value overrides any font size the icon style
                // defines; the same order is used for the other icons and the retry button.
                downloadIcon.FontSize = Device.GetNamedSize(NamedSize.Medium, downloadIcon.GetType());
                downloadLayout.Children.Add(downloadIcon);

                var downloadPercentageLabel = new Label
                {
                    Style = Resource<Style>("ContentSecondaryLabelStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                // The f0 format rounds to a whole number, so a value of 42.6 shows as 43%.
                downloadPercentageLabel.SetBinding(Label.TextProperty, new Binding(nameof(IDownloadJob.DownloadPercentage), stringFormat: "{0:f0}%"));
                downloadLayout.Children.Add(downloadPercentageLabel);
                grid.Children.Add(downloadLayout);

                var installLayout = new HorizontalStackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = Resource<double>("Space_S")
                };
                // HorizontalOptions End pushes the install block to the right edge of column 1,
                // under the item count.
                Grid.SetRow(installLayout, 2);
                Grid.SetColumn(installLayout, 1);

                var installIcon = new Label
                {
                    Style = Resource<Style>("IconLabelStyle"),
                    Text = Resource<string>("IconDatabase")
                };
                installIcon.FontSize = Device.GetNamedSize(NamedSize.Medium, installIcon.GetType());
                installLayout.Children.Add(installIcon);

                var installPercentageLabel = new Label
                {
                    Style = Resource<Style>("ContentSecondaryLabelStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                installPercentageLabel.SetBinding(Label.TextProperty, new Binding(nameof(IDownloadJob.InstallPercentage), stringFormat: "{0:f0}%"));
                installLayout.Children.Add(installPercentageLabel);
                grid.Children.Add(installLayout);

                var activityIndicator = new ActivityIndicator
                {
                    HeightRequest = 24,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Column 2 holds three elements in the same cell, each spanning all three rows:
                // this indicator, the retry button and the completed tick. Bindings on Status
                // decide which of them is active or visible.
                Grid.SetRow(activityIndicator, 0);
                Grid.SetRowSpan(activityIndicator, 3);
                Grid.SetColumn(activityIndicator, 2);
                // Spins only while Status equals JobStatus.InProgress; the converter compares the
                // bound enum with the parameter.
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty,
                    new Binding(nameof(IDownloadJob.Status),
                        converter: Resource<IValueConverter>("EnumEqualityConverter"),
                        converterParameter: JobStatus.InProgress));
                // Uses Gray900 under the light theme and Gray050 under the dark theme, and follows
                // theme changes while the app runs.
                activityIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty,
                    Resource<Color>("Gray900"),
                    Resource<Color>("Gray050"));
                grid.Children.Add(activityIndicator);

                var retryButton = new Button
                {
                    Style = Resource<Style>("IconButtonStyle"),
                    Text = Resource<string>("IconTimes"),
                    TextColor = Resource<Color>("Error"),
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(retryButton, 0);
                Grid.SetRowSpan(retryButton, 3);
                Grid.SetColumn(retryButton, 2);
                retryButton.FontSize = Device.GetNamedSize(NamedSize.Medium, retryButton.GetType());
                // The command is bound from the job itself, so a tap invokes that job's
                // RetryCommand rather than a page-level action.
                retryButton.SetBinding(Button.CommandProperty, nameof(IDownloadJob.RetryCommand));
                // Visible when either child binding is true, so the button shows for both Failed
                // and Cancelled and stays hidden for InProgress and Succeeded.
                var retryVisibility = new MultiBinding
                {
                    Converter = Resource<IMultiValueConverter>("BooleanOrConverter")
                };
                retryVisibility.Bindings.Add(new Binding(nameof(IDownloadJob.Status),
                    converter: Resource<IValueConverter>("EnumEqualityConverter"),
                    converterParameter: JobStatus.Failed));
                retryVisibility.Bindings.Add(new Binding(nameof(IDownloadJob.Status),
                    converter: Resource<IValueConverter>("EnumEqualityConverter"),
                    converterParameter: JobStatus.Cancelled));
                retryButton.SetBinding(VisualElement.IsVisibleProperty, retryVisibility);
                grid.Children.Add(retryButton);

                var completedLayout = new StackLayout();
                Grid.SetRow(completedLayout, 0);
                Grid.SetRowSpan(completedLayout, 3);
                Grid.SetColumn(completedLayout, 2);
                // Shown only for Succeeded, so it never appears together with the retry button,
                // which is visible only for Failed or Cancelled.
                completedLayout.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(nameof(IDownloadJob.Status),
                        converter: Resource<IValueConverter>("EnumEqualityConverter"),
                        converterParameter: JobStatus.Succeeded));

                var completedIcon = new Label
                {
                    Style = Resource<Style>("IconAccentLabelStyle"),
                    HorizontalOptions = LayoutOptions.Center,
                    Text = Resource<string>("IconTick"),
                    TextColor = Resource<Color>("Success")
                };
                completedIcon.FontSize = Device.GetNamedSize(NamedSize.Medium, completedIcon.GetType());
                completedLayout.Children.Add(completedIcon);
                grid.Children.Add(completedLayout);

                root.Children.Add(grid);
                // The separator sits below the grid inside the same root, so each job view carries
                // its own divider.
                root.Children.Add(new ContentSeparator());
                return root;
            }

            /// <summary>
            /// Looks the key up in the page's resources first, so the page can override an
            /// application-wide value, and then falls back to Application.Current.Resources.
            /// </summary>
            private T Resource<T>(string key)
            {
                if (_page != null && _page.Resources.TryGetValue(key, out var value))
                    return (T)value;
                // The indexer throws when the key is in neither dictionary. The cast throws when
                // the stored type differs: a value read as double must be stored as a double,
                // because a boxed int cannot be unboxed to double.
                return (T)Application.Current.Resources[key];
            }
        }
    }
}
