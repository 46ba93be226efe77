/*
 * Runs a page where a moderator reviews, or a speaker answers, the questions of one session, bound
 * to a view model built from the session id. When the page appears, the view model's cancellation
 * token is reset before its auto-refresh starts; when the page disappears, the token is disposed.
 * Button clicks take the list item or question id from the button's CommandParameter and hand it
 * to the view model. Every handler logs exceptions instead of letting them escape.
 */
#region Using Directives

using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Questions;
using EvdeTo.Views.Shared;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

#endregion


namespace EvdeTo.Views.Event.Questions;

public partial class ModerateQuestionsPage : BaseContentPage
{
    private readonly ModerateQuestionsViewModel _viewModel;


    public ModerateQuestionsPage()
    {
        InitializeComponent();
    }


    public ModerateQuestionsPage(int sessionId, bool isSpeaker = false) : base(true)
    {
        try
        {
            InitializeComponent();

            // isSpeaker chooses the page title and is also passed on to the view model.
            Title = isSpeaker ? Strings.AnswerQuestions : Strings.ModerateQuestions;

            _viewModel = new ModerateQuestionsViewModel(sessionId, isSpeaker);
            // Subscribed once per page, so error messages raised by the view model reach
            // OnShowErrorMessage.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }


    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // The reset comes before the refresh starts, so a page shown again does not reuse the
            // token disposed in OnDisappearing.
            _viewModel.ResetCancellationToken();
            _viewModel.StartAutoRefreshQuestionListAsync();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }


    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();

            _viewModel.DisposeCancellationToken();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }


    private void AnswerButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Button button)
            {
                return;
            }

            // Answering needs the whole list item, while accept and reject take only an id.
            if (button.CommandParameter is not QuestionListItemViewModel item)
            {
                return;
            }

            _viewModel.AnswerQuestion(item);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }


    private void AcceptButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Button button)
            {
                return;
            }

            // Convert.ToInt32 turns a null parameter into 0, which the check below rejects. A
            // non-numeric string throws instead, and the catch logs it.
            int questionId = Convert.ToInt32(button.CommandParameter);
            if (questionId < 1)
            {
                return;
            }

            _viewModel.MarkQuestionAsAccepted(questionId);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }


    private void RejectButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Button button)
            {
                return;
            }

            int questionId = Convert.ToInt32(button.CommandParameter);
            if (questionId < 1)
            {
                return;
            }

            _viewModel.MarkQuestionAsRejected(questionId);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
