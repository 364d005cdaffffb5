using AccessControl.Data.Model;

namespace AccessControl.Core.Services.Interfaces
{
    public interface IAreaConfigurationService
    {
        /// <summary>
        /// Determines whether the user has area configuration enabled.
        /// </summary>
        /// <param name="cancellationToken"></param>
        Task<bool> IsAreaConfigurationEnabledAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Determines whether the user has any area configuration stored.
        /// </summary>
        /// <param name="cancellationToken"></param>
        Task<bool> HasAreaConfigurationAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Attempts to retrieve the device's area configuration.
        /// </summary>
        /// <remarks><p>Returns null if unable to find or the device is not using an area configuration.</p></remarks>
        /// <param name="cancellationToken"></param>
        /// <returns>Instance of <see cref="AreaConfiguration"/> if found, else null.</returns>
        Task<AreaConfiguration> GetAreaConfigurationAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Attempts to retrieve the device's areas.
        /// </summary>
        /// <remarks><p>If any areas are found, it is implied that the user has enabled area configuration.</p></remarks>
        /// <param name="cancellationToken"></param>
        /// <returns>Instance of <see cref="List{Area}"/> if anything found, else null.</returns>
        Task<List<Area>> GetAreasAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Attempts to retrieve the device's area.
        /// </summary>
        /// <remarks><p>If an area with the relevant identifier is found, it is implied that the user has enabled area configuration.</p></remarks>
        /// <param name="areaId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Instance of <see cref="Area"/> if found, else null.</returns>
        Task<Area> GetAreaAsync(long areaId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Attempts to retrieve the device's entrances.
        /// </summary>
        /// <remarks><p>If any entrances are found, it is implied that the user has enabled area configuration.</p></remarks>
        /// <param name="areaId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Instance of <see cref="List{Entrance}"/> if anything found, else null.</returns>
        Task<List<Entrance>> GetEntrancesAsync(long areaId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Attempts to retrieve the device's entrance.
        /// </summary>
        /// <remarks><p>If an entrance with the relevant identifier is found, it is implied that the user has enabled area configuration.</p></remarks>
        /// <param name="entranceId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Instance of <see cref="Entrance"/> if found, else null.</returns>
        Task<Entrance> GetEntranceAsync(long entranceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Attempts to retrieve the events for the device's area and entrance.
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="entranceId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Instance of <see cref="List{Event}"/>.</returns>
        Task<List<Event>> GetEventsAsync(long areaId, long entranceId, CancellationToken cancellationToken = default);
    }
}
