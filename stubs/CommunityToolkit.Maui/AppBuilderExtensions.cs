// Stand-in for CommunityToolkit.Maui's builder hook and popup service type (the app registers
// IPopupService itself and calls none of its members).
namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>Nothing to set up here: converters, popups and layouts need no services.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Services
{
    public interface IPopupService { }

    public class PopupService : IPopupService { }
}
