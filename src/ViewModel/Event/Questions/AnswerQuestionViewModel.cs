/*
 * Holds one question's session id, question id and text, and MarkAsAnswered sends the Answered
 * status for it. The page is popped from the navigation stack only after a Success code. On
 * failure the page stays open and the shared handler reports the code. IsBusy covers the whole
 * call and is cleared in finally.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Questions;

/// <summary>
/// Shows one accepted question to the speaker, who marks it answered; the page then closes and the
/// question list reloads as it appears again.
/// </summary>
public partial class AnswerQuestionViewModel : BaseViewModel
{
    [ObservableProperty] private string? _question;
    [ObservableProperty] private string? _attendeeName;

    public AnswerQuestionViewModel()
    {
    }

    public AnswerQuestionViewModel(int sessionId, int questionId, string question, string attendeeName)
    {
        SessionId = sessionId;
        QuestionId = questionId;
        Question = question;
        AttendeeName = attendeeName;
    }

    /// <summary>
    /// Set only by the four-argument constructor; the parameterless one leaves both ids at 0.
    /// </summary>
    private int SessionId { get; }
    private int QuestionId { get; }

    [RelayCommand]
    private async Task MarkAsAnswered()
    {
        try
        {
            IsBusy = true;

            var result = await Task.Run(() => GuideApiClient.UpdateQuestionStatus(SessionId, QuestionId, QuestionsForSessionsHelper.QuestionStatus.Answered));

            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            await NavigationService.PopNavigationStack();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
