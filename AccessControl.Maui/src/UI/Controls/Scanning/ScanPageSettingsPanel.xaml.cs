/*
 * Code-behind for a MAUI view whose constructor only loads its XAML-defined content.
 */
namespace AccessControl.Maui.UI.Controls.Scanning;

public partial class ScanPageSettingsPanel : ContentView
{
      public ScanPageSettingsPanel()
      {
            this.InitializeComponent();
      }
}
