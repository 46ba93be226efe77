/*
 * Loads the selected event from SelectedEventHelper into bindable fields and saves the user's star
 * rating when it changes. GetData lowers IsLoaded, copies the stored rating, then raises IsLoaded,
 * so OnRatingChanged only saves changes made after loading. The map, e-mail and website commands
 * hand the event's fields to the device.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.EventInfo;

/// <summary>
/// The selected event's details, contact links and the user's rating of the event.
/// </summary>
public partial class EventInfoViewModel : BaseViewModel
{
    [ObservableProperty]
    private EventInfoModel? _eventDetail;

    [ObservableProperty]
    private string? _eventDateAndTime;

    [ObservableProperty]
    private bool _isEventRatingAllowed;

    [ObservableProperty]
    private int _rating;

    public virtual void GetData()
    {
        try
        {
            // Lowered first so OnRatingChanged ignores the Rating set below. When no event is
            // selected it stays false, and no rating is saved.
            IsLoaded = false;
            EventDetail = SelectedEventHelper.Instance.EventInfo;
            if (EventDetail == null)
            {
                return;
            }

            EventDateAndTime = StringHelper.GetEventDateTimeString(EventDetail.EventStartDateInUtc, EventDetail.EventEndDateInUtc, EventDetail.EventTimeZone);
            IsEventRatingAllowed = SelectedEventHelper.Instance.IsUserRegisteredForEvent();
            Rating = EventDetail.Rating;
            // Set last, so the rating read above is not saved back.
            IsLoaded = true;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    partial void OnRatingChanged(int value)
    {
        // Example: with a stored rating of 3, tapping 5 differs and is saved, while setting 3
        // again does nothing.
        if (IsLoaded && EventDetail != null && EventDetail.Rating != value)
        {
            _ = SaveRating(value);
        }
    }

    private async Task SaveRating(int rating)
    {
        try
        {
            var result = await Task.Run(() => GuideApiClient.SaveEventRating(rating));
            if (result is not { ResultCode: ResultCodes.Success, Data: true })
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // The stored rating changes only after the server accepts it. A failed save leaves the
            // old value, so picking the same new value later tries again.
            EventDetail!.Rating = rating;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private async Task OpenMapsOnDevice()
    {
        try
        {
            // The location summary is escaped into the geo URI's query, and a null summary gives
            // an empty query.
            await Launcher.OpenAsync(new Uri("geo:0,0?q=" + Uri.EscapeDataString(EventDetail?.LocationSummary ?? string.Empty)));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private Task EmailLink() => ThirdPartyLinkHelper.OpenEmail(EventDetail?.ContactEmail);

    [RelayCommand]
    private Task WebsiteHyperlink() => ThirdPartyLinkHelper.OpenWebsite(EventDetail?.EventWebsite);
}
