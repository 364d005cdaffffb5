/*
 * Base for page view models that adds initialization and activation bookkeeping on top of
 * observable properties. InitializeAsync runs the subclass's HandleInitializeAsync under a loading
 * indicator. It sets Initialized only when that call finishes without error or cancellation, and
 * it skips later calls unless CanReInitialize is true. Activate and Deactive call overridable
 * hooks and flip IsActive, logging any exception instead of rethrowing it. HandleErrorResultAsync
 * shows failed FluentResults to the user.
 */
using AccessControl.Resources;
using AccessControl.ViewModels.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using FluentResults;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace AccessControl.ViewModels.Abstractions;



public abstract partial class PageViewModel<TInitArgs> : ObservableObject, IHandleInitialize<TInitArgs>, IHandleActiveState
{
    protected readonly IPopupManager _popupManager;
    protected readonly ILogger _logger;

    [ObservableProperty]
    private bool _initialized = false;
    [ObservableProperty]
    private bool _initializing = false;
    [ObservableProperty]
    private bool _isActive = false;

    protected virtual bool CanReInitialize { get; set; }

    public PageViewModel(IPopupManager popupManager, ILogger logger)
    {
        _popupManager = popupManager ?? throw new ArgumentNullException(nameof(popupManager));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    protected IPopupManager PopupManager => _popupManager;

    protected Task AlertAsync(string title, string text) => _popupManager.AlertAsync(title, text);

    protected Core.Providers.DisposeObject Loading() => _popupManager.Loading();

    /// <summary>
    /// IsActive becomes true only if HandleActivate returns normally; if it throws, the flag keeps
    /// its old value and the exception is only logged.
    /// </summary>
    public void Activate()
    {
        _logger.LogDebug("Activating {ViewModel} instance", GetType().Name);
        try
        {
            // Disposing the loading handle at the end of the block ends the indicator even when
            // HandleActivate throws.
            using (_popupManager.Loading())
            {
                HandleActivate();
                IsActive = true;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to activate {ViewModel} instance", GetType().Name);
        }
    }
    /// <summary>
    /// Unlike Activate, no loading indicator is shown; on an exception IsActive keeps its old
    /// value.
    /// </summary>
    public void Deactive()
    {
        _logger.LogDebug("Deactivating {ViewModel} instance", GetType().Name);
        try
        {
            HandleDeactive();
            IsActive = false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to deactive {ViewModel} instance", GetType().Name);
        }
    }

    public async Task InitializeAsync(TInitArgs args, CancellationToken cancellationToken = default)
    {
        if (Initialized && !CanReInitialize)
        {
            _logger.LogDebug("Skip initializing {ViewModel} instance, already initialized", GetType().Name);
            return;
        }

        // Starts true so that any exit before the awaited hook completes, whether cancellation or
        // failure, leaves Initialized false in the finally block.
        var errorOrCancel = true;

        Initializing = true;
        try
        {
            using (_popupManager.Loading())
            {
                _logger.LogDebug("Initializing {ViewModel} instance", GetType().Name);

                await HandleInitializeAsync(args, cancellationToken);
                errorOrCancel = false;
            }
        }
        catch (TaskCanceledException ex)
        {
            // Only TaskCanceledException takes this path, which logs a warning and shows no alert.
            _logger.LogWarning(ex, "Initializing {ViewModel} instance cancelled", GetType().Name);
        }
        catch (Exception ex)
        {
            // Any other exception shows a generic error alert to the user and is logged.
            await _popupManager.AlertAsync(Shared.Error_Title, Shared.ApplicationException);
            _logger.LogError(ex, "Failed to initialize {ViewModel} instance", GetType().Name);
        }
        finally
        {
            // A failed re-initialization also resets Initialized to false, even if an earlier run
            // succeeded.
            Initialized = !errorOrCancel;
            Initializing = false;
        }
    }

    protected virtual void HandleActivate() { }

    protected virtual void HandleDeactive() { }

    /// <summary>
    /// A successful result does nothing; a failed one shows only the first reason's message, so it
    /// must carry at least one reason or Reasons[0] throws.
    /// </summary>
    protected async Task HandleErrorResultAsync(Result result)
    {
        if (result.IsFailed)
        {
            await _popupManager.AlertAsync(Shared.AlertTitle_FailedOperation, result.Reasons[0].Message);
        }
    }

    /// <summary>
    /// Subclass hook that does the actual loading; its exceptions reach the catch blocks in
    /// InitializeAsync.
    /// </summary>
    protected abstract Task HandleInitializeAsync(TInitArgs args, CancellationToken cancellationToken = default);
}
