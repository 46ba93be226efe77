/*
 * Shows the user's registration for the selected event by fetching their ticket from the guide
 * API. GetData runs its whole body on the main thread and moves only the API call to the thread
 * pool, so the bound properties are always set from the UI thread. Before fetching, it checks in
 * order that an event is selected, that the user is signed in and that the user is registered.
 * Each failed check leaves a message instead of data. Tickets is a plain property, so the page
 * learns of new tickets only through the event raised after every field is set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.MyRegistration;

/// <summary>
/// The user's registration for the selected event: confirmation code, its barcode and tickets.
/// MyRegistrationDetailsChangedEvent tells the page when the tickets are there.
/// </summary>
public partial class MyRegistrationViewModel : BaseViewModel
{
    [ObservableProperty]
    private string? _eventName;

    [ObservableProperty]
    private string? _registrantName;

    [ObservableProperty]
    private string? _confirmationCode;

    [ObservableProperty]
    private byte[]? _confirmationCodeBarcodeImageByteArray;

    [ObservableProperty]
    private string? _displayMessage;

    public Dictionary<string, List<string>>? Tickets { get; private set; }

    /// <summary>
    /// Raised only after a successful fetch, once every property holds the new data.
    /// </summary>
    public event Action? MyRegistrationDetailsChangedEvent;

    public async Task GetData()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            try
            {
                var eventInfo = SelectedEventHelper.Instance.EventInfo;
                // With no selected event there is nothing to load, and no message is set.
                if (IsBusy || eventInfo == null)
                {
                    return;
                }

                IsBusy = true;
                // The cached event name shows even when a later check stops the load; a successful
                // fetch replaces it with the name from the server.
                EventName = eventInfo.EventName;
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    DisplayMessage = Strings.LogInRequiredForFeatureMessage;
                    return;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    DisplayMessage = Strings.RegistrationRequired;
                    return;
                }

                var result = await Task.Run(() => GuideApiClient.GetMyTicket(eventInfo.EventId));
                // Fails on a null result, on any code other than Success, or on a success that
                // carries no data.
                if (result is not { ResultCode: ResultCodes.Success, Data: not null })
                {
                    GeneralErrorApiResultHandle(result?.ResultCode);
                    return;
                }

                EventName = result.Data.EventName;
                RegistrantName = result.Data.RegistrantName;
                ConfirmationCode = result.Data.ConfirmationCode;
                ConfirmationCodeBarcodeImageByteArray = result.Data.ConfirmationCodeBarcodeImageByteArray;
                // Tickets raises no change notice, which is why the event below is needed.
                Tickets = result.Data.Tickets;
                MyRegistrationDetailsChangedEvent?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            finally
            {
                IsBusy = false;
            }
        });
    }
}
