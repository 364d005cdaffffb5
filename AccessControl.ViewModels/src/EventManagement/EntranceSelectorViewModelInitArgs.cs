/*
 * Carries the entrance selector's start arguments: an area id, which is always required, and an
 * entrance id that may be null; both are fixed at construction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AccessControl.ViewModels.Abstractions;
using MediatR;
using Microsoft.Extensions.Logging;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.EventManagement;
using AccessControl.Data.Model;
using AccessControl.Core.Services.Interfaces;

namespace AccessControl.ViewModels.EventManagement;

public class EntranceSelectorViewModelInitArgs
{
    public EntranceSelectorViewModelInitArgs(long areaId, long? entranceId)
    {
        AreaId = areaId;
        EntranceId = entranceId;
    }

    public long AreaId { get; }

    public long? EntranceId { get; }
}
