/*
 * Lets the attendee type multi-line text for a form element through an Editor added to the
 * inherited ControlStackLayout. The editor starts from the stored Value, falling back to
 * DefaultValue when Value is null, and every text change is written straight back to the element
 * by the handler below.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class LongTextControl : DataFormElementControl<MobileShortTextFormElement>
{
    public LongTextControl(MobileLongTextFormElement mobileLongTextFormElement) : base(mobileLongTextFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            var editor = new Editor
            {
                Style = ResourceHelper.Get<Style>("FieldValueEditorStyle"),
                Text = FormElement.Value ?? FormElement.DefaultValue,
                Keyboard = DataFormHelper.GetKeyboardForInternalField(FormElement),
            };
            editor.TextChanged += OnEditorTextChanged;
            ControlStackLayout.Children.Add(editor);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
        
    }
    
    private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            // Every edit overwrites Value, including with an empty string; errors are cleared only
            // for non-empty text, so emptying the editor leaves any current validation error flag
            // as it was.
            FormElement.Value = e.NewTextValue;
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                FormElement.HasValidationErrors = false;
            }
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
