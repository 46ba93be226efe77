using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Account;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account;

/// <summary>
/// First log-in page: the e-mail address. It is the root page of a guest.
/// </summary>
public partial class LogInEmailPage : BaseContentPage
{
    public LogInEmailPage(string? email = null) : base(false)
    {
        InitializeComponent();

        var viewModel = new LogInEmailViewModel(email);
        viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        BindingContext = viewModel;

        EmailEntry.Completed += (_, _) => NextButton.Command.Execute(null);
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            EmailEntry.Focus();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
