using AccessControl.Core.Services.Interfaces;
using DorvoTia.ApiClient.AccessControl;
using FluentResults;
using Microsoft.Extensions.Logging;
using Error = AccessControl.Resources.Services.Error;

namespace AccessControl.Core.Services;

/// <summary>
/// Applies a device configuration, read from the API by the id a configuration QR code carries.
/// </summary>
public class DeviceConfigurationService : IDeviceConfigurationService
{
    private readonly IAccessControlApiClient _accessControlApiClient;
    private readonly IDeviceRegistrationService _deviceRegistrationService;
    private readonly ILogger<DeviceConfigurationService> _logger;

    public DeviceConfigurationService(IAccessControlApiClient accessControlApiClient, IDeviceRegistrationService deviceRegistrationService, ILogger<DeviceConfigurationService> logger)
    {
        _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
        _deviceRegistrationService = deviceRegistrationService ?? throw new ArgumentNullException(nameof(deviceRegistrationService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Saves the configuration's device settings, then returns its shows (code, name, start and
    /// allowed ticket types) and whether it names an area configuration.
    /// </summary>
    public async Task<Result<(IEnumerable<(long Id, string EventName, DateTime? Start, ICollection<string> TicketTypes)> results, bool isUsingAreaConfiguration)>> SaveConfigurationAsync(Guid deviceConfigurationId, CancellationToken cancellationToken = default)
    {
        try
        {
            var configuration = await _accessControlApiClient.GetDeviceConfigurationAsync(deviceConfigurationId, cancellationToken);

            // Device settings are saved before the shows are read, so they stay saved even if
            // mapping the shows later throws. A failed save returns its own errors.
            var saved = await _deviceRegistrationService.SaveDevicePushNotificationSettings(configuration.DeviceSettings, cancellationToken);
            if (saved.IsFailed)
            {
                return Result.Fail(saved.Errors);
            }

            // A missing show list counts as empty, and shows without a code are dropped. A missing
            // ticket type list becomes an empty one.
            var shows = (configuration.Shows ?? [])
                .Where(s => s.ShowCode.HasValue)
                .Select(s => ((long)s.ShowCode!.Value, s.ShowName, s.Start, s.TicketTypes ?? (ICollection<string>)new List<string>()))
                .ToList();

            return Result.Ok((shows.AsEnumerable(), configuration.AreaConfigurationId.HasValue));
        }
        catch (Exception ex)
        {
            // Any exception ends here, a cancellation included, and is reported as a download
            // failure rather than rethrown.
            _logger.LogError(ex, "Failed to apply device configuration {DeviceConfigurationId}", deviceConfigurationId);
            return Result.Fail(Error.Device_FailedToDownload);
        }
    }
}
