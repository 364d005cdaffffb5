using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace AccessControl.Maui.Infrastructure.Http;

/// <summary>
/// Logs each API request with its status and duration; a failed send is logged and rethrown.
/// </summary>
public class HttpLoggingHandler : DelegatingHandler
{
    private readonly ILogger<HttpLoggingHandler> _logger;

    public HttpLoggingHandler(ILogger<HttpLoggingHandler> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var response = await base.SendAsync(request, cancellationToken);
            // Error status codes end up here, not in the catch, because only a failed send throws.
            _logger.LogDebug("HTTP {Method} {Uri} answered {StatusCode} in {Elapsed} ms", request.Method, request.RequestUri, (int)response.StatusCode, stopwatch.ElapsedMilliseconds);
            return response;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "HTTP {Method} {Uri} failed after {Elapsed} ms", request.Method, request.RequestUri, stopwatch.ElapsedMilliseconds);
            // A bare throw keeps the original stack trace.
            throw;
        }
    }
}
