/*
 * Builds the lock screen in code: a masked, centered passcode entry bound two-way to the view
 * model's Passcode, above a three-column keypad. Digit buttons pass their own digit to
 * EnterDigitCommand, and a backspace button runs BackspaceCommand.
 */
using AccessControl.ViewModels.Scan;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AccessControl.Maui.UI.Pages.Scan;

public partial class LockPage : ContentPage
{
    /// <summary>
    /// Initializes the lock page.
    /// </summary>
    /// <param name="viewModel"></param>
    public LockPage(LockViewModel viewModel)
    {
        this.BindingContext = viewModel;
        this.Content = this.CreateLayout();
    }

    private View CreateLayout()
    {
        var passcodeEntry = new Entry
        {
            IsPassword = true,
            HorizontalTextAlignment = TextAlignment.Center
        };
        // TwoWay means typing updates Passcode, and changes the keypad commands make to Passcode
        // show in the entry.
        passcodeEntry.SetBinding(Entry.TextProperty, nameof(LockViewModel.Passcode), BindingMode.TwoWay);

        var keypad = new Grid();
        for (int column = 0; column < 3; column++)
        {
            keypad.AddColumnDefinition(new ColumnDefinition(GridLength.Star));
        }

        for (int row = 0; row < 4; row++)
        {
            keypad.AddRowDefinition(new RowDefinition(GridLength.Auto));
        }

        for (int digit = 1; digit <= 9; digit++)
        {
            // Digit d goes to column (d-1)%3, row (d-1)/3, so 5 lands at column 1, row 1 and 7 at
            // column 0, row 2.
            keypad.Add(this.CreateDigitButton(digit.ToString()), (digit - 1) % 3, (digit - 1) / 3);
        }

        // Zero sits in the middle of the fourth row, which leaves column 0 of that row empty.
        keypad.Add(this.CreateDigitButton("0"), 1, 3);

        var backspaceButton = new Button { Text = "⌫" };
        backspaceButton.SetBinding(Button.CommandProperty, nameof(LockViewModel.BackspaceCommand));
        keypad.Add(backspaceButton, 2, 3);

        return new VerticalStackLayout
        {
            Children = { passcodeEntry, keypad }
        };
    }

    private Button CreateDigitButton(string digit)
    {
        var button = new Button
        {
            Text = digit,
            CommandParameter = digit
        };
        // The command path resolves against the page's LockViewModel binding context, which the
        // button inherits once it is in the layout.
        button.SetBinding(Button.CommandProperty, nameof(LockViewModel.EnterDigitCommand));
        return button;
    }
}
