/*
 * Builds the page for answering an attendee's question by creating a view model from the given
 * session, question and attendee data, routing its error event to the page's error handler, and
 * binding it.
 */
#region

using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Questions;
using EvdeTo.Views.Shared;

#endregion

namespace EvdeTo.Views.Event.Questions;

public partial class AnswerQuestionPage
{
    public AnswerQuestionPage(int sessionId, int questionId, string question, string attendeeName) : base(true)
    {
        try
        {
            InitializeComponent();
            var vm = new AnswerQuestionViewModel(sessionId, questionId, question, attendeeName);
            vm.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = vm;
        }
        catch (Exception ex)
        {
            // Construction failures are only logged, so the page can still open with no binding
            // context if setup throws.
            ex.LogException();
        }
    }
}
