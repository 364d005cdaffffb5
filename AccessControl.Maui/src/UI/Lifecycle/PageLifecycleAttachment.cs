using AccessControl.ViewModels.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.Maui.UI.Lifecycle
{
    /// <summary>
    /// Manages the lifecycle of a view model and its associated page, including initialization, activation, and
    /// deactivation based on page navigation events.
    /// </summary>
    /// <remarks>Use this class to encapsulate lifecycle management when a page requires asynchronous
    /// initialization and responsive handling of navigation-related events. It ensures proper initialization and view
    /// model activation when the page appears, and guarantees cleanup and deactivation when the page disappears or
    /// navigation occurs. This is particularly useful for MAUI applications implementing the MVVM pattern with
    /// asynchronous view model initialization.</remarks>
    /// <typeparam name="TInitArgs">The type of the arguments used to initialize the view model.</typeparam>
    public sealed class PageLifecycleAttachment<TInitArgs> : IDisposable
    {
        /// <summary>
        /// Held so Dispose can unsubscribe the three handlers from the same page they were attached
        /// to.
        /// </summary>
        private readonly Microsoft.Maui.Controls.Page _page;
        private readonly PageViewModel<TInitArgs> _pageViewModel;
        /// <summary>
        /// Called on every Appearing, not once, so each appearance gets arguments built at that
        /// moment.
        /// </summary>
        private readonly Func<TInitArgs> _initArgsFactory;

        /// <summary>
        /// A new source is created on each Appearing. NavigatingFrom disposes it and sets it to
        /// null, and Dispose does the same.
        /// </summary>
        private CancellationTokenSource _initCancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the PageLifecycleAttachment class, binding the specified page and its view
        /// model to manage initialization and lifecycle events.
        /// </summary>
        /// <param name="page">The page to which the lifecycle management will be attached. Must not be null.</param>
        /// <param name="pageViewModel">The view model associated with the page. Must not be null.</param>
        /// <param name="initArgsFactory">A factory function that provides the initialization arguments for the view model when the page appears. Must
        /// not be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if any of the parameters page, pageViewModel, or initArgsFactory is null.</exception>
        public PageLifecycleAttachment(Microsoft.Maui.Controls.Page page, PageViewModel<TInitArgs> pageViewModel, Func<TInitArgs> initArgsFactory)
        {
            // All three arguments are checked before any event is hooked, so a failed construction
            // leaves no handler attached to the page.
            _page = page ?? throw new ArgumentNullException(nameof(page));
            _pageViewModel = pageViewModel ?? throw new ArgumentNullException(nameof(pageViewModel));
            _initArgsFactory = initArgsFactory ?? throw new ArgumentNullException(nameof(initArgsFactory));

            // The subscriptions keep this object reachable from the page until Dispose removes
            // them.
            _page.Appearing += Page_Appearing;
            _page.NavigatingFrom += Page_NavigatingFrom;
            _page.Disappearing += Page_Disappearing;
        }

        /// <summary>
        /// Handles the Appearing event of the associated page and initializes the view model with the provided
        /// arguments.
        /// </summary>
        /// <remarks>This method initializes the view model asynchronously and activates it when the page
        /// appears, unless initialization is canceled. It is typically used to manage view model lifecycle in
        /// MVVM-based MAUI applications. The event handler should not be called directly.</remarks>
        /// <param name="sender">The source of the event, typically the page that is appearing.</param>
        /// <param name="e">The event data associated with the Appearing event.</param>
        private void Page_Appearing(object sender, EventArgs e)
        {
            // The arguments are built on the calling thread, before the background task starts.
            // The factory therefore sees page state as it is when the page appears.
            TInitArgs args = _initArgsFactory();

            // Each appearance gets its own source, so cancelling one navigation does not affect a
            // later appearance.
            _initCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _initCancellationTokenSource.Token;

            // The task is discarded. Exceptions from InitializeAsync or Activate are not observed
            // here.
            _ = Task.Run(async () =>
            {
                // The token is captured into a local variable before the task starts, so the
                // field may be cleared while the task runs.
                await _pageViewModel.InitializeAsync(args, token);

                // Activate is skipped when cancellation was requested while the view model was
                // initialising.
                if (!token.IsCancellationRequested)
                {
                    _pageViewModel.Activate();
                }
            }, token);
        }

        /// <summary>
        /// Handles the event that occurs when navigation is about to leave the current page, ensuring that any
        /// in-progress initialization is canceled and associated resources are released.
        /// </summary>
        /// <remarks>If the view model is still initializing when navigation occurs, this handler cancels
        /// the initialization process and disposes of related resources. This method should be called to prevent memory
        /// leaks or unintended background work when the user navigates away from the page. 
        /// Event Handler Pattern: For proper memory management, always unsubscribe from NavigatingFrom events in your
        /// pages or detach controllers when they’re no longer needed (e.g., manually unsubscribe when the
        /// controller/page is disposed).</remarks>
        /// <param name="sender">The source of the navigation event, typically the page that is being left.</param>
        /// <param name="e">An object that contains data for the navigating from event, including information about the navigation
        /// sequence and whether the navigation may be canceled.</param>
        private void Page_NavigatingFrom(object sender, Microsoft.Maui.Controls.NavigatingFromEventArgs e)
        {
            // Cancellation is requested only while the view model reports it is still
            // initialising. After that, the source is just released.
            if (_pageViewModel.Initializing)
            {
                // Cancel is called only while the view model reports Initializing, which is meant
                // to be after Appearing has created a source.
                _initCancellationTokenSource.Cancel();
            }

            // The null-conditional operator allows a NavigatingFrom that arrives when no source
            // exists, or a second NavigatingFrom in a row.
            _initCancellationTokenSource?.Dispose();
            _initCancellationTokenSource = null;
        }

        /// <summary>
        /// Handles the event that occurs when the page is about to disappear, performing any necessary cleanup or state
        /// updates.
        /// </summary>
        /// <param name="sender">The source of the event, typically the page that is disappearing.</param>
        /// <param name="e">The event data associated with the disappearing event.</param>
        private void Page_Disappearing(object sender, EventArgs e)
        {
            // Deactivation happens on every Disappearing, whether or not initialisation finished
            // or Activate ran.
            _pageViewModel.Deactive();
        }

        #region IDisposable Support
        /// <summary>
        /// Makes Dispose idempotent, so a second call does nothing.
        /// </summary>
        private bool _disposedValue;

        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // The handlers are removed first, so no new Appearing can create a source
                    // after it is disposed below.
                    _page.NavigatingFrom -= Page_NavigatingFrom;
                    _page.Appearing -= Page_Appearing;
                    _page.Disappearing -= Page_Disappearing;

                    // The source is disposed without calling Cancel, so background initialisation
                    // that is already running is not stopped here.
                    _initCancellationTokenSource?.Dispose();
                    _initCancellationTokenSource = null;
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Releases all resources used by the current instance of the class.
        /// </summary>
        /// <remarks>Call this method when you are finished using the object to free any unmanaged
        /// resources and perform other cleanup operations. After calling Dispose, the object should not be used
        /// anymore.</remarks>
        public void Dispose()
        {
            Dispose(true);
            // The class has no finaliser. This call follows the standard dispose pattern.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
