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
			await onTick();
			timer.Start();
		};
		timer.Start();
		return timer;
	}

	public IObservable<T> ObserveOnMainThread<T>(IObservable<T> observable)
	{
		// Blocks until the dispatcher's synchronization context is available, so items from the
		// returned observable are delivered on the main thread.
		var syncContext = Microsoft.Maui.Controls.Application.Current.Dispatcher.GetSynchronizationContextAsync().ConfigureAwait(false).GetAwaiter().GetResult();
		return observable.ObserveOn(syncContext);
	}

	public bool ScheduleOnMainThread(Action action)
	{
		// Returns false when the dispatcher could not queue the action.
		return Microsoft.Maui.Controls.Application.Current.Dispatcher.Dispatch(action);
	}
}
