/*
 * Observable hold details for a ticket, each field exposed as a generated change-notifying
 * property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace AccessControl.ViewModels.Scan.OrderDetails
{
    public partial class HoldInformationViewModel : ObservableObject
    {
        [ObservableProperty] private string _holdFlag;
        [ObservableProperty] private string _ticketType;
    }
}
