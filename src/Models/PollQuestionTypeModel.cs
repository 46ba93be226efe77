using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Models;

/// <summary>
/// One answer type the moderator can pick for a poll; IsSelected marks the type a new poll starts with.
/// </summary>
public class PollQuestionTypeModel
{
    public QuestionType QuestionType { get; set; }
    public string? DisplayName { get; set; }
    public bool IsSelected { get; set; }
}
