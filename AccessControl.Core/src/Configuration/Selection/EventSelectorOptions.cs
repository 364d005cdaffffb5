/*
 * Search-term and paging settings for event and promoter lookups; only the event options add
 * SelectAllThreshold.
 */
namespace AccessControl.Core.Configuration.Selection
{
    public class EventSearchOptions
    {
        public SearchTermOptions SearchTermOptions { get; set; }
        public PagingOptions PagingOptions { get; set; }
        public int SelectAllThreshold { get; set; }
    }

    public class PromoterSearchOptions
    {
        public SearchTermOptions SearchTermOptions { get; set; }
        public PagingOptions PagingOptions { get; set; }
    }
}
