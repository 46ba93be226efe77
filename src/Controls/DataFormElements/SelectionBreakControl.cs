/*
 * Gives a selection-break form element an empty VerticalStackLayout as its Content, so it adds no
 * visible widgets; a null or attendee-invisible element returns before even that is set, and
 * exceptions are logged.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class SelectionBreakControl : DataFormElementControl<MobileSelectionBreakFormElement>
{
    public SelectionBreakControl(MobileSelectionBreakFormElement mobileSelectionBreakFormElement) : base(mobileSelectionBreakFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            var layout = new VerticalStackLayout();
            Content = layout;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
