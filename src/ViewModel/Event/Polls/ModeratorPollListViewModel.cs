/*
 * Loads one session's polls for a moderator and splits them by IsPosted into draft and posted
 * lists. SelectedPollList shows one of the two, chosen by the selected tab. GetData runs on the
 * app dispatcher and recomputes the shown list in finally, so the tab content and the empty
 * message update even after a failure. PostPoll posts a draft, shows a success flag for two
 * seconds, then reloads. GoToSelectedItem and AddNewPoll navigate to the detail or edit pages.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Polls;

/// <summary>
/// A moderator's polls of one session, split into draft and posted tabs; drafts can be added,
/// edited and posted from here.
/// </summary>
public partial class ModeratorPollListViewModel : BaseViewModel
{
    public enum ModeratorPollStatus
    {
        Draft,
        Posted
    }

    [ObservableProperty] private string? _selectedSessionTitle;
    [ObservableProperty] private string? _displayMessage;
    [ObservableProperty] private bool _showAddPollIcon;
    [ObservableProperty] private bool _showActionSuccessfulMessage;
    [ObservableProperty] private ObservableCollection<PollSummaryViewModel> _draftPolls = [];
    [ObservableProperty] private ObservableCollection<PollSummaryViewModel> _postedPolls = [];
    [ObservableProperty] private ObservableCollection<PollSummaryViewModel> _selectedPollList = [];
    /// <summary>
    /// Starts at Draft, the enum's first member, so the draft tab is the one shown first.
    /// </summary>
    [ObservableProperty] private ModeratorPollStatus _selectedModeratorPollStatus;

    public ModeratorPollListViewModel()
    {
    }

    public ModeratorPollListViewModel(int selectedSessionId, string selectedSessionTitle)
    {
        SessionId = selectedSessionId;
        SelectedSessionTitle = selectedSessionTitle;
    }

    /// <summary>
    /// Set only by the constructor with arguments. After the parameterless constructor it stays 0,
    /// and 0 is the id sent to the API.
    /// </summary>
    private int SessionId { get; }

    /// <summary>
    /// A posted poll opens its details and response counts; a draft opens for editing.
    /// </summary>
    public static void GoToSelectedItem(PollSummaryViewModel poll)
    {
        try
        {
            if (poll.IsPosted)
            {
                NavigationService.GoToModeratorPostedPollDetailPage(poll.PollId);
            }
            else
            {
                NavigationService.GoToNewPollPage(poll.SessionId, poll.SessionTitle, poll.PollId);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// The add button shows only once the session's polls have loaded, i.e. the user may moderate it.
    /// </summary>
    public void GetData()
    {
        // The work is queued on the dispatcher so that collection and flag changes happen on the
        // UI thread. GetData returns before the load finishes, and nothing runs when AppDispatcher
        // is null.
        App.AppDispatcher?.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                // Both lists are cleared first so stale polls aren't shown during the load or
                // after a failure.
                DraftPolls = [];
                PostedPolls = [];

                var result = await Task.Run(() => GuideApiClient.GetModeratorPollListForSession(SessionId));
                ShowAddPollIcon = result?.ResultCode == ResultCodes.Success;

                if (!ShowAddPollIcon)
                {
                    GeneralErrorApiResultHandle(result?.ResultCode);
                    return;
                }

                // result is non-null here, because a null result fails the success check above.
                var polls = ConvertModelHelper.ConvertApiPollListToViewModels(result!.Data);
                DraftPolls = new(polls.Where(p => !p.IsPosted));
                PostedPolls = new(polls.Where(p => p.IsPosted));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Runs in finally so the selected tab shows the emptied lists and the No result
                // message after a failure or an exception.
                ShowSelectedPolls();
                IsBusy = false;
            }
        });
    }

    /// <summary>
    /// Because this is async void, callers can't await it; exceptions are logged here.
    /// </summary>
    public async void PostPoll(PollSummaryViewModel poll)
    {
        try
        {
            IsBusy = true;

            var result = await Task.Run(() => GuideApiClient.PostPollWithResultCode(poll.PollId));

            // Success is read from the post-specific code in Data, not from ResultCode. A null
            // result also counts as failure.
            if (result?.Data != PostPollResultCode.Success)
            {
                // The message is chosen as follows. No result, or FailedDisconnected, gives the
                // cannot-connect text. AccessDenied in Data gives the access-denied text. Any
                // other outcome gives the generic failure text.
                ShowErrorMessage(Strings.Alert, result == null || result.ResultCode == ResultCodes.FailedDisconnected ? Strings.UnableConnectToServer
                    : result.Data == PostPollResultCode.AccessDenied ? Strings.PostPollFailedAccessDenied : Strings.PostPollFailed);
                return;
            }

            // Busy is cleared before the 2000 ms delay so the busy indicator is off while the
            // success message shows.
            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
            // Not awaited; GetData queues its own reload on the dispatcher.
            GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void ShowSelectedPolls()
    {
        // Assigns the same collection instance rather than a copy. Because GetData replaces
        // DraftPolls and PostedPolls with new instances, this must run again after every load.
        SelectedPollList = SelectedModeratorPollStatus == ModeratorPollStatus.Draft ? DraftPolls : PostedPolls;
        DisplayMessage = SelectedPollList.Count == 0 ? Strings.NoResultFound : null;
    }

    partial void OnSelectedModeratorPollStatusChanged(ModeratorPollStatus value) => ShowSelectedPolls();

    [RelayCommand]
    private void Refresh() => GetData();

    [RelayCommand]
    private void AddNewPoll() => NavigationService.GoToNewPollPage(SessionId, SelectedSessionTitle ?? string.Empty, null);

    [RelayCommand]
    private void ShowDraftPolls() => SelectedModeratorPollStatus = ModeratorPollStatus.Draft;

    [RelayCommand]
    private void ShowPostedPolls() => SelectedModeratorPollStatus = ModeratorPollStatus.Posted;
}
