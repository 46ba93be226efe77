/*
 * Shows a moderator a read-only view of one posted poll, picked by its id. The constructor builds
 * the view model, hooks its error and answer-choices events, binds it and starts loading. When the
 * answer choices arrive, the page appends a selection heading and a disabled options list to
 * PollQuestionDetail. Any exception in these handlers is logged and swallowed, so the page stays
 * open.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Polls;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorPostedPollDetailPage : Views.Shared.BaseContentPage
{
    private readonly ModeratorPostedPollDetailViewModel _viewModel;

    public ModeratorPostedPollDetailPage(int pollId) : base(true)
    {
        try
        {
            InitializeComponent();

            // Handlers are attached before GetData runs, so an error or choices event raised while
            // loading reaches this page.
            _viewModel = new ModeratorPostedPollDetailViewModel(pollId);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.PollAnswerChoicesChangedEvent += ShowPollQuestionDetail;
            BindingContext = _viewModel;
            _viewModel.GetData();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Each call adds children to PollQuestionDetail and never removes the ones already there.
    /// </summary>
    private void ShowPollQuestionDetail()
    {
        try
        {
            // Only Multiple gets the "one or more" heading; every other question type falls to the
            // single-choice text.
            if (_viewModel.QuestionType == QuestionType.Multiple)
            {
                var optionHeading = new Label
                {
                    Text = LocalizedResources.Strings.SelectOneOrMore,
                    FontSize = 16,
                    TextColor = Helpers.ResourceHelper.Get<Color>("AccentTextColor"),
                    Margin = new Thickness(0, 20, 0, 0),
                    IsEnabled = false
                };
                PollQuestionDetail.Children.Add(optionHeading);
            }
            else
            {
                var optionHeading = new Label
                {
                    Text = LocalizedResources.Strings.SelectOne,
                    FontSize = 16,
                    TextColor = Helpers.ResourceHelper.Get<Color>("AccentTextColor"),
                    Margin = new Thickness(0, 20, 0, 0),
                    IsEnabled = false
                };
                PollQuestionDetail.Children.Add(optionHeading);
            }
            // IsEnabled is false here and on the headings, so the choices are shown but cannot be
            // selected.
            var pollOptionsStackLayout = new Controls.PollOptionsStackLayout
            {
                ItemsSource = _viewModel.PollOptions,
                Margin = new Thickness(0, 10, 0, 10),
                Padding = 0,
                BackgroundColor = Colors.Transparent,
                IsEnabled = false
            };
            PollQuestionDetail.Children.Add(pollOptionsStackLayout);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OnItemViewResponsesButtonClick(object sender, EventArgs e)
    {
        try
        {
            // Any exception raised while opening the responses is logged here and not shown to the
            // user.
            _viewModel.ViewResponses();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
