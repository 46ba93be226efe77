/*
 * Copies a question's fields from the API model once, at construction, turning a null question
 * text or attendee name into an empty string. The display text and the visibility of each button
 * are then derived from Status on every read.
 */
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models.Guide;
using static Jolly.Eventleaf.Api.Models.Guide.QuestionsForSessionsHelper;

namespace EvdeTo.ViewModel.Event.Questions;

/// <summary>
/// One question of a session's Q&amp;A list. Its status decides which of Accept, Reject and Answer
/// show; the speaker flag picks which button arrangement the row uses.
/// </summary>
public class QuestionListItemViewModel(bool isLoggedInUserSpeaker, QuestionForSessionDetailModel apiQuestion)
{
    public bool IsLoggedInUserSpeaker { get; } = isLoggedInUserSpeaker;
    public int SessionId { get; } = apiQuestion.SessionId;
    public int QuestionId { get; } = apiQuestion.QuestionId;
    public string Question { get; } = apiQuestion.Question ?? string.Empty;
    public string AttendeeName { get; } = apiQuestion.AttendeeName ?? string.Empty;
    public QuestionStatus Status { get; } = apiQuestion.Status;

    /// <summary>
    /// Any status without its own case, including PendingApproval, shows the pending text.
    /// </summary>
    public string StatusForDisplay => Status switch
    {
        QuestionStatus.Accepted => Strings.QuestionStatusAccepted,
        QuestionStatus.Rejected => Strings.QuestionStatusRejected,
        QuestionStatus.Answered => Strings.QuestionStatusAnswered,
        QuestionStatus.Skipped => Strings.QuestionStatusSkipped,
        _ => Strings.QuestionStatusPending
    };

    /// <summary>
    /// For example, PendingApproval shows Accept and Reject, Rejected shows only Accept, and
    /// Accepted shows Reject and Answer. Answered and Skipped show no buttons, so IsAnyButtonShown
    /// is false for them.
    /// </summary>
    public bool ShowAcceptButton => Status is QuestionStatus.PendingApproval or QuestionStatus.Rejected;
    public bool ShowRejectButton => Status is QuestionStatus.PendingApproval or QuestionStatus.Accepted;
    public bool ShowAnswerButton => Status == QuestionStatus.Accepted;
    public bool IsAnyButtonShown => ShowAcceptButton || ShowRejectButton || ShowAnswerButton;
}
