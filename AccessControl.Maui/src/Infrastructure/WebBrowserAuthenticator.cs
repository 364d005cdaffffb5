/*
 * Adapts the MAUI WebAuthenticator to the OIDC client's browser interface. It opens the start URL
 * and waits for the redirect to the end URL. It then rebuilds a response URL from the end URL plus
 * the returned properties as query parameters. A cancelled task becomes a user cancellation; other
 * exceptions propagate.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient.Browser;
using System.Threading.Tasks;
using System;
using System.Threading;
using Microsoft.Maui.Authentication;
using IBrowser = IdentityModel.OidcClient.Browser.IBrowser;

namespace AccessControl.Maui.Infrastructure;
public class WebBrowserAuthenticator : IBrowser
{
	public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
	{
		try
		{
			var authResult = await WebAuthenticator.Default.AuthenticateAsync(new Uri(options.StartUrl), new Uri(options.EndUrl));
			var authorizeResponse = new RequestUrl(options.EndUrl).Create(new Parameters(authResult.Properties));
			return new BrowserResult()
			{
				Response = authorizeResponse,
				ResultType = BrowserResultType.Success
			};
		}
		catch (TaskCanceledException)
		{
			return new BrowserResult()
			{
				ResultType = BrowserResultType.UserCancel,
				ErrorDescription = "Login canceled by the user."
			};
		}
	}
}
