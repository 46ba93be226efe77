/*
 * Second log-in step: builds the password view model from the e-mail and the two flags passed in,
 * and sends its error messages to the page's alert. Finishing the password entry runs the same
 * command as the log-in button.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Account;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account;

/// <summary>
/// Second log-in page: the password of the e-mail given on LogInEmailPage.
/// </summary>
public partial class LogInPasswordPage : BaseContentPage
{
    public LogInPasswordPage(string email, bool canUserAccessAnyEvents, bool isCloudUser) : base(false)
    {
        InitializeComponent();

        var viewModel = new LogInPasswordViewModel(email, canUserAccessAnyEvents, isCloudUser);
        viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        BindingContext = viewModel;

        PasswordEntry.Completed += (_, _) => LogInButton.Command.Execute(null);
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // The entry gets focus each time the page is shown, not only when the page is created.
            PasswordEntry.Focus();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
