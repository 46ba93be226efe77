using EvdeTo.Helpers;
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Surveys;

/// <summary>
/// One survey of the event for a list row.
/// </summary>
public class SurveySummaryViewModel(EventSurveyListItemModel apiSurvey)
{
    public int SurveyId { get; } = apiSurvey.SurveyId;
    public string? SurveyName { get; } = apiSurvey.SurveyName;
    public string? SessionTitle { get; } = apiSurvey.SessionTitle;
    public DateTime? CloseDate { get; } = apiSurvey.CloseDate;
    public bool HasResponded { get; } = apiSurvey.HasResponded;
    public DateTime? ResponseDate { get; } = apiSurvey.ResponseDate;

    /// <summary>
    /// The response date, in the event's time zone, once answered; "Ended" for an unanswered survey
    /// past its close date.
    /// </summary>
    public string? DisplayMessageInList => HasResponded
        ? string.Format(Strings.Responded, DateTimeHelper.FormatDateTimeForDisplay(ResponseDate, SelectedEventHelper.Instance.EventInfo.EventTimeZone, SettingsHelper.Instance.LanguageId, dateOnly: true))
        : CloseDate < DateTime.UtcNow ? Strings.Ended : null;
}
