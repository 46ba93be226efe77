/*
 * Creates the window's flyout shell. The menu built for the root page name fills the flyout, and
 * the detail wraps the page that name selects, with the e-mail log-in page for any other name.
 * Selecting a menu row clears the selection, closes the flyout and hands the row's destination to
 * NavigationService.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Views.Account;
using EvdeTo.Views.Event.Dashboard;
using EvdeTo.Views.MyEvents;
using EvdeTo.Views.SearchEvents;
using MenuItem = EvdeTo.Models.MenuItem;

namespace EvdeTo.Views.Shared;

/// <summary>
/// The window's root, installed by NavigationService.ChangeRootPage: the menu of MenuList in the
/// flyout and the named root page in a NavigationPage as the detail, whose stack NavigationService
/// pushes on.
/// </summary>
public class RootPage : FlyoutPage
{
    public RootPage(NavigationService.RootPageName rootPageName)
    {
        var menu = new CollectionView
        {
            ItemsSource = new Models.MenuList(rootPageName),
            SelectionMode = SelectionMode.Single,
            ItemTemplate = new DataTemplate(CreateMenuItemView)
        };
        menu.SelectionChanged += OnMenuItemSelected;
        Flyout = new ContentPage { Title = Strings.Options, BackgroundColor = ResourceHelper.Get<Color>("BackgroundColor"), Content = menu };
        // The default arm means any name not listed starts at LogInEmailPage with no e-mail filled
        // in.
        Detail = new NavigationPage(rootPageName switch
        {
            NavigationService.RootPageName.MyEventsPage => new MyEventsPage(),
            NavigationService.RootPageName.EventDashboardPage => new DashboardPage(),
            NavigationService.RootPageName.SearchEventsPage => new SearchEventsPage(),
            _ => new LogInEmailPage()
        });
    }

    /// <summary>
    /// A menu row: the icon (a font glyph, or the profile photo) and the title.
    /// </summary>
    private static object CreateMenuItemView()
    {
        var icon = new Image { WidthRequest = 24, HeightRequest = 24, Margin = new Thickness(0, 0, 15, 0) };
        // The source is set again on every BindingContextChanged, because the kind of icon depends
        // on the item. A one-character IconSource is treated as a font glyph and becomes a
        // FontImageSource through ToolbarHelper. A longer string is assigned as is and converted
        // to an image source. A context that is not a MenuItem clears the source.
        icon.BindingContextChanged += (_, _) => icon.Source = icon.BindingContext is MenuItem { IconSource.Length: 1 } glyphItem
            ? ToolbarHelper.GetFontImageSourceForToolBarItem(glyphItem.IconSource)
            : (icon.BindingContext as MenuItem)?.IconSource;
        var title = new Label { Style = ResourceHelper.Get<Style>("ListItemH1TextStyle"), VerticalOptions = LayoutOptions.Center };
        title.SetBinding(Label.TextProperty, nameof(MenuItem.Title));
        return new HorizontalStackLayout { Padding = new Thickness(20, 15), Children = { icon, title } };
    }

    private void OnMenuItemSelected(object? sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Resetting SelectedItem to null below raises SelectionChanged again. That empty
            // selection fails this check and returns, so the row is not handled twice.
            if (e.CurrentSelection.FirstOrDefault() is not MenuItem menuItem)
                return;

            ((CollectionView)sender!).SelectedItem = null;
            // The flyout is closed on every choice, including reload and sign-out.
            IsPresented = false;
            // A destination without a case here only closes the flyout.
            switch (menuItem.Destination)
            {
                case MenuItem.Destinations.Profile:
                    NavigationService.GoToProfile();
                    break;
                case MenuItem.Destinations.MyEvents:
                    NavigationService.GoToMyEventsPage();
                    break;
                case MenuItem.Destinations.SearchEvents:
                    NavigationService.GoToSearchEventsPage();
                    break;
                case MenuItem.Destinations.ReloadEvent:
                    NavigationService.ReloadEvent();
                    break;
                case MenuItem.Destinations.Settings:
                    NavigationService.GoToSettingsPage();
                    break;
                case MenuItem.Destinations.SignIn:
                    NavigationService.GoToLogInEmailPage();
                    break;
                case MenuItem.Destinations.SignOut:
                    NavigationService.LogOutAndGoToLogInEmailPage();
                    break;
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
