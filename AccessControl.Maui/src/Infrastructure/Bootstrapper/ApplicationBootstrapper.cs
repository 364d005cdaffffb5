using AccessControl.Data.Access.DatabaseContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace AccessControl.Maui.Infrastructure.Bootstrapper;

/// <summary>
/// Brings the local database to the current schema before the first page is built, wiping it
/// first when asked.
/// </summary>
internal class ApplicationBootstrapper : IApplicationBootstrapper
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<ApplicationBootstrapper> _logger;

    public ApplicationBootstrapper(IServiceProvider serviceProvider, ILogger<ApplicationBootstrapper> logger)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task InitializeAsync(bool clearDatabase, CancellationToken cancellationToken = default)
    {
        // The context is disposed when this method returns, so it serves only this start-up step.
        await using var appDbContext = _serviceProvider.GetRequiredService<AppDbContext>();

        if (clearDatabase)
        {
            _logger.LogWarning("Clearing the local database");
            // Deleting has to come before MigrateAsync so the schema is rebuilt on an empty
            // database. All local data is lost.
            await appDbContext.Database.EnsureDeletedAsync(cancellationToken);
        }

        // Creates the database if it is missing. Otherwise only pending migrations are applied.
        await appDbContext.Database.MigrateAsync(cancellationToken);
        _logger.LogInformation("Local database ready");
    }
}
