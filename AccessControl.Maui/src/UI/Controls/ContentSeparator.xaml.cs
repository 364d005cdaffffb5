/*
 * Code-behind for a separator view that only loads its XAML-defined layout.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Controls;

public partial class ContentSeparator : global::Microsoft.Maui.Controls.ContentView
{
	public ContentSeparator()
	{
		InitializeComponent();
	}
}
