/*
 * Creates the page's view model, subscribes to its error and details-changed events, binds it and
 * starts loading data without waiting. When the details-changed event fires, each ticket with a
 * non-empty key is added to the stack layout as a ticket view, and the layout is then made
 * visible. Exceptions are logged instead of being thrown.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Views.Shared;
using EvdeTo.ViewModel.Event.MyRegistration;

namespace EvdeTo.Views.Event.MyRegistration;

public partial class MyRegistrationDetailsPage : BaseContentPage
{
    private readonly MyRegistrationViewModel _viewModel;

    public MyRegistrationDetailsPage()
        : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new MyRegistrationViewModel();
            // The handlers are attached before loading starts so that events raised during the
            // load reach this page.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.MyRegistrationDetailsChangedEvent += AddTicketsToStackLayout;
            BindingContext = _viewModel;
            // The load task is discarded, so the constructor returns before the data arrives.
            _ = _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void AddTicketsToStackLayout()
    {
        try
        {
            if (_viewModel.Tickets != null && _viewModel.Tickets.Any())
            {
                foreach (var ticket in _viewModel.Tickets)
                {
                    AddTicketToStackLayout(ticket);
                }
            }

            // The layout is shown even when there are no tickets.
            MyRegistrationStackLayout.IsVisible = true;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void AddTicketToStackLayout(KeyValuePair<string, List<string>> ticket)
    {
        try
        {
            // Tickets with a null or empty key are skipped.
            if (string.IsNullOrEmpty(ticket.Key))
            {
                return;
            }
            MyRegistrationStackLayout.Children.Add(new Controls.TicketContentView(ticket.Key, ticket.Value));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
