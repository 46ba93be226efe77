/*
 * Plain data for one conversation-list row: the other participant, their photo and the latest
 * message with its id, times and unread count.
 */
namespace EvdeTo.ViewModel.Event.Messages;

public class UserConversationSummaryViewModel
{
    public int RecipientUserId { get; set; }
    public string RecipientEmail { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string PhotoUri { get; set; }
    /// <summary>
    /// Orders the list; the highest value in a fetch becomes the starting id for the next refresh.
    /// </summary>
    public int LastMessageId { get; set; }
    public string LatestMessage { get; set; }
    public DateTime LatestMessageDateTime { get; set; }
    public int UnreadMessageCount { get; set; }
    public string UserFullName { get; set; }
    public string LastMessageDateTimeToDisplay { get; set; }
}
