/*
 * Saves a device configuration by ID, returning its events with ticket types and whether area
 * configuration is in use.
 */
using FluentResults;

namespace AccessControl.Core.Services.Interfaces;

public interface IDeviceConfigurationService
{
    Task<Result<(IEnumerable<(long Id, string EventName, DateTime? Start, ICollection<string> TicketTypes)> results, bool isUsingAreaConfiguration)>> SaveConfigurationAsync(Guid deviceConfigurationId, CancellationToken cancellationToken = default);
}
