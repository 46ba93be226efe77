// Stand-in for Mopups' popup navigation: a popup is pushed as a modal page on the app window's
// page, so it gets Appearing, and PopAsync pops the top popup, so it gets Disappearing; the page
// beneath gets neither, as under Mopups.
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

        static readonly System.Reflection.FieldInfo Appeared = typeof(Page).GetField("_hasAppeared", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;

        /// <summary>Mopups lays a popup over the page in front without navigating from it, so that page gets no Disappearing
        /// now nor Appearing when the popup closes; a modal push skips a page that counts as not appeared.</summary>
        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            var below = Navigation.ModalStack.LastOrDefault() ?? Application.Current?.Windows.FirstOrDefault()?.Page;
            var shown = below is not null && (bool)Appeared.GetValue(below)!;
            if (shown) Appeared.SetValue(below, false);
            try
            {
                await Navigation.PushModalAsync(page, animate);
            }
            finally
            {
                if (shown) Appeared.SetValue(below, true);
            }
        }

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
