using EvdeTo.ViewModel.Account;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Account;

/// <summary>
/// Password update view class.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ForgotPasswordPage : BaseContentPage
{
    /// <summary>
    /// Constructor of password update view.
    /// </summary>
    public ForgotPasswordPage(string email) : base(false)
    {
        InitializeComponent();

        ForgotPasswordViewModel viewModel = new ForgotPasswordViewModel(email);
        // Subscribed before binding so errors raised once bound reach OnShowErrorMessage.
        viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
        // Assigned after InitializeComponent so this view model, holding the passed e-mail,
        // replaces the parameterless one the XAML creates.
        BindingContext = viewModel;
    }
}
