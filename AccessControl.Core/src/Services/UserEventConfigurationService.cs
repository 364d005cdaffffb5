/*
 * Persists per-event user settings, keyed by EventId, through a context obtained from
 * IDbContextProvider. Reads are untracked and return null when the event has no record.
 * SaveEventAllowedTicketsConfigurationAsync takes the provider's lock, loads or creates the
 * event's record, sets its ticket type ids and passes it to _SaveUserEventConfigurationAsync. That
 * method chooses between insert, in-place save and update from the Id and the tracking state.
 * Deleting a missing record returns a failure. Exceptions are logged and returned as failed
 * results.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using AccessControl.Resources.Services;
using Error = AccessControl.Resources.Services.Error;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace AccessControl.Core.Services;

public class UserEventConfigurationService : IUserEventConfigurationService
{
    private ILogger<UserEventConfigurationService> _logger;
    private readonly IDbContextProvider _dbContextProvider;

    public UserEventConfigurationService(IDbContextProvider dbContextProvider,
        ILogger<UserEventConfigurationService> logger)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<UserEventConfiguration?> GetUserEventConfigurationAsync(long eventId,
        CancellationToken cancellationToken = default)
    {
        AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();
        UserEventConfiguration? userEventConfiguration = await dbContext.UserEventConfigurations
            .AsNoTracking()
            .FirstOrDefaultAsync(w => w.EventId == eventId, cancellationToken);

        return userEventConfiguration;
    }

    public async Task<Result<UserEventConfiguration>> SaveEventAllowedTicketsConfigurationAsync(long eventId,
        List<string> ticketTypeIds,
        CancellationToken cancellationToken = default)
    {
        // The lock is disposed only when the block ends, after the awaited save, so the lookup,
        // the change and the save all happen while it is held.
        using (_dbContextProvider.Lock())
        {
            AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();
            // Tracked query, so an existing record is modified in place and saved without calling
            // Update.
            UserEventConfiguration? userEventConfiguration = await dbContext.UserEventConfigurations
                .FirstOrDefaultAsync(w => w.EventId == eventId, cancellationToken);
            // A newly created record keeps Id 0, which makes the save step insert it.
            if (userEventConfiguration is null)
                userEventConfiguration = new UserEventConfiguration
                {
                    EventId = eventId,
                    TicketTypeIds = ticketTypeIds
                };
            else
            {
                userEventConfiguration.TicketTypeIds = ticketTypeIds;
            }

            return await _SaveUserEventConfigurationAsync(userEventConfiguration, cancellationToken);
        }
    }

    public async Task<Result<UserEventConfiguration>> SaveUserEventConfigurationAsync(
        UserEventConfiguration userEventConfiguration,
        CancellationToken cancellationToken = default)
    {
        // Unlike the ticket-type save, this path does not take the provider's lock.
        return await _SaveUserEventConfigurationAsync(userEventConfiguration, cancellationToken);
    }

    public async Task<Result> DeleteUserEventConfigurationAsync(long eventId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();
            UserEventConfiguration? existingEventConfiguration =
                dbContext.UserEventConfigurations.SingleOrDefault(w => w.EventId == eventId);

            // A missing record is reported as a failure but is not logged.
            if (existingEventConfiguration is null)
                return Result.Fail($"User event configuration for event {eventId} does not exist.");

            dbContext.UserEventConfigurations.Remove(existingEventConfiguration);

            await dbContext.SaveChangesAsync(cancellationToken);

            return Result.Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to delete user event configuration");
            return Result.Fail("Unable to delete user event configuration");
        }
    }

    private async Task<Result<UserEventConfiguration>> _SaveUserEventConfigurationAsync(
        UserEventConfiguration userEventConfiguration,
        CancellationToken cancellationToken = default)
    {
        try
        {
            AppDbContext dbContext = _dbContextProvider.GetOrCreateDbContext();

            // Id 0 marks a new entity to insert. A tracked entity is saved without Add or Update.
            // An untracked entity with an Id has its values applied to the tracked instance with
            // the same key, or is attached as modified.
            if (userEventConfiguration.Id == 0)
                dbContext.UserEventConfigurations.Add(userEventConfiguration);
            else if (dbContext.Entry(userEventConfiguration).State == EntityState.Detached)
            {
                // Local only searches entities this context already tracks and does not query the
                // database.
                UserEventConfiguration? trackedConfiguration = dbContext.UserEventConfigurations.Local
                    .FirstOrDefault(w => w.Id == userEventConfiguration.Id);
                // Update attaches the object and marks all of its properties as modified.
                if (trackedConfiguration is null)
                    dbContext.UserEventConfigurations.Update(userEventConfiguration);
                else
                    dbContext.Entry(trackedConfiguration).CurrentValues.SetValues(userEventConfiguration);
            }

            await dbContext.SaveChangesAsync(cancellationToken);

            // Returns the caller's instance. On the SetValues path that instance stays detached.
            return Result.Ok(userEventConfiguration);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to save user event configuration");
            return Result.Fail(Error.UserEventConfiguration_UnableToSave);
        }
    }
}
