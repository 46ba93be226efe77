/*
 * Turns one MessageModel into the values a message cell binds to: id, read and direction flags,
 * trimmed text, the creation time in local time with its display string, and a sender photo that
 * is set only for incoming messages.
 */
using EvdeTo.ViewModel.Shared;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Messages;

public partial class MessageViewCellModel : BaseViewModel
{
    #region Properties
    public MessageViewCellModel()
    {
    }
    [ObservableProperty]
    private string messageCreatedDateDisplayString;
    
    [ObservableProperty] 
    private string messageText;
    
    public int MessageId { get; set; }
    public DateTime MessageCreatedDateInLocalTime { get; set; }

    [ObservableProperty] 
    private string senderPhotoUri;

    public bool Read { get; set; }
    public bool IsOutgoingMessage { get; set; }
    #endregion
    public MessageViewCellModel(MessageModel messageModel, string recipientPhotoUri = null)
    {
        // An exception is logged, and any properties not yet assigned keep their defaults.
        try
        {
            MessageId = messageModel.MessageId;
            MessageCreatedDateInLocalTime = messageModel.CreationDate.ToLocalTime();
            // Month without padding, two-digit day, four-digit year, then 12-hour time with the
            // AM/PM designator of Strings.Culture.
            MessageCreatedDateDisplayString = MessageCreatedDateInLocalTime.ToString("M/dd/yyyy h:mm tt",Strings.Culture);
            MessageText = messageModel.MessageText.Trim();
            Read = messageModel.Read;
            IsOutgoingMessage = messageModel.IsOutgoingMessage;

            // if this message is OUTGOING then SenderPhotoUri should be EMPTY
            SenderPhotoUri = messageModel.IsOutgoingMessage ? string.Empty : recipientPhotoUri;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
