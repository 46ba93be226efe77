/*
 * Shows a numeric form element as a Slider bounded by MinValue and MaxValue, with a centred label
 * below it showing the current value as a whole number. The slider starts at DefaultValue, and
 * each move snaps the value to a multiple of Step before the label and the element's Value string
 * are both updated.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class SliderControl: DataFormElementControl<MobileSliderFormElement>
{
    public SliderControl(MobileSliderFormElement sliderFormElement) : base(sliderFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            Slider slider = new()
            {
                HorizontalOptions = LayoutOptions.Fill,
                MinimumWidthRequest = 150,
                Maximum = FormElement.MaxValue,
                Minimum = FormElement.MinValue,
                Value = (double)FormElement.DefaultValue,
                MinimumTrackColor = ResourceHelper.Get<Color>("SliderStartColor"),
                MaximumTrackColor = ResourceHelper.Get<Color>("SliderEndColor"),
            };
            Slider = slider;
            Slider.ValueChanged += SliderOnValueChanged;
            ControlStackLayout.Children.Add(Slider);
            // Convert.ToInt32 rounds to the nearest integer with ties going to the even one, so
            // 2.5 shows as "2" and 3.5 as "4".
            Label valueText = new()
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MinimumWidthRequest = 150,
                Text = Convert.ToInt32(Slider.Value).ToString(),
                Style = ResourceHelper.Get<Style>("FieldCaptionStyle"),
                VerticalOptions = LayoutOptions.Start
            };
            SliderLabel = valueText;
            ControlStackLayout.Children.Add(SliderLabel);
            // The value shown is the answer until the slider moves.
            FormElement.Value ??= valueText.Text;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private Slider Slider { get; }

    private Label SliderLabel { get; }

    private void SliderOnValueChanged(object sender, ValueChangedEventArgs e)
    {
        try
        {
            // Snapping: with Step 5, a raw value of 12.6 gives 12.6 / 5 = 2.52, which rounds to 3,
            // so the slider is set to 15. Setting Slider.Value raises ValueChanged again, but the
            // snapped value divides evenly and maps to itself, so the second pass changes nothing.
            var slideRate = Math.Round(e.NewValue / FormElement.Step);
            Slider.Value = slideRate * FormElement.Step;
            var newValue = Convert.ToInt32(Slider.Value).ToString();
            SliderLabel.Text = newValue;
            FormElement.Value = newValue;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
