/*
 * Lists the user's speaker notes grouped by speaker name, and deletes notes. GetData queues its
 * work on the app dispatcher and returns without waiting. The API call and the grouping run on the
 * thread pool, and the finished collection is assigned only afterwards. Names come from the
 * selected event's cached speaker list, matched on EventSpeakerId, so a note whose speaker is not
 * in that list is grouped under an empty name. DeleteSpeakerNote reloads the whole list after the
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
/// My notes on one speaker, grouped under its name; id 0 asks for my notes on every speaker.
/// </summary>
public partial class SpeakerNoteListViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _displayMessage;

    [ObservableProperty]
    private ObservableCollection<SpeakerNotesSummaryViewModelGroup> _groupedSpeakerNotes = [];

    [ObservableProperty]
    private bool _showAddIcon;

    /// <summary>
    /// Set only by the int constructor; the parameterless constructor leaves it 0.
    /// </summary>
    private int SpeakerId { get; }

    public SpeakerNoteListViewModel()
    {
    }

    public SpeakerNoteListViewModel(int speakerId)
    {
        SpeakerId = speakerId;
    }

    [RelayCommand]
    private void Refresh() => GetData();

    [RelayCommand]
    private void AddNote() => NavigationService.GoToAddSpeakerNotePage(SpeakerId);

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
                List<SpeakerNotesSummaryViewModelGroup> groups = [];
                await Task.Run(() =>
                {
                    var result = GuideApiClient.GetNotesForSpeaker(SpeakerId);
                    resultCode = result?.ResultCode;
                    if (resultCode != ResultCodes.Success) return;

                    var speakers = SelectedEventHelper.Instance.SpeakerList;
                    // Success is taken to mean Data is present. Example: notes on "Lee" and "Ash"
                    // give the group Ash and then the group Lee, each listed newest first by
                    // AddedOn. The empty-name group sorts before all others.
                    groups = ConvertModelHelper.ConvertApiSpeakerNoteListToViewModels(result!.Data!)
                        .GroupBy(n => speakers?.FirstOrDefault(x => x.EventSpeakerId == n.SpeakerId)?.Name ?? string.Empty)
                        .OrderBy(g => g.Key)
                        .Select(g => new SpeakerNotesSummaryViewModelGroup(g.Key, g.OrderByDescending(n => n.AddedOn)))
                        .ToList();
                });

                if (resultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(resultCode);
                    return;
                }

                GroupedSpeakerNotes = new(groups);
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

    public async void DeleteSpeakerNote(int speakerNoteId)
    {
        try
        {
            IsBusy = true;
            var result = await Task.Run(() => GuideApiClient.DeleteSpeakerNote(speakerNoteId));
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
