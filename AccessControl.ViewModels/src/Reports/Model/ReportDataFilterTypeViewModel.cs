/*
 * Pairs a report date filter value with the text shown for it; ReportViewModel builds one pair for
 * each entry in its date filter options.
 */
namespace AccessControl.ViewModels.Reports.Model
{
    public class ReportDataFilterTypeViewModel
    {
        public ReportDateFilterType FilterType { get; }
        public string DisplayName { get; }

        public ReportDataFilterTypeViewModel(
            ReportDateFilterType filterType,
            string displayName)
        {
            FilterType = filterType;
            DisplayName = displayName;
        }
    }

}
