/*
 * Reusable MAUI view whose constructor builds its XAML-declared content.
 */
using AccessControl.ViewModels.Scan.OrderDetails;

namespace AccessControl.Maui.UI.Controls.OrderDetails;

public partial class HoldInformation : ContentView
{
	public HoldInformation()
	{
		InitializeComponent();
	}
}
