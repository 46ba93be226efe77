using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// The agenda's filter popup: one session type, one favourites choice and at most one tag; Apply
/// and Clear hand the choice back to the agenda.
/// </summary>
public partial class SessionsFilterPopupPageViewModel : BaseViewModel
{
    public SessionsFilterPopupPageViewModel()
    {
    }

    public SessionsFilterPopupPageViewModel(SessionTypes sessionType, FavoriteTypes favoriteType, string? selectedTag)
    {
        try
        {
            foreach (var type in Enum.GetValues<SessionTypes>())
            {
                SessionTypesList.Add(new SessionTypesViewModel(type) { IsSelected = type == sessionType });
            }

            foreach (var type in Enum.GetValues<FavoriteTypes>())
            {
                FavoriteTypesList.Add(new FavoriteTypesViewModel(type) { IsSelected = type == favoriteType });
            }

            // Copies, so selecting a tag here leaves the event's cached tags untouched.
            foreach (var tag in SelectedEventHelper.Instance.SessionTags ?? [])
            {
                SessionTags.Add(new SessionTagViewModel
                {
                    Name = tag.Name,
                    BackgroundColor = tag.BackgroundColor,
                    TextColor = tag.TextColor,
                    IsSelected = tag.Name == selectedTag
                });
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public event Action<SessionTypes, FavoriteTypes, string?>? OnApply;
    public event Action? OnClear;
    public event Action? NeedToClose;

    public ObservableCollection<SessionTypesViewModel> SessionTypesList { get; } = [];
    public ObservableCollection<FavoriteTypesViewModel> FavoriteTypesList { get; } = [];
    public ObservableCollection<SessionTagViewModel> SessionTags { get; } = [];

    /// <summary>
    /// Only events that sell tickets for sessions have sessions a registration may not allow.
    /// </summary>
    public bool ShowSessionTypeFilter => SelectedEventHelper.Instance.EventHasTicketsForSessions;

    [RelayCommand]
    private void SessionTypeSelected(SessionTypesViewModel sessionType)
    {
        foreach (var item in SessionTypesList)
        {
            item.IsSelected = item == sessionType;
        }
    }

    [RelayCommand]
    private void FavoriteTypeSelected(FavoriteTypesViewModel favoriteType)
    {
        foreach (var item in FavoriteTypesList)
        {
            item.IsSelected = item == favoriteType;
        }
    }

    /// <summary>
    /// Tapping the selected tag clears it; tapping another selects that one alone.
    /// </summary>
    [RelayCommand]
    private void TagSelected(SessionTagViewModel tag)
    {
        var isSelected = !tag.IsSelected;
        foreach (var item in SessionTags)
        {
            item.IsSelected = false;
        }

        tag.IsSelected = isSelected;
    }

    [RelayCommand]
    private void Apply()
    {
        OnApply?.Invoke(SessionTypesList.FirstOrDefault(t => t.IsSelected)?.SessionType ?? SessionTypes.All,
            FavoriteTypesList.FirstOrDefault(t => t.IsSelected)?.FavoriteType ?? FavoriteTypes.All,
            SessionTags.FirstOrDefault(t => t.IsSelected)?.Name);
        NeedToClose?.Invoke();
    }

    [RelayCommand]
    private void Clear()
    {
        OnClear?.Invoke();
        NeedToClose?.Invoke();
    }

    [RelayCommand]
    private void Close() => NeedToClose?.Invoke();
}
