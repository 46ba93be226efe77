/*
 * Shows one poll and lets the user pick answers. The constructor creates the view model for the
 * given poll id, subscribes to its events, binds it and then requests the data. When the view
 * model reports that the answer choices have changed, a prompt label and an options list are added
 * under PollQuestionDetail. Option clicks and focus on the free-text "other" option update each
 * option's IsSelected and SelectionImageName, then ask the view model to refresh the submit
 * button. Every handler logs and swallows its exceptions.
 */
using Jolly.Eventleaf.Api.Models.Guide;

using EvdeTo.Controls;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Models;
using EvdeTo.ViewModel.Event.Polls;

namespace EvdeTo.Views.Event.Polls;

public partial class PollDetailPage
{
    /// <summary>
    /// Created once in the constructor and used by every handler, both as the bound context and as
    /// the source of options and check images.
    /// </summary>
    private readonly PollDetailViewModel _viewModel;

    public PollDetailPage(int pollId) : base(true)
    {
        try
        {
            InitializeComponent();
            _viewModel = new PollDetailViewModel(pollId);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            // The option controls are built only once this event fires, not in the constructor.
            _viewModel.PollAnswerChoicesChangedEvent += ShowPollQuestionDetail;
            BindingContext = _viewModel;
            // Handlers and BindingContext are set before GetData runs, so any event it raises
            // already has subscribers.
            _viewModel.GetData();
        }
        catch(Exception ex)
        {
            // The exception is logged and swallowed, so the constructor never throws, even if the
            // page is only partly set up.
            ex.LogException();
        }
    }

    private void ShowPollQuestionDetail()
    {
        try
        {
            // Multi questions get the "select one or more" prompt. Any other question type gets
            // the single-choice prompt.
            if (_viewModel.QuestionType == QuestionType.Multi)
            {
                Label selectOneOrMoreLabel = new Label
                {
                    Text = Strings.SelectOneOrMore, FontSize = 16,
                    TextColor = ResourceHelper.Get<Color>("AccentTextColor"),
                    Margin = new Thickness(0, 20, 0, 0)
                };
                PollQuestionDetail.Children.Add(selectOneOrMoreLabel);
            }
            else 
            {
                Label selectOneLabel = new Label
                {
                    Text = Strings.SelectOne, FontSize = 16,
                    TextColor = ResourceHelper.Get<Color>("AccentTextColor"),
                    Margin = new Thickness(0, 20, 0, 0)
                };
                PollQuestionDetail.Children.Add(selectOneLabel);
            }

            StackLayout optionsStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            PollOptionsStackLayout pollOptionsStackLayout = new PollOptionsStackLayout()
            {
                ItemsSource = _viewModel.PollOptions,
                BackgroundColor = Colors.Transparent,
                Margin = new Thickness(0, 10, 0, 10),
                Padding = 0
            };

            // These three events drive all later selection changes on this page.
            pollOptionsStackLayout.OptionClickedEvent += PollResponsesStackLayoutOnOptionClickedEvent;
            pollOptionsStackLayout.OtherOptionTextChangedEvent += PollResponsesStackLayoutOnOtherOptionTextChangedEvent;
            pollOptionsStackLayout.OtherOptionFocusedEvent += PollResponsesStackLayoutOnOtherOptionFocusedEvent;

            optionsStackLayout.Children.Add(pollOptionsStackLayout);

            // Each call appends a prompt label and an options list to PollQuestionDetail.
            PollQuestionDetail.Children.Add(optionsStackLayout);

        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void PollResponsesStackLayoutOnOtherOptionFocusedEvent(object sender, FocusEventArgs args)
    {
        try
        {
            // Focusing the other field makes it the only selection. For options A, B and Other,
            // only Other ends up selected, with the checked image.
            foreach (var option in _viewModel.PollOptions)
            {
                option.IsSelected = option.IsOtherOption;
                option.SelectionImageName = option.IsSelected ? _viewModel.CheckedImage : _viewModel.UnCheckedImage;
            }

            // Refreshed after every selection change, so the submit button follows the current
            // choices.
            _viewModel.RefreshSubmitButton();


        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void PollResponsesStackLayoutOnOtherOptionTextChangedEvent(object sender, EventArgs args)
    {
        try
        {
            // Typing in the other field changes no selection but still triggers a refresh of the
            // submit button.
            _viewModel.RefreshSubmitButton();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    void PollResponsesStackLayoutOnOptionClickedEvent(object sender, PollOptionModel selectedOption)
    {
        try
        {
            if (selectedOption == null)
            {
                return;
            }
            
            if (_viewModel.QuestionType == QuestionType.Multi)
            {
                if (selectedOption.IsSelected)
                {
                    // PollOptions is indexed by the option's Index, so each Index must equal that
                    // option's position in the list.
                    _viewModel.PollOptions[selectedOption.Index].IsSelected = false;
                    _viewModel.PollOptions[selectedOption.Index].SelectionImageName = _viewModel.UnCheckedImage;
                }
                else
                {
                    _viewModel.PollOptions[selectedOption.Index].IsSelected = true;
                    _viewModel.PollOptions[selectedOption.Index].SelectionImageName = _viewModel.CheckedImage;
                }
            }
            else
            {
                // With a single choice, clicking the already selected option does nothing. The
                // user can switch to another option but cannot clear the selection.
                if (selectedOption.IsSelected)
                {
                    return;
                }

                foreach (var option in _viewModel.PollOptions)
                {
                    // Clicking the option with Index 2 out of four selects only that option and
                    // unchecks the other three.
                    option.IsSelected = option.Index == selectedOption.Index;
                    option.SelectionImageName = option.IsSelected ? _viewModel.CheckedImage: _viewModel.UnCheckedImage;
                }
            }

            _viewModel.RefreshSubmitButton();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
