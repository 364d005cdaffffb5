/*
 * Shows device status: internet and API reachability, ping time, local and public IP, Wi-Fi name
 * and signal, and battery. It refreshes these every 15 seconds while the page is in use. Each
 * refresh stops the timer, runs the checks in parallel on pool threads, and restarts the timer in
 * its finally block only when the page is initializing or active. Initialization and the refresh
 * command both start a refresh off the calling thread. Initialization returns a task that
 * completes with the refresh; the command does not wait.
 */
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.Auth;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AccessControl.Core.Configuration;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Timers;
using Microsoft.Extensions.Options;

namespace AccessControl.ViewModels.MyDevice;

public partial class SystemStatusViewModel : PageViewModel<Empty>
{
    private readonly System.Timers.Timer _timer;

    private readonly IMediator _mediator;
    
    private readonly IConnectivity _connectivity;

    private readonly string _apiHost;
    private readonly EndpointOptions _endpointOptions;

    [ObservableProperty]
    private IBattery _battery;

    [ObservableProperty]
    private long? _pingTime;

    [ObservableProperty]
    private string _localIpAddress;

    [ObservableProperty]
    private string _publicIpAddress;

    [ObservableProperty]
    private bool _internetConnection;

    [ObservableProperty]
    private bool _apiConnection;

    [ObservableProperty]
    private string _wifiSsid;

    [ObservableProperty]
    private int? _wifiRssi;

    [ObservableProperty]
    private int? _wifiSignalLevel;

    public SystemStatusViewModel(
        IMediator mediator,
        IOptions<EndpointOptions> endpointOptions,
        IConnectivity connectivity,
        IBattery battery,
        IPopupManager popupManager,
        ILogger<SystemStatusViewModel> logger)
    : base(popupManager, logger)
    {
        _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        _connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
        _battery = battery ?? throw new ArgumentNullException(nameof(battery));
        // Keeps only the host part of ApiUrl, which both the ping and the status request use. A
        // missing option, URL or host throws ArgumentNullException.
        _apiHost = endpointOptions?.Value?.ApiUrl?.Host?.ToString() ?? throw new ArgumentNullException(nameof(endpointOptions));
        _endpointOptions = endpointOptions.Value;

        // 15 * 1000 ms is a 15-second interval. Each tick calls RefreshStatuses, which stops the
        // timer before refreshing.
        _timer = new(15 * 1000);
        _timer.Elapsed += (s, e) => RefreshStatuses();
    }
        
    protected override bool CanReInitialize => true;
        
    protected override Task HandleInitializeAsync(Empty args, CancellationToken cancellationToken = default)
    {
        _timer.Stop();
        
        return Task.Run(RefreshStatusesCore);
    }

    protected override void HandleDeactive()
    {
        // A refresh still running when the page deactivates restarts the timer only if
        // Initializing or IsActive still holds when it finishes.
        _timer.Stop();
        base.HandleDeactive();
    }

    [RelayCommand]
    private async Task GoToLoginPage()
    {
        await _mediator.Publish(new UserLogoutCompleted());
    }

    [RelayCommand]
    private void RefreshStatuses()
    {
        _timer.Stop();

        // The checks block, so they run off the calling thread.
        _ = Task.Run(RefreshStatusesCore);
    }

    private void RefreshStatusesCore()
    {
        try
        {
            // If any of these actions throws, WaitAll throws an AggregateException once all have
            // finished. Battery is then not re-announced, but the finally block still runs.
            Task.WaitAll(
                Task.Factory.StartNew(CheckInternetConnection),
                Task.Factory.StartNew(CheckApiConnection),
                Task.Factory.StartNew(() => LocalIpAddress = _connectivity.LocalIpAddress),
                Task.Factory.StartNew(() => PublicIpAddress = _connectivity.PublicIpAddress),
                Task.Factory.StartNew(() => {
                    WifiRssi = _connectivity.WifiRssi;
                    // The level is derived from the RSSI just read, with a null RSSI passed as 0.
                    WifiSignalLevel = _connectivity.WifiSignalLevel(WifiRssi.GetValueOrDefault());
                }),
                Task.Factory.StartNew(() => WifiSsid = _connectivity.WifiSsid)
            );

            // The same battery object is kept, so raising the change makes bindings read its
            // current values.
            OnPropertyChanged(nameof(Battery));
        }
        finally
        {
            if (Initializing || IsActive)
            {
                _timer.Start();
            }
        }
    }

    private void CheckApiConnection()
    {
        try
        {
            // Cleared first so that a failed or throwing check leaves no stale ping time.
            PingTime = null;

            // A failed ping marks the API unreachable without trying the HTTP request.
            var reply = new Ping().Send(_apiHost);

            if (reply.Status != IPStatus.Success)
            {
                ApiConnection = false;
                return;
            }

            PingTime = reply.RoundtripTime;

            using var httpClient = new HttpClient();
            var response = httpClient.GetAsync($"https://{_apiHost}/status").ConfigureAwait(false).GetAwaiter().GetResult();

            // Only a 200 response counts as connected. Any exception, such as a timeout, sets
            // false.
            ApiConnection = response.StatusCode == System.Net.HttpStatusCode.OK;
        }
        catch
        {
            ApiConnection = false;
        }
    }

    private void CheckInternetConnection()
    {
        // Both hosts must answer a ping and the check URL must return 200. The first failing step
        // sets false and ends the check.
        try
        {
            // The hosts and the address checked come from the endpoint settings.
            var dummyHost = _endpointOptions.InternetCheckHost;

            var pingLiveDNS = new Ping().Send(dummyHost);

            if (pingLiveDNS.Status != IPStatus.Success)
            {
                InternetConnection = false;
                return;
            }

            dummyHost = _endpointOptions.InternetCheckBackupHost;

            var pingBackupDNS = new Ping().Send(dummyHost);

            if (pingBackupDNS.Status != IPStatus.Success)
            {
                InternetConnection = false;
                return;
            }

            using var httpClient = new HttpClient();
            var response = httpClient.GetAsync(_endpointOptions.InternetCheckUrl).ConfigureAwait(false).GetAwaiter().GetResult();

            InternetConnection = response.StatusCode == System.Net.HttpStatusCode.OK;
        }
        catch
        {
            InternetConnection = false;
        }
    }
}
