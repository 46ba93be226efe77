/*
 * Loads the user's posted polls and splits them by HasResponded into open and submitted lists. The
 * polls come from SessionId when it is above 0, and from the whole event otherwise. GetData clears
 * both lists first and returns before the API call when the user can't access the event's polls.
 * ShowSelectedPolls then runs in finally to pick the current tab's list and message. IsRefreshing
 * is cleared in the same finally so a pull-to-refresh ends however the load ends.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Polls;

/// <summary>
/// The posted polls of one session, or of the whole event when the session id is 0, split into
/// open (not yet answered) and answered tabs.
/// </summary>
public partial class PollListViewModel : BaseViewModel
{
    public enum PollStatus
    {
        Open,
        Submitted
    }

    [ObservableProperty] private string? _selectedSessionTitle;
    [ObservableProperty] private string? _displayMessage;
    [ObservableProperty] private bool _isRefreshing;
    [ObservableProperty] private ObservableCollection<PollSummaryViewModel> _openPolls = [];
    [ObservableProperty] private ObservableCollection<PollSummaryViewModel> _submittedPolls = [];
    [ObservableProperty] private ObservableCollection<PollSummaryViewModel> _selectedPollList = [];
    [ObservableProperty] private PollStatus _selectedPollStatus;

    public PollListViewModel()
    {
    }

    public PollListViewModel(int selectedSessionId, string selectedSessionTitle)
    {
        SessionId = selectedSessionId;
        SelectedSessionTitle = selectedSessionTitle;
    }

    private int SessionId { get; }

    /// <summary>
    /// Navigates with the poll's own EventId, not the selected session.
    /// </summary>
    public static void GoToSelectedItem(PollSummaryViewModel poll)
    {
        try
        {
            NavigationService.GoToPollDetailPage(poll.EventId, poll.PollId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void GetData()
    {
        App.AppDispatcher?.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                OpenPolls = [];
                SubmittedPolls = [];

                if (!SelectedEventHelper.Instance.CanUserAccessPollsForEvent())
                {
                    return;
                }

                // For example, SessionId 12 loads that session's polls, while 0, the value after
                // the parameterless constructor, loads the whole event's.
                var result = await Task.Run(() => SessionId > 0
                    ? GuideApiClient.GetUserPollListForSession(SessionId)
                    : GuideApiClient.GetUserPollListForEntireEvent());

                if (result?.ResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(result?.ResultCode);
                    return;
                }

                var polls = ConvertModelHelper.ConvertApiPollListToViewModels(result.Data);
                // Each poll lands in exactly one of the two lists.
                OpenPolls = new(polls.Where(p => !p.HasResponded));
                SubmittedPolls = new(polls.Where(p => p.HasResponded));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                ShowSelectedPolls();
                IsBusy = false;
                IsRefreshing = false;
            }
        });
    }

    private void ShowSelectedPolls()
    {
        SelectedPollList = SelectedPollStatus == PollStatus.Open ? OpenPolls : SubmittedPolls;
        // Access is checked again here, so a user without access sees the registration message
        // rather than No result, even though both lists are empty.
        DisplayMessage = !SelectedEventHelper.Instance.CanUserAccessPollsForEvent() ? Strings.RegistrationRequiredToAccessPollsMessage
            : SelectedPollList.Count == 0 ? Strings.NoResultFound : null;
    }

    partial void OnSelectedPollStatusChanged(PollStatus value) => ShowSelectedPolls();

    [RelayCommand]
    private void Refresh() => GetData();

    [RelayCommand]
    private void ShowOpenPolls() => SelectedPollStatus = PollStatus.Open;

    [RelayCommand]
    private void ShowSubmittedPolls() => SelectedPollStatus = PollStatus.Submitted;
}
