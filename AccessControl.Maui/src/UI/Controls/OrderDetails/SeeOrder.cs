/*
 * A MAUI content view whose constructor only runs its component initialization.
 */
namespace AccessControl.Maui.UI.Controls.OrderDetails;

public partial class SeeOrder : global::Microsoft.Maui.Controls.ContentView
{
	public SeeOrder()
	{
		InitializeComponent();
	}
}
