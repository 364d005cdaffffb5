namespace AccessControl.Maui.Infrastructure.Http;

/// <summary>
/// Tells the API which app version sends each request.
/// </summary>
public class HttpAppVersionHandler : DelegatingHandler
{
    public const string HeaderName = "X-App-Version";

    private readonly IAppVersionProvider _appVersionProvider;

    public HttpAppVersionHandler(IAppVersionProvider appVersionProvider)
    {
        _appVersionProvider = appVersionProvider ?? throw new ArgumentNullException(nameof(appVersionProvider));
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Removing first leaves exactly one header even when a request is resent.
        // TryAddWithoutValidation accepts any version text.
        request.Headers.Remove(HeaderName);
        request.Headers.TryAddWithoutValidation(HeaderName, _appVersionProvider.GetCurrentAppVersion());
        return base.SendAsync(request, cancellationToken);
    }
}
