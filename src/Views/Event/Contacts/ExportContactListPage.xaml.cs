/*
 * Sets up the contact-list export page: loads its XAML, creates a view model, routes that view
 * model's error event to the page, and binds it as data context.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Views.Shared;
using EvdeTo.ViewModel.Event.Contacts;
using LocalizedStrings = EvdeTo.LocalizedResources.Strings;

namespace EvdeTo.Views.Event.Contacts;

public partial class ExportContactListPage : BaseContentPage
{
    public ExportContactListPage()
        : base(false)
    {
        // Failures are logged, not rethrown, so the page may lack a binding context.
        try
        {
            InitializeComponent();
            var viewModel = new ExportContactListViewModel();
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
