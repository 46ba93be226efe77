/*
 * Static factories that each return a new MenuItem with a localized title, an icon and a
 * destination. MenuList calls them to build its menus. Because every call creates a fresh object,
 * items are never shared between lists. The profile entry is the only one built from current user
 * data. All the others use fixed values.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;

namespace EvdeTo.Models;

public static class MenuItems
{
    public static MenuItem GetSearchEventsMenuItem()
    {
        return new MenuItem {
            Title = Strings.SearchEvents,
            IconSource = "\uF002",
            Destination = MenuItem.Destinations.SearchEvents
        };
    }

    public static MenuItem GetProfileMenuItem()
    {
        // The title falls back to ProfileSettings when there is no profile or the full name is
        // empty. The icon falls back to DefaultProfileImage when the photo URI is missing or
        // empty.
        return new MenuItem {
            Title = string.IsNullOrEmpty(SelectedEventHelper.Instance.UserProfile?.GetFullName())
                ? Strings.ProfileSettings
                : SelectedEventHelper.Instance.UserProfile.GetFullName(),
            IconSource = string.IsNullOrEmpty(SelectedEventHelper.Instance.UserProfile?.PhotoUri) ? SelectedEventHelper.DefaultProfileImage : SelectedEventHelper.Instance.UserProfile.PhotoUri,
            Destination = MenuItem.Destinations.Profile
        };
    }

    public static MenuItem GetMyEventsMenuItem()
    {
        return new MenuItem {
            Title = Strings.MyEvents,
            IconSource = "\uF133",
            Destination = MenuItem.Destinations.MyEvents
        };
    }
    
    public static MenuItem GetReloadEventMenuItem()
    {
        return new MenuItem {
            Title = Strings.ReloadEvent,
            IconSource = "\uF021",
            Destination = MenuItem.Destinations.ReloadEvent
        };
    }
    
    public static MenuItem GetSignInMenuItem()
    {
        return new MenuItem {
            Title = Strings.LogIn,
            IconSource = "\uF2F6",
            Destination = MenuItem.Destinations.SignIn
        };
    }
    
    public static MenuItem GetSignOutMenuItem()
    {
        return new MenuItem {
            Title = Strings.LogOut,
            IconSource = "\uF2F5",
            Destination = MenuItem.Destinations.SignOut
        };
    }
    
    public static MenuItem GetSettingsMenuItem()
    {
        return new MenuItem {
            Title = Strings.Settings,
            IconSource = "\uF013",
            Destination = MenuItem.Destinations.Settings
        };
    }
}
