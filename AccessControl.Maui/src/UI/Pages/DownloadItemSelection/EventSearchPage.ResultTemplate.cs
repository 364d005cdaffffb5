/*
 * Builds, in code, the visual tree for one event search result: a vertical stack holding a grid of
 * three bound text labels beside a tick icon, followed by a separator. LoadDataTemplate creates
 * the elements, binds the labels to EventName, Venue with Date, and PromoterName on the item's
 * binding context, and applies styles looked up by key. Every lookup goes through FindResource,
 * which checks the owner element's resources first, then the application's, and throws when
 * neither has the key. The tick label is registered in a name scope attached to the root, so it
 * can be found under the name SelectedIcon.
 */
using AccessControl.Maui.UI.Controls;
using AccessControl.ViewModels.DownloadItemSelection;
using Microsoft.Maui.Controls.Internals;

namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

public partial class EventSearchPage : ContentPage
{
    public EventSearchPage()
    {
        InitializeComponent();
	}

    private sealed class EventSearchResultTemplate
    {
        /// <summary>
        /// Element whose Resources are searched before the application's; when null, only
        /// application resources are consulted.
        /// </summary>
        private readonly VisualElement resourceOwner;

        public EventSearchResultTemplate(VisualElement resourceOwner)
        {
            this.resourceOwner = resourceOwner;
        }

        /// <summary>
        /// Each call creates a new element tree, so every item gets its own labels, bindings and
        /// name scope.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var itemLayout = new VerticalStackLayout();
            var itemGrid = new Grid();
            var textStack = new StackLayout();
            var eventNameLabel = new Label();
            var venueAndDateLabel = new Label();
            var promoterNameLabel = new Label();
            var selectedIcon = new Label();
            var separator = new ContentSeparator();

            // A new scope per call lets each tree register SelectedIcon once without sharing a
            // scope with other trees.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(itemLayout, nameScope);
            nameScope.RegisterName("SelectedIcon", selectedIcon);
            // StyleId takes the registered name only when it is not already set.
            if (selectedIcon.StyleId == null)
            {
                selectedIcon.StyleId = "SelectedIcon";
            }

            itemLayout.Style = (Style)FindResource("CollectionViewItem");
            itemGrid.Style = (Style)FindResource("CollectionViewItemGrid");

            Grid.SetColumn(textStack, 0);

            eventNameLabel.SetBinding(Label.TextProperty, new Binding("EventName"));
            eventNameLabel.Style = (Style)FindResource("SecondaryHeaderLabelStyle");
            textStack.Children.Add(eventNameLabel);

            venueAndDateLabel.Style = (Style)FindResource("ContentPrimaryLabelStyle");
            // The EventVenueAndDateConverter resource combines Venue and Date into one string; the
            // cast throws if that key holds another type.
            venueAndDateLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter)FindResource("EventVenueAndDateConverter"),
                Bindings =
                {
                    new Binding("Venue"),
                    new Binding("Date")
                }
            });
            textStack.Children.Add(venueAndDateLabel);

            promoterNameLabel.SetBinding(Label.TextProperty, new Binding("PromoterName"));
            promoterNameLabel.Style = (Style)FindResource("ContentSecondaryLabelStyle");
            textStack.Children.Add(promoterNameLabel);

            itemGrid.Children.Add(textStack);

            Grid.SetColumn(selectedIcon, 1);
            // The IconTick resource must be a string, or the cast throws InvalidCastException.
            selectedIcon.Text = (string)FindResource("IconTick");
            selectedIcon.Style = (Style)FindResource("IconAccentLabelStyle");
            selectedIcon.VerticalOptions = LayoutOptions.Center;
            selectedIcon.HorizontalOptions = LayoutOptions.Center;
            selectedIcon.HeightRequest = 40d;
            selectedIcon.WidthRequest = 40d;
            itemGrid.Children.Add(selectedIcon);

            itemLayout.Children.Add(itemGrid);

            Grid.SetColumnSpan(separator, 2);
            Grid.SetRow(separator, 1);
            itemLayout.Children.Add(separator);

            return itemLayout;
        }

        /// <summary>
        /// For example, a key missing from the owner but present in Application.Current.Resources
        /// returns the application's value; a key missing from both throws KeyNotFoundException.
        /// </summary>
        private object FindResource(string key)
        {
            object value = null;
            if (resourceOwner != null && resourceOwner.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
