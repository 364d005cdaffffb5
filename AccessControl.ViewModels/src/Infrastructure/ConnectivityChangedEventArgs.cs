/*
 * Immutable payload for a connectivity change: whether the device is online and the connection
 * type, both fixed at construction.
 */
namespace AccessControl.ViewModels.Infrastructure;

public class ConnectivityChangedEventArgs
{
    public ConnectivityChangedEventArgs(bool online, ConnectivityType connectivityType)
    {
        IsOnline = online;
        ConnectivityType= connectivityType;
    }

    public bool IsOnline { get; }

    public ConnectivityType ConnectivityType { get; }
}
