using AccessControl.ViewModels.Abstractions;
using System;

namespace AccessControl.Maui.UI.Lifecycle
{
    /// <summary>
    /// Provides extension methods for managing the lifecycle of MAUI pages and their view models.
    /// </summary>
    /// <remarks>These extensions are primarily intended for use in MVVM architectures, enabling automatic
    /// initialization, activation, and deactivation of view models in response to page lifecycle events such as
    /// appearing and disappearing. Use these methods to ensure that view models are properly initialized and cleaned up
    /// as pages are displayed and hidden, helping to prevent resource leaks and ensure responsive UI behavior.</remarks>
    public static class PageLifeCycleExtensions
    {
        /// <summary>
        /// Attaches lifecycle management to the specified page using the provided view model and initialization arguments
        /// factory.
        /// </summary>
        /// <remarks>After calling this method, the page will automatically subscribe to lifecycle events
        /// and manage the initialization and disposal of the provided view model according to the page's lifecycle.
        /// Managing the subscription and detachment of the lifecycle controller remains the caller's responsibility.
        /// Refer to the documentation for the PageLifecycleAttachment class for details on event management and
        /// memory management.</remarks>
        /// <typeparam name="TInitArgs">The type of the arguments used to initialize the view model when the page appears.</typeparam>
        /// <param name="page">The page to which lifecycle management will be attached. Must not be null.</param>
        /// <param name="viewModel">The view model whose lifecycle will be managed in conjunction with the page. Must not be null.</param>
        /// <param name="initArgsFactory">A factory delegate that returns the initialization arguments for the view model when the page appears. Must
        /// not be null.</param>
        /// <returns>A PageLifecycleAttachment<TInitArgs> instance that manages the lifecycle of the specified view model for the
        /// given page.</returns>
        public static PageLifecycleAttachment<TInitArgs> AttachLifecycleToViewModel<TInitArgs>(this Microsoft.Maui.Controls.Page page, AccessControl.ViewModels.Abstractions.PageViewModel<TInitArgs> viewModel, Func<TInitArgs> initArgsFactory)
        {
            // The caller owns the returned attachment. The page's events stay hooked until its
            // Dispose is called.
            return new PageLifecycleAttachment<TInitArgs>(page, viewModel, initArgsFactory);
        }

        /// <summary>
        /// Attaches lifecycle events to the specified page view model, enabling automatic management of its lifecycle
        /// within the hosting page.
        /// </summary>
        /// <param name="page">The page to which the view model's lifecycle will be attached. Must not be null.</param>
        /// <param name="viewModel">The view model whose lifecycle will be managed in conjunction with the page. Must not be null.</param>
        /// <returns>A PageLifecycleAttachment instance that manages the lifecycle of the specified view model for the given
        /// page.</returns>
        public static PageLifecycleAttachment<Empty> AttachLifecycleToViewModel(this Microsoft.Maui.Controls.Page page, AccessControl.ViewModels.Abstractions.PageViewModel<Empty> viewModel)
        {
            // Used by view models that need no initialisation data. A new Empty is created on each
            // Appearing.
            return new PageLifecycleAttachment<Empty>(page, viewModel, () => new Empty());
        }
    }
}
