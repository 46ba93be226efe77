/*
 * Resets the meeting list view model each time the page appears, and starts the designation toggle
 * once the designation control loads for a user who has no designation yet.
 */
using EvdeTo.Controls;
using EvdeTo.Model;
using EvdeTo.Services;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.ViewModel.MyEvents;
using EvdeTo.Views.Shared;
using EvdeTo.Views.Support;

namespace EvdeTo.Views.Event.Meetings;

[XamlFilePath("Views\\Event\\Meetings\\MeetingListPage.xaml")]
public partial class MeetingListPage : BaseContentPage
{
    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (BindingContext is not MeetingListViewModel viewModel)
        {
            return;
        }

        // Captured before the filter is cleared and the list refreshed.
        viewModel.UnfilteredSelectedMeetingListCount = viewModel
            .SelectedMeetingList
            .Sum(x => x.Count);
        viewModel.FilterText = string.Empty;

        viewModel.RefreshCommand.Execute(null);
    }

    private void DesignateMeeting_OnLoaded(object? sender, EventArgs e)
    {
        if (BindingContext is not MeetingListViewModel viewModel)
        {
            return;
        }

        // Guid.Empty means no designation yet; any other value skips the prompt.
        if (viewModel.CurrentEventUser.EventUser.MeetingDesignation != Guid.Empty)
        {
            return;
        }

        viewModel.Preferences.FirstTimeDesignationPrompt = false;
        // The task is discarded, so the handler returns without waiting.
        _ = this.ExecuteAsync(viewModel.ToggleDesignationMeetingFromOutsideMeetingCommand);
    }
}
