/*
 * Produces the ScanConfiguration asynchronously, with optional cancellation.
 */
using AccessControl.ViewModels.Models;

namespace AccessControl.Core.Factories.Interfaces;

public interface IScanConfigurationFactory
{
    Task<ScanConfiguration> GetScanConfigurationAsync(CancellationToken cancellationToken = default);
}
