/*
 * Defines a view whose Label, Value, Command, CommandParameter and AlternateStyle are bindable
 * from XAML, and whose CanExecute is set only by the control itself from the bound command. When
 * Command changes, the static property callback passes control to an instance method. That method
 * moves the CanExecuteChanged subscription from the old command to the new one and evaluates
 * CanExecute with the current CommandParameter. Each later CanExecuteChanged event re-evaluates
 * the same way.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace AccessControl.Maui.UI.Controls;

public partial class NavigationButton : global::Microsoft.Maui.Controls.ContentView
{
    public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(NavigationButton), string.Empty, BindingMode.OneWay);
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(NavigationButton), string.Empty, BindingMode.OneWay);
    /// <summary>
    /// Registering OnCommandChanged means every new Command value rewires the CanExecuteChanged
    /// subscription.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NavigationButton), default(ICommand), BindingMode.OneWay, propertyChanged: OnCommandChanged);
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NavigationButton), default(object), BindingMode.OneWay);
    /// <summary>
    /// Defaults to true, so the control counts as executable until a command reports otherwise.
    /// </summary>
    public static readonly BindableProperty CanExecuteProperty = BindableProperty.Create(nameof(CanExecute), typeof(bool), typeof(NavigationButton), true, BindingMode.OneWay);
    public static readonly BindableProperty AlternateStyleProperty = BindableProperty.Create(nameof(AlternateStyle), typeof(bool), typeof(NavigationButton), false, BindingMode.OneWay);

    public string Label
    {
        get { return (string)GetValue(LabelProperty); }
        set { SetValue(LabelProperty, value); }
    }

    public string Value
    {
        get { return (string)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }

    public ICommand Command
    {
        get { return (ICommand)GetValue(CommandProperty); }
        set { SetValue(CommandProperty, value); }
    }

    public object CommandParameter
    {
        get { return GetValue(CommandParameterProperty); }
        set { SetValue(CommandParameterProperty, value); }
    }

    public bool CanExecute
    {
        get { return (bool)GetValue(CanExecuteProperty); }
        // Private setter: outside code can read CanExecute, but only the command handlers below
        // set it.
        private set { SetValue(CanExecuteProperty, value); }
    }

    public bool AlternateStyle
    {
        get { return (bool)GetValue(AlternateStyleProperty); }
        set { SetValue(AlternateStyleProperty, value); }
    }

    public NavigationButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// BindableProperty callbacks are static, so this one casts the owner and forwards both values
    /// to the instance.
    /// </summary>
    private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var button = (NavigationButton)bindable;
        button.OnCommandChanged((ICommand)oldValue, (ICommand)newValue);
    }

    private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
    {
        // Unsubscribing from the replaced command keeps its events from updating this control.
        if (oldCommand != null)
        {
            oldCommand.CanExecuteChanged -= Command_CanExecuteChanged;
        }

        if (newCommand != null)
        {
            newCommand.CanExecuteChanged += Command_CanExecuteChanged;
            // CommandParameter is read at this moment, so a parameter set later is only seen on
            // the next CanExecuteChanged.
            CanExecute = newCommand != null && newCommand.CanExecute(CommandParameter);
        }
    }

    private void Command_CanExecuteChanged(object sender, EventArgs e)
    {
        // The command raising the event is taken from sender.
        var command = (ICommand)sender;
        CanExecute = command.CanExecute(CommandParameter);
        OnPropertyChanged(nameof(CanExecute));
    }
}
