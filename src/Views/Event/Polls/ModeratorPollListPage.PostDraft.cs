/*
 * Posts a moderator's poll draft once the user confirms in an alert, passing the draft's summary
 * to the view model.
 */
using EvdeTo.ViewModel.Event.Polls;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using Microsoft.AppCenter.Crashes;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Views.Shared;
namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorPollListPage : BaseContentPage
{
    private async void AddNewPollDraftButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Only a Button whose CommandParameter is a PollSummaryViewModel gets the prompt; any
            // other sender or parameter is ignored.
            if ((sender as Button)?.CommandParameter is PollSummaryViewModel pollSummaryViewModel)
            {
                bool isConfirmed = await DisplayAlert(
                    LocalizedResources.Strings.PostPoll,
                    LocalizedResources.Strings.PostPollConfirmationMessage,
                    LocalizedResources.Strings.Post,
                    LocalizedResources.Strings.Cancel);

                // Choosing Cancel returns false, so nothing is posted.
                if (isConfirmed)
                {
                    _viewModel.PostPoll(pollSummaryViewModel);
                }
            }
        }
        catch (Exception ex)
        {
            // The handler is async void, so no caller can await it and catch its exceptions; they
            // are logged here instead.
            ex.LogException();
        }
    }
}
