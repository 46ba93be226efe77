/*
 * Runs a one-to-one message thread with a single attendee, identified by email. GetData fetches
 * messages newer than the last one held, appends them in id order and raises
 * ConversationChangedEvent. It then re-arms a timer that calls GetData again every ten seconds.
 * SendMessage posts the typed text and then calls GetData to pull it back from the server. IsBusy
 * keeps loads from overlapping, while IsSendingNewMessage blocks repeated sends and drives whether
 * the input UI is enabled.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Messages;

public partial class ConversationDetailViewModel : BaseViewModel
{
    private const int RefreshTimeInMilliseconds = 10000;
    /// <summary>
    /// Evaluated once, when the instance is created, so later sign-in or registration changes do
    /// not update it for this view model.
    /// </summary>
    private readonly bool _canUserAccessConversations = SettingsHelper.Instance.IsUserSignedIn() &&
                                                        SelectedEventHelper.Instance.IsUserRegisteredForEvent();

    private readonly string _recipientEmail;
    private string _recipientPhotoUri;

    /// <summary>
    /// Created lazily by ResetTimer and then reused. GetData stops it at the start of each load so
    /// no tick fires mid-load.
    /// </summary>
    private StoppableTimer _refreshCodeTimer;



    [ObservableProperty]
    private string displayMessage;

    [ObservableProperty]
    private ObservableCollection<MessageViewCellModel> messageList = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNewMessageUiEnabled))]
    [NotifyPropertyChangedFor(nameof(IsSendButtonEnabled))]
    private string newMessageText = string.Empty;

    [ObservableProperty]
    private string recipientFullName;

    public event Action ConversationChangedEvent;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNewMessageUiEnabled))]
    [NotifyPropertyChangedFor(nameof(IsSendButtonEnabled))]
    private bool isSendingNewMessage;
    [RelayCommand]
    private void ShowUserProfile()
    {
        try
        {
            if (string.IsNullOrWhiteSpace(_recipientEmail))
                return;
            NavigationService.GoToEventAttendeeDetailPage(new AttendeeListItemViewModel { Email = _recipientEmail });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private async Task SendMessage()
    {
        try
        {
            // Guards against a second send, such as a double tap, while one is still in flight.
            if (IsSendingNewMessage)
                return;

            IsSendingNewMessage = true;
            // The trimmed text is written back, so a whitespace-only entry becomes empty and
            // returns here; the finally block still clears the sending flag.
            NewMessageText = NewMessageText?.Trim();
            if (string.IsNullOrEmpty(NewMessageText))
                return;

            var preSendModel = new MessageModel
            {
                MessageText = NewMessageText,
                IsOutgoingMessage = true,
                CreationDate = DateTime.Now.ToUniversalTime(),
                RecipientEmail = _recipientEmail
            };
            var result = await GuideApiClient.SendMessage(preSendModel);
            // Success needs both ResultCode 0 and Data true; a null result also takes the error
            // branch.
            if (result is not { ResultCode: 0, Data: true })
            {
                var errorMessage = result?.ErrorMessage;
                if (string.IsNullOrEmpty(errorMessage))
                    GeneralErrorApiResultHandle(result?.ResultCode, "");
                else
                    ShowErrorMessage(Strings.SendFailed, errorMessage);
            }
            else
            {
                // The sent message is shown by reloading it from the server rather than inserting
                // it locally. The text box is cleared only on success, so failed text stays for a
                // retry.
                await GetData();
                NewMessageText = string.Empty;
                // If the recipient's attendee entry has no UserId, the attendee list is reloaded.
                if (SelectedEventHelper.Instance.AttendeeList.Any(m =>
                        string.Equals(m.Email, _recipientEmail, StringComparison.InvariantCultureIgnoreCase) &&
                        !m.UserId.HasValue))
                    SelectedEventHelper.Instance.ReloadAttendeeList();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
            IsSendingNewMessage = false;
        }
    }

    public int MaxMessageLength => 225;

    public bool IsNewMessageUiEnabled => _canUserAccessConversations && !IsSendingNewMessage;

    public bool IsSendButtonEnabled => _canUserAccessConversations && !IsSendingNewMessage &&
                                       !string.IsNullOrWhiteSpace(NewMessageText);

    public ConversationDetailViewModel()
    {
    }

    public ConversationDetailViewModel(string recipientEmail)
    {
        try
        {
            _recipientEmail = recipientEmail;
            // Without access the name stays unset; GetData later shows the explanatory message
            // instead.
            if (!_canUserAccessConversations)
                return;

            var attendee = SelectedEventHelper.Instance.AttendeeList
                .FirstOrDefault(m => string.Equals(m.Email, recipientEmail, StringComparison.InvariantCultureIgnoreCase));
            RecipientFullName = attendee?.FullNameString;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public async Task GetData()
    {
        // A call made during a load returns without touching the timer; the running load's finally
        // block re-arms it.
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;
            StopTimer();

            // Sign-in is checked live here, while registration comes from the flag cached at
            // construction.
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                DisplayMessage = Strings.LogInRequiredToAccessMessagesMessage;
                return;
            }

            if (!_canUserAccessConversations)
            {
                DisplayMessage = Strings.RegistrationRequiredToAccessMessagesMessage + Environment.NewLine+
                                 Environment.NewLine + Strings.LogInAsDifferentUserMessage;
                return;
            }

            // Fetches only newer messages. For example, if the list holds ids 3, 7 and 9, then 9
            // is passed. An empty list passes null, which requests the whole history.
            int? lastKnownMessageId = MessageList?.Count > 0 ? MessageList.Last().MessageId : null;
            var eventDetailResults =
                await GuideApiClient.GetMessagesForConversation(_recipientEmail, lastKnownMessageId);
            if (eventDetailResults is not { ResultCode: 0, Data: not null })
            {
                // Clearing the list on failure makes the next load pass null and refetch the full
                // history.
                MessageList = [];
                GeneralErrorApiResultHandle(eventDetailResults?.ResultCode, "");
                return;
            }

            var recipientModel = SelectedEventHelper.Instance.AttendeeList.FirstOrDefault(m =>
                    string.Equals(m.Email, _recipientEmail, StringComparison.InvariantCultureIgnoreCase));
            if (recipientModel == null)
            {
                MessageList = [];
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.GeneralErrorMessage);
                return;
            }

            RecipientFullName = recipientModel.FullNameString;
            // Attendees without a photo get the default profile image for their message cells.
            _recipientPhotoUri = string.IsNullOrEmpty(recipientModel.PhotoUri) ? SelectedEventHelper.DefaultProfileImage : recipientModel.PhotoUri;
            var fullMessageList = ConvertModelHelper.ConvertApiMessageModelsToViewModels(eventDetailResults.Data.MessagesHistory, _recipientPhotoUri);
            if (fullMessageList == null)
            {
                MessageList = [];
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.GeneralErrorMessage);
                return;
            }

            // With no new messages, the list is left as is and no change event is raised.
            if (fullMessageList.Count <= 0)
                return;

            // Each batch is sorted by id before it is appended, so Last() yields the batch's
            // highest id for the next incremental fetch.
            MessageList.AddRange(fullMessageList.OrderBy(x => x.MessageId).ToList());
            // Listeners are notified only when messages were actually added.
            ConversationChangedEvent?.Invoke();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
            // Runs after every path, including early returns and failures. ResetTimer itself skips
            // polling when access is denied.
            ResetTimer();
        }
    }

    public void StopTimer()
    {
        try
        {
            _refreshCodeTimer?.Stop();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void ResetTimer()
    {
        try
        {
            // Users without access never start periodic refreshes.
            if (!_canUserAccessConversations)
                return;
            _refreshCodeTimer?.Stop();

            // Stopping and then starting restarts the interval, so the next refresh comes ten
            // seconds after the previous load ends.
            _refreshCodeTimer ??= new StoppableTimer(TimeSpan.FromMilliseconds(RefreshTimeInMilliseconds),
                async () => await GetData());

            _refreshCodeTimer.Start();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
