namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Removes locally stored event data. Each call reports success or failure through a
	/// FluentResults result rather than throwing for expected failures.
	/// </summary>
	public interface IEventRemovalService
	{
		/// <summary>
		/// Clears all scans and syncs configurations for ALL events
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<FluentResults.Result> ClearAllEventsAsync(CancellationToken cancellationToken = default);
		/// <summary>
		/// Clears all scans and the event configuration for the event.
		/// </summary>
		/// <param name="eventId">Event ID to remove</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<FluentResults.Result> RemoveEventAsync(long eventId, CancellationToken cancellationToken = default);
		/// <summary>
		/// Clears only the stored area configuration, without touching scans or per-event
		/// configuration.
		/// </summary>
		Task<FluentResults.Result> ClearAreaConfigurationAsync(CancellationToken cancellationToken = default);
	}
}
