/*
 * Loads the signed-in user's game scores for the selected event and exposes them as bindable
 * properties for a games-and-prizes page. GetData runs on the main thread, checks sign-in and
 * event registration, fetches the scores on a background task, then copies the user's own score
 * and place, up to three leaders, the prize texts, the instructions and the points table into
 * observable properties. The IsBusy flag from the base class makes a call that starts while
 * another is still running return at once. Derived flags such as AreAnyPrizesSet are re-raised
 * through NotifyPropertyChangedFor whenever a prize name or description changes.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;

using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;

using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

using BaseViewModel = EvdeTo.ViewModel.Shared.BaseViewModel;

namespace EvdeTo.ViewModel.Event.GamesAndPrizes;

public partial class GamesAndPrizesViewModel : BaseViewModel
{
    /// <summary>
    /// Leader's name, built from first and last name and trimmed. It keeps its previous value when
    /// the score list is empty.
    /// </summary>
    [ObservableProperty]
    private string firstPlaceName;

    [ObservableProperty]
    private int firstPlaceScore;

    /// <summary>
    /// Setting this re-raises IsFirstPrizeSet and AreAnyPrizesSet, so views bound to those computed
    /// flags refresh. The other prize fields follow the same pattern.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFirstPrizeSet))]
    [NotifyPropertyChangedFor(nameof(AreAnyPrizesSet))]
    private string firstPrizeDesc;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFirstPrizeSet))]
    [NotifyPropertyChangedFor(nameof(AreAnyPrizesSet))]
    private string firstPrizeName;

    [ObservableProperty]
    private string instructions;

    [ObservableProperty]
    private int pointsPerPollAnswered;

    [ObservableProperty]
    private int pointsPerQuestionAsked;

    [ObservableProperty]
    private int pointsPerSurveyCompleted;

    [ObservableProperty]
    private int pointsPerUniqueExhibitorView;

    [ObservableProperty]
    private int pointsPerUniqueSessionView;

    [ObservableProperty]
    private int pointsPerUniqueSpeakerView;

    [ObservableProperty]
    private int pointsPerUniqueSponsorView;

    [ObservableProperty]
    private string secondPlaceName;

    [ObservableProperty]
    private int secondPlaceScore;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSecondPrizeSet))]
    [NotifyPropertyChangedFor(nameof(AreAnyPrizesSet))]
    private string secondPrizeDesc;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSecondPrizeSet))]
    [NotifyPropertyChangedFor(nameof(AreAnyPrizesSet))]
    private string secondPrizeName;

    [ObservableProperty]
    private bool showHowToPlaySection;

    [ObservableProperty]
    private bool showPointsTable;

    [ObservableProperty]
    private string thirdPlaceName;

    [ObservableProperty]
    private int thirdPlaceScore;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsThirdPrizeSet))]
    [NotifyPropertyChangedFor(nameof(AreAnyPrizesSet))]
    private string thirdPrizeDesc;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsThirdPrizeSet))]
    [NotifyPropertyChangedFor(nameof(AreAnyPrizesSet))]
    private string thirdPrizeName;

    [ObservableProperty]
    private string userName;

    /// <summary>
    /// Set only when the sign-in or registration check in GetData fails.
    /// </summary>
    [ObservableProperty]
    private string userNotRegisteredMessage;

    /// <summary>
    /// Changing the place re-raises IsUserInTopThree.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsUserInTopThree))]
    private int userPlace;

    [ObservableProperty]
    private int userScore;

    /// <summary>
    /// True for any place up to 3. For example, place 2 gives true and place 4 gives false. A place
    /// of 0, the int default before data loads, also gives true.
    /// </summary>
    public bool IsUserInTopThree =>
        this.UserPlace <= 3;

    /// <summary>
    /// A prize counts as set when either its name or its description is non-empty. For example, a
    /// null name with the description "Mug" gives true.
    /// </summary>
    public bool IsFirstPrizeSet =>
        !string.IsNullOrEmpty(this.FirstPrizeName) ||
        !string.IsNullOrEmpty(this.FirstPrizeDesc);

    public bool IsSecondPrizeSet =>
        !string.IsNullOrEmpty(this.SecondPrizeName) ||
        !string.IsNullOrEmpty(this.SecondPrizeDesc);

    public bool IsThirdPrizeSet =>
        !string.IsNullOrEmpty(this.ThirdPrizeName) ||
        !string.IsNullOrEmpty(this.ThirdPrizeDesc);

    public bool AreAnyPrizesSet =>
        this.IsFirstPrizeSet ||
        this.IsSecondPrizeSet ||
        this.IsThirdPrizeSet;

    /// <summary>
    /// These names come from the selected event's info and are null when EventInfo is null. They
    /// raise no change notification of their own.
    /// </summary>
    public string ExhibitorsDisplayName =>
        SelectedEventHelper.Instance.EventInfo?.GetExhibitorsDisplayNameOrDefault();

    public string SpeakersDisplayName =>
        SelectedEventHelper.Instance.EventInfo?.GetSpeakersDisplayNameOrDefault();

    public string SponsorsDisplayName =>
        SelectedEventHelper.Instance.EventInfo?.GetSponsorDisplayNameOrDefault();

    public async Task GetData()
    {
        // The whole body runs on the main thread, so property change notifications reach bound
        // views on the UI thread.
        await MainThread.InvokeOnMainThreadAsync(
            async () =>
            {
                // Guards against overlapping loads: while one call awaits the fetch, IsBusy stays
                // true and a second call returns at once.
                if (this.IsBusy) return;
                try
                {
                    this.IsBusy = true;
                    // Sign-in is checked before registration, and each failure sets its own
                    // message and returns without fetching. The finally block still clears IsBusy.
                    if (!SettingsHelper.Instance.IsUserSignedIn())
                    {
                        this.UserNotRegisteredMessage = LocalizedResources.Strings.LogInRequiredToAccessGamesMessage;
                        return;
                    }
                    else if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                    {
                        this.UserNotRegisteredMessage = LocalizedResources.Strings.RegistrationRequiredToAccessGamesMessage;
                        return;
                    }

                    // These locals are written inside the Task.Run closure and read after it
                    // completes.
                    GamesAndPrizesListModel gameScoresApiModel = null;
                    ResultCodes? dataFetchResultCode = null;
                    // The API call runs off the UI thread so it does not block the interface.
                    await Task.Run(() =>
                    {
                        var gameScoresApiResult = GuideApiClient.GetGameScores();

                        // A null result and an Error result both map to Error.
                        if ((gameScoresApiResult is null) || (gameScoresApiResult.ResultCode == ResultCodes.Error))
                        {
                            dataFetchResultCode = ResultCodes.Error;
                            return;
                        }

                        dataFetchResultCode = gameScoresApiResult.ResultCode;
                        // Result codes other than Success and Error are kept as returned, so the
                        // handler below receives them.
                        if (dataFetchResultCode is not ResultCodes.Success)
                        {
                            return;
                        }

                        if (gameScoresApiResult.Data is null)
                        {
                            return;
                        }

                        gameScoresApiModel = gameScoresApiResult.Data;
                    });

                    // The handler is called for any non-Success code. No data is stored in that
                    // case, so the following null check then returns. A Success result with null
                    // Data skips the handler and simply returns.
                    if (dataFetchResultCode is not ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                    }

                    if (gameScoresApiModel is null)
                    {
                        return;
                    }

                    // set ui data 
                    var userProfile = SelectedEventHelper.Instance.UserProfile;
                    this.UserName = userProfile?.GetFullName();
                    this.UserScore = gameScoresApiModel.CurrentUserScore;
                    this.UserPlace = gameScoresApiModel.CurrentUserPlace;

                    // get gamescoreslist and populate
                    var gameScores = gameScoresApiModel.GameScores;
                    // Entries are read as places 1, 2 and 3 in list order. Each slot is filled
                    // only if the list is long enough. For example, two entries fill the first and
                    // second places, and the third keeps its earlier values.
                    if (gameScores is not null)
                    {
                        if (gameScores.Count > 0)
                        {
                            var firstPlaceInfo = gameScoresApiModel.GameScores[0];
                            // Trim drops the joining space when a name part is empty. For example,
                            // first name "Ana" with an empty last name gives "Ana".
                            this.FirstPlaceName = $"{firstPlaceInfo.FirstName} {firstPlaceInfo.LastName}".Trim();
                            this.FirstPlaceScore = firstPlaceInfo.Score;
                        }
                        if (gameScores.Count > 1)
                        {
                            var secondPlaceInfo = gameScoresApiModel.GameScores[1];
                            this.SecondPlaceName = $"{secondPlaceInfo.FirstName} {secondPlaceInfo.LastName}".Trim();
                            this.SecondPlaceScore = secondPlaceInfo.Score;
                        }
                        if (gameScores.Count > 2)
                        {
                            var thirdPlaceInfo = gameScoresApiModel.GameScores[2];
                            this.ThirdPlaceName = $"{thirdPlaceInfo.FirstName} {thirdPlaceInfo.LastName}".Trim();
                            this.ThirdPlaceScore = thirdPlaceInfo.Score;
                        }
                    }

                    // These setters also trigger the derived prize-flag notifications.
                    this.FirstPrizeName = gameScoresApiModel.FirstPrizeName;
                    this.FirstPrizeDesc = gameScoresApiModel.FirstPrizeDesc;
                    this.SecondPrizeName = gameScoresApiModel.SecondPrizeName;
                    this.SecondPrizeDesc = gameScoresApiModel.SecondPrizeDesc;
                    this.ThirdPrizeName = gameScoresApiModel.ThirdPrizeName;
                    this.ThirdPrizeDesc = gameScoresApiModel.ThirdPrizeDesc;
                    this.Instructions = gameScoresApiModel.Instructions;

                    var pointsTable = gameScoresApiModel.PointsTable;
                    // When the table is null, ShowPointsTable and every point value keep their
                    // previous values.
                    if (pointsTable != null)
                    {
                        this.ShowPointsTable = pointsTable.ShowPointsTable;
                        this.PointsPerUniqueExhibitorView = pointsTable.PointsPerUniqueExhibitorView;
                        this.PointsPerUniqueSessionView = pointsTable.PointsPerUniqueSessionView;
                        this.PointsPerUniqueSpeakerView = pointsTable.PointsPerUniqueSpeakerView;
                        this.PointsPerUniqueSponsorView = pointsTable.PointsPerUniqueSponsorView;
                        this.PointsPerPollAnswered = pointsTable.PointsPerPollAnswered;
                        this.PointsPerQuestionAsked = pointsTable.PointsPerQuestionAsked;
                        this.PointsPerSurveyCompleted = pointsTable.PointsPerSurveyCompletion;
                    }

                    // This is computed after Instructions and ShowPointsTable are assigned, so it
                    // uses the freshly loaded values. For example, empty instructions with
                    // ShowPointsTable false hide the section.
                    this.ShowHowToPlaySection = !string.IsNullOrEmpty(this.Instructions) || this.ShowPointsTable;
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed, so the caller's await completes
                    // normally.
                    exception.LogException();
                }
                finally
                {
                    // Runs on every path, including the early returns, so later calls are not
                    // blocked.
                    this.IsBusy = false;
                }
            });
    }
}
