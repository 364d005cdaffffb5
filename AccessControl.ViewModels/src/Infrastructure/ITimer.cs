/*
 * Disposable timer that raises OnTick and is controlled through Start, Stop and Pause.
 */
namespace AccessControl.ViewModels.Infrastructure;

public interface ITimer : IDisposable
{
    event EventHandler OnTick;
    void Start();
    void Stop();
    void Pause();
}
