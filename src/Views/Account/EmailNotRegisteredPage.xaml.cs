/*
 * Handles two taps: one opens the event search page, the other pops back one page, and each logs
 * any exception instead of letting it escape the handler.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Account;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EmailNotRegisteredPage : BaseContentPage
{
    public EmailNotRegisteredPage() : base(false)
    {
        InitializeComponent();
        // Set only after InitializeComponent, which creates the link control.
        ContinueAsGuestLink.IsVisible = true;
    }

    private void ContinueAsGuest_OnTapped(object sender, EventArgs e)
    {
        try
        {
            NavigationService.GoToSearchEventsPage();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// An exception escaping this async void handler could not be caught by any caller, so the
    /// awaited pop is wrapped.
    /// </summary>
    private async void TryDifferentEmail_OnTapped(object sender, EventArgs e)
    {
        try
        {
            await NavigationService.PopNavigationStack();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
