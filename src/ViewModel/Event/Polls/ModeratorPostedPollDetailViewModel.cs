/*
 * Loads the moderator's detail for one poll and turns it into bindable properties and a list of
 * answer options. GetData fetches on a background thread through GuideApiClient and copies the
 * session, question, date and response-count fields. It then builds PollOptions according to
 * QuestionType, and an option whose text matches DefaultValue starts selected with the checked
 * image. After the background work, a non-success result code sets DataFetchFailed and goes to the
 * general error handling, while success raises PollAnswerChoicesChangedEvent. ViewResponses passes
 * this same instance on to the responses page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Models;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Polls
{
    public partial class ModeratorPostedPollDetailViewModel : BaseViewModel
    {
        #region Properties

        public int PollId { get; }
        string DefaultValue { get; set; }
        string CheckedImage { get; set; }
        string UnCheckedImage { get; set; }
        /// <summary>
        /// Written inside the Task.Run body and read after the await, so it carries the outcome of
        /// the background work back to the code that decides between error handling and raising the
        /// event.
        /// </summary>
        ResultCodes DataFetchResultCode { get; set; }

        public ModeratorPostedPollDetailViewModel()
        {

        }
        /// <summary>
        /// When no event is loaded it navigates to the root page and returns early, leaving PollId
        /// at 0 and IsBusy unchanged.
        /// </summary>
        public ModeratorPostedPollDetailViewModel(int pollId)
        {
            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToRootPage();
                return;
            }
            PollId = pollId;
            IsBusy = true;
        }

        [ObservableProperty]
        bool dataFetchFailed;

        [ObservableProperty]
        bool includeOtherOption;

        /// <summary>
        /// Options are added in place with Add, which raises no property change for the list
        /// itself, so subscribers learn of new options through PollAnswerChoicesChangedEvent.
        /// </summary>
        [ObservableProperty]
        List<PollOptionModel> pollOptions = new List<PollOptionModel>();

        [ObservableProperty]
        string postedOnMessage;

        [ObservableProperty]
        string question;

        [ObservableProperty]
        QuestionType questionType;

        [ObservableProperty]
        string responsesCountMessage;

        [ObservableProperty]
        string sessionTitle;

        [ObservableProperty]
        bool showSessionTitle;
        #endregion

        #region Events

        /// <summary>
        /// Raised only at the end of a GetData call whose result code is Success, after PollOptions
        /// has been filled.
        /// </summary>
        public delegate void PollAnswerChoicesChangedEventHandler();
        public event PollAnswerChoicesChangedEventHandler PollAnswerChoicesChangedEvent;

        #endregion

        #region Methods

        /// <summary>
        /// Exceptions from the fetch or the option building are caught and logged here. The finally
        /// block sets IsLoaded and clears IsBusy on every path, including early returns from the
        /// background work.
        /// </summary>
        public async void GetData()
        {
            try
            {
                IsBusy = true;
                DataFetchFailed = false;
                await Task.Run(() =>
                {
                    var apiResult = GuideApiClient.GetPollDetailForModerator(PollId);
                    // A null result and an Error code are both recorded as Error. Any other
                    // non-success code is stored as it stands and ends the work at the next check.
                    if (apiResult == null || apiResult.ResultCode == ResultCodes.Error)
                    {
                        DataFetchResultCode = ResultCodes.Error;
                        return;
                    }
                    var data = apiResult.Data;
                    DataFetchResultCode = apiResult.ResultCode;
                    if (DataFetchResultCode != ResultCodes.Success)
                        return;
                    // The session title is shown only when SessionId is positive, so 0 or a
                    // negative id hides it.
                    ShowSessionTitle = data.SessionId > 0;
                    SessionTitle = data.SessionTitle;
                    QuestionType = data.QuestionType;
                    Question = data.Question;
                    // A missing PostedOn gives a null message. Otherwise only the date is
                    // formatted, in the event's time zone and the current language.
                    PostedOnMessage = !data.PostedOn.HasValue ? null :
                        string.Format(
                        Strings.Posted,
                        EvdeTo.Helpers.DateTimeHelper.FormatDateTimeForDisplay(
                        data.PostedOn,
                        SelectedEventHelper.Instance.EventInfo.EventTimeZone,
                        SettingsHelper.Instance.LanguageId,
                        dateOnly: true));
                    ResponsesCountMessage = string.Format(Strings.ResponsesCount, data.ResponsesCount.ToString());
                    switch (QuestionType)
                    {
                        // Yes/No polls get two fixed options, Yes at index 0 and No at index 1.
                        // DefaultValue is compared with the literal "Yes" and "No", while the
                        // option labels come from the localized strings.
                        case QuestionType.YesNo:
                            DefaultValue = data.DefaultValue;
                            CheckedImage = "checked.png";
                            UnCheckedImage = "unchecked.png";
                            var isYesAnswerSelected = DefaultValue == "Yes";
                            var isNoAnswerSelected = DefaultValue == "No";
                            PollOptions.Add(new PollOptionModel()
                            {
                                IsSelected = isYesAnswerSelected,
                                SelectionImageName = isYesAnswerSelected ? CheckedImage : UnCheckedImage,
                                ListItemText = Strings.Yes,
                                Index = 0,
                                IsMultiSelect = false
                            });
                            PollOptions.Add(new PollOptionModel()
                            {
                                IsSelected = isNoAnswerSelected,
                                SelectionImageName = isNoAnswerSelected ? CheckedImage : UnCheckedImage,
                                ListItemText = Strings.No,
                                Index = 1,
                                IsMultiSelect = false
                            });

                            break;
                        // This case does not assign DefaultValue, so the selection check further
                        // down uses whatever DefaultValue already holds, which is null on a fresh
                        // instance. Checkbox images are used here.
                        case QuestionType.MultipleChoice:
                            IncludeOtherOption = data.IncludeOtherOption;
                            CheckedImage = "checked_checkbox.png";
                            UnCheckedImage = "unchecked_checkbox.png";
                            break;
                        case QuestionType.MultipleChoiceSingleAnswer:
                            DefaultValue = data.DefaultValue;
                            IncludeOtherOption = data.IncludeOtherOption;
                            CheckedImage = "checked.png";
                            UnCheckedImage = "unchecked.png";
                            break;
                    }
                    var index = 0;
                    // Only MultipleChoice allows several answers. MultipleChoiceSingleAnswer uses
                    // the checked.png and unchecked.png images instead.
                    var isMultiSelect = QuestionType == QuestionType.MultipleChoice;
                    if (data.Items != null && data.Items.Count > 0)
                    {
                        // Server items feed only the two multiple-choice types, so a YesNo poll
                        // keeps just its two fixed options.
                        if (QuestionType == QuestionType.MultipleChoice || QuestionType == QuestionType.MultipleChoiceSingleAnswer)
                        {
                            foreach (var item in data.Items)
                            {
                                // Each item is split on "*!*": the first part is the text and the
                                // second, if present, is the description. For example, "Red*!*Warm
                                // colour" gives text "Red" and description "Warm colour", and any
                                // parts after the second are ignored.
                                var itemValues = item.Split(["*!*"], StringSplitOptions.None);
                                var itemText = itemValues[0];
                                string itemDescription = null;
                                if (itemValues.Length > 1)
                                {
                                    itemDescription = itemValues[1];
                                }
                                // An option is selected only when its text exactly equals a
                                // non-empty DefaultValue.
                                var isSelected = !string.IsNullOrEmpty(DefaultValue) && DefaultValue == itemText;
                                PollOptions.Add(new PollOptionModel()
                                {
                                    IsSelected = isSelected,
                                    SelectionImageName = isSelected ? CheckedImage : UnCheckedImage,
                                    ListItemText = itemText,
                                    ListItemDescription = itemDescription,
                                    IsMultiSelect = isMultiSelect,
                                    Index = index
                                });
                                index++;
                            }
                        }
                    }
                    // The Other option goes last and takes the next index: with three items, those
                    // get indices 0 to 2 and Other gets 3. It always starts unchecked.
                    if (IncludeOtherOption)
                    {
                        PollOptions.Add(new PollOptionModel()
                        {
                            IsMultiSelect = isMultiSelect,
                            SelectionImageName = UnCheckedImage,
                            Index = index,
                            IsOtherOption = true,
                        });
                    }
                });

                // Runs after the await, once all property and option assignments from the
                // background work are done.
                if (DataFetchResultCode != ResultCodes.Success)
                {
                    DataFetchFailed = true;
                    GeneralErrorApiResultHandle(DataFetchResultCode, "");
                }
                else
                {
                    PollAnswerChoicesChangedEvent?.Invoke();
                }

            }
            catch (Exception ex)
            {
                ex.LogException();
                DataFetchFailed = true;
            }
            finally
            {
                IsLoaded = true;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Any exception thrown during navigation is logged and flagged through DataFetchFailed
        /// rather than rethrown.
        /// </summary>
        public void ViewResponses()
        {
            try
            {
                NavigationService.GoToModeratorPostedPollResponsesPage(this);
            }
            catch (Exception ex)
            {
                ex.LogException();
                DataFetchFailed = true;
            }
        }

        #endregion
    }
}
