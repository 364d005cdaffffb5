/*
 * Builds the download progress page in code and binds every control by property path to the page's
 * binding context. A four-row grid holds two overall progress rows (download and install), the
 * areas list, the events list and a continue button. Style lookups go through FindResource, which
 * checks the page's resources before the application's. Rows in both lists come from
 * DownloadJobTemplate, given this page.
 */
using AccessControl.Maui.Extensions;
using AccessControl.Maui.UI.Converters;
using CommunityToolkit.Maui.Converters;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

[QueryProperty(nameof(Events), nameof(Events))]
[QueryProperty(nameof(AreaConfigurationId), nameof(AreaConfigurationId))]
public partial class EventDownloadPage : ContentPage
{
    /// <summary>
    /// The converters must be added to Resources before AddProgressRow runs, because
    /// CreateProgressBarStyle looks up BooleanAndConverter and InverseBooleanConverter by key and
    /// would otherwise get null unless the application defines them.
    /// </summary>
    private void InitializeComponent()
    {
        this.SetBinding(TitleProperty, Localize("Page_Title"));
        Style = FindResource<Style>("FullWidthRootPageStyle");

        var backButtonBehavior = new BackButtonBehavior();
        backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "GoBackCommand");
        backButtonBehavior.IsEnabled = true;
        Shell.SetBackButtonBehavior(this, backButtonBehavior);

        Resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
        Resources.Add("EnumEqualityConverter", new EnumEqualityConverter());
        Resources.Add("BooleanAndConverter", new VariableMultiValueConverter { ConditionType = MultiBindingCondition.All });
        Resources.Add("BooleanOrConverter", new VariableMultiValueConverter { ConditionType = MultiBindingCondition.Any });

        var rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var progressBorder = new Border
        {
            Margin = new Thickness(0, 0, 0, 8),
            Style = FindResource<Style>("PrimaryContentBorderStyle")
        };
        Grid.SetRow(progressBorder, 0);

        var progressGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(42)))
        };
        Grid.SetRow(progressGrid, 0);

        AddProgressRow(progressGrid, 0, "Label_OverallDownload", "OverallDownload");
        AddProgressRow(progressGrid, 1, "Label_OverallInstall", "OverallInstall");

        progressBorder.Content = progressGrid;
        rootGrid.Children.Add(progressBorder);

        var areasView = new CollectionView();
        Grid.SetRow(areasView, 1);
        areasView.SetBinding(ItemsView.ItemsSourceProperty, "Areas");
        var areasTemplate = new DataTemplate();
        areasTemplate.LoadTemplate = new AreaJobTemplate
        {
            parentValues = new object[] { areasTemplate, areasView, rootGrid, this },
            root = this
        }.LoadDataTemplate;
        areasView.ItemTemplate = areasTemplate;
        rootGrid.Children.Add(areasView);

        var eventsView = new CollectionView();
        Grid.SetRow(eventsView, 2);
        eventsView.SetBinding(ItemsView.ItemsSourceProperty, "Events");
        var eventsTemplate = new DataTemplate();
        eventsTemplate.LoadTemplate = new EventJobTemplate
        {
            parentValues = new object[] { eventsTemplate, eventsView, rootGrid, this },
            root = this
        }.LoadDataTemplate;
        eventsView.ItemTemplate = eventsTemplate;
        rootGrid.Children.Add(eventsView);

        var buttonPanel = new StackLayout();
        Grid.SetRow(buttonPanel, 3);
        buttonPanel.Padding = FindResource<double>("Space_SM");

        var continueButton = new Button();
        continueButton.SetBinding(Button.TextProperty, Localize("Label_FinishedDownload"));
        continueButton.SetBinding(Button.CommandProperty, "StartScanningCommand");
        continueButton.SetBinding(IsEnabledProperty, "CanContinue");
        continueButton.Style = FindResource<Style>("AccentButtonStyle");
        buttonPanel.Children.Add(continueButton);
        rootGrid.Children.Add(buttonPanel);

        Content = rootGrid;
    }

    /// <summary>
    /// Puts the localized title, the bar and a percent label in columns 0, 1 and 2 of the given
    /// row. The label shows the same progress value with the p0 format, so 0.456 shows as 46
    /// percent.
    /// </summary>
    private void AddProgressRow(Grid grid, int row, string labelKey, string progressPath)
    {
        var titleLabel = new Label();
        Grid.SetRow(titleLabel, row);
        Grid.SetColumn(titleLabel, 0);
        titleLabel.SetBinding(Label.TextProperty, Localize(labelKey));
        titleLabel.Style = FindResource<Style>("ContentPrimaryLabelStyle");
        grid.Children.Add(titleLabel);

        var progressBar = new ProgressBar();
        Grid.SetRow(progressBar, row);
        Grid.SetColumn(progressBar, 1);
        progressBar.Margin = new Thickness(8, 0, 0, 0);
        progressBar.SetBinding(ProgressBar.ProgressProperty, progressPath);
        progressBar.Style = CreateProgressBarStyle();
        grid.Children.Add(progressBar);

        var percentLabel = new Label();
        Grid.SetRow(percentLabel, row);
        Grid.SetColumn(percentLabel, 2);
        percentLabel.SetBinding(Label.TextProperty, progressPath, stringFormat: "{0:p0}");
        percentLabel.Style = FindResource<Style>("ContentSecondaryLabelStyle");
        percentLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
        grid.Children.Add(percentLabel);
    }

    private Style CreateProgressBarStyle()
    {
        var style = new Style(typeof(ProgressBar));

        // The two triggers cannot both match: the error color needs HasFailed true, and the
        // success color needs AllFinished true with HasFailed false.
        style.Triggers.Add(new DataTrigger(typeof(ProgressBar))
        {
            Binding = new Binding("HasFailed"),
            Value = "True",
            Setters =
            {
                new Setter { Property = ProgressBar.ProgressColorProperty, Value = FindResource<object>("Error") }
            }
        });

        style.Triggers.Add(new DataTrigger(typeof(ProgressBar))
        {
            Value = "True",
            Binding = new MultiBinding
            {
                Converter = FindResource<IMultiValueConverter>("BooleanAndConverter"),
                Bindings =
                {
                    new Binding("AllFinished"),
                    new Binding("HasFailed", converter: FindResource<IValueConverter>("InverseBooleanConverter"))
                }
            },
            Setters =
            {
                new Setter { Property = ProgressBar.ProgressColorProperty, Value = FindResource<object>("Success") }
            }
        });

        return style;
    }

    /// <summary>
    /// Passes a null service provider to ProvideValue, so the extension has to build its binding
    /// from Key and Section alone.
    /// </summary>
    private static BindingBase Localize(string key)
    {
        var extension = new LocalizeExtension { Key = key, Section = "Update" };
        return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
    }

    /// <summary>
    /// Returns default (null, or 0 for double) when neither dictionary has the key, and the cast
    /// throws if the stored value is of another type.
    /// </summary>
    private T FindResource<T>(string key)
    {
        if (Resources.TryGetValue(key, out var value)
            || Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return (T)value;
        }

        return default;
    }

    /// <summary>
    /// The row template of the area jobs list.
    /// </summary>
    private sealed class AreaJobTemplate
    {
        internal object[] parentValues;
        internal EventDownloadPage root;

        /// <summary>
        /// Each call builds a new DownloadJobTemplate for the page and returns its row content.
        /// </summary>
        internal object LoadDataTemplate() => new DownloadJobTemplate(root).LoadDataTemplate();
    }

    /// <summary>
    /// The row template of the event jobs list.
    /// </summary>
    private sealed class EventJobTemplate
    {
        internal object[] parentValues;
        internal EventDownloadPage root;

        internal object LoadDataTemplate() => new DownloadJobTemplate(root).LoadDataTemplate();
    }
}
