/*
 * A list of menu items that fills itself in its constructor, based on which root page is showing.
 * Sign-in state and the current event are read once, and one builder is picked for the page name.
 * When signed in, the menu holds My Events unless a setting hides it, then Search Events, then
 * Reload Event when an event is loaded with the guide app enabled, then Settings and Sign Out.
 * When signed out, the menu is Search Events, Settings and Sign In. The dashboard puts Profile
 * first for a registered user. Exceptions are logged, so the list may end up holding only the
 * items added before the failure.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Models;

public class MenuList : List<MenuItem>
{
    public MenuList(NavigationService.RootPageName rootPageName)
    {
        try
        {
            var isUserSignedIn = SettingsHelper.Instance.IsUserSignedIn();
            // The event info is read here but only used by the dashboard builder.
            var eventInfo = SelectedEventHelper.Instance.EventInfo;
            
            // There is no default case, so any other page name leaves the list empty.
            switch (rootPageName)
            {
                case NavigationService.RootPageName.MyEventsPage:
                    MyEventsPageMenuItems(isUserSignedIn);
                    break;
                case NavigationService.RootPageName.EventDashboardPage:
                    EventDashboardPageMenuItems(isUserSignedIn, eventInfo);
                    break;
                case NavigationService.RootPageName.SearchEventsPage:
                    SearchEventsPageMenuItems(isUserSignedIn);
                    break;
                // The login page gets the signed-out menu whatever the sign-in state is.
                case NavigationService.RootPageName.LogInEmailPage:
                    SignInPageMenuItems();
                    break;
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// For example, a signed-in user with My Events hidden and a guide-enabled event loaded gets
    /// Search Events, Reload Event, Settings and Sign Out, in that order.
    /// </summary>
    private void MyEventsPageMenuItems(bool isUserSignedIn)
    {
        try
        {
            if (isUserSignedIn)
            {
                if (!SettingsHelper.Instance.HideMyEventsMenuItem)
                {
                    Add(MenuItems.GetMyEventsMenuItem());
                }
                Add(MenuItems.GetSearchEventsMenuItem());
                // Because of the short-circuit, EventInfo.IsGuideAppEnabled is only read when
                // IsEventLoaded returns true.
                if (SelectedEventHelper.Instance.IsEventLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                {
                    Add(MenuItems.GetReloadEventMenuItem());
                }
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignOutMenuItem());
            }
            else
            {
                Add(MenuItems.GetSearchEventsMenuItem());
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignInMenuItem());
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private void EventDashboardPageMenuItems(bool isUserSignedIn, EventInfoModel? eventInfo)
    {
        try
        {
            // Profile is added only when event info is present and the user is registered for the
            // event. It is added before everything else, so it appears first.
            if (eventInfo != null && SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                Add(MenuItems.GetProfileMenuItem());
            }
            
            if (isUserSignedIn)
            {
                if (!SettingsHelper.Instance.HideMyEventsMenuItem)
                {
                    Add(MenuItems.GetMyEventsMenuItem());
                }
                Add(MenuItems.GetSearchEventsMenuItem());
                if (SelectedEventHelper.Instance.IsEventLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                {
                    Add(MenuItems.GetReloadEventMenuItem());
                }
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignOutMenuItem());
            }
            else
            {
                Add(MenuItems.GetSearchEventsMenuItem());
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignInMenuItem());
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private void SearchEventsPageMenuItems(bool isUserSignedIn)
    {
        try
        {
            if (isUserSignedIn)
            {
                if (!SettingsHelper.Instance.HideMyEventsMenuItem)
                {
                    Add(MenuItems.GetMyEventsMenuItem());
                }
                Add(MenuItems.GetSearchEventsMenuItem());
                if (SelectedEventHelper.Instance.IsEventLoaded() && SelectedEventHelper.Instance.EventInfo.IsGuideAppEnabled)
                {
                    Add(MenuItems.GetReloadEventMenuItem());
                }
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignOutMenuItem());
            }
            else
            {
                Add(MenuItems.GetSearchEventsMenuItem());
                Add(MenuItems.GetSettingsMenuItem());
                Add(MenuItems.GetSignInMenuItem());
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }
    
    /// <summary>
    /// Always produces the same three items as the signed-out branches.
    /// </summary>
    private void SignInPageMenuItems()
    {
        try
        {
            Add(MenuItems.GetSearchEventsMenuItem());
            Add(MenuItems.GetSettingsMenuItem());
            Add(MenuItems.GetSignInMenuItem());
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }
}
