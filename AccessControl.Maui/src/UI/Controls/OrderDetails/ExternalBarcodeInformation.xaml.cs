/*
 * Compiled XAML content view whose code-behind only loads its markup.
 */
namespace AccessControl.Maui.UI.Controls.OrderDetails;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ExternalBarcodeInformation : ContentView
{
	public ExternalBarcodeInformation()
	{
		InitializeComponent();
	}
}
