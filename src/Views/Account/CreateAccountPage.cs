/*
 * Sets up the account-creation page: it creates a view model for the given email, listens for its
 * error messages and binds it, then focuses the password field whenever the page appears.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Account;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account;

public partial class CreateAccountPage : BaseContentPage
{

    public CreateAccountPage(string email) : base(false)
	{
        InitializeComponent();

        CreateAccountViewModel viewModel = new CreateAccountViewModel(email);
        viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        BindingContext = viewModel;

        // Pressing return in the confirm-password field runs the register button's command with a
        // null parameter, the same as tapping the button.
        ConfirmPasswordEntry.Completed += (_, _) => { RegisterButton.Command.Execute(null); };
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            PasswordEntry.Focus();
        }
        catch (Exception ex)
        {
            // Errors while appearing are logged and not rethrown, so the page still shows.
            ex.LogException();
        }
    }
}
