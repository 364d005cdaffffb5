/*
 * Starts timers with a tick callback, moves observables onto the main thread, and queues actions
 * there, returning a bool result.
 */
namespace AccessControl.ViewModels.Infrastructure;

public interface ISchedulerProvider
{
    ITimer StartTimer(TimeSpan interval, Func<Task> onTick);
    IObservable<T> ObserveOnMainThread<T>(IObservable<T> observable);
    bool ScheduleOnMainThread(Action action);
}
