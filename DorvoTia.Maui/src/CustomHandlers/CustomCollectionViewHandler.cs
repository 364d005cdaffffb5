using Android.Content;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Handlers.Items;

namespace DorvoTia.Maui.CustomHandlers
{
    /// <summary>
    /// A collectionview handler to enable smooth scroll while avoiding neasted scroll issue
    /// </summary>
    public class CustomCollectionViewHandler : CollectionViewHandler
    {
        /// <summary>
        /// The ItemsLayout value
        /// </summary>
        private IItemsLayout? ItemsLayout { get; set; }

        /// <summary>
        /// Gets the MAUI framework layout used to make calculations when smooth scroll to a specific item
        /// </summary>
        protected override IItemsLayout? GetItemsLayout() => ItemsLayout;

        /// <summary>
        /// Gets the native collectionview layout (recycleview) used to avoid neasted scroll problem
        /// </summary>
        protected override void ConnectHandler(RecyclerView platformView)
        {
            // The base call runs first, so VirtualView is set before the layout is read.
            base.ConnectHandler(platformView);
            // Until this runs, GetItemsLayout returns null. The cast throws if the virtual view is
            // not a StructuredItemsView.
            ItemsLayout = (VirtualView as StructuredItemsView)!.ItemsLayout;
        }
    }
}
