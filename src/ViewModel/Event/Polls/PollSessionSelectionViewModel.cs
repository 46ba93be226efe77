/*
 * Loads the sessions the signed-in user can pick for polls. When NextPage is PostPollPage it asks
 * for sessions allowed to a moderator; for any other value it asks for sessions allowed to the
 * user. GetData runs on the dispatcher, clears both messages, and stops early with
 * MustBeRegisteredUserMessage when the user isn't signed in. It also stops early on the PollsPage
 * path when the user lacks poll access. GoToNextPage uses the same NextPage value to open either
 * the moderator poll list or the user poll list for the chosen session's id and title.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using static EvdeTo.NavigationService;

namespace EvdeTo.ViewModel.Event.Polls;

/// <summary>
/// Lists the sessions whose polls the user may open: the moderated ones when posting polls, else
/// those with polls to answer. A tapped session opens the page NextPage names.
/// </summary>
public partial class PollSessionSelectionViewModel : BaseViewModel
{
    [ObservableProperty] private ObservableCollection<SessionListItemViewModel> _sessionList = [];

    /// <summary>
    /// Also raises a change for ShowMustBeRegisteredUserMessage. That property is computed from
    /// this field and would otherwise not refresh in the view.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowMustBeRegisteredUserMessage))]
    private string? _mustBeRegisteredUserMessage;

    [ObservableProperty] private string? _noPollsAvailableMessage;

    public PollSessionSelectionViewModel()
    {
    }

    public PollSessionSelectionViewModel(PollSessionSelectionNextPage nextPage)
    {
        NextPage = nextPage;
    }

    /// <summary>
    /// Set once by the constructor. It decides both which sessions load and where GoToNextPage
    /// goes.
    /// </summary>
    private PollSessionSelectionNextPage NextPage { get; }

    public bool ShowMustBeRegisteredUserMessage => !string.IsNullOrEmpty(MustBeRegisteredUserMessage);

    public void GetData()
    {
        App.AppDispatcher?.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                MustBeRegisteredUserMessage = null;
                NoPollsAvailableMessage = null;

                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    MustBeRegisteredUserMessage = Strings.LogInRequiredForFeatureMessage;
                    return;
                }

                // Only the PollsPage path checks poll access here; PostPollPage goes straight to
                // the moderator call.
                if (NextPage == PollSessionSelectionNextPage.PollsPage && !SelectedEventHelper.Instance.CanUserAccessPollsForEvent())
                {
                    MustBeRegisteredUserMessage = $"{Strings.RegistrationRequiredToAccessPollsMessage}{Environment.NewLine}{Environment.NewLine}{Strings.LogInAsDifferentUserMessage}";
                    return;
                }

                // The id is read before Task.Run so the lambda captures a plain value.
                var eventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var result = await Task.Run(() => NextPage == PollSessionSelectionNextPage.PostPollPage
                    ? GuideApiClient.GetAllowedSessionsForModerator(eventId)
                    : GuideApiClient.GetAllowedSessionsForUser(eventId));

                if (result?.ResultCode != ResultCodes.Success || result.Data == null)
                {
                    // The list is cleared on failure so an earlier result isn't shown alongside
                    // the error.
                    SessionList = [];
                    GeneralErrorApiResultHandle(result?.ResultCode);
                    return;
                }

                SessionList = ConvertModelHelper.ConvertApiEventSessionSummaryToViewModels(result.Data.SessionList);
                // The empty-result message is set only after a successful fetch that returned no
                // sessions.
                NoPollsAvailableMessage = SessionList.Count == 0 ? Strings.NoResultFound : null;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    [RelayCommand]
    private void Refresh() => GetData();

    public void GoToNextPage(SessionListItemViewModel? session)
    {
        try
        {
            // A null selection, such as when the selection is cleared, is ignored.
            if (session == null)
            {
                return;
            }

            if (NextPage == PollSessionSelectionNextPage.PostPollPage)
            {
                NavigationService.GoToModeratorPollListPage(session.EventSessionId, session.Title);
            }
            else
            {
                NavigationService.GoToPollsPage(session.EventSessionId, session.Title);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
