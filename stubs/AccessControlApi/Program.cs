// Stand-in for the Access Control API server and its sign-in provider: an ASP.NET Core minimal API
// on loopback serving every route the app's AccessControlApiClient calls, over the in-memory Store.
// Start: dotnet run --project stubs/AccessControlApi [-- --Seed path/to/seed.json --Urls http://127.0.0.1:5080]
using AccessControlApi;
using DorvoTia.ApiClient.AccessControl;

var app = ApiServer.Build(args);
app.Run();

namespace AccessControlApi
{
    public static class ApiServer
    {
        /// <summary>Builds the server from its settings and command line; a seed given here replaces the seed file.</summary>
        public static WebApplication Build(string[] args, Seed? seed = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var signInOptions = builder.Configuration.GetSection("SignIn").Get<SignInOptions>() ?? new SignInOptions();
            var store = new Store(seed ?? Seed.Load(Path.Combine(AppContext.BaseDirectory, builder.Configuration["Seed"] ?? "seed.json")));
            var signIn = new SignInProvider(signInOptions);
            builder.Services.AddSingleton(store);
            builder.Services.AddSingleton(signIn);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase);

            var app = builder.Build();
            signIn.Map(app);
            MapApi(app, store, signIn);
            return app;
        }

        private static void MapApi(WebApplication app, Store store, SignInProvider signIn)
        {
            // Routes open without a token: the version check, the status and unauthenticated logs.
            app.MapGet("/api/version/android", () => store.Seed.AndroidVersion);
            app.MapGet("/api/version/ios", () => store.Seed.IosVersion);
            app.MapGet("/api/status", () => "OK");
            app.MapPost("/api/logs/unauthenticated", (CreateLogsRequestDto body) => { store.AddLog(body, false); return Results.Ok(); });

            var api = app.MapGroup("/api");
            api.AddEndpointFilter(async (context, next) =>
                signIn.IsValid(context.HttpContext.Request.Headers.Authorization) ? await next(context) : Results.Unauthorized());

            api.MapPost("/logs", (CreateLogsRequestDto body) => { store.AddLog(body, true); return Results.Ok(); });
            api.MapGet("/logs", () => store.Logs.Select(l => new { at = l.At, authenticated = l.Authenticated, logs = l.Logs.Logs }));

            api.MapGet("/partner-sites", () => new PartnerSitesResponseDto { PartnerSites = store.Seed.PartnerSites });
            api.MapGet("/promoters", (int? partnerSiteId, string? searchTerm, int? offset, int? limit) =>
            {
                var (total, page) = Store.Paged(store.SearchPromoters(partnerSiteId, searchTerm), offset, limit);
                return new PromoterSearchReponseDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
            });

            api.MapGet("/area-configurations/enabled", () => store.Seed.AreaConfigurationEnabled);
            api.MapGet("/area-configurations", (int? partnerSiteId, int? promoterCode, string? searchTerm, int? offset, int? limit) =>
            {
                var (total, page) = Store.Paged(store.SearchAreaConfigurations(partnerSiteId, promoterCode, searchTerm), offset, limit);
                return new AreaConfigurationSearchResponseDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
            });
            api.MapGet("/area-configurations/{id:long}", (long id) => store.AreaConfiguration(id) is { } a ? Results.Ok(a.Configuration) : Results.NotFound());
            api.MapGet("/area-configurations/{id:long}/areas", (long id) => store.AreaConfiguration(id) is { } a ? Results.Ok(a.Areas) : Results.NotFound());

            api.MapGet("/device-configurations/{id:guid}", (Guid id) =>
                store.Seed.DeviceConfigurations.FirstOrDefault(d => d.Id == id) is { } d ? Results.Ok(d.Configuration) : Results.NotFound());
            api.MapPost("/devices/register", (DeviceRegisterDto body) => store.Register(body, signIn.Options.UserId));
            api.MapGet("/devices/{id:long}", (long id) => store.Device(id) is { } d ? Results.Ok(d) : Results.NotFound());
            api.MapPut("/devices/{id:long}", (long id, UpdateDeviceRequestDto body) =>
            {
                if (store.Device(id) is not { } device)
                {
                    return Results.NotFound();
                }

                store.Change(() => device.Name = body.DeviceName);
                return Results.Ok(new UpdateDeviceResponseDto { Id = id, DeviceName = device.Name, DorvoTiaDeviceNo = device.DorvoTiaDeviceNo });
            });
            api.MapDelete("/devices/{id:long}/user", (long id) =>
            {
                if (store.Device(id) is not { } device)
                {
                    return Results.NotFound();
                }

                store.Change(() => device.UserId = 0);
                return Results.Ok();
            });

            api.MapGet("/events", (int? partnerSiteId, int? promoterCode, DateTime? startDate, DateTime? endDate, string? searchTerm, int? offset, int? limit) =>
            {
                var (total, page) = Store.Paged(store.SearchEvents(partnerSiteId, promoterCode, startDate, endDate, searchTerm), offset, limit);
                return new EventSearchResponseDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
            });
            api.MapGet("/events/unknown-barcode-scans", (int[]? showCodes) =>
                (showCodes ?? []).SelectMany(c => store.EventScans(c, null)).Where(s => s.ScanResultType == "unknown_barcode").ToList());
            api.MapPost("/events/configurations", (EventConfigurationRequestDto body) =>
            {
                var events = (body.ShowCodes ?? []).Select(c => store.Event((int)c)).OfType<SeedEvent>().ToList();
                return new EventConfigurationDto { Events = events.Select(e => e.Info).ToList(), TicketTypes = events.SelectMany(e => e.TicketTypes).ToList() };
            });

            var events = api.MapGroup("/events/{id:int}");
            events.AddEndpointFilter(async (context, next) =>
                store.Event(int.Parse(context.HttpContext.Request.RouteValues["id"]!.ToString()!)) is null ? Results.NotFound() : await next(context));
            events.MapGet("", (int id) => store.Event(id)!.Info);
            events.MapGet("/ticket-types", (int id) => store.Event(id)!.TicketTypes);
            events.MapGet("/reset-options", (int id) => store.Event(id)!.ResetOptions);
            events.MapGet("/orders/count", (int id) => store.Event(id)!.Orders.Count);
            events.MapGet("/orders", (int id, int? offset, int? limit) =>
            {
                var (total, page) = Store.Paged(store.Event(id)!.Orders, offset, limit);
                return new EventOrdersResponseDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
            });
            events.MapGet("/barcodes/count", (int id) => new EventBarcodeCountsDto { SeeBarcodes = store.Event(id)!.Barcodes.Count, ExternalBarcodes = store.Event(id)!.ExternalBarcodes.Count });
            events.MapGet("/barcodes/see", (int id, int? offset, int? limit) => BarcodePage(store.Event(id)!.Barcodes, offset, limit));
            events.MapGet("/barcodes/external", (int id, int? offset, int? limit) => BarcodePage(store.Event(id)!.ExternalBarcodes, offset, limit));
            events.MapGet("/barcodes", (int id, int? offset, int? limit) =>
            {
                var (total, page) = Store.Paged(store.Event(id)!.Barcodes.Concat(store.Event(id)!.ExternalBarcodes), offset, limit);
                return new BarcodeWithScanStatsDtoPagedResponseWithCountDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
            });
            events.MapGet("/scans/count", (int id) => store.EventScans(id, null).Count());
            events.MapGet("/scans", (int id, int? offset, int? limit, int? areaConfigurationId) =>
            {
                var (total, page) = Store.Paged(store.Read(() => store.EventScans(id, areaConfigurationId).ToList()), offset, limit);
                return new EventScansResponseDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
            });

            api.MapGet("/sync/current", () => store.CurrentSyncId);
            api.MapPost("/sync", (SyncScansRequestDto body) => store.Sync(body));
        }

        private static EventBarcodesResponseDto BarcodePage(IEnumerable<BarcodeWithScanStatsDto> barcodes, int? offset, int? limit)
        {
            var (total, page) = Store.Paged(barcodes, offset, limit);
            return new EventBarcodesResponseDto { TotalCount = total, Offset = offset, Limit = limit, Items = page };
        }
    }
}
