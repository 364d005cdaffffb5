/*
 * Tracks network state for view models and reads details of the active network from Android system
 * services. The constructor subscribes to MAUI's Connectivity.ConnectivityChanged and sets
 * IsOnline and ConnectivityType, so both are valid before any event arrives. Each change event
 * recomputes them and then raises this class's own ConnectivityChanged with the new values. The
 * address and Wi-Fi properties are not cached: every read queries ConnectivityManager or
 * WifiManager again. Dispose removes the MAUI subscription.
 */
using AccessControl.ViewModels.Infrastructure;
using Microsoft.Maui.Networking;

namespace AccessControl.Maui.Infrastructure
{
    public sealed partial class ConnectivityListener : AccessControl.ViewModels.Infrastructure.IConnectivity, IDisposable
    {
        private bool _disposedValue;

        public event EventHandler<AccessControl.ViewModels.Infrastructure.ConnectivityChangedEventArgs>? ConnectivityChanged;

        /// <summary>
        /// True only for full Internet access. Local-only or constrained access counts as offline.
        /// </summary>
        public bool IsOnline { get; private set; }
        public ConnectivityType ConnectivityType { get; private set; }
        public string? LocalIpAddress => GetLocalIpAddress();
        public string? PublicIpAddress => GetPublicIpAddress();
        public int? WifiRssi => GetWifiRssi();
        public string? WifiSsid => GetWifiSsid();

        public ConnectivityListener()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            IsOnline = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
            DecideConnectivityType();
        }

        private void Connectivity_ConnectivityChanged(object? sender, Microsoft.Maui.Networking.ConnectivityChangedEventArgs e)
        {
            IsOnline = e.NetworkAccess == NetworkAccess.Internet;
            DecideConnectivityType();
            // Subscribers receive the values just recomputed, so the event arguments and the
            // properties always match.
            ConnectivityChanged?.Invoke(this, new(IsOnline, ConnectivityType));
        }

        private string? GetLocalIpAddress()
        {
            var connectivityManager = (Android.Net.ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);

            var activeNetwork = connectivityManager.ActiveNetwork;
            // Returns null when there is no active network or it has no link properties.
            var linkProperties = activeNetwork is null ? null : connectivityManager.GetLinkProperties(activeNetwork);
            if (linkProperties is null)
                return null;

            foreach (var linkAddress in linkProperties.LinkAddresses)
            {
                var address = linkAddress.Address;
                // Takes the first IPv4 address that is neither loopback nor outside the site-local
                // ranges (10/8, 172.16/12, 192.168/16). IPv6 addresses are skipped.
                if (address is Java.Net.Inet4Address && !address.IsLoopbackAddress && address.IsSiteLocalAddress)
                {
                    return address.HostAddress;
                }
            }

            return null;
        }

        /// <summary>
        /// The device's own address when the network gives it a public one; null behind a
        /// private (site-local) network.
        /// </summary>
        private string? GetPublicIpAddress()
        {
            var connectivityManager = (Android.Net.ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);

            // Uses the same scan as GetLocalIpAddress but keeps the first IPv4 address that is not
            // site-local. The null-conditional operators return null when link properties or a
            // match are absent.
            return connectivityManager.GetLinkProperties(connectivityManager.ActiveNetwork)?.LinkAddresses
                .Select(l => l.Address)
                .FirstOrDefault(a => a is Java.Net.Inet4Address && !a.IsLoopbackAddress && !a.IsSiteLocalAddress)?.HostAddress;
        }

        private int? GetWifiRssi()
        {
            var wifiManager = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
            var info = wifiManager.ConnectionInfo;

            // Returns null when Wi-Fi is switched off or the connection info has no BSSID.
            if (!wifiManager.IsWifiEnabled || info.BSSID is null)
                return null;

            if (info is null)
                return null;

            return info.Rssi;
        }

        private string? GetWifiSsid()
        {
            var wifiManager = (Android.Net.Wifi.WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
            var info = wifiManager.ConnectionInfo;

            if (!wifiManager.IsWifiEnabled || info.BSSID is null)
                return null;

            if (info is null)
                return null;

            // Android reports the SSID wrapped in double quotes, and Trim strips them:
            // "\"Office\"" becomes Office.
            return info.SSID.Trim('"');
        }

        /// <summary>
        /// Maps an RSSI in dBm linearly onto 0..2, truncating the result. At or below -100 it gives
        /// 0, and at or above -50 it gives 2. In between, (rssi + 100) * 2 / 50 applies, so -75
        /// gives 1.0 → 1 and -51 gives 1.96 → 1.
        /// </summary>
        public int WifiSignalLevel(int rssi)
        {
            if (rssi <= -100)
                return 0;
            if (rssi >= -50)
                return 2;

            var inMin = -100.0f;
            var inMax = -50.0f;
            var outMin = 0.0f;
            var outMax = 2.0f;

            return (int)((((rssi - inMin) * (outMax - outMin)) / (inMax - inMin)) + outMin);
        }

        private void DecideConnectivityType()
        {
            // Wi-Fi takes priority when both profiles are present. With neither, such as only
            // Ethernet, the type stays Disconnected even while IsOnline is true.
            ConnectivityType = ConnectivityType.Disconnected;

            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                ConnectivityType = ConnectivityType.Wifi;
                return;
            }

            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular))
            {
                ConnectivityType = ConnectivityType.Cellular;
            }
        }

        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
