/*
 * Maps CustomCheckBox onto an Android CheckBox. The property mapper pushes Checked and Caption
 * from the control to the platform box when they change. The box's CheckedChange writes the tapped
 * state back to Checked, so the two stay in step both ways.
 */
using EvdeTo.Controls.CheckBox;
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvdeTo.Handlers;

/// <summary>
/// Maps CustomCheckBox onto an Android CheckBox, as RadioButtonHandler does for radio buttons; a
/// tap on the platform box sets Checked, which raises the control's CheckedChanged.
/// </summary>
public class CheckBoxViewHandler() : ViewHandler<CustomCheckBox, Android.Widget.CheckBox>(PropertyMapper)
{
    public new static IPropertyMapper<CustomCheckBox, CheckBoxViewHandler> PropertyMapper =
        new PropertyMapper<CustomCheckBox, CheckBoxViewHandler>(ViewMapper)
        {
            [nameof(CustomCheckBox.Checked)] = (handler, box) => handler.PlatformView.Checked = box.Checked,
            [nameof(CustomCheckBox.Caption)] = (handler, box) => handler.PlatformView.Text = box.Caption,
        };

    protected override Android.Widget.CheckBox CreatePlatformView()
    {
        var box = new Android.Widget.CheckBox(Context) { Text = VirtualView.Caption, Checked = VirtualView.Checked };
        try
        {
            box.CheckedChange += (_, e) => VirtualView.Checked = e.IsChecked;
            box.SetTextColor(VirtualView.CaptionForegroundColor.ToPlatform());
            // A FontSize of 0 or less keeps the platform's default text size.
            if (VirtualView.FontSize > 0)
            {
                box.TextSize = (float)VirtualView.FontSize;
            }
        }
        catch (Exception ex)
        {
            // A failure here is only logged, and the box is still returned with its caption and
            // checked state set.
            ex.LogException();
        }

        return box;
    }
}
