/*
 * Builds a modal lock screen with a numeric keypad entirely in code, constructing the view tree in
 * InitializeComponent when the page is created. The title, prompt and passcode display bind to
 * members of the page's binding context by the LockViewModel names Passcode and Mode. Digit keys
 * and backspace bind by name to that context's EnterDigitCommand and BackspaceCommand. Label text
 * comes from localization bindings, and data triggers on Mode swap in other keys. Colors, spacing,
 * fonts and icons are read once from the application resources while the page is built.
 */
namespace AccessControl.Maui.UI.Pages.Scan;

using AccessControl.Maui.Extensions;
using AccessControl.ViewModels.Scan;
using Microsoft.Maui.Controls.Xaml;

public partial class LockPage : ContentPage
{
    /// <summary>
    /// Passed as the section to every LocalizeExtension, so all keys on this page are looked up
    /// within it.
    /// </summary>
    const string LocalizationSection = "ScanningHub";

    public LockPage ()
    {
        InitializeComponent ();
    }

    void InitializeComponent ()
    {
        // The page is shown modally with the navigation bar hidden, so leaving it depends on the
        // view model's commands.
        Shell.SetPresentationMode (this, PresentationMode.Modal);
        this.SetAppTheme (BackgroundColorProperty, GetResource ("Primary"), GetResource ("PrimaryDark"));
        Shell.SetNavBarIsVisible (this, false);

        var titleLabel = new Label {
            FontSize = 32,
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = (Color)GetResource ("Tertiary"),
        };
        titleLabel.SetAppTheme (BackgroundColorProperty, GetResource ("Primary"), GetResource ("PrimaryDark"));
        titleLabel.SetBinding (Label.TextProperty, Localize ("Label_ScanLock_Lock"));
        // The trigger style sets Text to its first key in ReenterPasscode mode and to its second
        // in Unlock mode; the title keeps the lock text in ReenterPasscode and switches only in
        // Unlock.
        titleLabel.Style = CreateModeStyle ("Label_ScanLock_Lock", "Label_ScanLock_Unlock");

        var promptLabel = new Label {
            FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
            HorizontalTextAlignment = TextAlignment.Center,
        };
        promptLabel.SetBinding (Label.TextProperty, Localize ("Label_ScanLock_EnterNewPasscode"));
        promptLabel.Style = CreateModeStyle ("Label_ScanLock_ReenterNewPasscode", "Label_ScanLock_EnterPasscode");

        // Five star columns weighted 1:3:3:3:1 total 11 units, so each key column gets 3/11 of the
        // width and the outer columns act as margins. Row 0 holds the passcode display and rows
        // 1–4 hold keys.
        var keypad = new Grid {
            HorizontalOptions = LayoutOptions.Fill,
            RowSpacing = (double)GetResource ("Space_SM"),
            ColumnSpacing = (double)GetResource ("Space_SM"),
            Padding = (double)GetResource ("Space_S"),
            Margin = (double)GetResource ("Space_S"),
            RowDefinitions = {
                new RowDefinition (GridLength.Star),
                new RowDefinition (GridLength.Star),
                new RowDefinition (GridLength.Star),
                new RowDefinition (GridLength.Star),
                new RowDefinition (GridLength.Star),
            },
            ColumnDefinitions = {
                new ColumnDefinition (GridLength.Star),
                new ColumnDefinition (new GridLength (3, GridUnitType.Star)),
                new ColumnDefinition (new GridLength (3, GridUnitType.Star)),
                new ColumnDefinition (new GridLength (3, GridUnitType.Star)),
                new ColumnDefinition (GridLength.Star),
            },
            Resources = new ResourceDictionary { CreateKeyStyle () },
        };
        keypad.SetAppTheme (BackgroundColorProperty, GetResource ("Primary"), GetResource ("PrimaryDark"));

        var passcodeLabel = new Label {
            FontSize = 48,
            FontAttributes = FontAttributes.Bold,
            CharacterSpacing = (double)GetResource ("Space_XS"),
            HorizontalTextAlignment = TextAlignment.Center,
        };
        passcodeLabel.SetBinding (Label.TextProperty, nameof (LockViewModel.Passcode));

        var passcodeBorder = new Border { Content = passcodeLabel };
        // Grid.Add takes the column first, then the row; the display sits at column 1, row 0 and
        // spans the three key columns.
        keypad.Add (passcodeBorder, 1, 0);
        Grid.SetColumnSpan (passcodeBorder, 3);

        // The tuples are ordered (digit, row, column), the reverse of Grid.Add, which is why they
        // are swapped at the Add call below. "0" takes row 4, column 1 and backspace takes row 4,
        // column 3, leaving column 2 of that row empty.
        var digitKeys = new[] {
            ("7", 1, 1), ("8", 1, 2), ("9", 1, 3),
            ("4", 2, 1), ("5", 2, 2), ("6", 2, 3),
            ("1", 3, 1), ("2", 3, 2), ("3", 3, 3),
            ("0", 4, 1),
        };
        foreach (var (digit, row, column) in digitKeys) {
            var digitButton = CreateKey (digit, nameof (LockViewModel.EnterDigitCommand));
            // The digit string becomes the argument EnterDigitCommand receives.
            digitButton.CommandParameter = digit;
            keypad.Add (digitButton, column, row);
        }

        // The text is an icon glyph from resources and is drawn with the icon font set by the
        // implicit key style.
        var backspaceButton = CreateKey ((string)GetResource ("IconDeleteLeft"), nameof (LockViewModel.BackspaceCommand));
        keypad.Add (backspaceButton, 3, 4);

        var layout = new Grid {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            RowDefinitions = {
                new RowDefinition (GridLength.Auto),
                new RowDefinition (GridLength.Auto),
                new RowDefinition (GridLength.Auto),
            },
        };
        layout.Add (titleLabel, 0, 0);
        layout.Add (promptLabel, 0, 1);
        layout.Add (keypad, 0, 2);

        Content = layout;
    }

    static Button CreateKey (string text, string commandPath)
    {
        var button = new Button { Text = text };
        button.SetAppTheme (BackgroundColorProperty, GetResource ("Secondary"), GetResource ("SecondaryDark"));
        // The path resolves against the inherited binding context, so the command is found only if
        // that context has a member with this name.
        button.SetBinding (Button.CommandProperty, commandPath);
        return button;
    }

    static Style CreateKeyStyle ()
    {
        return new Style (typeof (Button)) {
            Setters = {
                new Setter { Property = BackgroundColorProperty, Value = GetResource ("Secondary") },
                new Setter { Property = Button.FontFamilyProperty, Value = GetResource ("FontFontAwesomeSolid") },
                new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill },
                new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill },
                new Setter { Property = Button.FontSizeProperty, Value = 32d },
                new Setter {
                    Property = Button.CornerRadiusProperty,
                    Value = new Binding (nameof (VisualElement.Width), BindingMode.OneWay, source: RelativeBindingSource.Self),
                },
            },
        };
    }

    static Style CreateModeStyle (string confirmKey, string unlockKey)
    {
        return new Style (typeof (Label)) {
            Triggers = {
                CreateModeTrigger (LockMode.ReenterPasscode, confirmKey),
                CreateModeTrigger (LockMode.Unlock, unlockKey),
            },
        };
    }

    static DataTrigger CreateModeTrigger (LockMode mode, string key)
    {
        // When the bound Mode equals the given value, the setter applies that key's localized text
        // binding.
        return new DataTrigger (typeof (Label)) {
            Binding = new Binding (nameof (LockViewModel.Mode)),
            Value = mode,
            Setters = {
                new Setter { Property = Label.TextProperty, Value = Localize (key) },
            },
        };
    }

    static BindingBase Localize (string key)
    {
        IMarkupExtension<BindingBase> extension = new LocalizeExtension { Key = key, Section = LocalizationSection };
        // ProvideValue is called with a null service provider; the result is a binding that
        // supplies the localized string.
        return extension.ProvideValue (null);
    }

    static object GetResource (string key)
    {
        // Returns null for a missing key, so the value-type casts such as (double) throw when a
        // required resource is absent.
        return Application.Current.Resources.TryGetValue (key, out var value) ? value : null;
    }
}
