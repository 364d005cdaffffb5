/*
 * MediatR notification carrying an area id and an optional entrance id; the constructor takes a
 * plain long, so AreaId is never null when built here.
 */
using MediatR;

namespace AccessControl.ViewModels.Notifications.EventManagement;

public class EntranceSelectionViewRequested : INotification
{
    public long? AreaId { get; private set; }
    public long? EntranceId { get; private set; }
    
    public EntranceSelectionViewRequested(long areaId, long? entranceId)
    {
        AreaId = areaId;
        EntranceId = entranceId;
    }
}
