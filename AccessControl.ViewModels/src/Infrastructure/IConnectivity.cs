/*
 * Network status abstraction. The mixed-case members alias the upper-case ones by value, so
 * Disconnected equals NONE, Cellular equals CELLULAR and Wifi equals WIFI in comparisons.
 */
namespace AccessControl.ViewModels.Infrastructure;

public enum ConnectivityType
{
    NONE,
    CELLULAR,
    WIFI,
    Disconnected = NONE,
    Cellular = CELLULAR,
    Wifi = WIFI,
}

public interface IConnectivity
{
    bool IsOnline { get; }
    ConnectivityType ConnectivityType { get; }
    string LocalIpAddress { get; }
    string PublicIpAddress { get; }
    int? WifiRssi { get; }
    string WifiSsid { get; }
    int WifiSignalLevel(int rssi);
    event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}
