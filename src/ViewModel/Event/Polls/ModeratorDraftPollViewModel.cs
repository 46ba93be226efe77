/*
 * Backs the moderator page that creates or edits a session's poll draft and posts or deletes an
 * existing one. The constructor builds the question-type list, starts with an empty option list
 * and, for an existing poll, loads it through GetData on the app dispatcher. Option edits and type
 * changes rebuild DefaultAnswerOptions, which is the answer options with a blank entry at the
 * front, and reset DefaultAnswer when it no longer matches. SavePoll, PostPoll and DeletePoll run
 * their API calls in Task.Run. They share IsBusy, ShowActionSuccessfulMessage and
 * SubmitFailedMessage, and on success show the message for two seconds before popping the page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Models;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Polls;

public partial class ModeratorDraftPollViewModel : BaseViewModel
{
    #region Constants

    // 15-Apr-2025, Bing Ai suggested to use null values instead of a string with one space. By default the value of combobox is null.
    // Changing it to null causes a bug that picker doesn't refresh its items.
    // Using " " as none selected default answer. Trimmed in presenters.
    private const string EmptyDefaultAnswerValue = " ";

    #endregion Constants

    #region Fields

    /// <summary>
    /// Backing field that the setter below reads before overwriting, so it can tell which type is
    /// being left.
    /// </summary>
    private PollQuestionTypeModel _selectedQuestionType;

    #endregion Fields

    #region Properties

    // Chosen session id.
    private int SessionId { get; }

    /// <summary>
    /// Changing the type rebuilds the option UI and the default-answer list. Setting the same
    /// instance again does nothing, because SetProperty returns false.
    /// </summary>
    public PollQuestionTypeModel SelectedQuestionType
    {
        get => _selectedQuestionType;
        set
        {
            // Computed before the assignment so it reflects the old type. Leaving YesNo (YesNo to
            // SingleSelection) clears the Yes/No pair. Moving between SingleSelection and
            // MultipleSelection keeps the options already typed.
            var defaultAnswerOptions = _selectedQuestionType?.QuestionType == QuestionType.YesNo;

            if (SetProperty(ref _selectedQuestionType, value))
            {
                InitializeAnswerOptionsUi(defaultAnswerOptions);
                UpdateDefaultAnswerOptions();
            }
        }
    }

    /// <summary>
    /// Null means a new poll and non-null an existing one. The generated setter also notifies the
    /// three properties derived from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PageTitle))]
    [NotifyPropertyChangedFor(nameof(SaveButtonCaption))]
    [NotifyPropertyChangedFor(nameof(ShowActionButtons))]
    private int? _pollId;

    public string PageTitle => PollId != null ? Strings.EditPoll : Strings.AddPoll;

    public string SaveButtonCaption => PollId != null ? Strings.Save : Strings.AddPoll;

    [ObservableProperty] private ObservableCollection<PollQuestionTypeModel> _allQuestionTypes;

    /// <summary>
    /// Assigning a new collection triggers OnAnswerOptionsChanged. In-place Add and Remove do not,
    /// so the option methods call UpdateDefaultAnswerOptions themselves.
    /// </summary>
    [ObservableProperty] private ObservableCollection<string> _answerOptions;

    /// <summary>
    /// Holds the blank placeholder, an option text or, for YesNo, the localized Yes or No, which
    /// SavePoll maps back to English.
    /// </summary>
    [ObservableProperty] private string _defaultAnswer;

    [ObservableProperty] private ObservableCollection<string> _defaultAnswerOptions;

    [ObservableProperty] private bool _includeOtherOption;

    [ObservableProperty] private string _pollQuestion;

    [ObservableProperty] private string _sessionTitle;

    /// <summary>
    /// Set for two seconds after a successful save, post or delete, just before the page is popped.
    /// </summary>
    [ObservableProperty] private bool _showActionSuccessfulMessage;

    /// <summary>
    /// Hidden for YesNo, whose two answers are fixed.
    /// </summary>
    [ObservableProperty] private bool _showAnswerOptions;

    [ObservableProperty] private bool _showDefaultOptionSelectionOption;

    public bool ShowActionButtons => PollId != null;

    /// <summary>
    /// Receives server error messages of 40 characters or fewer; longer ones go to an alert
    /// instead.
    /// </summary>
    [ObservableProperty] private string _submitFailedMessage;

    /// <summary>
    /// Row template for the sample options the add-option popup lists; when null the popup shows their text.
    /// </summary>
    public DataTemplate? DefaultAnswerOptionsDataTemplate { get; set; }

    #endregion Properties

    #region Constructor

    /// <summary>
    /// Leaves every collection and SelectedQuestionType null.
    /// </summary>
    public ModeratorDraftPollViewModel()
    {
        // Use for XAML.
    }

    public ModeratorDraftPollViewModel(int sessionId, string sessionTitle, int? pollId = null)
    {
        try
        {
            SessionId = sessionId;
            SessionTitle = sessionTitle;
            // Runs before AnswerOptions exists, so the type setter's UpdateDefaultAnswerOptions
            // falls back to an empty option list. The assignment just below then triggers the
            // rebuild again through OnAnswerOptionsChanged.
            InitializeQuestionTypes();

            AnswerOptions = new ObservableCollection<string>();

            if (pollId != null)
            {
                PollId = pollId;
                // The returned task is not awaited, so the poll loads on the dispatcher after the
                // constructor has returned.
                GetData();
            }
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// resetAnswerOptions is true when the previous type was YesNo (from the setter) or when a
    /// loaded poll has no items (from GetData). YesNo always replaces the options with the
    /// localized pair. If no type is selected, the switch throws and the exception is only logged.
    /// </summary>
    private void InitializeAnswerOptionsUi(bool resetAnswerOptions)
    {
        try
        {
            switch (_selectedQuestionType.QuestionType)
            {
                case QuestionType.SingleSelection:
                    ShowAnswerOptions = true;
                    ShowDefaultOptionSelectionOption = true;

                    if (resetAnswerOptions)
                    {
                        AnswerOptions = new ObservableCollection<string>();
                    }
                    break;

                case QuestionType.MultipleSelection:
                    ShowAnswerOptions = true;
                    ShowDefaultOptionSelectionOption = false;

                    if (resetAnswerOptions)
                    {
                        AnswerOptions = new ObservableCollection<string>();
                    }
                    break;

                case QuestionType.YesNo:
                    ShowAnswerOptions = false;
                    ShowDefaultOptionSelectionOption = true;

                    AnswerOptions = new ObservableCollection<string>
                    {
                        Strings.Yes,
                        Strings.No
                    };
                    break;
            }

            // Raised even when the collection instance is unchanged, so bound views re-read it.
            OnPropertyChanged(nameof(AnswerOptions));
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// There is no check for empty or duplicate text. A duplicate appears twice in
    /// DefaultAnswerOptions as well.
    /// </summary>
    public void AddOption(string option)
    {
        try
        {
            AnswerOptions.Add(option);
            UpdateDefaultAnswerOptions();
            OnPropertyChanged(nameof(AnswerOptions));
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    public void ReplaceOption(string initialValue, string newValue)
    {
        try
        {
            // Only whole values are replaced: renaming "Red" to "Blue" leaves "Red wine" as it is.
            // A new collection is assigned, which fires OnAnswerOptionsChanged as well.
            AnswerOptions = new ObservableCollection<string>(AnswerOptions.Select(o => o == initialValue ? newValue : o));
            UpdateDefaultAnswerOptions();
            OnPropertyChanged(nameof(AnswerOptions));
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    public void RemoveOption(string option)
    {
        try
        {
            // Matching ignores case under the current culture and removes only the first hit. With
            // options "Red" and "red", RemoveOption("RED") removes "Red". The following rebuild
            // then resets a default of "Red" to blank, because Contains is case-sensitive. With no
            // match, Remove(null) changes nothing.
            AnswerOptions.Remove(AnswerOptions.FirstOrDefault(o => o.Equals(option, StringComparison.CurrentCultureIgnoreCase)));
            UpdateDefaultAnswerOptions();
            OnPropertyChanged(nameof(AnswerOptions));
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// The whole body runs through the app dispatcher, with only the API call inside Task.Run. Its
    /// results are copied into locals, and a null result counts as FailedDisconnected.
    /// </summary>
    private async Task GetData()
    {
        await App.AppDispatcher.DispatchAsync(async () =>
        {
            try
            {
                if (PollId is null)
                {
                    return;
                }

                IsBusy = true;

                var resultCode = ResultCodes.Succeeded;
                string errorMessage = null;
                ModeratorPollDetailModel poll = null;

                await Task.Run(() =>
                {
                    var result = GuideApiClient.GetPollDetailForModerator(PollId.Value);
                    resultCode = result?.ResultCode ?? ResultCodes.FailedDisconnected;
                    errorMessage = result?.ErrorMessage;

                    if (result == null || resultCode != ResultCodes.Succeeded)
                    {
                        return;
                    }

                    poll = result.Data;
                });

                if (resultCode != ResultCodes.Succeeded || poll is null)
                {
                    // Failures with no message go to the shared handler; otherwise the
                    // 40-character split decides between an alert and the inline message.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        GeneralErrorApiResultHandle(resultCode);
                        return;
                    }

                    if (errorMessage.Length > 40)
                    {
                        ShowErrorMessage(Strings.Alert, errorMessage);
                    }
                    else
                    {
                        SubmitFailedMessage = errorMessage;
                    }

                    return;
                }

                SessionTitle = poll.SessionTitle;
                // If the server's type is not in the list, this falls back to the first entry,
                // MultipleSelection. For a loaded YesNo, the setter fills in the localized Yes/No
                // pair.
                SelectedQuestionType = AllQuestionTypes.FirstOrDefault(qt => qt.QuestionType == poll.QuestionType)
                                       ??AllQuestionTypes.First();

                PollQuestion = poll.Question;
                IncludeOtherOption = poll.IncludeOtherOption;

                // Server items replace whatever the type switch set up, including the Yes/No pair.
                // The assignment rebuilds the default-answer list through OnAnswerOptionsChanged.
                if (poll.Items == null || poll.Items.Count < 1)
                {
                    InitializeAnswerOptionsUi(true);
                }
                else
                {
                    AnswerOptions = new ObservableCollection<string>(poll.Items);
                }

                // DefaultAnswer is set only after AnswerOptions, so the rebuild above does not
                // reset it to blank for missing from the old list. YesNo defaults are stored in
                // English and mapped to the localized text the picker lists; any other value
                // leaves the blank in place.
                var defaultAnswer = poll.DefaultValue;

                if (SelectedQuestionType.QuestionType == QuestionType.YesNo)
                {
                    if (string.Equals(defaultAnswer, "Yes", StringComparison.InvariantCultureIgnoreCase))
                        DefaultAnswer = Strings.Yes;
                    else if (string.Equals(defaultAnswer, "No", StringComparison.InvariantCultureIgnoreCase))
                        DefaultAnswer = Strings.No;
                }
                else
                {
                    DefaultAnswer = defaultAnswer;
                }

                // Raised again so pickers bound to these properties refresh after the load.
                OnPropertyChanged(nameof(SelectedQuestionType));
                OnPropertyChanged(nameof(DefaultAnswer));

                IsBusy = false;
            }
            catch (Exception exception)
            {
                exception.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }

    /// <summary>
    /// async void, so every failure has to be caught here; finally clears IsBusy on each return
    /// path. Validation needs a non-empty question (whitespace passes), a chosen type and at least
    /// two options for single or multiple selection. YesNo needs no option count.
    /// </summary>
    public async void SavePoll()
    {
        try
        {
            IsBusy = true;

            if (string.IsNullOrEmpty(PollQuestion))
            {
                // Can't perform just validation in UI thread.
                await Task.Run(() =>
                {
                    ShowErrorMessage(Strings.Question, Strings.PollQuestionCannotBeNullMessage);
                });
                return;
            }

            if (SelectedQuestionType == null)
            {
                // Can't perform just validation in UI thread.
                await Task.Run(() =>
                {
                    ShowErrorMessage(Strings.AnswerType, Strings.PollAnswerTypeNotSelected);
                });
                return;
            }

            if (SelectedQuestionType.QuestionType == QuestionType.SingleSelection || SelectedQuestionType.QuestionType == QuestionType.MultipleSelection)
            {
                if (AnswerOptions.Count < 2)
                {
                    // Can't perform just validation in UI thread.
                    await Task.Run(() =>
                    {
                        ShowErrorMessage(Strings.Options, Strings.AddMoreOptions);
                    });
                    return;
                }
            }

            var resultCode = ResultCodes.Succeeded;
            string errorMessage = null;
            string defaultAnswer = null;

            // Post data default values as English, regardless of localization. All choices in the array are Yes and No.
            if (SelectedQuestionType.QuestionType == QuestionType.YesNo)
            {
                if (DefaultAnswer == Strings.Yes)
                {
                    defaultAnswer = "Yes";
                }
                else if (DefaultAnswer == Strings.No)
                {
                    defaultAnswer = "No";
                }
            }
            else
            {
                // Trimming turns the blank placeholder into an empty string before it is sent.
                defaultAnswer = DefaultAnswer?.Trim();
            }

            // PollId selects between adding and updating. ToList sends a snapshot of the options;
            // for YesNo this is the localized pair or the loaded server items.
            await Task.Run(() =>
            {
                if (PollId == null)
                {
                    var result = GuideApiClient.AddPoll(SessionId, PollQuestion, SelectedQuestionType.QuestionType,
                        AnswerOptions.ToList(), IncludeOtherOption, defaultAnswer);

                    resultCode = result?.ResultCode ?? ResultCodes.FailedDisconnected;
                    errorMessage = result?.ErrorMessage;
                }
                else
                {
                    var result = GuideApiClient.UpdatePoll(SessionId, PollId.Value, PollQuestion,
                        SelectedQuestionType.QuestionType, AnswerOptions.ToList(), IncludeOtherOption, defaultAnswer);

                    resultCode = result?.ResultCode ?? ResultCodes.FailedDisconnected;
                    errorMessage = result?.ErrorMessage;
                }
            });

            // Uses the same error split as GetData: the shared handler, an alert for long messages
            // or the inline text for short ones.
            if (resultCode != ResultCodes.Succeeded)
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    GeneralErrorApiResultHandle(resultCode);
                    return;
                }

                if (errorMessage.Length > 40)
                {
                    ShowErrorMessage(Strings.Alert, errorMessage);
                }
                else
                {
                    SubmitFailedMessage = errorMessage;
                }

                return;
            }

            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            // The continuation hides the success message after two seconds, and only then is the
            // page popped.
            await Task.Delay(2000).ContinueWith(_ =>
            {
                ShowActionSuccessfulMessage = false;
            });
            await NavigationService.PopNavigationStack();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Only an existing poll can be posted. Unlike the other actions, every failure here is shown
    /// as an alert and never inline.
    /// </summary>
    public async void PostPoll()
    {
        try
        {
            if (PollId is null)
            {
                return;
            }

            IsBusy = true;

            var pollPosted = false;
            string errorMessage = null;

            await Task.Run(() =>
            {
                var result = GuideApiClient.PostPollWithResultCode(PollId.Value);

                // A null result or a disconnect reports the connection message and skips the
                // checks below.
                if (result == null || result.ResultCode == ResultCodes.FailedDisconnected)
                {
                    errorMessage = Strings.UnableConnectToServer;
                    return;
                }

                // Data is still read afterwards, and any non-null value it holds sets or replaces
                // this message.
                if (result.ResultCode != ResultCodes.Succeeded)
                {
                    errorMessage = Strings.InvalidCredentialsMessage;
                }

                var errorCode = result.Data;

                // Only PostPollResultCode.Success marks the poll as posted. Failed, unknown codes
                // and a null Data all map to PostPollFailed, and AccessDenied has its own message.
                if (errorCode != null)
                {
                    switch (errorCode)
                    {
                        case PostPollResultCode.Success:
                            pollPosted = true;
                            break;
                        case PostPollResultCode.Failed:
                            errorMessage = Strings.PostPollFailed;
                            break;
                        case PostPollResultCode.AccessDenied:
                            errorMessage = Strings.PostPollFailedAccessDenied;
                            break;
                        default:
                            errorMessage = Strings.PostPollFailed;
                            break;
                    }
                }
                else
                {
                    errorMessage = Strings.PostPollFailed;
                }
            });

            IsBusy = false;

            if (!pollPosted)
            {
                // Falls back to the generic failure text when no branch set a message.
                errorMessage = string.IsNullOrEmpty(errorMessage) ? Strings.PostPollFailed : errorMessage;
                ShowErrorMessage(Strings.Alert, errorMessage);
                return;
            }

            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000).ContinueWith(_ =>
            {
                ShowActionSuccessfulMessage = false;
            });
            await NavigationService.PopNavigationStack();
        }
        catch (Exception exception)
        {
            // With no finally block, IsBusy is cleared here on failure and before the branch above
            // on the normal path.
            exception.LogException();
            IsBusy = false;
        }
    }

    /// <summary>
    /// Only an existing poll can be deleted. The flow matches SavePoll: a background call, the
    /// shared error split, then the two-second success message and navigation back.
    /// </summary>
    public async void DeletePoll()
    {
        try
        {
            if (PollId is null)
            {
                return;
            }

            IsBusy = true;

            var resultCode = ResultCodes.Succeeded;
            string errorMessage = null;

            await Task.Run(() =>
            {
                var result = GuideApiClient.DeletePoll(SessionId, PollId.Value);

                resultCode = result?.ResultCode ?? ResultCodes.FailedDisconnected;
                errorMessage = result?.ErrorMessage;
            });

            if (resultCode != ResultCodes.Succeeded)
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    GeneralErrorApiResultHandle(resultCode);
                    return;
                }

                if (errorMessage.Length > 40)
                {
                    ShowErrorMessage(Strings.Alert, errorMessage);
                }
                else
                {
                    SubmitFailedMessage = errorMessage;
                }

                return;
            }

            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000).ContinueWith(_ =>
            {
                ShowActionSuccessfulMessage = false;
            });
            await NavigationService.PopNavigationStack();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// SingleSelection is the one entry flagged IsSelected, so it becomes the starting type.
    /// MultipleSelection comes first in the list and is therefore GetData's fallback.
    /// </summary>
    private void InitializeQuestionTypes()
    {
        try
        {
            AllQuestionTypes = new ObservableCollection<PollQuestionTypeModel>
            {
                new ()
                {
                    QuestionType = QuestionType.MultipleSelection,
                    DisplayName = Strings.MultipleSelection
                },
                new ()
                {
                    QuestionType = QuestionType.SingleSelection,
                    DisplayName = Strings.SingleSelection,
                    IsSelected = true
                },
                new ()
                {
                    QuestionType = QuestionType.YesNo,
                    DisplayName = Strings.YesNo
                }
            };

            SelectedQuestionType = AllQuestionTypes.FirstOrDefault(q => q.IsSelected);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Copies the options, puts the blank placeholder at index 0 and keeps the previous
    /// DefaultAnswer only on an exact, case-sensitive match. With options "A" and "B" and default
    /// "B", the list becomes blank, A, B and "B" stays. After ReplaceOption renames "B" to "C", the
    /// default resets to blank. A null DefaultAnswer also becomes blank.
    /// </summary>
    private void UpdateDefaultAnswerOptions()
    {
        try
        {
            // Read before DefaultAnswerOptions is replaced, so the check below compares the value
            // the user had chosen.
            var selectedAnswer = DefaultAnswer;

            DefaultAnswerOptions = AnswerOptions == null
                ? new ObservableCollection<string>()
                : new ObservableCollection<string>(AnswerOptions);
            DefaultAnswerOptions.Insert(0, EmptyDefaultAnswerValue);

            DefaultAnswer = !DefaultAnswerOptions.Contains(selectedAnswer)
                ? EmptyDefaultAnswerValue
                : selectedAnswer;

            OnPropertyChanged(nameof(DefaultAnswerOptions));
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Generated hook that runs only when AnswerOptions is assigned a new collection.
    /// </summary>
    partial void OnAnswerOptionsChanged(ObservableCollection<string> value)
    {
        UpdateDefaultAnswerOptions();
    }

    #endregion Methods
}
