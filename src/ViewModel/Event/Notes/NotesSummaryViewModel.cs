/*
 * Builds the notes summary: one row each for session, speaker and exhibitor notes, showing the
 * counts returned by the guide API. Each row is titled with the selected event's display name for
 * that section and carries a Destination for the matching note list. GetData queues its work on
 * the app dispatcher and returns at once. A signed-out user gets a message and the previous rows
 * stay. Export opens the export page without reading these counts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using MenuItem = EvdeTo.Models.MenuItem;

namespace EvdeTo.ViewModel.Event.Notes;

/// <summary>
/// Counts of my session, speaker and exhibitor notes for the event, one row each.
/// </summary>
public partial class NotesSummaryViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _mustBeRegisteredUserMessage;

    [ObservableProperty]
    private List<MenuItem> _notesSummaryRows = [];

    /// <summary>
    /// True when the three counts add up to more than zero; for example, counts 0, 2 and 0 give
    /// true.
    /// </summary>
    [ObservableProperty]
    private bool _anyNotesPresent;

    [RelayCommand]
    private void Refresh() => GetData();

    [RelayCommand]
    private void Export() => NavigationService.GoToExportNotesPage();

    public void GetData()
    {
        // The queued work is not awaited, so callers cannot tell when the rows are ready.
        App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                MustBeRegisteredUserMessage = null;
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    MustBeRegisteredUserMessage = Strings.LogInRequiredForFeatureMessage;
                    return;
                }

                var result = await Task.Run(GuideApiClient.GetNotesSummary);
                // Fails on a null result, on any code other than Success, or on missing data; the
                // rows then keep their previous values.
                if (result?.ResultCode != ResultCodes.Success || result.Data is not { } summary)
                {
                    GeneralErrorApiResultHandle(result?.ResultCode);
                    return;
                }

                // The titles come from the event's display-name helpers rather than from fixed
                // strings.
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                NotesSummaryRows =
                [
                    new() { Title = eventInfo.GetAgendaDisplayNameOrDefault(), AlertCount = summary.SessionNotesCount, Destination = MenuItem.Destinations.SessionNotes },
                    new() { Title = eventInfo.GetSpeakersDisplayNameOrDefault(), AlertCount = summary.SpeakerNotesCount, Destination = MenuItem.Destinations.SpeakerNotes },
                    new() { Title = eventInfo.GetExhibitorsDisplayNameOrDefault(), AlertCount = summary.ExhibitorNotesCount, Destination = MenuItem.Destinations.ExhibitorNotes },
                ];
                AnyNotesPresent = summary.SessionNotesCount + summary.SpeakerNotesCount + summary.ExhibitorNotesCount > 0;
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
}
