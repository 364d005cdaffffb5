/*
 * Sets up the selection page: the constructor binds the view model, builds a code-defined item
 * template, then loads the page markup. The template shows each area configuration item's Name in
 * a grid inside a vertical stack, both styled from page resources.
 */
namespace AccessControl.Maui.UI.Pages.DownloadItemSelection;

using AccessControl.Maui.UI.Pages.DownloadItemSelection;
using AccessControl.Resources;
using AccessControl.ViewModels.DownloadItemSelection;
using AccessControl.ViewModels.DownloadItemSelection.ListItems;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;

[QueryProperty(nameof(SelectedEvents), nameof(SelectedEvents))]
[QueryProperty(nameof(SelectedAreaConfiguration), nameof(SelectedAreaConfiguration))]    
public partial class DownloadItemSelectionPage : ContentPage
{
	public DownloadItemSelectionPage([NotNull]DownloadItemSelectionViewModel viewModel)
	{
		this.BindingContext = viewModel;

		// Runs before InitializeComponent, so the template property already holds its value when
		// the markup is loaded.
		this.LoadDataTemplate();

		InitializeComponent();
	}

	private void LoadDataTemplate()
	{
		// The factory runs once per created item, so the resource lookups by key happen then, not
		// here; a missing key fails at that point.
		this.CollectionViewItemWithoutIconTemplate = new DataTemplate(() =>
		{
			Label label = new Label();
			Grid.SetRow(label, 0);
			// Column 1 is the star column between the fixed 40 and 80 unit columns, so the name
			// takes the remaining width; of the four equal rows only row 0 is filled.
			Grid.SetColumn(label, 1);
			label.SetBinding(Label.TextProperty, nameof(AreaConfigurationSelectionItemViewModel.Name));

			Grid grid = new Grid
			{
				Style = (Style)this.Resources["CollectionViewItemGrid"],
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(40)),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(new GridLength(80))
				},
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Star)
				},
				Children =
				{
					label
				}
			};

			return new VerticalStackLayout
			{
				Style = (Style)this.Resources["CollectionViewItemWithoutIcon"],
				Children =
				{
					grid
				}
			};
		});
	}
}
