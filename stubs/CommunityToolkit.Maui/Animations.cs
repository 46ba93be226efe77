// Stand-in for CommunityToolkit.Maui's AnimationBehavior and FadeAnimation: visual only, so
// they carry their settings and animate nothing.
namespace CommunityToolkit.Maui.Animations
{
    public abstract class BaseAnimation { }

    public class FadeAnimation : BaseAnimation
    {
        public double Opacity { get; set; }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    public class AnimationBehavior : Behavior<VisualElement>
    {
        public Animations.BaseAnimation? AnimationType { get; set; }
    }
}
