/*
 * Wires configuration into dependency injection and defines plain option classes for endpoints,
 * OAuth, searching, paging and retry policies. ConfigureApp registers the IConfiguration object
 * and binds the Endpoints and OAuth sections onto their option types. Every other class here is
 * only a property bag, and none of them is bound in this method.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace AccessControl.Core.Configuration
{
    public static class ConfigurationExtensions
    {
        public static void ConfigureApp(this IServiceCollection services, IConfiguration config)
        {
            // Registers the given IConfiguration object itself, so each resolve of IConfiguration
            // returns this same instance.
            services.AddSingleton(_ => config);

            // The options system builds a new instance and then runs this binding when the options
            // are first resolved. Keys missing from the section keep the property initialisers, so
            // the internet-check defaults below survive.
            services.Configure<EndpointOptions>(options => config.GetSection("Endpoints").Bind(options));
            services.Configure<OAuthOptions>(options => config.GetSection("OAuth").Bind(options));
        }
    }

    public class EndpointOptions
    {
        public Uri AuthServerUrl { get; set; }

        public Uri ApiUrl { get; set; }

        public Uri ClientConsoleUrl { get; set; }

        public bool IgnoreSslCertificateErrors { get; set; }

        public Uri PasswordResetUrl { get; set; }

        /// <summary>
        /// The internet check pings these two hosts, then gets this address.
        /// </summary>
        public string InternetCheckHost { get; set; } = "8.8.8.8";

        public string InternetCheckBackupHost { get; set; } = "8.8.4.4";

        public Uri InternetCheckUrl { get; set; } = new("https://google.com");
    }

    public class EventSelectorOptions
    {
        public SearchTermOptions SearchTermOptions { get; set; }
        public PagingOptions PagingOptions { get; set; }
    }

    public class OAuthOptions
    {
        public string RedirectUri { get; set; }
        public string ClientId { get; set; }
        public string Scope { get; set; }
    }

    public class OrderSearchOptions
    {
        public PagingOptions PagingOptions { get; set; }
        public SearchTermOptions SearchTermOptions { get; set; }
    }

    public class PagingOptions
    {
        public int PageSize { get; set; }
        public int RemainingItemsThreshold { get; set; }
    }

    public class PollyOptions
    {
        public int RetryCount { get; set; }
        /// <summary>
        /// Initialised here so that code reading CircuitBreaker never finds it null, even when no
        /// such section is bound.
        /// </summary>
        public CircuitBreakerOptions CircuitBreaker { get; set; } = new();
    }

    public class CircuitBreakerOptions
    {
        public double FailureThreshold { get; set; }
        public int SamplingDurationInMilliseconds { get; set; }
        public int MinimumThroughput { get; set; }
        public int DurationOfBreakInMilliseconds { get; set; }
        public bool Isolate { get; set; }
    }

    public class SearchTermOptions
    {
        /// <summary>
        /// These defaults of 1000 ms and 3 characters apply wherever a bound value does not replace
        /// them.
        /// </summary>
        public int QueryDelayInMilliseconds { get; set; } = 1000;
        public int MinSearchTermLenght { get; set; } = 3;
    }

    public class TicketTypeSearchOptions
    {
        public SearchTermOptions SearchTermOptions { get; set; }
        public PagingOptions PagingOptions { get; set; }
    }
}
