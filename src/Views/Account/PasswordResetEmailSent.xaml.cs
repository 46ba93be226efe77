using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account;

/// <summary>
/// Shown once the password reset e-mail is sent; the button opens e-mail log-in with the address
/// filled in.
/// </summary>
public partial class PasswordResetEmailSent : BaseContentPage
{
    public PasswordResetEmailSent(string email) : base(false)
    {
        InitializeComponent();
        BindingContext = this;
        Email = email;
    }

    private string Email { get; }
    public Command GoToLogInPageCommand => new(() => NavigationService.GoToLogInEmailPage(Email));
}
