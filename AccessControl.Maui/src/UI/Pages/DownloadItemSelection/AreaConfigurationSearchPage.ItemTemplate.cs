/*
 * Builds the visual tree for one row of the area configuration search list. The row is a vertical
 * stack holding a grid and then a separator. In the grid, column 0 has a label bound to the item's
 * Name and column 1 has a tick icon. The tick icon is registered by name in a scope that belongs
 * to that row alone.
 */
namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

using Controls;
using AccessControl.Maui.Extensions;
using ViewModels.DownloadItemSelection;
using ViewModels.DownloadItemSelection.ListItems;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

public partial class AreaConfigurationSearchPage : global::Microsoft.Maui.Controls.ContentPage {

    /// <summary>
    /// Holds the template factory for this page's list items.
    /// </summary>
    private sealed class AreaConfigurationItemTemplate
    {
        /// <summary>
        /// Returns a new, unshared tree on each call, so every row gets its own controls, name
        /// scope and bindings.
        /// </summary>
        internal object LoadDataTemplate() {
            Label nameLabel = new Label();
            StackLayout nameLayout = new StackLayout();
            Label selectedIcon = new Label();
            Grid itemGrid = new Grid();
            ContentSeparator separator = new ContentSeparator();
            VerticalStackLayout root = new VerticalStackLayout();

            // A scope rooted at the row lets the name SelectedIcon be found within this row
            // without clashing with the icons in other rows.
            NameScope nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);
            ((INameScope)nameScope).RegisterName("SelectedIcon", selectedIcon);
            // Gives the icon a StyleId matching its registered name, unless one is already set.
            if (selectedIcon.StyleId == null)
            {
                selectedIcon.StyleId = "SelectedIcon";
            }

            // Styles are looked up by resource key at runtime and follow any later change to that
            // resource.
            root.SetDynamicResource(VisualElement.StyleProperty, "CollectionViewItem");
            itemGrid.SetDynamicResource(VisualElement.StyleProperty, "CollectionViewItemGrid");

            Grid.SetColumn(nameLayout, 0);
            // The binding has no explicit source, so it resolves against the row's binding
            // context, which is expected to be an AreaConfigurationListItem.
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(AreaConfigurationListItem.Name)));
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "SecondaryHeaderLabelStyle");
            nameLabel.VerticalTextAlignment = TextAlignment.Center;
            nameLabel.MinimumHeightRequest = 40.0;
            nameLayout.Children.Add(nameLabel);
            itemGrid.Children.Add(nameLayout);

            // The tick sits in column 1 beside the name. Its fixed 40 by 40 size matches the
            // label's 40 minimum height, so both cells keep the same row height.
            Grid.SetColumn(selectedIcon, 1);
            selectedIcon.SetDynamicResource(Label.TextProperty, "IconTick");
            selectedIcon.SetDynamicResource(VisualElement.StyleProperty, "IconAccentLabelStyle");
            selectedIcon.VerticalOptions = LayoutOptions.Center;
            selectedIcon.HorizontalOptions = LayoutOptions.Center;
            selectedIcon.HeightRequest = 40.0;
            selectedIcon.WidthRequest = 40.0;
            itemGrid.Children.Add(selectedIcon);
            root.Children.Add(itemGrid);

            Grid.SetColumnSpan(separator, 2);
            Grid.SetRow(separator, 1);
            root.Children.Add(separator);
            return root;
        }
    }
}
