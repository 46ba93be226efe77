/*
 * Lists the user's session notes grouped by session title, and deletes notes. GetData queues its
 * work on the app dispatcher and returns without waiting. The API call and the grouping run on the
 * thread pool, and the finished collection is assigned only afterwards. Titles come from the
 * selected event's cached session list, matched on EventSessionId, so a note whose session is not
 * in that list is grouped under an empty title. DeleteSessionNote reloads the whole list after the
 * server confirms a delete.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notes;

/// <summary>
/// My notes on one session, grouped under its name; id 0 asks for my notes on every session.
/// </summary>
public partial class SessionNoteListViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _displayMessage;

    [ObservableProperty]
    private ObservableCollection<SessionNotesSummaryViewModelGroup> _groupedSessionNotes = [];

    [ObservableProperty]
    private bool _showAddIcon;

    /// <summary>
    /// Set only by the int constructor; the parameterless constructor leaves it 0.
    /// </summary>
    private int SessionId { get; }

    public SessionNoteListViewModel()
    {
    }

    public SessionNoteListViewModel(int sessionId)
    {
        SessionId = sessionId;
    }

    [RelayCommand]
    private void Refresh() => GetData();

    [RelayCommand]
    private void AddNote() => NavigationService.GoToAddSessionNotePage(SessionId);

    public void GetData()
    {
        // The queued work is not awaited, so callers cannot tell when the list is ready.
        App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                DisplayMessage = null;
                // The add icon follows sign-in state, and a signed-out user gets a message instead
                // of a fetch.
                ShowAddIcon = SettingsHelper.Instance.IsUserSignedIn();
                if (!ShowAddIcon)
                {
                    DisplayMessage = Strings.LogInRequiredForFeatureMessage;
                    return;
                }

                // These locals are filled inside the background task and read only after it is
                // awaited.
                ResultCodes? resultCode = null;
                List<SessionNotesSummaryViewModelGroup> groups = [];
                await Task.Run(() =>
                {
                    var result = GuideApiClient.GetNotesForSession(SessionId);
                    resultCode = result?.ResultCode;
                    if (resultCode != ResultCodes.Success) return;

                    var sessions = SelectedEventHelper.Instance.SessionList;
                    // Success is taken to mean Data is present. Example: notes on "Keynote" and
                    // "Closing" give the group Closing and then the group Keynote, each listed
                    // newest first by AddedOn. The empty-title group sorts before all others.
                    groups = ConvertModelHelper.ConvertApiSessionNoteListToViewModels(result!.Data!)
                        .GroupBy(n => sessions?.FirstOrDefault(x => x.EventSessionId == n.SessionId)?.Title ?? string.Empty)
                        .OrderBy(g => g.Key)
                        .Select(g => new SessionNotesSummaryViewModelGroup(g.Key, g.OrderByDescending(n => n.AddedOn)))
                        .ToList();
                });

                if (resultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(resultCode);
                    return;
                }

                GroupedSessionNotes = new(groups);
                // A successful but empty answer shows a no-result message instead of a blank list.
                if (groups.Count == 0) DisplayMessage = Strings.NoResultFound;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // The page is marked loaded even after a failure or an early return.
                IsLoaded = true;
                IsBusy = false;
            }
        });
    }

    public async void DeleteSessionNote(int sessionNoteId)
    {
        try
        {
            IsBusy = true;
            var result = await Task.Run(() => GuideApiClient.DeleteSessionNote(sessionNoteId));
            IsBusy = false;
            // A delete counts only when the code is Success and the returned flag is true;
            // anything else goes to the general error handler.
            if (result?.ResultCode == ResultCodes.Success && result.Data)
                GetData();
            else
                GeneralErrorApiResultHandle(result?.ResultCode);
        }
        catch (Exception ex)
        {
            ex.LogException();
            // Busy is cleared here too, because an exception skips the reset after the await.
            IsBusy = false;
        }
    }
}
