/*
 * Chooses the scan configuration at call time by asking the area configuration service whether an
 * area configuration exists. It resolves AreaScanConfiguration from the injected service provider
 * if one exists, and EventScanConfiguration otherwise.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Models;
using Microsoft.Extensions.DependencyInjection;

namespace AccessControl.Core.Factories.Interfaces;

public class ScanConfigurationFactory : IScanConfigurationFactory
{
    private readonly IServiceProvider _serviceProvider;

    public ScanConfigurationFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider ??
                           throw new ArgumentNullException(nameof(serviceProvider));
    }

    public async Task<ScanConfiguration> GetScanConfigurationAsync(
        CancellationToken cancellationToken = default)
    {
        // Services are resolved on every call rather than in the constructor, so the choice
        // follows the current area configuration. A missing registration makes GetRequiredService
        // throw.
        return await _serviceProvider.GetRequiredService<IAreaConfigurationService>()
                                     .HasAreaConfigurationAsync(cancellationToken)
                                     .ConfigureAwait(false)
            ? _serviceProvider.GetRequiredService<AreaScanConfiguration>()
            : _serviceProvider.GetRequiredService<EventScanConfiguration>();
    }
}
