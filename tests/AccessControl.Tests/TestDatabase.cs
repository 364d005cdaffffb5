/*
 * Gives each test a throwaway SQLite file: the constructor registers the app's services, applies
 * any test overrides, builds the provider and migrates; disposal then releases the provider,
 * pooled connections and the file.
 */
using AccessControl.Core.Services.Extensions;
using AccessControl.Data.Access.DatabaseContext;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace AccessControl.Tests;

/// <summary>
/// A migrated SQLite file with the core services registered over it, as the app registers them.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"ac-{Guid.NewGuid():N}.db");

    public TestDatabase(Action<IServiceCollection>? configure = null)
    {
        var services = new ServiceCollection().AddLogging().AddServices();
        // Transient, so each NewContext call returns a separate context instance.
        services.AddDbContext<AppDbContext>(o => o.UseSqlite($"Filename={_file}"), ServiceLifetime.Transient);
        configure?.Invoke(services);
        Services = services.BuildServiceProvider();
        using var db = NewContext();
        db.Database.Migrate();
    }

    public ServiceProvider Services { get; }

    public AppDbContext NewContext() => Services.GetRequiredService<AppDbContext>();

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    public void Dispose()
    {
        Services.Dispose();
        // Pooled SQLite connections can keep the file open, so pools are cleared before the file
        // is deleted.
        SqliteConnection.ClearAllPools();
        File.Delete(_file);
    }
}
