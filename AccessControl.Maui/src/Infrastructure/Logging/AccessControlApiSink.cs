using AccessControl.Core.Providers.Interfaces;
using AccessControl.ViewModels.Auth;
using DorvoTia.ApiClient.AccessControl;
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Serilog.Sinks.PeriodicBatching;

namespace AccessControl.Maui.Infrastructure.Logging;

/// <summary>
/// Sends batches of log events to the API's log route; the unauthenticated route is used while
/// nobody is signed in.
/// </summary>
public class AccessControlApiSink : IBatchedLogEventSink
{
    private readonly IServiceScopeFactory _scopeFactory;

    public AccessControlApiSink(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
    }

    public async Task EmitBatchAsync(IEnumerable<LogEvent> batch)
    {
        // One scope per batch, so the services resolved for sending are disposed once the batch is
        // sent.
        using var scope = _scopeFactory.CreateScope();
        var apiClient = scope.ServiceProvider.GetRequiredService<IAccessControlApiClient>();
        // One line per event: ISO 8601 timestamp, level, rendered message, plus the exception on a
        // new line. DeviceIdentifier is null when no IDeviceInfoProvider is registered.
        var request = new CreateLogsRequestDto
        {
            DeviceIdentifier = scope.ServiceProvider.GetService<IDeviceInfoProvider>()?.GetDeviceIdentifier(),
            Logs = batch.Select(e => $"{e.Timestamp:O} [{e.Level}] {e.RenderMessage()}{(e.Exception is null ? string.Empty : Environment.NewLine + e.Exception)}").ToList(),
        };

        // A missing IAuthContext counts as signed out, so the unauthenticated route is used.
        if (scope.ServiceProvider.GetService<IAuthContext>()?.IsLoggedIn == true)
        {
            await apiClient.LogAsync(request);
        }
        else
        {
            await apiClient.LogUnauthenticatedAsync(request);
        }
    }

    /// <summary>
    /// An empty batch period sends nothing.
    /// </summary>
    public Task OnEmptyBatchAsync() => Task.CompletedTask;
}

public static class AccessControlApiSinkExtensions
{
    public static LoggerConfiguration AccessControlApi(this LoggerSinkConfiguration sinkConfiguration, Action<PeriodicBatchingSinkOptions> configureOptions,
        IServiceScopeFactory scopeFactory, LogEventLevel logEventLevel = LogEventLevel.Information)
    {
        var options = new PeriodicBatchingSinkOptions();
        // configureOptions may be null, in which case the default batching options apply.
        configureOptions?.Invoke(options);
        // Events below logEventLevel never reach a batch.
        return sinkConfiguration.Sink(new PeriodicBatchingSink(new AccessControlApiSink(scopeFactory), options), logEventLevel);
    }
}
