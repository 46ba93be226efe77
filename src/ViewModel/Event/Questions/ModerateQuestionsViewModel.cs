// ReSharper disable CSharpWarnings::CS0219
// ReSharper disable LocalizableElement

using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using QuestionForSessionsHelper = Jolly.Eventleaf.Api.Models.Guide.QuestionsForSessionsHelper;
using Strings = EvdeTo.LocalizedResources.Strings;

namespace EvdeTo.ViewModel.Event.Questions;

public partial class ModerateQuestionsViewModel : BaseViewModel
{
    // ReSharper disable once InconsistentNaming
    private const int QuestionListRefreshTimeInSeconds = 10;

    #region Private Members

    /// <summary>
    /// Null until ResetCancellationToken runs; every call that reads it falls back to
    /// CancellationToken.None. Cancelling it through DisposeCancellationToken is what ends the
    /// auto-refresh loop.
    /// </summary>
    private CancellationTokenSource? _cts;
    private PeriodicTimer? _timer;

    #endregion

    /// <summary>
    /// With this constructor SessionId stays 0 and SelectedQuestionStatus stays null.
    /// </summary>
    public ModerateQuestionsViewModel()
    {
    }

    /// <summary>
    /// If the user is signed out or no event is loaded, it navigates away and returns early, so
    /// SessionId, IsSpeaker and the status filter keep their defaults.
    /// </summary>
    public ModerateQuestionsViewModel(int sessionId, bool isSpeaker)
    {
        try
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                NavigationService.LogOutAndGoToLogInEmailPage();
                return;
            }

            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            SessionId = sessionId;
            IsSpeaker = isSpeaker;
            // Setting this property runs OnSelectedQuestionStatusChanged. At this point
            // AllQuestionsList is still null, so that handler only sets FilteredQuestionsList to
            // an empty collection.
            SelectedQuestionStatus =  isSpeaker ? Strings.QuestionStatusAccepted : Strings.QuestionStatusPending;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #region Observable Properties

    [ObservableProperty] private ObservableCollection<QuestionListItemViewModel>? _filteredQuestionsList;

    /// <summary>
    /// Changing this also raises PropertyChanged for ToggleAllowQuestionsLinkText, so the On/Off
    /// text follows the Q&amp;A state.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToggleAllowQuestionsLinkText))]
    private bool _isQAndAOpen;

    [ObservableProperty] private bool _isRefreshing;
    [ObservableProperty] private bool _isSpeaker;

    [ObservableProperty] private string? _selectedQuestionStatus;

    #endregion

    /// <summary>
    /// Get-only, so it can be assigned only in the constructor. Every API call in this class uses
    /// it.
    /// </summary>
    private int SessionId { get; }

    /// <summary>
    /// A new list is built on each access. "All" has no branch in GetSelectedQuestionStatusFilter,
    /// so it yields a null filter and the whole list is shown.
    /// </summary>
    public List<string> QuestionStatuses =>
    [
        Strings.QuestionStatusAll,
        Strings.QuestionStatusPending,
        Strings.QuestionStatusRejected,
        Strings.QuestionStatusAccepted,
        Strings.QuestionStatusAnswered
    ];

    /// <summary>
    /// Holds the unfiltered questions from the last fetch. FilteredQuestionsList is always rebuilt
    /// from this collection.
    /// </summary>
    private ObservableCollection<QuestionListItemViewModel>? AllQuestionsList { get; set; }

    public string ToggleAllowQuestionsLinkText => IsQAndAOpen ? Strings.On : Strings.Off;

    #region Cancellation Management

    /// <summary>
    /// Call this before StartAutoRefreshQuestionListAsync so DisposeCancellationToken has a token
    /// it can cancel.
    /// </summary>
    public void ResetCancellationToken()
    {
        _cts = new CancellationTokenSource();
    }

    public void DisposeCancellationToken()
    {
        try
        {
            // Cancelling makes the pending WaitForNextTickAsync throw OperationCanceledException,
            // which ends the refresh loop.
            _cts?.Cancel();
            _cts?.Dispose();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion

    #region Commands for the ViewModel

    [RelayCommand]
    private void RefreshQuestionList()
    {
        // Fire-and-forget. GetData only queues work on the dispatcher, so this task finishes
        // almost at once.
        Task.Run(GetData, _cts?.Token ?? CancellationToken.None);
    }

    public async Task StartAutoRefreshQuestionListAsync()
    {
        try
        {
            // Because GetData returns once its work is queued, this await does not wait for the
            // questions to arrive.
            await Task.Run(GetData, _cts?.Token ?? CancellationToken.None);

            _timer = new PeriodicTimer(TimeSpan.FromSeconds(QuestionListRefreshTimeInSeconds));

            try
            {
                // If _timer is null, the fallback false ends the loop. Otherwise it ticks every
                // QuestionListRefreshTimeInSeconds until the token is cancelled, and the catch
                // below treats that cancellation as a normal exit.
                while (await (_timer?.WaitForNextTickAsync(_cts?.Token ?? CancellationToken.None) ??
                              ValueTask.FromResult(false)))
                {
                    // This code will run every 10 seconds
                    await Task.Run(GetData, _cts?.Token ?? CancellationToken.None);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private void ToggleIsQAndAOpen()
    {
        // The body runs on the UI dispatcher so the properties can be set there, and the blocking
        // API call is moved onto Task.Run.
        App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;

                ResultCodes? dataFetchResultCode = null;

                await Task.Run(() =>
                {
                    var setQuestionStatusResult =
                        GuideApiClient.SetQAndAStatusForSession(SessionId, !IsQAndAOpen);
                    // Only a null result or ApiCallException counts as a failure here. Any other
                    // result code falls through, and the local state is flipped.
                    if (setQuestionStatusResult is null ||
                        setQuestionStatusResult.ResultCode == ResultCodes.ApiCallException)
                        dataFetchResultCode = ResultCodes.ApiCallException;
                });

                if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(dataFetchResultCode);
                    return;
                }

                // Flips the local flag instead of refetching, and that also refreshes the link
                // text. The next GetData overwrites it with the server's value.
                IsQAndAOpen = !IsQAndAOpen;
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



    #endregion

    #region Private Methods

    /// <summary>
    /// Runs on the dispatcher, clears both lists, fetches on a background task and then rebuilds
    /// the filtered list. The lambda's captured locals carry its results back after the await.
    /// </summary>
    private void GetData()
    {
        App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                IsRefreshing = true;

                ResultCodes? dataFetchResultCode = null;
                bool? isQAndAEnabled = null;

                // Both lists are cleared before the fetch, so after any failure the page shows an
                // empty list rather than stale data.
                AllQuestionsList = [];
                FilteredQuestionsList = [];

                await Task.Run(() =>
                {
                    var sessionResult = GuideApiClient.GetQuestionList(SessionId);

                    if (sessionResult is null || sessionResult.ResultCode == ResultCodes.ApiCallException)
                    {
                        dataFetchResultCode = ResultCodes.ApiCallException;
                        return;
                    }

                    // Any non-success code from the server is kept and reported below, and no
                    // questions are loaded.
                    dataFetchResultCode = sessionResult.ResultCode;

                    if (dataFetchResultCode != ResultCodes.Success)
                        return;

                    // With a success code but no data, isQAndAEnabled stays null, so IsQAndAOpen
                    // keeps its current value.
                    if (sessionResult.Data == null) return;

                    isQAndAEnabled = sessionResult.Data.IsQAndAEnabled;

                    if (sessionResult.Data.QuestionsForSession.Any())
                    {
                        var questions =
                            ConvertModelHelper.ConvertApiQuestionsListToViewModels(IsSpeaker,
                                sessionResult.Data.QuestionsForSession.ToList());
                        // A null result from the conversion is reported as a general error. The
                        // list stays empty.
                        if (questions == null)
                        {
                            dataFetchResultCode = ResultCodes.General;
                            return;
                        }


                        // Sorted by ascending QuestionId. For example, ids 7, 3, 5 become 3, 5, 7.
                        AllQuestionsList = new ObservableCollection<QuestionListItemViewModel>(
                                questions.OrderBy(x => x.QuestionId));
                    }
                });

                if (isQAndAEnabled.HasValue)
                    IsQAndAOpen = isQAndAEnabled.Value;

                if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                    GeneralErrorApiResultHandle(dataFetchResultCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                // Placed in finally so the filter is reapplied even after an exception. In that
                // case it filters the emptied list.
                ApplyFilterToQuestionsList();
                IsRefreshing = false;
            }
        });
    }

    /// <summary>
    /// It builds a new collection instead of editing the old one, so the setter raises
    /// PropertyChanged and bound views rebind.
    /// </summary>
    private void ApplyFilterToQuestionsList()
    {
        try
        {
            if (AllQuestionsList == null)
            {
                FilteredQuestionsList = [];
                return;
            }

            var filter = GetSelectedQuestionStatusFilter();
            // A null filter copies every question. Otherwise it keeps only those whose Status
            // equals the selected enum value.
            FilteredQuestionsList = filter == null
                ? new ObservableCollection<QuestionListItemViewModel>(AllQuestionsList)
                : new ObservableCollection<QuestionListItemViewModel>(AllQuestionsList.Where(q => q.Status == filter));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// It maps the selected localized label to a status by string comparison. If
    /// SelectedQuestionStatus is null, the dereference throws, the exception is logged, and null is
    /// returned, so all questions are shown.
    /// </summary>
    private QuestionForSessionsHelper.QuestionStatus? GetSelectedQuestionStatusFilter()
    {
        try
        {
            if (SelectedQuestionStatus!.Equals(Strings.QuestionStatusPending))
                return QuestionForSessionsHelper.QuestionStatus.PendingApproval;

            if (SelectedQuestionStatus.Equals(Strings.QuestionStatusRejected))
                return QuestionForSessionsHelper.QuestionStatus.Rejected;

            if (SelectedQuestionStatus.Equals(Strings.QuestionStatusAccepted))
                return QuestionForSessionsHelper.QuestionStatus.Accepted;

            // Skipped is handled here even though QuestionStatuses does not offer it as a choice.
            if (SelectedQuestionStatus.Equals(Strings.QuestionStatusSkipped))
                return QuestionForSessionsHelper.QuestionStatus.Skipped;

            if (SelectedQuestionStatus.Equals(Strings.QuestionStatusAnswered))
                return QuestionForSessionsHelper.QuestionStatus.Answered;

            return null;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return null;
        }
    }

    #endregion

    #region Public Methods

    public void AnswerQuestion(QuestionListItemViewModel questionListItemViewModel)
    {
        try
        {
            // Passes the item's own SessionId, not this view model's SessionId.
            NavigationService.GoToAnswerQuestionPage(questionListItemViewModel.SessionId,
                questionListItemViewModel.QuestionId,
                questionListItemViewModel.Question, questionListItemViewModel.AttendeeName);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Like ToggleIsQAndAOpen, only a null result or ApiCallException counts as failure. On success
    /// it refetches the list instead of changing the item in place.
    /// </summary>
    private void UpdateQuestionStatus(int questionId, QuestionForSessionsHelper.QuestionStatus newStatus)
    {
        App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                IsBusy = true;

                ResultCodes? dataFetchResultCode = null;

                await Task.Run(() =>
                {
                    var setQuestionStatusResult =
                        GuideApiClient.UpdateQuestionStatus(SessionId, questionId, newStatus);
                    if (setQuestionStatusResult is null ||
                        setQuestionStatusResult.ResultCode == ResultCodes.ApiCallException)
                        dataFetchResultCode = ResultCodes.ApiCallException;
                });

                if (dataFetchResultCode.HasValue && dataFetchResultCode != ResultCodes.Success)
                {
                    GeneralErrorApiResultHandle(dataFetchResultCode);
                    return;
                }

                // GetData queues another dispatcher task. IsBusy is therefore cleared in finally
                // before the refreshed list has loaded.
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
        });
    }

    /// <summary>
    /// UpdateQuestionStatus returns once its work is queued, so this catch does not see failures
    /// from the API call.
    /// </summary>
    public void MarkQuestionAsAccepted(int questionId)
    {
        try
        {
            UpdateQuestionStatus(questionId, QuestionForSessionsHelper.QuestionStatus.Accepted);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void MarkQuestionAsRejected(int questionId)
    {
        try
        {
            UpdateQuestionStatus(questionId, QuestionForSessionsHelper.QuestionStatus.Rejected);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion

    
    /// <summary>
    /// This is the partial hook raised by the generated SelectedQuestionStatus setter. It refilters
    /// the questions already loaded and does not fetch again.
    /// </summary>
    partial void OnSelectedQuestionStatusChanged(string? value)
    {
        ApplyFilterToQuestionsList();
    }
}
