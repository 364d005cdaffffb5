/*
 * Reacts to EventConfigurationChanged by reloading the report context and then the scan context.
 */
using AccessControl.ViewModels.Context;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using AccessControl.ViewModels.Reports.Context;
using MediatR;
using System.Reactive;

namespace AccessControl.ViewModels.Reports.Handlers;

public class EventConfigurationChangedHandler : INotificationHandler<EventConfigurationChanged>
{
    private readonly IReportContext _reportContext;
    private readonly IScanContext _scanContext;

    public EventConfigurationChangedHandler(IReportContext reportContext, IScanContext scanContext)
    {
        _reportContext = reportContext ?? throw new ArgumentNullException(nameof(reportContext));
        _scanContext = scanContext ?? throw new ArgumentNullException(nameof(scanContext));
    }

    public async Task Handle(EventConfigurationChanged notification, CancellationToken cancellationToken)
    {
        // The two reloads run in sequence. The scan context reload starts only after this one
        // completes, and an exception here skips it.
        await _reportContext.ReloadAsync();
        await _scanContext.ReloadAsync();
    }
}
