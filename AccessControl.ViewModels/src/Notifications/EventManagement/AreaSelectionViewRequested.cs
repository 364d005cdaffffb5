/*
 * MediatR notification carrying an optional area id; a null id is stored unchanged.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.EventManagement;

public class AreaSelectionViewRequested : INotification
{
    public long? AreaId { get; private set; }

    public AreaSelectionViewRequested(long? areaId)
    {
        AreaId = areaId;
    }
}
