/*
 * MediatR notification carrying a single barcode string, stored as given with no null check.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.Scanning;

public class CustomerOrderSearchRequested : INotification
{
    public string Barcode { get; private set; }

    public CustomerOrderSearchRequested(string barcode)
    {
        Barcode = barcode;
    }
}
