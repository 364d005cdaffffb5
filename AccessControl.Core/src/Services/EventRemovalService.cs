/*
 * Deletes downloaded data in three independent operations: all event data, a single event, or the
 * whole area configuration. Each one takes the provider's lock for its full run, works on the
 * provider's shared context, and wraps its deletes in a transaction when the provider returns one.
 * Tables are emptied one at a time through ClearDbSet, and cancellation is checked between steps.
 * A cancelled run rolls back and still returns a successful Result carrying a CancelledReason, so
 * callers must inspect the reasons. Exceptions are logged and turned into a failed Result holding
 * the exception message.
 */
using System.Linq.Expressions;
using AccessControl.Core.Extensions;
using AccessControl.Core.Models;
using AccessControl.Core.Providers;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace AccessControl.Core.Services;

public class EventRemovalService : IEventRemovalService
{
	private readonly IDbContextProvider _dbContextProvider;
	private readonly ILogger _logger;

	public EventRemovalService(IDbContextProvider dbContextProvider, ILogger<EventRemovalService> logger)
	{
		_dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}

	public async Task<Result> ClearAllEventsAsync(CancellationToken cancellationToken = default)
	{
		_logger.LogInformation("Clearing database from previously downloaded data");
		// The using declaration keeps the lock until the method returns, covering the whole delete
		// sequence and the finally block.
		using var _ = _dbContextProvider.Lock();
		var appDbContext = _dbContextProvider.GetOrCreateDbContext();
		try
		{
			// TryBeginTransaction can return null, and every rollback and commit below checks for
			// that; without a transaction, tables already emptied by ExecuteDelete stay empty when
			// the run stops early.
			using var tran = _dbContextProvider.TryBeginTransaction();
			try
			{
				// Scans and UserEventConfigurations carry an EventId, so they are deleted before
				// Events; Orders go last.
				ClearDbSet(appDbContext.Scans);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}
					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.UserEventConfigurations);
				// ExecuteDelete has already run its DELETE on the database, so SaveChangesAsync
				// only flushes whatever tracked changes the shared context holds.
				await appDbContext.SaveChangesAsync(cancellationToken);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.Syncs);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}
					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.Events);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}
					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.Orders);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}
					return Result.Ok().WithReason(new CancelledReason());
				}
				if (!cancellationToken.IsCancellationRequested)
				{
					await appDbContext.SaveChangesAsync(cancellationToken);
					if (tran != null)
					{
						await tran.CommitAsync(cancellationToken);
					}
				}
				else
				{
					if (tran != null)
					{
						await tran.RollbackAsync(cancellationToken);
					}
				}

				return Result.Ok();
			}
			catch (Exception)
			{
				// Rolls back and rethrows so the outer handler does the logging and builds the
				// failed Result.
				if (tran != null)
				{
					await tran.RollbackAsync(cancellationToken);
				}

				throw;
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Failed to clear database");
			// The tracker is cleared here only on failure; the successful path leaves it as it is.
			// An OperationCanceledException thrown by SaveChangesAsync also lands here and is
			// reported as a failure, not as cancelled.
			appDbContext.ChangeTracker.Clear();
			return Result.Fail(new Error(ex.Message));
		}
		finally
		{
			_logger.LogInformation("Clearing database completed");
		}
	}

	/// <summary>
	/// Example: for eventId 42 this deletes scans and user event configurations whose EventId is
	/// 42, then the event with Id 42; if none exist, nothing is deleted and Ok is returned.
	/// </summary>
	public async Task<Result> RemoveEventAsync(long eventId, CancellationToken cancellationToken = default)
	{
		_logger.LogInformation($"Removing event with id {eventId} from database");
		using var _ = _dbContextProvider.Lock();
		var appDbContext = _dbContextProvider.GetOrCreateDbContext();
		try
		{
			using var tran = _dbContextProvider.TryBeginTransaction();
			try
			{
				ClearDbSet(appDbContext.Scans, w => w.EventId == eventId);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.UserEventConfigurations, w => w.EventId == eventId);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.Events, w => w.Id == eventId);
				await appDbContext.SaveChangesAsync(cancellationToken);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}
				if (!cancellationToken.IsCancellationRequested)
				{
					await appDbContext.SaveChangesAsync(cancellationToken);
					if (tran != null)
					{
						await tran.CommitAsync(cancellationToken);
					}
				}
				else
				{
					if (tran != null)
					{
						await tran.RollbackAsync(cancellationToken);
					}
				}

				return Result.Ok();
			}
			catch (Exception)
			{
				if (tran != null)
				{
					await tran.RollbackAsync(cancellationToken);
				}

				throw;
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, $"Failed to remove event with id {eventId}");
			return Result.Fail(new Error(ex.Message));
		}
		finally
		{
			// Runs on success, cancellation and failure alike, so the shared context holds no
			// tracked entities after a removal.
			appDbContext.ChangeTracker.Clear();
			_logger.LogInformation($"Removal of event with id {eventId} completed");
		}
	}

	public async Task<Result> ClearAreaConfigurationAsync(CancellationToken cancellationToken = default)
	{
		_logger.LogInformation("Clean all AreaConfiguration from database");
		using var _ = _dbContextProvider.Lock();
		var appDbContext = _dbContextProvider.GetOrCreateDbContext();
		try
		{
			using var tran = _dbContextProvider.TryBeginTransaction();
			try
			{
				//Removed current configuration for user before removing Area etc.
				var users = appDbContext.UserConfigurations.ToList();
				// All rows are loaded into memory and tracked, since the query has no
				// AsNoTracking; they are detached again by the ChangeTracker.Clear in finally.
				users.ForEach(f =>
				               {
					               f.ScanMode = null;
					               f.SelectedAreaId = null;
					               f.SelectedEntranceId = null;
				               });
				appDbContext.BulkUpdate(users);

				// Tables are emptied in a fixed order: entrance restrictions, entrances, areas,
				// then area configurations; reordering them changes which rows still exist when
				// each DELETE runs.
				ClearDbSet(appDbContext.EntranceRestrictions);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}


				ClearDbSet(appDbContext.Entrances);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.Areas);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}

				ClearDbSet(appDbContext.AreaConfigurations);
				if (cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						appDbContext.ChangeTracker.Clear();
						await tran.RollbackAsync(CancellationToken.None);
					}

					return Result.Ok().WithReason(new CancelledReason());
				}

				if (!cancellationToken.IsCancellationRequested)
				{
					if (tran != null)
					{
						await appDbContext.SaveChangesAsync(cancellationToken);
						await tran.CommitAsync(cancellationToken);
					}
				}
				else
				{
					if (tran != null)
					{
						await tran.RollbackAsync(cancellationToken);
					}
				}

				return Result.Ok();
			}
			catch (Exception)
			{
				if (tran != null)
				{
					await tran.RollbackAsync(cancellationToken);
				}

				throw;
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Failed to remove AreaConfiguration");
			return Result.Fail(new Error(ex.Message));
		}
		finally
		{
			appDbContext.ChangeTracker.Clear();
			_logger.LogInformation("Removal of AreaConfiguration completed");
		}
	}

	/// <summary>
	/// Issues one DELETE for the rows matching filter, run immediately through ExecuteDelete rather
	/// than through the change tracker, so SaveChanges is not needed and tracked copies of deleted
	/// rows are not updated; if no rows match, nothing is deleted.
	/// </summary>
	private static void ClearDbSet<T>(DbSet<T> dbSet, Expression<Func<T, bool>> filter) where T : class
	{
		dbSet.Where(filter).ExecuteDelete();
	}

	/// <summary>
	/// Same as the filtered overload but deletes every row in the table; an empty table is not an
	/// error.
	/// </summary>
	private static void ClearDbSet<T>(DbSet<T> dbSet) where T : class
	{
		dbSet.ExecuteDelete();
	}
}
