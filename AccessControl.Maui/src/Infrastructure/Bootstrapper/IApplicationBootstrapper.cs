/*
 * Contract for startup work, optionally clearing the local database first.
 */
namespace AccessControl.Maui.Infrastructure.Bootstrapper;

internal interface IApplicationBootstrapper
{
    Task InitializeAsync(bool clearDatabase, CancellationToken cancellationToken = default);
}
