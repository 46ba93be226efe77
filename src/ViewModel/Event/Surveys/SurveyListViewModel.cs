/*
 * Builds the open and completed survey lists: GetData queues its work on the app dispatcher,
 * checks sign-in and registration, and splits the cached surveys by HasResponded.
 * SelectedSurveyStatus picks which list SelectedSurveyList shows. ShowSelectedSurveys runs after
 * each load and each tab change, so the list and its empty message stay in step with both.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Surveys;

/// <summary>
/// The event's surveys for a registered user, split into open and completed tabs. The list comes
/// from SelectedEventHelper's cache, which a refresh or a submitted survey clears.
/// </summary>
public partial class SurveyListViewModel : BaseViewModel
{
    public enum SurveyStatus
    {
        Open,
        Submitted
    }

    /// <summary>
    /// Changing this message also refreshes ShowMustBeRegisteredUserMessage and EnableUi, which are
    /// derived from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowMustBeRegisteredUserMessage), nameof(EnableUi))]
    private string? _mustBeRegisteredUserMessage;

    [ObservableProperty] private string? _noSurveysAvailableMessage;
    [ObservableProperty] private ObservableCollection<SurveySummaryViewModel> _openSurveys = [];
    [ObservableProperty] private ObservableCollection<SurveySummaryViewModel> _submittedSurveys = [];
    [ObservableProperty] private ObservableCollection<SurveySummaryViewModel> _selectedSurveyList = [];
    [ObservableProperty] private SurveyStatus _selectedSurveyStatus;

    public bool ShowMustBeRegisteredUserMessage => !string.IsNullOrEmpty(MustBeRegisteredUserMessage);

    public bool EnableUi => !ShowMustBeRegisteredUserMessage;

    public static void GoToSelectedItem(SurveySummaryViewModel survey)
    {
        try
        {
            NavigationService.GoToSurveyDetailPage(SelectedEventHelper.Instance.EventInfo.EventId, survey.SurveyId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void GetData()
    {
        // The call only queues the load and returns at once. If AppDispatcher is null, nothing
        // loads.
        App.AppDispatcher?.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;
                // The message and both lists are cleared first, so a refused or failed load shows
                // no rows from an earlier load.
                MustBeRegisteredUserMessage = null;
                OpenSurveys = [];
                SubmittedSurveys = [];

                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    MustBeRegisteredUserMessage = Strings.LogInRequiredForFeatureMessage;
                    return;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    MustBeRegisteredUserMessage = $"{Strings.RegistrationRequiredToAccessSurveysMessage}{Environment.NewLine}{Environment.NewLine}{Strings.LogInAsDifferentUserMessage}";
                    return;
                }

                // The cached list is read off the dispatcher thread. A null value means no list is
                // available, and LastFetchResultCode is passed on to the error handler.
                var surveys = await Task.Run(() => SelectedEventHelper.Instance.SurveyList);

                if (surveys == null)
                {
                    GeneralErrorApiResultHandle(SelectedEventHelper.Instance.LastFetchResultCode);
                    return;
                }

                OpenSurveys = new(surveys.Where(s => !s.HasResponded));
                SubmittedSurveys = new(surveys.Where(s => s.HasResponded));
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Runs on the early returns too, so the shown list and its empty message match the
                // cleared state.
                ShowSelectedSurveys();
                IsBusy = false;
            }
        });
    }

    private void ShowSelectedSurveys()
    {
        SelectedSurveyList = SelectedSurveyStatus == SurveyStatus.Open ? OpenSurveys : SubmittedSurveys;
        // The empty message only shows while the UI is enabled. For example, a signed-out user
        // sees the sign-in message and no "no result" text.
        NoSurveysAvailableMessage = EnableUi && SelectedSurveyList.Count == 0 ? Strings.NoResultFound : null;
    }

    partial void OnSelectedSurveyStatusChanged(SurveyStatus value) => ShowSelectedSurveys();

    [RelayCommand]
    private void Refresh()
    {
        // Clearing the cache first makes GetData read a new list instead of the cached one.
        SelectedEventHelper.Instance.SurveyList = null;
        GetData();
    }

    [RelayCommand]
    private void ShowOpenSurveys() => SelectedSurveyStatus = SurveyStatus.Open;

    [RelayCommand]
    private void ShowSubmittedSurveys() => SelectedSurveyStatus = SurveyStatus.Submitted;
}
