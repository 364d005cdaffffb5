/*
 * Builds the Polly policies for the app's HTTP clients from PollyOptions. CreateRetryPolicy wraps
 * an exponential-backoff retry around an advanced circuit breaker; both react to transient HTTP
 * errors (HttpRequestException, 5xx and 408), and retries and breaks are logged. GetTokenRefresher
 * retries a request once after a 401. Before that retry it tries a token refresh, then a fresh
 * login, and if both fail it publishes a logout notification and throws. Services are taken from
 * the passed provider inside the retry callback, not when the policy is built.
 */
using AccessControl.Core.Configuration;
using AccessControl.Core.Providers.Interfaces;
using AccessControl.ViewModels.Auth;
using AccessControl.ViewModels.Notifications.Auth;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Polly;
using Polly.Extensions.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Authentication;

namespace AccessControl.Maui.Infrastructure
{
    public class PollyPolicyFactory(
        ILogger<PollyPolicyFactory> logger,
        IOptions<PollyOptions> options)
    {
        private readonly ILogger<PollyPolicyFactory> _logger
            = logger ?? throw new ArgumentNullException(nameof(logger));

        private readonly IOptions<PollyOptions> _options
            = options ?? throw new ArgumentNullException(nameof(options));

        public IAsyncPolicy<HttpResponseMessage> CreateRetryPolicy()
        {
            // The delay before retry n is e^(n-1) seconds, so the first three retries wait 1s,
            // about 2.72s and about 7.39s.
            var retryPolicy = HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetryAsync(_options.Value.RetryCount,
                    retryAttempt => TimeSpan.FromSeconds(
                        Math.Exp(retryAttempt - 1)), onRetryAsync: OnRetryAsync);

            var circuitBreakerPolicy = HttpPolicyExtensions
                .HandleTransientHttpError()
                .AdvancedCircuitBreakerAsync(
                    _options.Value.CircuitBreaker.FailureThreshold,
                    TimeSpan.FromMilliseconds(_options.Value.CircuitBreaker.SamplingDurationInMilliseconds),
                    _options.Value.CircuitBreaker.MinimumThroughput,
                    TimeSpan.FromMilliseconds(_options.Value.CircuitBreaker.DurationOfBreakInMilliseconds),
                    onBreak: OnBreak,
                    onReset: (context) =>
                    {
                        _logger.LogInformation(
                            "First execution after circuit break succeeded, circuit is reset.", context);
                    },
                    onHalfOpen: () => _logger.LogInformation("Half open state, transitioning from open."));

            // Retry is the outer policy, so every attempt passes through the breaker and counts
            // toward its failure ratio. Once the circuit is open, the breaker throws
            // BrokenCircuitException, which the transient-error retry does not handle.
            var wrappedPolicy = retryPolicy.WrapAsync(circuitBreakerPolicy);

            // Isolate opens the circuit by hand and keeps it open until Reset, so every call
            // through the returned policy fails at once.
            if (_options.Value.CircuitBreaker.Isolate)
                circuitBreakerPolicy.Isolate();

            return wrappedPolicy;
        }

        public IAsyncPolicy<HttpResponseMessage> GetTokenRefresher(IServiceProvider provider)
        {
            // After a 401 the callback below runs, and Polly then sends the request exactly once
            // more. If that retry also returns 401, the response goes to the caller.
            return Policy
                .HandleResult<HttpResponseMessage>(
                    response => response.StatusCode == HttpStatusCode.Unauthorized)
                .RetryAsync(onRetryAsync: async (rm, _) =>
                {
                    var tokenProvider = provider.GetRequiredService<ITokenProvider>();
                    var refreshedWithSuccess = await tokenProvider.RefreshAsync();

                    if (refreshedWithSuccess)
                    {
                        _logger.LogInformation("Successfully refreshed auth token from policy.");
                        return;
                    }

                    _logger.LogInformation("Failed to refresh auth token from policy.");

                    // Used only when the refresh fails. It tries to log in again as the current
                    // logged-in user.
                    var authContext = provider.GetRequiredService<IAuthContext>();
                    refreshedWithSuccess = await authContext.LogUserInAsync(authContext.LoggedInUser);

                    if (refreshedWithSuccess)
                    {
                        _logger.LogInformation("Successfully logged back in from policy.");
                        return;
                    }

                    _logger.LogInformation("Failed to log back in from policy.");
                    var mediator = provider.GetRequiredService<IMediator>();
                    // After the logout is published, the throw below ends the retry, so the caller
                    // gets an AuthenticationException instead of the 401 response.
                    await mediator.Publish(new UserLogoutRequested(LogoutReason.SessionExpired));

                    // rm.Result is the 401 response. Its RequestMessage supplies the method and
                    // URI for the exception text.
                    HttpMethod method = rm.Result.RequestMessage.Method;
                    Uri? requestUri = rm.Result.RequestMessage.RequestUri;
                    throw new AuthenticationException($"Invalid AccessToken for request [{method}]{requestUri}");
                });
        }

        private Task OnRetryAsync(DelegateResult<HttpResponseMessage> delegateResult, TimeSpan timespan,
            int retryCount, Context context)
        {
            // Uses the exception text when there is one. For a failed status code it falls back to
            // the response's reason phrase.
            var message = $"Retry {retryCount} was applied with Polly's RetryPolicy of {context.PolicyKey} at {context.OperationKey} due to: {delegateResult.Exception?.ToString() ?? delegateResult?.Result?.ReasonPhrase}.";
            _logger.LogError(delegateResult.Exception, message, context);

            return Task.CompletedTask;
        }

        private void OnBreak(DelegateResult<HttpResponseMessage> delegateResult, TimeSpan timespan, Context context)
        {
            var message = $"Break was applied with Polly's CircuitBreakerPolicy of {context.PolicyKey} at {context.OperationKey} due to: {delegateResult.Exception?.ToString() ?? delegateResult?.Result?.ReasonPhrase}.";
            _logger.LogError(delegateResult.Exception, message, context);
        }
    }
}
