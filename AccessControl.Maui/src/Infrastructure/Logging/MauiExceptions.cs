namespace AccessControl.Maui.Infrastructure.Logging;

/// <summary>
/// One event for every exception nothing else handled: the app domain's and unobserved tasks'.
/// </summary>
public static class MauiExceptions
{
    public static event UnhandledExceptionEventHandler UnhandledException;

    static MauiExceptions()
    {
        AppDomain.CurrentDomain.UnhandledException += (sender, args) => UnhandledException?.Invoke(sender, args);
        TaskScheduler.UnobservedTaskException += (sender, args) =>
        {
            UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(args.Exception, false));
            args.SetObserved();
        };
    }
}
