/*
 * Binds a supplied view model to the sessions filter popup, keeps it open on background taps and
 * sets a centered scale animation.
 */
using EvdeTo.ViewModel.Event.Sessions;
using Mopups.Enums;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionsFilterPopupPage
{
    public SessionsFilterPopupPage(SessionsFilterPopupPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext		                = viewModel;
        // Tapping outside the popup does not dismiss it, so it must be closed some other way.
        CloseWhenBackgroundIsClicked        = false;
        // On open, the popup scales from 1.2× down to normal size over 400 ms. On close, it scales
        // to 0.8× over 300 ms, with the background also animated.
        Animation                           = new Mopups.Animations.ScaleAnimation
        {
            DurationIn                      = 400,
            DurationOut                     = 300,
            EasingIn                        = Easing.SinOut,
            EasingOut                       = Easing.SinIn,
            HasBackgroundAnimation          = true,
            PositionIn                      = MoveAnimationOptions.Center,
            PositionOut                     = MoveAnimationOptions.Center,
            ScaleIn                         = 1.2,
            ScaleOut                        = 0.8
        };
    }
}
