/*
 * Displays alerts, OK/Cancel prompts and a shared loading popup. Loading calls are counted: the
 * popup appears 400 ms after a call if any handle is still undisposed, and is removed when the
 * last handle is disposed. The lock keeps the shown/hidden state consistent between the delayed
 * push and the dispose.
 */
using AccessControl.Core.Providers;
using AccessControl.Maui.UI.Popups;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.Resources;
using Mopups.Pages;
using Mopups.Services;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace AccessControl.Maui.Infrastructure;
public class PopupManager : IPopupManager
{
	private int _loadingCount = 0;
	private LoadingState _loading = LoadingState.Hidden;
	private enum LoadingState
	{
		Hidden,
		Loaded
	}

	private object _loadingLock = new object();
	public async Task AlertAsync(string title, string text)
	{
		await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(title, text, Shared.Ok);
	}

	public async Task<bool> DecideAsync(string title, string text)
	{
		return await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () => await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(title, text, Shared.Ok, Shared.Cancel));
	}

	public DisposeObject Loading()
	{
		Interlocked.Increment(ref _loadingCount);
		Task.Run(() =>
		{
			// Operations that finish within this delay never show the popup.
			Thread.Sleep(400);
			lock (_loadingLock)
			{
				if (_loadingCount > 0 && _loading == LoadingState.Hidden)
				{
					MopupService.Instance.PushAsync(new LoadingPopup(), false).ConfigureAwait(false).GetAwaiter().GetResult();
					_loading = LoadingState.Loaded;
				}
			}
		});
		return new DisposeObject(() =>
		{
			Interlocked.Decrement(ref _loadingCount);
			lock (_loadingLock)
			{
				// Only the last outstanding handle pops, and only if the popup was actually
				// pushed.
				if (_loadingCount == 0 && _loading == LoadingState.Loaded)
				{
					_ = Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => MopupService.Instance.PopAsync(false));
					_loading = LoadingState.Hidden;
				}
			}
		});
	}
}
