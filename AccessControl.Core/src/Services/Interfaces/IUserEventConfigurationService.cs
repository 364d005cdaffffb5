using AccessControl.Data.Model;

namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Per-event settings stored locally for the current user.
	/// </summary>
	public interface IUserEventConfigurationService
	{
		/// <summary>
		/// Gets user event configuration from the database
		/// </summary>
		/// <param name="eventId">ID of the event to find & return configuration</param>
		/// <param name="cancellationToken"></param>
		/// <returns>UserEventConfiguration found or null</returns>
		Task<UserEventConfiguration?> GetUserEventConfigurationAsync(long eventId, CancellationToken cancellationToken = default);
		/// <summary>
		/// Saves new user event configuration in the database
		/// </summary>
		/// <param name="eventId">Event Id</param>
		/// <param name="ticketTypeIds">List of ticket type IDs to allow for the user</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<FluentResults.Result<UserEventConfiguration>> SaveEventAllowedTicketsConfigurationAsync(long eventId, List<string> ticketTypeIds,
			CancellationToken cancellationToken = default);
		/// <summary>
		/// Saves the whole configuration as given, replacing the stored values for its event.
		/// </summary>
		Task<FluentResults.Result<UserEventConfiguration>> SaveUserEventConfigurationAsync(
			UserEventConfiguration userEventConfiguration, CancellationToken cancellationToken = default);

		/// <summary>
		/// Deletes user event configuration and replaces it with clean (empty) configuration.
		/// </summary>
		/// <param name="eventId">Id of the event (can be empty)</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<FluentResults.Result> DeleteUserEventConfigurationAsync(long eventId, CancellationToken cancellationToken = default);
	}
}
