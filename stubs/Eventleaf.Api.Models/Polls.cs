// Stand-in for the event API's model package (not served here): polls and their responses.
// The poll pages spell the question types differently: each extra spelling is an alias of the same value.
namespace Jolly.Eventleaf.Api.Models.Guide;

public enum QuestionType
{
    YesAndNo,
    YesNo = YesAndNo,
    MultipleSelection,
    MultipleChoice = MultipleSelection,
    MultiChoice = MultipleSelection,
    Multiple = MultipleSelection,
    Multi = MultipleSelection,
    MultipleChoiceSingleAnswer,
    SingleSelection = MultipleChoiceSingleAnswer,
    Polling = MultipleChoiceSingleAnswer,
}

public enum PostPollResultCode
{
    Success,
    Failed,
    AccessDenied,
}

public class PollSummaryModel
{
    public int PollId { get; set; }
    public int EventId { get; set; }
    public int SessionId { get; set; }
    public string? SessionTitle { get; set; }
    public string? Question { get; set; }
    public QuestionType QuestionType { get; set; }
    public DateTime? PostedOn { get; set; }
    public bool HasResponded { get; set; }
    public string? Response { get; set; }
    public DateTime? ResponseDate { get; set; }
}

public class PollDetailModel
{
    public int SessionId { get; set; }
    public string? SessionTitle { get; set; }
    public string? Question { get; set; }
    public QuestionType QuestionType { get; set; }
    public List<string> Items { get; set; } = [];
    public bool IncludeOtherOption { get; set; }
    public string? DefaultValue { get; set; }
    public List<bool>? IsSelected { get; set; }
    public string? OtherValue { get; set; }
    public bool HasResponded { get; set; }
    public string? Response { get; set; }
    public DateTime? ResponseDate { get; set; }
}

public class ModeratorPollDetailModel
{
    public int SessionId { get; set; }
    public string? SessionTitle { get; set; }
    public string? Question { get; set; }
    public QuestionType QuestionType { get; set; }
    public List<string> Items { get; set; } = [];
    public bool IncludeOtherOption { get; set; }
    public string? DefaultValue { get; set; }
    public DateTime? PostedOn { get; set; }
    public int ResponsesCount { get; set; }
}

public class GuidePollResponsesCountsModel
{
    public List<GuidePollResponseCountModel> ResponsesCounts { get; set; } = [];
    public int TotalCountOfAllResponses { get; set; }
}

public class GuidePollResponseCountModel
{
    public string? Response { get; set; }
    public int ResponseCount { get; set; }
}

public class PollSessionSelectionModel
{
    public List<EventSessionSummaryModel> SessionList { get; set; } = [];
}
