/*
 * Hands out one lazily created AppDbContext per provider instance and runs transactions and a
 * one-at-a-time lock around it. GetOrCreateDbContext resolves the context from a new DI scope on
 * first use and keeps it until Dispose, and every other method goes through it, so they all act on
 * that same context. TryBeginTransaction opens a transaction only when none is open. Lock blocks
 * until the semaphore is free and hands back a DisposeObject whose Dispose releases it.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace AccessControl.Core.Providers
{
    public class DbContextProvider : IDbContextProvider, IDisposable
    {
        #region Constructors

        public DbContextProvider(
            IServiceProvider serviceProvider,
            Microsoft.Extensions.Logging.ILogger<DbContextProvider> logger)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion

        #region Private & Public Fields

        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<DbContextProvider> _logger;
        private AppDbContext _dbContext;
        /// <summary>
        /// Initial and maximum count of 1 let only one caller hold Lock at a time; a second Lock
        /// call waits until the holder disposes its DisposeObject.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new(1, 1);

        #endregion

        #region Public Methods

        public AppDbContext GetOrCreateDbContext()
        {
            // The context is created once and reused on later calls, so changes tracked by one
            // caller stay visible to the next.
            if (_dbContext is null)
            {
                var scope = _serviceProvider.CreateScope();
                _dbContext = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            }
            
            return _dbContext;
        }


        /// <summary>
        /// Returns null when a transaction is already open on the shared context, so only the
        /// caller that got a non-null transaction should commit or roll back.
        /// </summary>
        public IDbContextTransaction TryBeginTransaction()
        {
            var transaction = GetOrCreateDbContext().Database.CurrentTransaction is null
                ? GetOrCreateDbContext().Database.BeginTransaction() 
                : null;

            // The download jobs share this transaction and save in any order, so foreign keys
            // are checked when it commits.
            if (transaction != null)
            {
                // SQLite switches defer_foreign_keys off again at each commit or rollback, so it
                // is set anew for every transaction begun here.
                GetOrCreateDbContext().Database.ExecuteSqlRaw("PRAGMA defer_foreign_keys = ON");
            }

            return transaction;
        }

        public void CommitTransaction()
        {
            // Pending tracked changes are saved before the commit so they are written inside the
            // transaction.
            GetOrCreateDbContext().SaveChanges();
            GetOrCreateDbContext().Database.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            GetOrCreateDbContext().Database.RollbackTransaction();
        }

        public DisposeObject Lock()
        {
            _semaphoreSlim.Wait();
            // Disposing the returned object calls LockDispose, which releases the semaphore.
            return new DisposeObject(LockDispose);
        }

        #endregion

        #region "Private Methods"

        private void LockDispose()
        {
            _semaphoreSlim.Release();
        }

        #endregion

        public void Dispose()
        {
            // After this the next GetOrCreateDbContext call resolves a fresh context.
            _dbContext?.Dispose();
            _dbContext = null;
        }
    }
}
