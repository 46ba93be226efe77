/*
 * Drives a single poll screen. GetData fetches the poll on a background task, fills the observable
 * properties and builds PollOptions as a Yes/No pair, a list of items, and an optional free-text
 * "other" row. It then raises PollAnswerChoicesChangedEvent. The view toggles options and calls
 * RefreshSubmitButton; SubmitResponse turns the selections into one string through Response, posts
 * it and branches on the result code. DataFetchResultCode is written inside each Task.Run and read
 * after the await, so it carries the outcome from the background work back to the calling code.
 * PollId is set only by the int constructor, so the parameterless one leaves it at zero.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Models;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui.Controls;

namespace EvdeTo.ViewModel.Event.Polls;

public partial class PollDetailViewModel : BaseViewModel
{
    /// <summary>
    /// Takes no arguments and is raised only after a successful load, so the view can rebuild its
    /// option list from PollOptions.
    /// </summary>
    public delegate void PollAnswerChoicesChangedEventHandler();

    /// <summary>
    /// Set true when the load returns a non-success code or throws, and reset to false at the start
    /// of each GetData call.
    /// </summary>
    [ObservableProperty] private bool _dataFetchFailed;

    /// <summary>
    /// Shared by load and submit: the last API result code, with a null result or UnknownError both
    /// stored as UnknownError.
    /// </summary>
    [ObservableProperty]
    private ResultCodes _dataFetchResultCode;

    /// <summary>
    /// For YesNo it is compared with "Yes"/"No", and for Polling with each item's text, to
    /// preselect an option when the user has not responded yet.
    /// </summary>
    [ObservableProperty] private string _defaultValue = null!;
    [ObservableProperty] private bool _hasResponded;

    [ObservableProperty]
    private string? _hasRespondedMessage;

    [ObservableProperty]
    private bool _includeOtherOption;

    /// <summary>
    /// Free text from an earlier response, copied into the "other" option when GetData builds it.
    /// </summary>
    [ObservableProperty]
    private string _otherValueFromResponse = null!;

    /// <summary>
    /// GetData only appends to this list. Response and IsAnyOptionSelected both read its IsSelected
    /// flags.
    /// </summary>
    [ObservableProperty]
    private List<PollOptionModel> _pollOptions = [];

    [ObservableProperty]
    private string? _question;

    [ObservableProperty]
    private QuestionType _questionType;

    [ObservableProperty]
    private string? _sessionTitle;

    [ObservableProperty]
    private bool _showActionSuccessfulMessage;

    [ObservableProperty]
    private bool _showSessionTitle;

    [ObservableProperty]
    private bool _submitButtonEnabled;

    [ObservableProperty]
    private string? _submitFailedMessage;

    public PollDetailViewModel()
    {
    }

    /// <summary>
    /// With no event loaded it navigates to the root page and returns, leaving PollId at zero and
    /// IsBusy unchanged.
    /// </summary>
    public PollDetailViewModel(int pollId)
    {
        if (!SelectedEventHelper.Instance.IsEventLoaded())
        {
            NavigationService.GoToRootPage();
            return;
        }

        PollId = pollId;
        // Set before GetData runs so a busy indicator shows from the moment the page is created.
        IsBusy = true;
    }

    private int PollId { get; }
    /// <summary>
    /// Chosen by GetData per question type: radio images for YesNo and Polling, checkbox images for
    /// MultiChoice.
    /// </summary>
    public string? CheckedImage { get; set; }
    public string? UnCheckedImage { get; set; }

    /// <summary>
    /// Serialises the current selections into the string that SubmitResponse posts. Any question
    /// type other than these three yields an empty string.
    /// </summary>
    public string Response
    {
        get
        {
            switch (QuestionType)
            {
                // Index 0 is the Yes row added first by GetData, so "No" is returned whenever Yes
                // is unselected, even if neither row is selected.
                case QuestionType.YesNo when !PollOptions[0].IsSelected:
                    return "No";
                case QuestionType.YesNo:
                    return "Yes";
                case QuestionType.MultiChoice:
                {
                    var result = string.Empty;

                    if (PollOptions != null)
                    {
                        foreach (var selection in PollOptions)
                        {
                            if (!selection.IsSelected)
                            {
                                continue;
                            }

                            // An "other" row adds its trimmed text only if it is not blank.
                            // Example: "Red" selected plus other " Teal " gives "*!*Red*!*Teal",
                            // then "Red*!*Teal".
                            if (selection.IsOtherOption && !string.IsNullOrWhiteSpace(selection.OtherValue))
                            {
                                result = result + "*!*" + selection.OtherValue.Trim();
                            }
                            else if (!selection.IsOtherOption)
                            {
                                result = result + "*!*" + selection.ListItemText;
                            }
                        }
                    }

                    // Removes the three-character separator put in front of the first selection.
                    // If nothing is selected the result stays empty.
                    if (result.StartsWith("*!*", StringComparison.Ordinal))
                    {
                        result = result.Substring(3);
                    }
                    return result;
                }
                case QuestionType.Polling:
                {
                    if (PollOptions != null)
                    {
                        foreach (var selection in PollOptions.Where(selection => selection.IsSelected))
                        {
                            // Only the first selected option counts. An "other" row with a null
                            // OtherValue yields null instead of an empty string.
                            return selection.IsOtherOption ? selection.OtherValue?.Trim() : selection.ListItemText;
                        }
                    }

                    break;
                }
            }

            return string.Empty;
        }
    }

    [RelayCommand]
    private async Task SubmitResponse()
    {
        // Clears any inline error left from an earlier attempt before a new try.
        SubmitFailedMessage = string.Empty;

        try
        {
            IsBusy = true;
            // Captured by the background lambda and filled only when the API reports failure with
            // a message.
            var errorMessage = "";
            // Unregistered users get an alert and no API call. The finally block still clears
            // IsBusy on this early return.
            if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(LocalizedResources.Strings.RegistrationRequired,
                    LocalizedResources.Strings.RegistrationRequiredToAccessPollsMessage);
                return;
            }

            // The API call blocks, so it runs off the UI thread.
            await Task.Run(() =>
            {
                var result = GuideApiClient.SubmitPollResponse(PollId, Response);
                if (result is null || result.ResultCode is ResultCodes.UnknownError)
                {
                    DataFetchResultCode = ResultCodes.UnknownError;
                    return;
                }

                // Data is the success flag, but the branching below goes by ResultCode. The error
                // message is kept only when Data is false.
                var isSuccessful = result.Data;
                DataFetchResultCode = result.ResultCode;

                if (isSuccessful)
                    return;

                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    errorMessage = result.ErrorMessage;
                }
            });

            if (DataFetchResultCode is ResultCodes.OperationSuccessful)
            {
                IsBusy = false;
                ShowActionSuccessfulMessage = true;
                // Keeps the success banner visible for 2000 ms, then navigates back.
                await Task.Delay(2000).ContinueWith(_ => { ShowActionSuccessfulMessage = false; });
                await NavigationService.PopNavigationStack();
            }
            else if (DataFetchResultCode is ResultCodes.NotAllowed)
            {
                ShowErrorMessage(LocalizedResources.Strings.NotAllowed,
                    LocalizedResources.Strings.PollNotAllowedDesc);
            }
            else
            {
                // No message falls to the generic handler. Messages over 40 characters go to an
                // alert, and shorter ones show inline. Example: a 25-character message sets
                // SubmitFailedMessage.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    GeneralErrorApiResultHandle(DataFetchResultCode, "");
                }
                else
                {
                    if (errorMessage.Length > 40)
                    {
                        ShowErrorMessage(LocalizedResources.Strings.Alert, errorMessage);
                    }
                    else
                    {
                        SubmitFailedMessage = errorMessage;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions are only logged, so the user sees no message for them.
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Public so the view can call it after each toggle. GetData also calls it once loading
    /// finishes.
    /// </summary>
    public void RefreshSubmitButton()
    {
        try
        {
            SubmitButtonEnabled = IsAnyOptionSelected();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private bool IsAnyOptionSelected()
    {
        try
        {
            if (PollOptions == null)
            {
                return false;
            }

            // An "other" row counts only with non-blank text. Example: only "other" selected with
            // "  " gives false.
            return PollOptions.Any(m => m.IsSelected && (!m.IsOtherOption || !string.IsNullOrWhiteSpace(m.OtherValue)));
        }
        catch (Exception ex)
        {
            ex.LogException();
            return false;
        }
    }

    public event PollAnswerChoicesChangedEventHandler? PollAnswerChoicesChangedEvent;

    /// <summary>
    /// async void, so callers cannot await it. All exceptions are caught here and end up in
    /// DataFetchFailed.
    /// </summary>
    public async void GetData()
    {
        try
        {
            IsBusy = true;
            DataFetchFailed = false;

            await Task.Run(() =>
            {
                var result = GuideApiClient.GetPollDetailForRegistrant(PollId);
                if (result is null || result.ResultCode is ResultCodes.UnknownError)
                {
                    DataFetchResultCode = ResultCodes.UnknownError;
                    return;
                }

                var pollDetailData = result.Data;
                DataFetchResultCode = result.ResultCode;

                // Returning here leaves every poll property untouched. The failure is handled
                // after the await.
                if (DataFetchResultCode != ResultCodes.OperationSuccessful)
                {
                    return;
                }

                // The session title is shown only when the poll belongs to a session, meaning
                // SessionId is positive.
                ShowSessionTitle = pollDetailData.SessionId > 0;
                SessionTitle = pollDetailData.SessionTitle;

                QuestionType = pollDetailData.QuestionType;
                Question = pollDetailData.Question;
                HasResponded = pollDetailData.HasResponded;
                // Shown only for a responded poll that has a date, formatted in local time with
                // the localized culture.
                HasRespondedMessage = HasResponded && pollDetailData.ResponseDate != null
                    ? string.Format(LocalizedResources.Strings.Responded,
                        pollDetailData.ResponseDate?.ToLocalTime().ToString("MMM dd, yyyy hh:mm tt",
                            LocalizedResources.Strings.Culture))
                    : null;

                var response = pollDetailData.Response;
                // One flag per item for MultiChoice, filled only when the user has already
                // responded.
                var selectedMultiChoicesIndexes = new List<bool>();
                switch (QuestionType)
                {
                    case QuestionType.YesNo:
                        DefaultValue = pollDetailData.DefaultValue;
                        CheckedImage = "checked.png";
                        UnCheckedImage = "unchecked.png";
                        // An answered poll uses the stored response. Otherwise the default is
                        // used. Both flags can be false, leaving neither row selected.
                        var isTrue = (pollDetailData.HasResponded && response == "Yes") ||
                                     (!pollDetailData.HasResponded && DefaultValue == "Yes");
                        var isFalse = (pollDetailData.HasResponded && response == "No") ||
                                      (!pollDetailData.HasResponded && DefaultValue == "No");
                        PollOptions.Add(new PollOptionModel
                        {
                            IsSelected = isTrue,
                            SelectionImageName = isTrue ? CheckedImage : UnCheckedImage,
                            ListItemText = LocalizedResources.Strings.Yes,
                            Index = 0,
                            IsMultiSelect = false
                        });
                        PollOptions.Add(new PollOptionModel
                        {
                            IsSelected = isFalse,
                            SelectionImageName = isFalse ? CheckedImage : UnCheckedImage,
                            ListItemText = LocalizedResources.Strings.No,
                            Index = 1,
                            IsMultiSelect = false
                        });
                        break;
                    case QuestionType.MultiChoice:
                        IncludeOtherOption = pollDetailData.IncludeOtherOption;
                        CheckedImage = "checked_checkbox.png";
                        UnCheckedImage = "unchecked_checkbox.png";
                        if (HasResponded)
                        {
                            // The stored selection flags are read by item position in the loop
                            // below.
                            selectedMultiChoicesIndexes = pollDetailData.IsSelected!;
                            OtherValueFromResponse = pollDetailData.OtherValue!;
                        }

                        break;
                    case QuestionType.Polling:
                        // Polling uses both a default value and an optional "other" row.
                        DefaultValue = pollDetailData.DefaultValue;
                        IncludeOtherOption = pollDetailData.IncludeOtherOption;
                        CheckedImage = "checked.png";
                        UnCheckedImage = "unchecked.png";
                        if (HasResponded)
                        {
                            OtherValueFromResponse = pollDetailData.OtherValue!;
                        }

                        break;
                }

                var index = 0;
                var isMultiSelect = QuestionType == QuestionType.MultiChoice;
                // Only MultiChoice and Polling take their options from Items. The YesNo rows were
                // already added above.
                if (pollDetailData.Items != null && pollDetailData.Items.Count > 0 &&
                    (QuestionType == QuestionType.MultiChoice || QuestionType == QuestionType.Polling))
                {
                    foreach (var itemText in pollDetailData.Items)
                    {
                        // Each item is "text*!*description". Example: "Option A*!*Details" gives
                        // text "Option A" and description "Details"; parts past the second are
                        // ignored.
                        var splitItemText = itemText.Split(["*!*"], StringSplitOptions.None);
                        var listItemText = splitItemText[0];
                        string? listItemDescription = null;
                        if (splitItemText.Length > 1)
                        {
                            listItemDescription = splitItemText[1];
                        }

                        var hasDefaultValue = !string.IsNullOrEmpty(DefaultValue);
                        // Multi-select reads the stored flag at this item's position.
                        // Single-select matches the response, or the default when there is no
                        // response. The precedence works out as (responded and match) or (not
                        // responded, has default, default matches).
                        var isSelected = isMultiSelect
                            ? HasResponded && selectedMultiChoicesIndexes is not null &&
                              selectedMultiChoicesIndexes[index]
                            : HasResponded && response == listItemText ||
                              (!HasResponded & hasDefaultValue && DefaultValue == listItemText);
                        PollOptions.Add(new PollOptionModel
                        {
                            IsSelected = isSelected,
                            SelectionImageName = isSelected ? CheckedImage : UnCheckedImage,
                            ListItemText = listItemText,
                            ListItemDescription = listItemDescription,
                            IsMultiSelect = isMultiSelect,
                            Index = index
                        });
                        // Numbering is kept going so the "other" row takes the index after the
                        // last item.
                        index++;
                    }
                }

                if (IncludeOtherOption)
                {
                    // For MultiChoice the "other" row starts checked even if its text is empty.
                    // IsAnyOptionSelected still ignores it until it has text. For Polling it is
                    // checked only when an earlier response had other text.
                    var isSelected = isMultiSelect ||
                                     (HasResponded && !string.IsNullOrEmpty(OtherValueFromResponse));
                    PollOptions.Add(new PollOptionModel
                    {
                        IsMultiSelect = isMultiSelect,
                        IsSelected = isSelected,
                        SelectionImageName = isSelected ? CheckedImage : UnCheckedImage,
                        Index = index,
                        IsOtherOption = true,
                        OtherValue = OtherValueFromResponse
                    });
                }
            });

            // Runs on failure too, so the button reflects whatever options exist.
            RefreshSubmitButton();

            // On failure the screen is marked failed and the generic handler reports the code. The
            // choices event is not raised.
            if (DataFetchResultCode != ResultCodes.OperationSuccessful)
            {
                DataFetchFailed = true;
                GeneralErrorApiResultHandle(DataFetchResultCode, "");
                return;
            }

            // Reached only after a successful load.
            PollAnswerChoicesChangedEvent?.Invoke();
        }
        catch (Exception ex)
        {
            ex.LogException();
            DataFetchFailed = true;
        }
        finally
        {
            // Runs on every path, including exceptions, so the page leaves its loading state.
            IsLoaded = true;
            IsBusy = false;
        }
    }
}
