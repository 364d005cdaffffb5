/*
 * Supplies the platform HTTP handler under the API and OIDC clients.
 */
using System.Net.Http;

namespace AccessControl.Maui.Infrastructure;

internal interface IHttpsClientHandlerService
{
   HttpMessageHandler GetPlatformMessageHandler();
}
