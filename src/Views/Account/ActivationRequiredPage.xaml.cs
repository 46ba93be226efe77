/*
 * Creates a page for a given email, binds it to a new view model built from that email, and passes
 * the view model's error-message events to the page.
 */
using EvdeTo.ViewModel.Account;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account
{
    public partial class ActivationRequiredPage : BaseContentPage
    {
        public ActivationRequiredPage(string email) : base(false)
        {
            InitializeComponent();
            var viewModel = new ActivationRequiredViewModel(email);
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
        }
    }
}
