// Stand-in for Mopups' PopupPage and ScaleAnimation: a ContentPage shown modally by MopupService;
// the animation settings are kept and not played.
namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public Animations.ScaleAnimation? Animation { get; set; }

        /// <summary>Whether a tap outside the popup closes it.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;
    }
}

namespace Mopups.Enums
{
    public enum MoveAnimationOptions { Center }
}

namespace Mopups.Animations
{
    public class ScaleAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing? EasingIn { get; set; }
        public Easing? EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public Enums.MoveAnimationOptions PositionIn { get; set; }
        public Enums.MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}
