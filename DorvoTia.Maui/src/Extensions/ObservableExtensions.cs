using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace DorvoTia.Maui.Extensions;

public static class ObservableExtensions
{
	/// <summary>
	/// Ignores sequential values until a specified duration is elapsed. The next value after that is let through and ignoring starts again
	/// </summary>
	/// <param name="observable">Observable that contains sequential values to ignore</param>
	/// <param name="duration">Duration after which the next sequential value will not be ignored</param>
	/// <param name="scheduler">Optional scheduler.</param>
	public static IObservable<T> SkipUntil<T>(this IObservable<T> observable, TimeSpan duration, IScheduler? scheduler = null)
	{
		scheduler ??= Scheduler.Default;
		// Defer gives each subscription its own stopwatch and flag, so separate subscribers never
		// share throttling state.
		return Observable.Defer(() =>
		{
			IStopwatch? stopwatch = null;
			bool resetStopWatch = false;
			return observable
				.Do(_ =>
				{
					// The first value always passes because no stopwatch exists yet. Timing
					// restarts at the first value that arrives after a passed one, not at the
					// passed value itself.
					if (resetStopWatch)
					{
						stopwatch = scheduler.StartStopwatch();
					}

					// A null stopwatch makes this comparison false.
					resetStopWatch = stopwatch?.Elapsed >= duration;
				})
				.Where(_ => stopwatch is null || stopwatch.Elapsed >= duration)
				.Do(_ => resetStopWatch = true);
		});
	}
}
