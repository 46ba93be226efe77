/*
 * Renders a read-only heading for a form element: a caption label, plus a description label when
 * one exists, stacked with 5-unit spacing and set as the control's Content. A null or
 * attendee-invisible element returns early and leaves Content unset, and any exception during
 * construction is logged rather than thrown.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class HeadingControl : DataFormElementControl<MobileHeadingFormElement>
{
    public HeadingControl(MobileHeadingFormElement mobileHeadingFormElement) : base(mobileHeadingFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            var layout = new VerticalStackLayout { Spacing = 5 };
            var fieldLabel = new Label { Text = FormElement.Caption, Style = ResourceHelper.Get<Style>("FieldHeaderStyle") };
            layout.Children.Add(fieldLabel);
            // A null or empty description adds no second label, so the stack then holds only the
            // caption.
            if (!string.IsNullOrEmpty(FormElement.Description))
            {
                var fieldDescLabel = new Label { Text = FormElement.Description, Style = ResourceHelper.Get<Style>("FieldDescriptionStyle") };
                layout.Children.Add(fieldDescLabel);
            }
            Content = layout;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
