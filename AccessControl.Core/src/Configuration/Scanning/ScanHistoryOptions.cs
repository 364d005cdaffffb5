/*
 * Paging and query-delay settings for looking up scan history.
 */
namespace AccessControl.Core.Configuration.Scanning
{
    public class ScanHistoryOptions
    {
        public PagingOptions PagingOptions { get; set; }
        public int QueryDelayInMilliseconds { get; set; }
    }
}
