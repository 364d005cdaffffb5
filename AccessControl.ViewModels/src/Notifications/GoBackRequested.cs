/*
 * MediatR notification for going back, with a ClearParameters flag that is false when the caller
 * omits it.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications;

public class GoBackRequested : INotification
{
    public bool ClearParameters { get; }

    public GoBackRequested(bool clearParameters = false)
    {
        ClearParameters = clearParameters;
    }
}
