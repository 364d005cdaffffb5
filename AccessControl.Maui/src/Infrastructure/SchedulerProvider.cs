using AccessControl.ViewModels.Infrastructure;
using ITimer = AccessControl.ViewModels.Infrastructure.ITimer;
using Microsoft.Maui.Dispatching;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace AccessControl.Maui.Infrastructure;
internal class SchedulerProvider : ISchedulerProvider
{
	public ITimer StartTimer(TimeSpan interval, Func<Task> onTick)
	{
		var timer = new SyncTimer(interval);
		// The timer is paused while onTick runs, so a slow tick never overlaps the next one; ticks
		// are spaced by the interval plus the handler's run time.
		timer.OnTick += async (o, e) =>
		{
			timer.Pause();
			try
			{
				await onTick();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex);
			}
			finally
			{
				timer.Start();
			}
		};
		timer.Start();
		return timer;
	}

	public IObservable<T> ObserveOnMainThread<T>(IObservable<T> observable)
	{
		// On the main thread its own synchronization context is taken; off it, this blocks until
		// the dispatcher's context is available. Either way, items from the returned observable
		// are delivered on the main thread.
		var dispatcher = Microsoft.Maui.Controls.Application.Current.Dispatcher;
		var syncContext = !dispatcher.IsDispatchRequired && System.Threading.SynchronizationContext.Current != null
			? System.Threading.SynchronizationContext.Current
			: dispatcher.GetSynchronizationContextAsync().ConfigureAwait(false).GetAwaiter().GetResult();
		return observable.ObserveOn(syncContext);
	}

	public bool ScheduleOnMainThread(Action action)
	{
		// Returns false when the dispatcher could not queue the action.
		return Microsoft.Maui.Controls.Application.Current.Dispatcher.Dispatch(action);
	}
}
