/*
 * Shows a single-choice form element as a RadioButtonGroupControl in the inherited
 * ControlStackLayout. Two handlers keep the element in step: checking a button copies the group's
 * SelectedValue into Value, and, when an "other" option exists, editing its entry copies the
 * group's OtherValue into OtherValue.
 */
using EvdeTo.Controls.RadioButton;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class RadioButtonControl : DataFormElementControl<MobileRadioButtonFormElement>
{
    public RadioButtonControl(MobileRadioButtonFormElement radioButtonFormElement)
        : base(radioButtonFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            // Value is set to DefaultValue every time this control is built, so whatever Value
            // held before is replaced before the group is seeded with it.
            FormElement.Value = FormElement.DefaultValue;
            RadioButtonGroupControl bindableRadioGroup = new()
            {
                ItemsSource = FormElement.Items,
                HasOther = FormElement.IncludeOtherOption,
                SelectedValue = FormElement.Value
            };
            if (FormElement.IncludeOtherOption)
            {
                bindableRadioGroup.OtherEntry.Text = FormElement.OtherValue;
                bindableRadioGroup.OtherEntry.TextChanged += (_, _) =>
                {
                    FormElement.OtherValue = bindableRadioGroup.OtherValue;
                };
            }

            bindableRadioGroup.CheckedChanged += (_, _) =>
            {
                FormElement.Value = bindableRadioGroup.SelectedValue;
            };
            ControlStackLayout.Children.Add(bindableRadioGroup);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
