// Stand-in for Mopups' popup navigation: a popup is pushed as a modal page on the app window's
// page, so it gets Appearing, and PopAsync pops the top popup, so it gets Disappearing.
using Mopups.Pages;

namespace Mopups.Interfaces
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Mopups.Services
{
    public class MopupService : Interfaces.IPopupNavigation
    {
        public static Interfaces.IPopupNavigation Instance { get; } = new MopupService();

        static INavigation Navigation =>
            (Application.Current?.Windows.FirstOrDefault()?.Page
#pragma warning disable CS0618 // before the window exists the app's page is still MainPage
             ?? Application.Current?.MainPage)?.Navigation
#pragma warning restore CS0618
            ?? throw new InvalidOperationException("No page to show a popup on.");

        public Task PushAsync(PopupPage page, bool animate = true) => Navigation.PushModalAsync(page, animate);

        public Task PopAsync(bool animate = true) =>
            Navigation.ModalStack.LastOrDefault() is PopupPage
                ? Navigation.PopModalAsync(animate)
                : throw new InvalidOperationException("No popup to pop.");
    }
}

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to register: MopupService.Instance needs no services.</summary>
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}
