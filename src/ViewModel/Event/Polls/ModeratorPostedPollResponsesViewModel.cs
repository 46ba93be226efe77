/*
 * Shows live response counts for one posted poll as one row per option plus an optional Other row.
 * The second constructor copies the question, titles and non-empty option texts from a poll detail
 * view model. GetData starts a background request, and its results are applied on the UI
 * dispatcher, where they are merged into PollResultSummary by caption. Polling needs StartTimer to
 * be called first: each 5-second tick stops the timer and fetches again, and the fetch restarts
 * the timer once the request returns. StopTimer ends polling, and Redraw rebuilds the rows from
 * the cached counts for a new width.
 */
using System.Collections.ObjectModel;
using System.Timers;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Polls;

public partial class ModeratorPostedPollResponsesViewModel: BaseViewModel
{
    /// <summary>
    /// Last width passed to Redraw or GetData; it is handed to every row when the row is created or
    /// updated.
    /// </summary>
    private double _savedWindowWidth;

    #region Properties

    /// <summary>
    /// Rows are found by caption and kept across refreshes, so a later fetch updates existing rows
    /// in place rather than adding duplicates.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<PollResponsesOptionViewModel> _pollResultSummary = new();

    [ObservableProperty]
    private string? _postedOnMessage;

    [ObservableProperty]
    private string? _question;

    [ObservableProperty]
    private string? _responsesCountMessage;

    [ObservableProperty]
    private string? _sessionTitle;

    [ObservableProperty]
    private bool _showSessionTitle;

    /// <summary>
    /// These values are computed from the device idiom on each read and never raise change
    /// notifications.
    /// </summary>
    public int TitleFontSize => DeviceInfo.Idiom == DeviceIdiom.Phone ? 20 : 24;

    public Color FontColor => DeviceInfo.Idiom == DeviceIdiom.Phone
        ? Helpers.ResourceHelper.Get<Color>("TextColor")
        : Helpers.ResourceHelper.Get<Color>("HiResTextColor");

    private int PollId { get; }
    /// <summary>
    /// Stays null when the constructor returns early because no event is loaded; DisplayPollResults
    /// checks for this.
    /// </summary>
    private List<string> PollOptions { get; }
    private bool HasOtherOption { get; }
    /// <summary>
    /// Null until the first successful fetch, so Redraw does nothing before data has arrived.
    /// </summary>
    private List<Jolly.Eventleaf.Api.Models.Guide.GuidePollResponseCountModel>? PollResponses { get; set; }
    /// <summary>
    /// Server total of all responses, passed to every row as the overall count.
    /// </summary>
    private int ResponsesCount { get; set; }
    private System.Timers.Timer? RefreshTimer { get; set; }
    /// <summary>
    /// Holds the code of the last response that reached the dispatcher; ServiceOffline is never
    /// stored here because that case returns earlier.
    /// </summary>
    private Jolly.Eventleaf.Api.Models.ResultCodes DataFetchResultCode { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Leaves PollId at zero and the option list empty, so only the count message can ever be
    /// shown.
    /// </summary>
    public ModeratorPostedPollResponsesViewModel()
    {
        PollOptions = new List<string>();
    }

    public ModeratorPostedPollResponsesViewModel(ModeratorPostedPollDetailViewModel pollDetail)
    {
        // Assigned first so that the early return below leaves the list null instead of
        // unassigned.
        PollOptions = null!;
        try
        {
            if (!Helpers.SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }

            PollId = pollDetail.PollId;

            ShowSessionTitle = pollDetail.ShowSessionTitle;
            SessionTitle = pollDetail.SessionTitle;
            Question = pollDetail.Question;
            PostedOnMessage = pollDetail.PostedOnMessage;

            HasOtherOption = pollDetail.IncludeOtherOption;
            // Options with null or empty text are dropped; the remaining texts become row captions
            // and are matched against response strings.
            PollOptions = pollDetail.PollOptions
                .Where(m => !string.IsNullOrEmpty(m.ListItemText))
                .Select(m => m.ListItemText!)
                .ToList();
        }
        catch (Exception ex)
        {
            Helpers.Extensions.ExceptionExtension.LogException(ex);
        }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Makes no request; it reapplies the stored counts with the new width on the UI thread.
    /// </summary>
    public void Redraw(double newWidth)
    {
        _savedWindowWidth = newWidth;
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                DisplayPollResults();
            }
            catch (Exception ex)
            {
                Helpers.Extensions.ExceptionExtension.LogException(ex);
            }
        });
    }
    public void GetData(double windowWidth)
    {
        _savedWindowWidth = windowWidth;
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                // GetPollResults returns as soon as the background task is queued, so IsBusy and
                // IsLoaded change before any data arrives.
                IsBusy = true;

                GetPollResults();

                // Does nothing unless StartTimer has already created a timer.
                RefreshTimer?.Start();
            }
            catch (Exception ex)
            {
                Helpers.Extensions.ExceptionExtension.LogException(ex);
            }
            finally
            {
                IsLoaded = true;
                IsBusy = false;
            }
        });
    }
    private void GetPollResults()
    {
        // The request runs on a background thread, and the results are applied on the UI
        // dispatcher because the bound properties and the collection must change on the UI
        // thread.
        Task.Run(() =>
        {
            try
            {
                var pollResponses = Helpers.GuideApiClient.GetPollResponsesCounts(PollId);
                // When there is no result or the service is offline, nothing is dispatched and the
                // previous counts stay on screen.
                if (pollResponses == null || pollResponses.ResultCode == Jolly.Eventleaf.Api.Models.ResultCodes.ServiceOffline)
                    return;

                App.AppDispatcher.Dispatch(() =>
                {
                    try
                    {
                        var responsesData = pollResponses.Data;

                        DataFetchResultCode = pollResponses.ResultCode;
                        // Other failure codes are recorded, but the counts are left unchanged.
                        if (DataFetchResultCode != Jolly.Eventleaf.Api.Models.ResultCodes.Success || responsesData?.ResponsesCounts == null)
                            return;

                        ResponsesCount = responsesData.TotalCountOfAllResponses;
                        PollResponses = responsesData.ResponsesCounts;
                        DisplayPollResults();
                    }
                    catch (Exception ex)
                    {
                        Helpers.Extensions.ExceptionExtension.LogException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Helpers.Extensions.ExceptionExtension.LogException(ex);
            }
            finally
            {
                // Runs on every path, including the early return and exceptions, so polling
                // continues after failures; it may run before the dispatched update does.
                RefreshTimer?.Start();
            }
        });
    }
    private void DisplayPollResults()
    {
        try
        {
            if (PollOptions == null || PollResponses == null)
                return;

            ResponsesCountMessage = string.Format(LocalizedResources.Strings.ResponsesCount, ResponsesCount.ToString());

            PollResultSummary ??= new ObservableCollection<PollResponsesOptionViewModel>();

            // Starts from the sum of all responses and subtracts each listed option's count; the
            // remainder becomes the Other count. Example: responses A=3, B=2, "blue"=4 with
            // options A and B give 9-3-2=4.
            var otherResponsesCount = GetTotalResponseCount(PollResponses);

            foreach (var pollOption in PollOptions)
            {
                var responsesCountForOption = GetResponseCountForOption(pollOption, PollResponses);
                var pollResult = PollResultSummary.FirstOrDefault(m => m.Caption == pollOption);
                if (pollResult == null)
                {
                    pollResult = new PollResponsesOptionViewModel(pollOption, responsesCountForOption, ResponsesCount, _savedWindowWidth);
                    PollResultSummary.Add(pollResult);
                }
                else
                {
                    pollResult.Update(responsesCountForOption, ResponsesCount, _savedWindowWidth);
                }
                otherResponsesCount -= responsesCountForOption;
            }

            // The Other row is used only when the poll includes that option, and its caption is
            // the localized Other text.
            if (HasOtherOption)
            {
                var otherResponses = otherResponsesCount;
                var otherPollResult = PollResultSummary.FirstOrDefault(m => m.Caption == LocalizedResources.Strings.OtherString);
                if (otherPollResult == null)
                {
                    otherPollResult = new PollResponsesOptionViewModel(LocalizedResources.Strings.OtherString, otherResponses, ResponsesCount, _savedWindowWidth);
                    PollResultSummary.Add(otherPollResult);
                }
                else
                {
                    otherPollResult.Update(otherResponses, ResponsesCount, _savedWindowWidth);
                }
            }
        }
        catch (Exception ex)
        {
            Helpers.Extensions.ExceptionExtension.LogException(ex);
        }
    }

    private static int GetTotalResponseCount(List<Jolly.Eventleaf.Api.Models.Guide.GuidePollResponseCountModel>? responses)
    {
        try
        {
            // A null list yields 0.
            return responses?.Sum(m => m.ResponseCount) ?? 0;
        }
        catch (Exception ex)
        {
            Helpers.Extensions.ExceptionExtension.LogException(ex);
            return 0;
        }
    }

    private static int GetResponseCountForOption(string option, List<Jolly.Eventleaf.Api.Models.Guide.GuidePollResponseCountModel> responses)
    {
        try
        {
            if (string.IsNullOrEmpty(option) || responses == null)
                return 0;

            // The comparison is ordinal and case-sensitive, and counts for duplicate entries of
            // the same response are summed.
            return responses.Where(m => m.Response.Equals(option)).Sum(m => m.ResponseCount);
        }
        catch (Exception ex)
        {
            Helpers.Extensions.ExceptionExtension.LogException(ex);
            return 0;
        }
    }

    /// <summary>
    /// Any previous timer is closed. The new timer is created stopped and runs only after Start is
    /// called in GetData or after a fetch completes.
    /// </summary>
    public void StartTimer()
    {
        try
        {
            RefreshTimer?.Close();

            RefreshTimer = new System.Timers.Timer { Interval = 5000 };
            // The handler runs on a thread-pool thread and stops the timer before fetching, so no
            // further tick fires while the request is in flight.
            RefreshTimer.Elapsed += (_, _) =>
            {
                RefreshTimer.Stop();
                GetPollResults();
            };
        }
        catch (Exception ex)
        {
            Helpers.Extensions.ExceptionExtension.LogException(ex);
        }
    }

    /// <summary>
    /// Clearing the property means a fetch still in flight finds no timer in its finally block, so
    /// polling stops.
    /// </summary>
    public void StopTimer()
    {
        try
        {
            RefreshTimer?.Close();
            RefreshTimer = null;
        }
        catch (Exception ex)
        {
            Helpers.Extensions.ExceptionExtension.LogException(ex);
        }
    }

    #endregion
}
