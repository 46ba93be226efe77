/*
 * Shows a multi-select form element as a CheckBoxGroupControl in the inherited ControlStackLayout,
 * seeded with the element's items and its selected indexes. When the element includes an "other"
 * option, the free-text entry is filled from OtherValue, and each edit to it copies the group's
 * OtherValue back onto the element.
 */
using EvdeTo.Controls.CheckBox;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class MultiSelectCheckBoxControl : DataFormElementControl<MobileMultiSelectCheckboxFormElement>
{
    public MultiSelectCheckBoxControl(MobileMultiSelectCheckboxFormElement multiSelectFormElement)
        : base(multiSelectFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            CheckBoxGroupControl checkBoxGroupControlGroup = new()
            {
                ItemsSource = FormElement.Items,
                HasOther = FormElement.IncludeOtherOption,
                SelectedIndexes = FormElement.IsSelected
            };
            if (FormElement.IncludeOtherOption)
            {
                checkBoxGroupControlGroup.OtherEntry.Text = FormElement.OtherValue;
                // Both the entry's text and the group's OtherValue are seeded, so the group starts
                // out agreeing with what the entry displays.
                checkBoxGroupControlGroup.OtherValue = FormElement.OtherValue;
                checkBoxGroupControlGroup.OtherEntry.TextChanged += (_, _) =>
                {
                    FormElement.OtherValue = checkBoxGroupControlGroup.OtherValue;
                };
            }

            ControlStackLayout.Children.Add(checkBoxGroupControlGroup);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
