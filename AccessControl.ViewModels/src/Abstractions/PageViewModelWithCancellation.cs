/*
 * Extends the page base with a cancellation token source tied to activation. Activating creates a
 * fresh source, while deactivating or disposing cancels and disposes it. Subclasses read
 * ActiveCancellationToken to stop work when the page goes inactive. The token is null before the
 * first activation and after deactivation.
 */
using AccessControl.ViewModels.Infrastructure;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;

namespace AccessControl.ViewModels.Abstractions;

public abstract class PageViewModelWithCancellation<TInitArgs> : PageViewModel<TInitArgs>, IDisposable
{
    private CancellationTokenSource? _cancellationTokenSource;
    protected CancellationToken? ActiveCancellationToken => _cancellationTokenSource?.Token;

    protected PageViewModelWithCancellation(IPopupManager popupManager, ILogger logger) : base(popupManager, logger)
    {
    }
    protected override void HandleActivate()
    {
        _cancellationTokenSource = new();
    }
    protected override void HandleDeactive()
    {
        HandleCancel();
    }
    private bool _disposedValue;
    private void HandleCancel()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        // Clearing the field makes a repeated call a no-op and turns ActiveCancellationToken to
        // null.
        _cancellationTokenSource = null;
    }
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                HandleCancel();
            }

            // Set even when disposing is false, so this path cancels the source at most once.
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
