using AccessControl.Data.Model;
using DorvoTia.Scanning.Models;

namespace AccessControl.Core.Services.Interfaces
{
	/// <summary>
	/// Per-user settings kept in the user's local sqlite database.
	/// </summary>
	public interface IUserConfigurationService
	{
		/// <summary>
		/// Gets user configuration from the database for a given id
		/// </summary>
		/// <param name="userId">ID of the user to find & return configuration</param>
		/// <param name="cancellationToken"></param>
		/// <returns>UserConfiguration found or null</returns>
		Task<UserConfiguration?> GetUserConfigurationAsync(int userId, CancellationToken cancellationToken = default);

		/// <summary>
		/// Creates a sqlite database locally for the user and created base configuration in it.
		/// (If it already exists, then it will populate after first deleting it)
		/// </summary>
		/// <param name="userId">User Id</param>
		/// <param name="assignedDeviceId">Id of the device user was assigned to</param>
		/// <returns></returns>
		Task<FluentResults.Result<UserConfiguration>> SetupUserConfigurationAsync(int userId, long assignedDeviceId,
			CancellationToken cancellationToken = default);
		/// <summary>
		/// Updates only the settings given a non-null value. A null parameter leaves that setting
		/// unchanged, so this overload cannot clear a setting to null. Use the Action overload for
		/// that.
		/// </summary>
		Task<FluentResults.Result<UserConfiguration>> UpdateUserConfigurationAsync(int userId, string? languageCode = null, int? remoteSyncRate = null, int? eventConfigurationSyncRate = null, int? maxBarcodeCharacters = null, bool? useFrontCamera = null, ScanMode? scanMode = null, long? selectedAreaId = null, long? selectedEntranceId = null, bool? useNfc = null, ApplicationTheme? applicationTheme = null,
			CancellationToken cancellationToken = default);

		/// <summary>
		/// Gets user configuration from the database & updates it with the change provided.
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="change">Change to record</param>
		/// <param name="cancellationToken"></param>
		Task<FluentResults.Result<UserConfiguration>> UpdateUserConfigurationAsync(int userId, Action<UserConfiguration> change,
			CancellationToken cancellationToken = default);
	}
}
