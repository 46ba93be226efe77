/*
 * Page that keeps an email address and binds to itself so its command can open the email log-in
 * page with that address.
 */
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account;

public partial class ActivationEmailSent : BaseContentPage
{
    public ActivationEmailSent(string email) : base(false)
    {
        InitializeComponent();
        BindingContext = this;
        Email = email;
    }

    private string Email { get; }
    /// <summary>
    /// Each read of this property builds a new command, and the stored address is passed on to the
    /// log-in page.
    /// </summary>
    public Command GoToLogInPageCommand => new Command(() => NavigationService.GoToLogInEmailPage(Email));
}
