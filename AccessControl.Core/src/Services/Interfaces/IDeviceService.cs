/*
 * Reads, saves and clears the device record, finds it by user or as the current device, and sends
 * its name and number to the server.
 */
using AccessControl.Data.Model;
using FluentResults;

namespace AccessControl.Core.Services.Interfaces
{
    public interface IDeviceService
    {
        Task<Device> GetDeviceByUserAsync(int userId, CancellationToken cancellationToken = default);
        /// <summary>
        /// A caller that leaves out overrideIfAlreadyExists passes true; pass false to ask that an
        /// existing device not be replaced.
        /// </summary>
        Task<Result<Device>> SaveDeviceAsync(Device device, bool overrideIfAlreadyExists = true, CancellationToken cancellationToken = default);
        Task<Result> ClearDeviceAsync(CancellationToken cancellationToken = default);
        Task<Result> UpdateDeviceInfoOnServer(long deviceId, string deviceName, string dorvoTiaDeviceNo, CancellationToken cancellationToken = default);        
        Task<Device> GetCurrentDevice(CancellationToken cancellationToken = default);
    }
}
