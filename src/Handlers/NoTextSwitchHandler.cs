/*
 * Shows a NoTextSwitch as an Android Switch that displays no on/off text and uses a rounded
 * colored track instead. Property changes go from the virtual view through the mapper into the
 * native switch. User taps come back through CheckedChange, which writes IsToggled and swaps the
 * track drawable. The two track drawables are built in CreatePlatformView, read by
 * ToggleBackground, and disposed together with the switch in DisconnectHandler.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using EvdeTo.Controls;
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Handlers;
using Switch = Android.Widget.Switch;

namespace EvdeTo.Handlers;

public class NoTextSwitchHandler : ViewHandler<NoTextSwitch, Switch>
{
    /// <summary>
    /// Built on ViewMapper, so the base view properties are still mapped alongside the three
    /// switch-specific ones.
    /// </summary>
    public static IPropertyMapper<NoTextSwitch, NoTextSwitchHandler> NoTextSwitchMapper =
        new PropertyMapper<NoTextSwitch, NoTextSwitchHandler>(ViewMapper) {
            [nameof(NoTextSwitch.TextOn)] = MapTextOn,
            [nameof(NoTextSwitch.TextOff)] = MapTextOff,
            [nameof(NoTextSwitch.IsToggled)] = MapIsToggled,
        };


    /// <summary>
    /// Track drawable for the on state. It stays null until CreatePlatformView runs, so
    /// ToggleBackground is only meaningful after that.
    /// </summary>
    private PaintDrawable? _checked;
    private PaintDrawable? _unchecked;

    public NoTextSwitchHandler() : base(NoTextSwitchMapper)
    {
    }

    private static void MapTextOn(NoTextSwitchHandler handler, NoTextSwitch virtualView)
    {
        handler.PlatformView.TextOn = virtualView.TextOn;
    }

    private static void MapTextOff(NoTextSwitchHandler handler, NoTextSwitch virtualView)
    {
        handler.PlatformView.TextOff = virtualView.TextOff;
    }

    private static void MapIsToggled(NoTextSwitchHandler handler, NoTextSwitch virtualView)
    {
        // Once the handler is connected, a change in Checked raises CheckedChange. The track color
        // then follows through OnPlatformCheckedChange.
        handler.PlatformView.Checked = virtualView.IsToggled;
    }

    protected override Switch CreatePlatformView()
    {
        _checked = new PaintDrawable(Android.Graphics.Color.LightBlue);
        _checked.SetCornerRadius(50);

        _unchecked = new PaintDrawable(Android.Graphics.Color.LightGray);
        _unchecked.SetCornerRadius(50);

        // CheckedChange is not subscribed yet at this point, so the starting track has to be
        // chosen here from IsToggled.
        var knob = new Switch(Context) {
            TrackDrawable = VirtualView.IsToggled ? _checked : _unchecked,
            ThumbTextPadding = 0,
        };

        knob.SetPaddingRelative(0, 0, 0, 0);
        knob.Checked = VirtualView.IsToggled;
        // SwitchMinWidth is measured in pixels.
        knob.SwitchMinWidth = 52;
        knob.SwitchPadding = 0;
        knob.ShowText = false;
        return knob;
    }

    protected override void ConnectHandler(Switch platformView)
    {
        base.ConnectHandler(platformView);
        platformView.CheckedChange += OnPlatformCheckedChange;
    }

    protected override void DisconnectHandler(Switch platformView)
    {
        // The handler is detached before the drawables and the switch are disposed, so no event
        // reaches a disposed drawable.
        platformView.CheckedChange -= OnPlatformCheckedChange;
        _checked?.Dispose();
        _unchecked?.Dispose();
        platformView.Dispose();
        base.DisconnectHandler(platformView);
    }

    private void OnPlatformCheckedChange(object? sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
    {
        // The toggle is written back to the virtual view first, and the track is then repainted
        // from that value.
        VirtualView.IsToggled = e.IsChecked;
        ToggleBackground();
    }

    private void ToggleBackground()
    {
        PlatformView.TrackDrawable = VirtualView.IsToggled ? _checked : _unchecked;
    }
}
