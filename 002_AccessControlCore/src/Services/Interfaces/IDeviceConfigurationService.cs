using FluentResults;

namespace AccessControl.Core.Services.Interfaces;

public interface IDeviceConfigurationService
{
    /// <summary>
    /// Returns each event with its last scan date and stats, plus whether area configuration is in
    /// use.
    /// </summary>
    Task<Result<(IEnumerable<(long id, string name, DateTime? scanDate, ICollection<string> stats)> results, bool isUsingAreaConfiguration)>> SaveConfigurationAsync(Guid deviceConfigurationId, CancellationToken cancellationToken = default);
}
