/*
 * Shows a session's polls. The constructor builds a view model from the session id and title,
 * routes its error event to the page's handler and binds it. Each appearance reloads the data, and
 * a tap carrying a poll summary is passed to a static navigation method. Every step logs
 * exceptions instead of rethrowing them.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Polls;

public partial class PollListPage : BaseContentPage
{
    private readonly PollListViewModel _viewModel;

    public PollListPage(int selectedSessionId, string selectedSessionTitle) : base(true)
    {
        try
        {
            InitializeComponent();
            _viewModel = new PollListViewModel(selectedSessionId, selectedSessionTitle);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnPollTapped(object sender, EventArgs e)
    {
        try
        {
            // check for tapped poll
            if ((e as TappedEventArgs)?.Parameter is not PollSummaryViewModel poll)
                return;
            
            // GoToSelectedItem is static, so it does not use this page's view model instance.
            PollListViewModel.GoToSelectedItem(poll);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // This runs on every appearance, so coming back to the page fetches the list again.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
