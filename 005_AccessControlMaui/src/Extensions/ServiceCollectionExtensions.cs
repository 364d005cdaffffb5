using AccessControl.Core.Configuration;
using AccessControl.Core.Configuration.Selection;
using AccessControl.Core.Options;
using AccessControl.Data.Access.DatabaseContext;
using AccessControl.Maui.Infrastructure;
using AccessControl.Maui.Infrastructure.Http;
using AccessControl.ViewModels.Infrastructure;
using FluentResults;
using IdentityModel.OidcClient;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Maui.Storage;
using Polly;
using Polly.Extensions.Http;
using SkiaSharp;
using System.Linq.Expressions;

namespace AccessControl.Maui.Extensions;

public static class ServiceCollectionExtensions
{
    private static void AddApiClient<TInterface, TImplementation>(this IServiceCollection services)
         where TInterface : class
         where TImplementation : class, TInterface
    {
        // Typed client registered by implementation type; each request runs retry, then token
        // refresh, then logging, access token and version headers, then the platform handler.
        services.AddHttpClient<TImplementation>()
            .ConfigurePrimaryHttpMessageHandler(sp => sp.GetRequiredService<IHttpsClientHandlerService>().GetPlatformMessageHandler())
            .ConfigureHttpClient((sp, c) =>
            {
                var endpt = sp.GetRequiredService<IOptions<EndpointOptions>>();
                c.BaseAddress = endpt.Value.ApiUrl;
                // Ten minutes covers the whole send, so a slow call can hold the scanner that
                // long.
                c.Timeout = TimeSpan.FromMinutes(10);
            })
            .AddPolicyHandler(static (sp,_) => sp.GetRequiredService<PollyPolicyFactory>().CreateRetryPolicy())
            .AddPolicyHandler(static (sp,_) => sp.GetRequiredService<PollyPolicyFactory>().GetTokenRefresher(sp))
            .AddHttpMessageHandler<HttpLoggingHandler>()
            .AddHttpMessageHandler<HttpAccessTokenHandler>()
            .AddHttpMessageHandler<HttpAppVersionHandler>();
      
        // Transient mapping hands out the typed client, so the interface gets the same configured
        // pipeline.
        services.AddTransient<TInterface>(sp => (TInterface)sp.GetRequiredService<TImplementation>());
    }

    private static void AddOidcClient(this IServiceCollection services)
    {
        // One OidcClient per app; options are read once, so later option changes are not picked
        // up.
        services.AddSingleton(sp =>
        {
            var endpointOptions = sp.GetRequiredService<IOptions<EndpointOptions>>();
            var oauthOptions = sp.GetRequiredService<IOptions<OAuthOptions>>();
            var httpsClientHandlerService = sp.GetRequiredService<IHttpsClientHandlerService>();

            return new OidcClient(new OidcClientOptions
            {
                Authority = endpointOptions.Value.AuthServerUrl.ToString(),
                ClientId = oauthOptions.Value.ClientId,
                Scope = oauthOptions.Value.Scope,
                RedirectUri = oauthOptions.Value.RedirectUri,
                Browser = new WebBrowserAuthenticator(),
                BackchannelHandler = httpsClientHandlerService.GetPlatformMessageHandler(),
                RefreshTokenInnerHttpHandler = httpsClientHandlerService.GetPlatformMessageHandler(),
                PostLogoutRedirectUri = oauthOptions.Value.RedirectUri,
            });
        });
    }
}

/// <summary>
/// Static access for code that cannot take constructor injection; it needs the running MAUI
/// application.
/// </summary>
public static class ServiceProvider
{
    public static TService GetService<TService>()
       => Current.GetService<TService>();

    public static IServiceProvider Current
       => Microsoft.Maui.MauiApplication.Current.Services;
}
