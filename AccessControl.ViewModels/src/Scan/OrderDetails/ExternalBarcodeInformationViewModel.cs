/*
 * Holds observable text details for a barcode from an external source; the toolkit generator turns
 * each field into a change-notifying property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace AccessControl.ViewModels.Scan.OrderDetails
{
    public partial class ExternalBarcodeInformationViewModel : ObservableObject
    {
        [ObservableProperty] private string _name;
        [ObservableProperty] private string _postCode;
        [ObservableProperty] private string _source;
        [ObservableProperty] private string _ticketType;
    }
}
