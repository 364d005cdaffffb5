using AccessControl.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Handlers;


namespace AccessControl.Maui.UI.Controls.Reports;

/// <summary>
/// Defines the <see cref="ReportPageHeader" />.
/// </summary>
public partial class ReportPageHeader : ContentView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReportPageHeader"/> class.
    /// </summary>
    public ReportPageHeader()
    {
        // Loads the XAML layout; its bindings expect a ReportViewModel as the binding context, per
        // the declared x:DataType.
        this.InitializeComponent();
    }
}
