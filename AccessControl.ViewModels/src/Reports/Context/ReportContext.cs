/*
 * Holds the current ScanConfiguration taken from the scan configuration factory. The constructor
 * fetches it synchronously. ReloadAsync fetches it again, swaps it in and then reloads the new
 * instance with true.
 */
using AccessControl.Core.Factories.Interfaces;
using AccessControl.ViewModels.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AccessControl.ViewModels.Reports.Context;

public class ReportContext : ObservableObject, IReportContext
{
    private readonly IScanConfigurationFactory _scanConfigurationFactory;

    public ScanConfiguration ScanConfiguration { get; private set; }

    public ReportContext(IScanConfigurationFactory scanConfigurationFactory)
    {
        _scanConfigurationFactory = scanConfigurationFactory ?? throw new ArgumentNullException(nameof(scanConfigurationFactory));
        // Blocks the constructing thread until the factory's task completes, so an exception from
        // the factory surfaces directly from the constructor.
        ScanConfiguration = _scanConfigurationFactory.GetScanConfigurationAsync().GetAwaiter().GetResult();
    }

    public async Task ReloadAsync()
    {
        var scanConfiguration = await _scanConfigurationFactory.GetScanConfigurationAsync();
        // The property is replaced before the reload below runs, so a reader can see the new
        // configuration before ReloadAsync(true) has finished.
        ScanConfiguration = scanConfiguration;
        await ScanConfiguration.ReloadAsync(true);
    }
}
