using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.LocalizedResources;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// Whether the agenda lists all sessions or only the user's favourites.
/// </summary>
public enum FavoriteTypes
{
    All,
    Favorites
}

/// <summary>
/// One favourites choice of the agenda filter popup.
/// </summary>
public partial class FavoriteTypesViewModel(FavoriteTypes favoriteType) : ObservableObject
{
    [ObservableProperty]
    private bool _isSelected;

    public FavoriteTypes FavoriteType { get; } = favoriteType;

    public string Title => FavoriteType == FavoriteTypes.All ? Strings.AllSessions : Strings.Favorites;
}
