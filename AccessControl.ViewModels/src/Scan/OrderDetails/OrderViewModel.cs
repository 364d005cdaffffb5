/*
 * Observable order summary, each field exposed as a generated change-notifying property; the order
 * date is nullable, so an order may have no date.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace AccessControl.ViewModels.Scan.OrderDetails
{
    public partial class OrderViewModel : ObservableObject
    {
        [ObservableProperty] private string _title;
        [ObservableProperty] private string _name;
        [ObservableProperty] private string _postCode;
        [ObservableProperty] private int _orderRef;
        [ObservableProperty] private DateTime? _orderDate;
        [ObservableProperty] private string _orderAmount;
    }
}
