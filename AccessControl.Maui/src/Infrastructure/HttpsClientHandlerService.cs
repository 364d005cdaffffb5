/*
 * Builds the Android HTTP message handler used for HTTPS calls. The certificate callback and the
 * hostname verifier both defer to normal platform checks, with one exception: a CN=localhost
 * certificate is accepted for the host 10.0.2.2. The exception is applied in both places because
 * the certificate chain and the hostname are checked separately.
 */
using AccessControl.Core.Configuration;
using Java.Net;
using Javax.Net.Ssl;
using Microsoft.Extensions.Options;
using Xamarin.Android.Net;

namespace AccessControl.Maui.Infrastructure
{
    public class HttpsClientHandlerService : IHttpsClientHandlerService
    {
        public HttpMessageHandler GetPlatformMessageHandler()
        {
            var handler = new CustomAndroidMessageHandler
            {
                ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                {
                    // Requires both the exact issuer string CN=localhost and the host 10.0.2.2.
                    // Any other request passes only when there are no SSL policy errors.
                    if (cert != null && cert.Issuer.Equals("CN=localhost") && message.RequestUri?.Host == "10.0.2.2")
                        return true;
                    return errors == System.Net.Security.SslPolicyErrors.None;
                }
            };
            return handler;
        }

        internal sealed class CustomAndroidMessageHandler : AndroidMessageHandler
        {
            /// <summary>
            /// A new verifier is returned for every connection this handler opens.
            /// </summary>
            protected override IHostnameVerifier? GetSSLHostnameVerifier(HttpsURLConnection? connection)
                => new CustomHostnameVerifier();

            private sealed class CustomHostnameVerifier : Java.Lang.Object, IHostnameVerifier
            {
                public bool Verify(string? hostname, ISSLSession? session)
                {
                    // The platform default verifier runs first, so the exception applies only to
                    // hostnames it rejects. Here the peer principal name (the subject) is
                    // compared, not the issuer as in the callback above.
                    bool isTrusted = HttpsURLConnection.DefaultHostnameVerifier!.Verify(hostname, session);
                    if (!isTrusted)
                    {
                        if (hostname == "10.0.2.2")
                        {
                            var certificateName = session!.PeerPrincipal?.Name;
                            if (certificateName == "CN=localhost")
                            {
                                return true;
                            }
                        }

                        return false;
                    }

                    return true;
                }
            }
        }
    }
}
