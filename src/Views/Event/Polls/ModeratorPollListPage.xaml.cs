/*
 * Lists a session's polls for a moderator. The constructor builds a view model from the session id
 * and title, subscribes to its error event and binds it. Each appearance reloads the data, and a
 * tapped poll summary goes to the view model's static navigation. Exceptions in each step are
 * logged, not rethrown.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorPollListPage : BaseContentPage
{
    private readonly ModeratorPollListViewModel _viewModel;
    public ModeratorPollListPage(int selectedSessionId, string selectedSessionTitle) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ModeratorPollListViewModel(selectedSessionId, selectedSessionTitle);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;
        }
        catch (Exception e) { e.LogException(); }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Runs on every appearance, so coming back to this page refreshes the list.
            _viewModel.GetData();
        }
        catch (Exception e) { e.LogException(); }
    }

    private void OnPollTapped(object sender, EventArgs e)
    {
        try
        {
            TappedEventArgs handler = e as TappedEventArgs;
            PollSummaryViewModel item = handler?.Parameter as PollSummaryViewModel;

            // A tap whose parameter isn't a PollSummaryViewModel is ignored.
            if (item == null)
                return;

            ModeratorPollListViewModel.GoToSelectedItem(item);
        }
        catch (Exception ex) { ex.LogException(); }
    }
}
