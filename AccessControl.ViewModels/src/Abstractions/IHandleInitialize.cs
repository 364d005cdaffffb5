/*
 * Contract for one-argument asynchronous initialization that reports whether it has completed.
 */
namespace AccessControl.ViewModels.Abstractions;

public interface IHandleInitialize<TInitArgs>
{
    bool Initialized { get; }
    Task InitializeAsync(TInitArgs args, CancellationToken cancellationToken = default);
}
