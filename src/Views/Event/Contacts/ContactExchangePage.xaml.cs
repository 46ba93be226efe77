/*
 * Sets up the page by creating its view model, subscribing to its error event and starting its
 * data load before binding it; any failure during setup is logged rather than thrown.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Contacts;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Contacts;

public partial class ContactExchangePage : BaseContentPage
{
    private readonly ContactExchangeViewModel _viewModel;

    public ContactExchangePage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ContactExchangeViewModel();
            // The handler is attached before GetData runs, so errors raised during loading can
            // reach it.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.GetData();

            BindingContext = _viewModel;
        }
        catch (Exception e)
        {
            // After logging, the page still exists but may have no binding context.
            e.LogException();
        }
    }
}
