/*
 * Answers area configuration questions from two sources: the backend API says whether the feature
 * is on, and the local database supplies the configuration, areas, entrances and events. Each
 * local lookup except GetAreaConfigurationAsync first calls HasAreaConfigurationAsync. So when the
 * AreaConfigurations table is empty, the area and entrance lookups return null and GetEventsAsync
 * returns an empty list. All queries use AsNoTracking, so returned entities are detached from the
 * context and edits to them are not saved through it.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using Microsoft.EntityFrameworkCore;
using DorvoTia.ApiClient.AccessControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.Core.Services
{
    public class AreaConfigurationService : IAreaConfigurationService
    {
        private readonly IAccessControlApiClient _accessControlApiClient;
        private readonly AppDbContext _appDbContext;

        public AreaConfigurationService(
            IAccessControlApiClient accessControlApiClient,
            AppDbContext appDbContext)
        {
            _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
            _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
        }

        /// <summary>
        /// Check if area configuration is enabled on backend
        /// </summary>
        public async Task<bool> IsAreaConfigurationEnabledAsync(CancellationToken cancellationToken = default)
        {
            return await _accessControlApiClient.IsAreaConfigurationEnabledAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Check if local database has area configuration data
        /// </summary>
        public async Task<bool> HasAreaConfigurationAsync(CancellationToken cancellationToken = default)
        {
            // Gate for the other lookups, so each gated call runs this extra existence query
            // before its own.
            return await _appDbContext.AreaConfigurations.AsNoTracking().AnyAsync(cancellationToken);
        }

        /// <summary>
        /// Get area configuration from local database
        /// </summary>
        public async Task<AreaConfiguration> GetAreaConfigurationAsync(CancellationToken cancellationToken = default)
        {
            // Uses FirstOrDefaultAsync with no ordering: returns one configuration row, or null
            // when the table is empty.
            return await _appDbContext.AreaConfigurations.AsNoTracking().FirstOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// Get all areas from local database
        /// </summary>
        public async Task<List<Area>> GetAreasAsync(CancellationToken cancellationToken = default)
        {
            // A null here means there is no configuration at all, while an empty list means
            // configuration exists but has no areas.
            if (!await HasAreaConfigurationAsync(cancellationToken))
                return null;

            return await _appDbContext.Areas.AsNoTracking().ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Get specific area by ID
        /// </summary>
        public async Task<Area> GetAreaAsync(long areaId, CancellationToken cancellationToken = default)
        {
            if (!await HasAreaConfigurationAsync(cancellationToken))
                return null;

            return await _appDbContext.Areas.AsNoTracking().FirstOrDefaultAsync(x => x.Id == areaId, cancellationToken);
        }

        /// <summary>
        /// Get entrances for specific area
        /// </summary>
        public async Task<List<Entrance>> GetEntrancesAsync(long areaId, CancellationToken cancellationToken = default)
        {
            if (!await HasAreaConfigurationAsync(cancellationToken))
                return null;

            // An area ID with no entrances gives an empty list, not null.
            return await _appDbContext.Entrances.Where(x => x.AreaId == areaId).AsNoTracking().ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Get specific entrance by ID
        /// </summary>
        public async Task<Entrance> GetEntranceAsync(long entranceId, CancellationToken cancellationToken = default)
        {
            if (!await HasAreaConfigurationAsync(cancellationToken))
                return null;

            return await _appDbContext.Entrances.AsNoTracking().FirstOrDefaultAsync(x => x.Id == entranceId, cancellationToken);
        }

        /// <summary>
        /// Get restricted events for specific entrance
        /// </summary>
        public async Task<List<Event>> GetEventsAsync(long areaId, long entranceId, CancellationToken cancellationToken = default)
        {
            if (!await HasAreaConfigurationAsync(cancellationToken))
                return new List<Event>();

            // Loads the entrance only if it matches both IDs, so an entrance from another area
            // yields no events; for example, entrance 5 of area 2 requested with area 3 returns an
            // empty list.
            var entrance = await _appDbContext.Entrances
                .Include(x => x.Restrictions)
                .AsNoTracking()
                .Where(x => x.Id == entranceId && x.AreaId == areaId)
                .FirstOrDefaultAsync(cancellationToken);

            if (entrance == null || entrance.Restrictions == null)
                return new List<Event>();

            // Events are read through EntranceRestrictions by entrance ID. Distinct collapses
            // several restrictions pointing to the same event into one, and each event comes back
            // with its TicketTypes loaded.
            return await _appDbContext.EntranceRestrictions
                .AsNoTracking()
                .Where(x => x.EntranceId == entranceId)
                .Select(s => s.Event)
                .Distinct()
                .Include(e => e.TicketTypes)
                .ToListAsync(cancellationToken);
        }
    }
}
