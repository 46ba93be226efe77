/*
 * Wraps one exhibitor summary from the guide API as bindable properties for a list row. The model
 * constructor copies the API fields, formats the booth number and derives a one-letter group
 * label, and the command opens the detail page for this exhibitor's id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Exhibitors;

public partial class EventExhibitorSummaryViewModel : BaseViewModel
{    
    #region Public-Observable Properties

    [ObservableProperty]
    string boothNumber;
        
    [ObservableProperty]
    int exhibitorId;
        
    [ObservableProperty]
    string exhibitorName;
        
    [ObservableProperty]
    string groupLabel; 
        
    [ObservableProperty]
    bool isFavorite;
        
    [ObservableProperty]
    bool isVisible;
        
    [ObservableProperty]
    string logoUri;
        
    [ObservableProperty]
    double rating;

    #endregion

    [RelayCommand]
    void ShowExhibitor()
    {        
        // Only the id is passed, so the detail page works from the id alone, not from this object.
        NavigationService.GoToEventExhibitorDetailPage(ExhibitorId);
    }
    
    #region Constructor(s)

    public EventExhibitorSummaryViewModel()
    {
            
    }

    public EventExhibitorSummaryViewModel(EventExhibitorSummaryModel apiEventExhibitor)
    {
        try
        {
            // A null model leaves every property at its default value.
            if (apiEventExhibitor == null)
                return;

            ExhibitorId = apiEventExhibitor.ExhibitorId;
            ExhibitorName = apiEventExhibitor.ExhibitorName;
            // A null or empty booth number is kept as is, so no booth text appears without a
            // number; "12" goes through the localized booth format string instead.
            BoothNumber = string.IsNullOrEmpty(apiEventExhibitor.BoothNumber)
                ? apiEventExhibitor.BoothNumber
                : string.Format(LocalizedResources.Strings.BoothDisplayString, apiEventExhibitor.BoothNumber);
            LogoUri = apiEventExhibitor.LogoUri;
            Rating = apiEventExhibitor.Rating;
            IsFavorite = apiEventExhibitor.IsFavorite;
            IsVisible = apiEventExhibitor.IsVisible;

            if (string.IsNullOrEmpty(ExhibitorName) || ExhibitorName.Length == 0)
            {
                GroupLabel = string.Empty;
            }
            else
            {
                // "acme" gives the group label "A"; a null or empty name gives an empty label.
                GroupLabel = ExhibitorName[0].ToString().ToUpper();
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so the object may be left partly filled.
            e.LogException();
        }
    }

    #endregion
}
