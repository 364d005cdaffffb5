/*
 * Report date filters; the Display attribute makes Today's name and description resource keys
 * looked up in Resources.Reports.
 */
using System.ComponentModel.DataAnnotations;

namespace AccessControl.ViewModels.Reports.Model;

public enum ReportDateFilterType
{
    [Display(Name = "")]
    None,
    [Display(Name = "Date_Today", Description = "Date_TodayDescription", ResourceType = typeof(Resources.Reports))]
    Today
}
