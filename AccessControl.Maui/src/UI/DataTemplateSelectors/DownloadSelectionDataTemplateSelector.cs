using AccessControl.ViewModels.DownloadItemSelection.ListItems;

namespace AccessControl.Maui.UI.DataTemplateSelectors
{
    /// <summary>
    /// Provides data templates for rendering different types of download selection items in a UI. Selects the
    /// appropriate template based on the type of the provided item.
    /// </summary>
    /// <remarks>Use this template selector to automatically choose the correct data template for display
    /// when presenting mixed types of download selection items, such as area configurations and events. This enables
    /// flexible and dynamic rendering in list or grid views where item types may vary.</remarks>
    public class DownloadSelectionDataTemplateSelector : Microsoft.Maui.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the data template used to represent an area configuration in the UI.
        /// </summary>
        public Microsoft.Maui.Controls.DataTemplate AreaConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the data template used to display event items in the UI.
        /// </summary>
        public Microsoft.Maui.Controls.DataTemplate Events { get; set; }

        /// <summary>
        /// Selects the appropriate data template for the specified item based on its type.
        /// </summary>
        /// <param name="item">The item for which to select a data template. Typically an instance of a view model representing either an area
        /// configuration or an event.</param>
        /// <param name="container">The object that will contain the selected data template.</param>
        /// <returns>The data template corresponding to the item's type: the area configuration template if the item is an area
        /// configuration; otherwise, the events template.</returns>
        protected override Microsoft.Maui.Controls.DataTemplate OnSelectTemplate(object item, Microsoft.Maui.Controls.BindableObject container)
        {
            // Only AreaConfigurationSelectionItemViewModel gets a special template. Every other
            // item, including null, falls through to Events.
            if (item is AreaConfigurationSelectionItemViewModel)
            {
                return AreaConfiguration;
            }
            else
            {
                // If the Events property is not set, this returns null.
                return Events;
            }
        }
    }
}
