/*
 * Hosts a CustomRadioButton on a native Android RadioButton. CreatePlatformView seeds the caption,
 * checked state, caption color and font size, and hooks CheckedChange so that user taps write back
 * to VirtualView.Checked. The mapper methods push later property changes to the native button.
 * Each step catches and logs its own exceptions instead of throwing. A failure partway through
 * therefore leaves the button partly set up rather than stopping the page.
 */
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvdeTo.Handlers;

public class RadioButtonHandler : ViewHandler<Controls.RadioButton.CustomRadioButton, Android.Widget.RadioButton>
{
    /// <summary>
    /// Declared with new to hide the base PropertyMapper. The four entries are layered on top of
    /// ViewMapper.
    /// </summary>
    public new static IPropertyMapper<Controls.RadioButton.CustomRadioButton, RadioButtonHandler> PropertyMapper =
        new PropertyMapper<Controls.RadioButton.CustomRadioButton, RadioButtonHandler>(ViewHandler.ViewMapper) {
            [nameof(Controls.RadioButton.CustomRadioButton.Checked)] = MapChecked,
            [nameof(Controls.RadioButton.CustomRadioButton.Caption)] = MapCaption,
            [nameof(Controls.RadioButton.CustomRadioButton.CaptionForegroundColor)] = MapCaptionForegroundColor,
            [nameof(Controls.RadioButton.CustomRadioButton.FontSize)] = MapFontSize,
        };

    public RadioButtonHandler() : base(PropertyMapper)
    {
    }

    private static void MapFontSize(RadioButtonHandler handler, Controls.RadioButton.CustomRadioButton customRadioButton)
    {
        try
        {
            // A size of zero or less is ignored, and the native text size keeps its previous
            // value. For example, a size of 0 leaves the default in place.
            if (customRadioButton.FontSize <= 0) return;

            // TextSize set through this property is interpreted as scaled pixels.
            handler.PlatformView.TextSize = (float)customRadioButton.FontSize;
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private static void MapCaptionForegroundColor(RadioButtonHandler handler, Controls.RadioButton.CustomRadioButton customRadioButton)
    {
        try
        {
            UpdateTextColor(handler, customRadioButton);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private static void MapCaption(RadioButtonHandler handler, Controls.RadioButton.CustomRadioButton customRadioButton)
    {
        try
        {
            handler.PlatformView.Text = customRadioButton.Caption;
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private static void MapChecked(RadioButtonHandler handler, Controls.RadioButton.CustomRadioButton customRadioButton)
    {
        try
        {
            // The caption is applied again here, so any change to Checked also refreshes the
            // visible text.
            handler.PlatformView.Text = customRadioButton.Caption;
            handler.PlatformView.Checked = customRadioButton.Checked;
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    protected override Android.Widget.RadioButton CreatePlatformView()
    {
        var button = new Android.Widget.RadioButton(Context);

        try
        {
            // A user tap writes the native state back into Checked. The Checked mapping then
            // applies a value the button already holds.
            button.CheckedChange += (_, e) =>
            {
                VirtualView.Checked = e.IsChecked;
            };

            button.Text = VirtualView.Caption;
            button.Checked = VirtualView.Checked;

            // The MAUI color is turned into an Android color before it is applied.
            button.SetTextColor(VirtualView.CaptionForegroundColor.ToPlatform());


            //verify the values greater than 0. If value is <=0 then do nothing
            if (VirtualView.FontSize > 0)
            {
                button.TextSize = (float)VirtualView.FontSize;
            }
        }
        catch (System.Exception ex)
        {
            ExceptionExtension.LogException(ex);
        }

        return button;
    }

    private static void UpdateTextColor(RadioButtonHandler handler, Controls.RadioButton.CustomRadioButton virtualView)
    {
        try
        {
            handler.PlatformView.SetTextColor(virtualView.CaptionForegroundColor.ToPlatform());
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }
}
