/*
 * Turns one API speaker summary into a list-item view model by copying its fields and deriving an
 * upper-cased first-letter group label. Tapping the item opens that speaker's detail page by id. A
 * null summary leaves every value at its default. An exception while copying is logged and
 * swallowed, so the object may be only partly filled.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Speakers;

public partial class EventSpeakerSummaryViewModel : BaseViewModel
{
    /// <summary>
    /// IsFavorite is the only property here that raises change notifications, through the generated
    /// property. The plain auto-properties below do not notify bound views when they change later.
    /// </summary>
    [ObservableProperty]
    private bool _isFavorite;

    public EventSpeakerSummaryViewModel()
    {
    }

    public EventSpeakerSummaryViewModel(EventSpeakerSummaryModel? apiEventSpeaker)
    {
        try
        {
            if (apiEventSpeaker == null)
            {
                return;
            }

            EventSpeakerId = apiEventSpeaker.EventSpeakerId;
            Name = apiEventSpeaker.Name;
            Title = apiEventSpeaker.Title;
            Organization = apiEventSpeaker.Organization;
            Rating = apiEventSpeaker.Rating;
            PhotoUri = apiEventSpeaker.PhotoUri;
            IsFavorite = apiEventSpeaker.IsFavorite;
            IsVisible = apiEventSpeaker.IsVisible;

            // A null or empty name gives an empty label. Otherwise the first character is
            // upper-cased, so a name of "ada" gets the label "A".
            if (string.IsNullOrEmpty(Name) || Name.Length == 0)
            {
                GroupLabel = string.Empty;
            }
            else
            {
                GroupLabel = Name[0].ToString().ToUpper();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public int EventSpeakerId { get; set; }
    public string? Name { get; set; }
    public string? Title { get; set; }
    public string? Organization { get; set; }
    public string? PhotoUri { get; set; }
    public string? GroupLabel { get; set; }
    public double Rating { get; set; }
    public bool IsVisible { get; set; }

    [RelayCommand]
    private void ItemTapped()
    {
        // Uses whatever id was copied in, which stays 0 when the model came from a null summary or
        // the parameterless constructor.
        NavigationService.GoToEventSpeakerDetailPage(EventSpeakerId);
    }
}
