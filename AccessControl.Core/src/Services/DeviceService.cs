/*
 * Keeps Device rows keyed by user in the local database and forwards device name and number
 * changes to the remote API. Lookups read without change tracking. Saves either insert a new row
 * or merge non-null fields into the user's existing tracked row, with one SaveChanges per call.
 * Storage and API exceptions are logged and returned as failed Results rather than thrown.
 */
using AccessControl.Core.Providers.Interfaces;
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Data.Model;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using DorvoTia.ApiClient.AccessControl;
using System.Threading;

namespace AccessControl.Core.Services;

public class DeviceService(AppDbContext appDbContext, IAccessControlApiClient accessControlApiClient, IUserProvider userProvider, ILogger<DeviceService> logger) : IDeviceService
{
    private readonly AppDbContext _appDbContext = appDbContext ?? throw new ArgumentNullException(nameof(appDbContext));
    private readonly IAccessControlApiClient _accessControlApiClient = accessControlApiClient ?? throw new ArgumentNullException(nameof(accessControlApiClient));
    private readonly IUserProvider _userProvider = userProvider ?? throw new ArgumentNullException(nameof(userProvider));
    private readonly ILogger<DeviceService> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    /// <summary>
    /// Returns null when the user has no device. If several exist, FirstOrDefault picks one without
    /// a defined order.
    /// </summary>
    public async Task<Device> GetDeviceByUserAsync(int userId, CancellationToken cancellationToken = default)
    {
        return await (_appDbContext.Devices.AsNoTracking().Where(d => d.UserId == userId)).FirstOrDefaultAsync(cancellationToken);
    }

    public async Task<Result<Device>> SaveDeviceAsync(Device device, bool overrideIfAlreadyExists = true, CancellationToken cancellationToken = default)
    {
        try
        {
            // SingleOrDefault throws when the user has more than one row, which lands in the catch
            // as a failed Result. The found entity is tracked, so the changes below are saved
            // without an explicit Update.
            var existingDevice = _appDbContext.Devices.SingleOrDefault(d => d.UserId == device.UserId);

            if (existingDevice is null)
            {
                await _appDbContext.Devices.AddAsync(device, cancellationToken);
            }
            else if (overrideIfAlreadyExists)
            {
                // Null fields keep the stored values, while empty strings overwrite them: stored
                // "A"/"42" merged with "B"/null gives "B"/"42".
                existingDevice.Name = device.Name ?? existingDevice.Name;
                existingDevice.DorvoTiaDeviceNo = device.DorvoTiaDeviceNo ?? existingDevice.DorvoTiaDeviceNo;
            }
            
            // This also runs when nothing changed, as with override false and an existing row;
            // that case returns the stored row, not the passed one.
            await _appDbContext.SaveChangesAsync(cancellationToken);
            
            return Result.Ok(existingDevice ?? device);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unable to save device");
            
            return Result.Fail("Unable to save device");
        }
    }

    public async Task<Result> ClearDeviceAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // Every row is marked for removal regardless of user, and the single SaveChanges below
            // deletes them together.
            foreach (var device in _appDbContext.Devices)
            {
                _appDbContext.Devices.Remove(device);
            }
            
            await _appDbContext.SaveChangesAsync(cancellationToken);
            
            return Result.Ok();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Unable to remove device");
            
            return Result.Fail("Unable to remove device");
        }
    }

    public async Task<Result> UpdateDeviceInfoOnServer(long deviceId, string deviceName, string dorvoTiaDeviceNo, CancellationToken cancellationToken  = default)
    {
        try
        {
            // Any exception from the API call is logged and returned as a failed Result that
            // carries the device id.
            await _accessControlApiClient.UpdateDeviceAsync(deviceId, new UpdateDeviceRequestDto
            {
                DeviceName = deviceName,
                DorvoTiaDeviceNo = dorvoTiaDeviceNo
            }, cancellationToken);
            
            return Result.Ok();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to save device name with deviceIdentifier {deviceId}", deviceId);
            
            return Result.Fail($"Failed to save device name with deviceIdentifier {deviceId}");
        }
    }

    public Task<Device> GetCurrentDevice(CancellationToken cancellationToken = default)
    {     
        // The method is not async, so an exception from reading the logged-in user is thrown
        // directly instead of inside the returned task.
        var user = _userProvider.LoggedInUser;
        
        return GetDeviceByUserAsync(user.Id, cancellationToken);
    }
}
