/*
 * Sends the user's contacts to the given e-mail address in the chosen file format through the
 * guide API, then shows a two-second confirmation and leaves the page. Server errors go to the
 * shared result handler, exceptions are logged, and the finally block clears IsBusy on every path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Contacts;

public partial class ExportContactListViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _email;

    [ObservableProperty]
    private ExportFileType _selectedFileType;

    [ObservableProperty]
    private bool _showActionSuccessfulMessage;

    /// <summary>
    /// Has the server e-mail my contacts in the chosen file type, shows the sent message for two
    /// seconds and goes back.
    /// </summary>
    [RelayCommand]
    private async Task SendEmail()
    {
        try
        {
            IsBusy = true;
            var result = await GuideApiClient.ExportContactList(Email!, SelectedFileType);
            // Success needs both the Success code and a true Data flag. A null result also ends up
            // here, and the handler then gets a null code.
            if (result?.ResultCode != ResultCodes.Success || !result.Data)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // Busy is cleared before the confirmation, so the indicator is gone during the
            // two-second pause.
            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
            await NavigationService.PopNavigationStack();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
