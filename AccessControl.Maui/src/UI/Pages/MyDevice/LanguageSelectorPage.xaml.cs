/*
 * Shows the language selector page from compiled XAML, and the second constructor also binds a
 * supplied view model.
 */
using AccessControl.ViewModels.MyDevice;

using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace AccessControl.Maui.UI.Pages.MyDevice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSelectorPage : ContentPage
    {
        public LanguageSelectorPage()
        {
            InitializeComponent();
        }

        public LanguageSelectorPage(LanguageSelectorViewModel viewModel)
            : this()
        {
            // Runs after the chained constructor has loaded the XAML; a null view model throws
            // rather than leaving the page unbound.
            BindingContext = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        }
    }
}
