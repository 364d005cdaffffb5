// Working replacement of the Z.EntityFramework.Extensions package (not served by any registry
// here): the bulk calls the app makes, done through EF Core's change tracker, with the options
// the app sets honoured.
using Z.BulkOperations;

namespace Z.BulkOperations
{
    /// <summary>Options of one bulk operation.</summary>
    public class BulkOperation<T>
    {
        /// <summary>Insert the key values the entities carry instead of letting the store make them.</summary>
        public bool InsertKeepIdentity { get; set; }

        /// <summary>Read store-made values back into the entities.</summary>
        public bool AutoMapOutputDirection { get; set; } = true;

        /// <summary>Also insert or update the entities reachable through navigations.</summary>
        public bool IncludeGraph { get; set; }
    }
}

namespace Z.EntityFramework.Extensions
{
    /// <summary>Keeps the licence it is given; nothing here checks one.</summary>
    public static class LicenseManager
    {
        public static string LicenseName { get; private set; }

        public static string LicenseKey { get; private set; }

        public static void AddLicense(string licenseName, string licenseKey) => (LicenseName, LicenseKey) = (licenseName, licenseKey);
    }
}

namespace Microsoft.EntityFrameworkCore
{
    using Microsoft.EntityFrameworkCore.ChangeTracking;

    public static class BulkDbContextExtensions
    {
        public static Task BulkInsertAsync<T>(this DbContext context, IEnumerable<T> entities, Action<BulkOperation<T>> options = null, CancellationToken cancellationToken = default) where T : class
            => RunAsync(context, entities, EntityState.Added, options, cancellationToken);

        public static Task BulkInsertAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken) where T : class
            => RunAsync(context, entities, EntityState.Added, null, cancellationToken);

        public static Task BulkUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, Action<BulkOperation<T>> options = null, CancellationToken cancellationToken = default) where T : class
            => RunAsync(context, entities, EntityState.Modified, options, cancellationToken);

        public static Task BulkUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken) where T : class
            => RunAsync(context, entities, EntityState.Modified, null, cancellationToken);

        public static Task BulkDeleteAsync<T>(this DbContext context, IEnumerable<T> entities, Action<BulkOperation<T>> options = null, CancellationToken cancellationToken = default) where T : class
            => RunAsync(context, entities, EntityState.Deleted, options, cancellationToken);

        public static Task BulkDeleteAsync<T>(this DbContext context, IEnumerable<T> entities, CancellationToken cancellationToken) where T : class
            => RunAsync(context, entities, EntityState.Deleted, null, cancellationToken);

        public static void BulkUpdate<T>(this DbContext context, IEnumerable<T> entities, Action<BulkOperation<T>> options = null) where T : class
            => RunAsync(context, entities, EntityState.Modified, options, CancellationToken.None).GetAwaiter().GetResult();

        /// <summary>
        /// Saves the entities in the given state and leaves them untracked, as a bulk operation does.
        /// </summary>
        private static async Task RunAsync<T>(DbContext context, IEnumerable<T> entities, EntityState state, Action<BulkOperation<T>> configure, CancellationToken cancellationToken) where T : class
        {
            var options = new BulkOperation<T>();
            configure?.Invoke(options);
            var list = entities.ToList();
            if (list.Count == 0)
            {
                return;
            }

            var touched = new List<EntityEntry>();
            foreach (var entity in list)
            {
                var entry = context.Entry(entity);
                var tracked = state == EntityState.Added ? null : FindTracked(context, entry);
                if (tracked != null && tracked.Entity != entity)
                {
                    if (state == EntityState.Modified)
                    {
                        tracked.CurrentValues.SetValues(entity);
                    }
                    else
                    {
                        tracked.State = state;
                    }

                    touched.Add(tracked);
                    continue;
                }

                if (state == EntityState.Added && !options.InsertKeepIdentity)
                {
                    foreach (var key in entry.Metadata.FindPrimaryKey()!.Properties.Where(p => p.ValueGenerated == Metadata.ValueGenerated.OnAdd))
                    {
                        entry.Property(key.Name).CurrentValue = key.ClrType.IsValueType ? Activator.CreateInstance(key.ClrType) : null;
                    }
                }

                if (options.IncludeGraph && state != EntityState.Deleted)
                {
                    context.ChangeTracker.TrackGraph(entity, node =>
                    {
                        node.Entry.State = node.Entry.IsKeySet && state == EntityState.Modified ? EntityState.Modified : EntityState.Added;
                        touched.Add(node.Entry);
                    });
                }
                else
                {
                    entry.State = state;
                    touched.Add(entry);
                }
            }

            // Unlike the library, whose bulk calls write with their own commands outside the
            // change tracker, this stub saves through SaveChangesAsync, so any other pending
            // changes already tracked by the context are saved in the same call.
            await context.SaveChangesAsync(cancellationToken);
            foreach (var entry in touched.Where(e => e.State != EntityState.Detached))
            {
                entry.State = EntityState.Detached;
            }
        }

        private static EntityEntry FindTracked(DbContext context, EntityEntry entry)
        {
            var key = entry.Metadata.FindPrimaryKey()!;
            var values = key.Properties.Select(p => entry.Property(p.Name).CurrentValue).ToArray();
            return context.ChangeTracker.Entries().FirstOrDefault(e => e.Metadata == entry.Metadata && e.Entity != entry.Entity
                && key.Properties.Select(p => e.Property(p.Name).CurrentValue).SequenceEqual(values));
        }
    }
}
