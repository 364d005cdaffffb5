/*
 * Wraps the Access Control HTTP API: each public method fixes an HTTP verb and a relative route,
 * may append a query string built by Query, and hands off to SendAsync. SendAsync is where every
 * request is sent, where non-success responses become ApiException, and where JSON results are
 * read. Query drops null arguments, so optional filters simply disappear from the URL. Methods
 * that return a bare Task go through SendAsync<object>, which never reads the response body. The
 * injected HttpClient is the only field, so calls share nothing else.
 */
namespace DorvoTia.ApiClient.AccessControl
{
    using System = global::System;
    using System.Net.Http.Json;

    /// <summary>
    /// Typed HTTP client of the Access Control API; routes are relative to the HttpClient's BaseAddress.
    /// </summary>
    public partial class AccessControlApiClient : IAccessControlApiClient
    {
        /// <summary>
        /// Used for every request; because routes are relative, its BaseAddress must be set or
        /// HttpClient rejects the request.
        /// </summary>
        private readonly System.Net.Http.HttpClient _httpClient;

        /// <summary>
        /// No null check here, so a null client only fails when the first call reaches SendAsync.
        /// </summary>
        public AccessControlApiClient(System.Net.Http.HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Same path as GetIosVersionAsync; only the route segment picks the platform.
        /// </summary>
        public System.Threading.Tasks.Task<VersionInfo> GetAndroidVersionAsync(System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<VersionInfo>(System.Net.Http.HttpMethod.Get, "api/version/android", null, cancellationToken);

        public System.Threading.Tasks.Task<VersionInfo> GetIosVersionAsync(System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<VersionInfo>(System.Net.Http.HttpMethod.Get, "api/version/ios", null, cancellationToken);

        /// <summary>
        /// If the server answers with Content-Length 0, SendAsync returns default, so this yields
        /// false rather than throwing.
        /// </summary>
        public System.Threading.Tasks.Task<bool> IsAreaConfigurationEnabledAsync(System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<bool>(System.Net.Http.HttpMethod.Get, "api/area-configurations/enabled", null, cancellationToken);

        /// <summary>
        /// Query keeps the tuple order and omits nulls: only searchTerm "a b" and limit 10 give
        /// "api/area-configurations?searchTerm=a%20b&amp;limit=10".
        /// </summary>
        public System.Threading.Tasks.Task<AreaConfigurationSearchResponseDto> GetAreaConfigurationsAsync(int? partnerSiteId = null, int? promoterCode = null, string searchTerm = null, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<AreaConfigurationSearchResponseDto>(System.Net.Http.HttpMethod.Get, "api/area-configurations" + Query(("partnerSiteId", partnerSiteId), ("promoterCode", promoterCode), ("searchTerm", searchTerm), ("offset", offset), ("limit", limit)), null, cancellationToken);

        public System.Threading.Tasks.Task<AreaConfigurationDto> GetAreaConfigurationAsync(long id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<AreaConfigurationDto>(System.Net.Http.HttpMethod.Get, $"api/area-configurations/{id}", null, cancellationToken);

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<AreaDto>> GetAreaConfigurationAreasAsync(long id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<System.Collections.Generic.ICollection<AreaDto>>(System.Net.Http.HttpMethod.Get, $"api/area-configurations/{id}/areas", null, cancellationToken);

        /// <summary>
        /// The Guid is interpolated in its default hyphenated form.
        /// </summary>
        public System.Threading.Tasks.Task<DevicePushConfigurationDto> GetDeviceConfigurationAsync(System.Guid id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<DevicePushConfigurationDto>(System.Net.Http.HttpMethod.Get, $"api/device-configurations/{id}", null, cancellationToken);

        public System.Threading.Tasks.Task<DeviceDto> GetDeviceAsync(long id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<DeviceDto>(System.Net.Http.HttpMethod.Get, $"api/devices/{id}", null, cancellationToken);

        /// <summary>
        /// With a null body no request content is sent, so the PUT goes out empty.
        /// </summary>
        public System.Threading.Tasks.Task<UpdateDeviceResponseDto> UpdateDeviceAsync(long id, UpdateDeviceRequestDto body = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<UpdateDeviceResponseDto>(System.Net.Http.HttpMethod.Put, $"api/devices/{id}", body, cancellationToken);

        /// <summary>
        /// Goes through SendAsync&lt;object&gt;, so any response body is ignored and only a
        /// non-success status surfaces, as ApiException.
        /// </summary>
        public System.Threading.Tasks.Task UnregisterUserAsync(long id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<object>(System.Net.Http.HttpMethod.Delete, $"api/devices/{id}/user", null, cancellationToken);

        public System.Threading.Tasks.Task<DeviceRegisteredDto> RegisterUserAsync(DeviceRegisterDto body = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<DeviceRegisteredDto>(System.Net.Http.HttpMethod.Post, "api/devices/register", body, cancellationToken);

        /// <summary>
        /// startDate and endDate are sent in the round-trip "o" format, which keeps the DateTime
        /// Kind: a Z suffix for UTC, an offset for Local, nothing for Unspecified.
        /// </summary>
        public System.Threading.Tasks.Task<EventSearchResponseDto> SearchEventsAsync(int? partnerSiteId = null, int? promoterCode = null, System.DateTime? startDate = null, System.DateTime? endDate = null, string searchTerm = null, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventSearchResponseDto>(System.Net.Http.HttpMethod.Get, "api/events" + Query(("partnerSiteId", partnerSiteId), ("promoterCode", promoterCode), ("startDate", startDate), ("endDate", endDate), ("searchTerm", searchTerm), ("offset", offset), ("limit", limit)), null, cancellationToken);

        public System.Threading.Tasks.Task<EventInfoResponseDto> GetEventByIdAsync(int id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventInfoResponseDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}", null, cancellationToken);

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TicketTypeDto>> GetEventTicketTypesAsync(int id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<System.Collections.Generic.ICollection<TicketTypeDto>>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/ticket-types", null, cancellationToken);

        /// <summary>
        /// An empty body yields 0, which cannot be told apart from a real count of zero.
        /// </summary>
        public System.Threading.Tasks.Task<int> GetEventOrderCountAsync(int id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<int>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/orders/count", null, cancellationToken);

        /// <summary>
        /// When offset and limit are both null, Query returns an empty string and the route has no
        /// "?".
        /// </summary>
        public System.Threading.Tasks.Task<EventOrdersResponseDto> GetEventOrdersAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventOrdersResponseDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/orders" + Query(("offset", offset), ("limit", limit)), null, cancellationToken);

        public System.Threading.Tasks.Task<EventBarcodeCountsDto> GetBarcodesCountAsync(int id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventBarcodeCountsDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/barcodes/count", null, cancellationToken);

        public System.Threading.Tasks.Task<EventBarcodesResponseDto> GetSeeBarcodesAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventBarcodesResponseDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/barcodes/see" + Query(("offset", offset), ("limit", limit)), null, cancellationToken);

        public System.Threading.Tasks.Task<EventBarcodesResponseDto> GetExternalBarcodesAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventBarcodesResponseDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/barcodes/external" + Query(("offset", offset), ("limit", limit)), null, cancellationToken);

        public System.Threading.Tasks.Task<BarcodeWithScanStatsDtoPagedResponseWithCountDto> GetEventBarcodesAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<BarcodeWithScanStatsDtoPagedResponseWithCountDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/barcodes" + Query(("offset", offset), ("limit", limit)), null, cancellationToken);

        public System.Threading.Tasks.Task<int> GetEventScanCountAsync(int id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<int>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/scans/count", null, cancellationToken);

        /// <summary>
        /// areaConfigurationId comes after the paging parameters and, like them, is dropped when
        /// null.
        /// </summary>
        public System.Threading.Tasks.Task<EventScansResponseDto> GetEventScansAsync(int id, int? offset = null, int? limit = null, int? areaConfigurationId = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventScansResponseDto>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/scans" + Query(("offset", offset), ("limit", limit), ("areaConfigurationId", areaConfigurationId)), null, cancellationToken);

        /// <summary>
        /// Each code becomes its own repeated parameter: [3, 7] gives
        /// "?showCodes=3&amp;showCodes=7". A null or empty sequence gives no query at all.
        /// </summary>
        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ScanDto>> UnknownBarcodeScansAsync(System.Collections.Generic.IEnumerable<int> showCodes = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<System.Collections.Generic.ICollection<ScanDto>>(System.Net.Http.HttpMethod.Get, "api/events/unknown-barcode-scans" + Query(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(showCodes ?? [], c => ("showCodes", (object)c)))), null, cancellationToken);

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<BarcodeResetOptionDto>> GetEventBarcodeResetOptionsAsync(int id, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<System.Collections.Generic.ICollection<BarcodeResetOptionDto>>(System.Net.Http.HttpMethod.Get, $"api/events/{id}/reset-options", null, cancellationToken);

        /// <summary>
        /// Uses POST so the list of show codes travels in the JSON body instead of the URL.
        /// </summary>
        public System.Threading.Tasks.Task<EventConfigurationDto> GetEventConfigurationsAsync(EventConfigurationRequestDto body = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<EventConfigurationDto>(System.Net.Http.HttpMethod.Post, "api/events/configurations", body, cancellationToken);

        /// <summary>
        /// Like LogAsync but on the unauthenticated route. Both discard the response body.
        /// </summary>
        public System.Threading.Tasks.Task LogUnauthenticatedAsync(CreateLogsRequestDto body = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<object>(System.Net.Http.HttpMethod.Post, "api/logs/unauthenticated", body, cancellationToken);

        public System.Threading.Tasks.Task LogAsync(CreateLogsRequestDto body = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<object>(System.Net.Http.HttpMethod.Post, "api/logs", body, cancellationToken);

        public System.Threading.Tasks.Task<PartnerSitesResponseDto> GetPartnerSitesAsync(System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<PartnerSitesResponseDto>(System.Net.Http.HttpMethod.Get, "api/partner-sites", null, cancellationToken);

        public System.Threading.Tasks.Task<PromoterSearchReponseDto> SearchPromotersAsync(int? partnerSiteId = null, string searchTerm = null, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<PromoterSearchReponseDto>(System.Net.Http.HttpMethod.Get, "api/promoters" + Query(("partnerSiteId", partnerSiteId), ("searchTerm", searchTerm), ("offset", offset), ("limit", limit)), null, cancellationToken);

        /// <summary>
        /// The string result is still read with ReadFromJsonAsync, so the body is parsed as JSON
        /// rather than taken as raw text.
        /// </summary>
        public System.Threading.Tasks.Task<string> StatusAsync(System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<string>(System.Net.Http.HttpMethod.Get, "api/status", null, cancellationToken);

        /// <summary>
        /// An empty body yields 0 here, as with the other value-type results.
        /// </summary>
        public System.Threading.Tasks.Task<long> GetCurrentSyncIdAsync(System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<long>(System.Net.Http.HttpMethod.Get, "api/sync/current", null, cancellationToken);

        public System.Threading.Tasks.Task<SyncScansResponseDto> SyncScansAsync(SyncScansRequestDto body = null, System.Threading.CancellationToken cancellationToken = default)
            => SendAsync<SyncScansResponseDto>(System.Net.Http.HttpMethod.Post, "api/sync", body, cancellationToken);

        /// <summary>
        /// Builds "?name=value&amp;…" from name/value pairs. Names are used verbatim, and only
        /// values are escaped.
        /// </summary>
        private static string Query(params (string name, object value)[] parameters)
        {
            // Null values are filtered out before formatting. A DateTime uses "o", and anything
            // else uses invariant-culture Convert.ToString, so 1.5 stays "1.5" under any current
            // culture. Each value then passes through Uri.EscapeDataString.
            var parts = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(
                System.Linq.Enumerable.Where(parameters, p => p.value != null),
                p => p.name + "=" + System.Uri.EscapeDataString(p.value is System.DateTime date ? date.ToString("o") : System.Convert.ToString(p.value, System.Globalization.CultureInfo.InvariantCulture))));
            // Returning an empty string instead of "?" keeps routes without trailing punctuation
            // when every argument is null.
            return parts.Count == 0 ? string.Empty : "?" + string.Join("&", parts);
        }

        /// <summary>
        /// Common send path for every endpoint: build the request, send it, fail on non-success,
        /// then return default or the deserialized JSON.
        /// </summary>
        private async System.Threading.Tasks.Task<T> SendAsync<T>(System.Net.Http.HttpMethod method, string route, object body, System.Threading.CancellationToken cancellationToken)
        {
            // The using disposes the request, and any content attached below, when the method
            // returns.
            using var request = new System.Net.Http.HttpRequestMessage(method, route);
            // A null body means no Content is set, which GET and DELETE calls rely on.
            if (body != null)
            {
                // Serializes the body as JSON according to its runtime type.
                request.Content = JsonContent.Create(body, body.GetType());
            }

            // Transport failures and cancellation come from HttpClient itself as its own
            // exceptions; they are not wrapped in ApiException.
            using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // Any status outside 2xx takes this branch, including redirects that reach this point.
            if (!response.IsSuccessStatusCode)
            {
                // The body is read as plain text so that even non-JSON error pages reach the
                // exception.
                var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                // Carries the numeric status, e.g. 404, and the raw body to the caller.
                throw new ApiException($"The HTTP status code of the response was not expected ({(int)response.StatusCode}).", (int)response.StatusCode, content);
            }

            // typeof(object) marks the calls whose result is discarded. A known zero length means
            // there is nothing to parse, so default is returned: null for classes, and false or 0
            // for bool, int and long. An unknown length (null) falls through to parsing.
            if (typeof(T) == typeof(object) || response.Content.Headers.ContentLength == 0)
            {
                return default;
            }

            // Deserializes with ReadFromJsonAsync's web defaults; the DTOs' JsonPropertyName
            // attributes fix the wire names.
            return await response.Content.ReadFromJsonAsync<T>(cancellationToken).ConfigureAwait(false);
        }
    }

    public partial class ApiException : System.Exception
    {
        /// <summary>
        /// HTTP status as an int, taken from the response's HttpStatusCode.
        /// </summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// Raw response text read before the exception was thrown; it may be empty.
        /// </summary>
        public string Response { get; private set; }

        /// <summary>
        /// The response is appended to the message after a blank line, so "…(500)." with body
        /// "oops" reads "…(500).\n\nResponse: \noops".
        /// </summary>
        public ApiException(string message, int statusCode, string response) : base(message + "\n\nResponse: \n" + response)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }
}
