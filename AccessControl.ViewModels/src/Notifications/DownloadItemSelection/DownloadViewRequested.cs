/*
 * MediatR notification carrying event headers, optionally with an area configuration id. The
 * events-only constructor throws on null events and leaves AreaConfigurationId null. The
 * two-argument constructor chains to it, so the null check runs before the id is set.
 */
using System;
using System.Collections.Generic;
using AccessControl.ViewModels.DownloadItemSelection.Model;
using MediatR;

namespace AccessControl.ViewModels.Notifications.DownloadItemSelection
{
    public class DownloadViewRequested : INotification
    {

        public long? AreaConfigurationId { get; set; }

        public DownloadViewRequested(IEnumerable<EventHeader> events)
        {
            Events = events ?? throw new ArgumentNullException(nameof(events));
        }
        
        public DownloadViewRequested(long areaConfigurationId, IEnumerable<EventHeader> events): this(events)
        { 
            this.AreaConfigurationId = areaConfigurationId;
        }
        
        public IEnumerable<EventHeader> Events { get; set; }
    }
}
