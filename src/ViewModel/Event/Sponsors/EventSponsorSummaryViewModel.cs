/*
 * Wraps one sponsor summary from the API as a list row whose command opens that sponsor's detail
 * page. EventSponsorSummaryViewModelGroup gathers these rows under a string key for a grouped
 * list.
 */
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Sponsors;

public partial class EventSponsorSummaryViewModel : BaseViewModel
{
    public EventSponsorSummaryViewModel()
    {
    }

    /// <summary>
    /// Sponsors are grouped by their sponsorship level, so GroupLabel is the level's caption.
    /// </summary>
    public EventSponsorSummaryViewModel(EventSponsorSummaryModel? apiEventSponsor)
    {
        try
        {
            // A null model leaves every property at its default: zero ids and orders, null texts,
            // not visible.
            if (apiEventSponsor == null)
            {
                return;
            }

            SponsorId = apiEventSponsor.SponsorId;
            Name = apiEventSponsor.Name;
            LogoUri = apiEventSponsor.LogoUri;
            IsVisible = apiEventSponsor.IsVisible;
            DisplayOrder = apiEventSponsor.DisplayOrder;
            SponsorshipLevelDisplayOrder = apiEventSponsor.SponsorshipLevelDisplayOrder;
            // A missing caption becomes an empty string, so the group key is never null.
            GroupLabel = apiEventSponsor.SponsorshipLevelCaption ?? string.Empty;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public int SponsorId { get; set; }
    public string? Name { get; set; }
    public string? LogoUri { get; set; }
    public string? GroupLabel { get; set; }
    public bool IsVisible { get; set; }
    public int DisplayOrder { get; set; }
    public int SponsorshipLevelDisplayOrder { get; set; }

    [RelayCommand]
    private void ShowSponsor()
    {
        NavigationService.GoToEventSponsorDetailPage(SponsorId);
    }
}

/// <summary>
/// Keyed by GroupLabel values, such as the sponsorship level caption.
/// </summary>
public class EventSponsorSummaryViewModelGroup(string key, IEnumerable<EventSponsorSummaryViewModel> items)
    : ListViewGroupingClass<string, EventSponsorSummaryViewModel>(key, items);
