/*
 * Lets the attendee enter single-line text for a form element through an Entry whose keyboard is
 * chosen from the element by DataFormHelper. The entry starts from the stored Value, or
 * DefaultValue when Value is null, is added to the inherited ControlStackLayout, and that layout
 * becomes the Content; each edit goes back to the element through OnEntryTextChanged.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Controls.DataFormElements;

public class ShortTextControl: DataFormElementControl<MobileShortTextFormElement>
{
    public ShortTextControl(MobileShortTextFormElement shortTextFormElement) : base(shortTextFormElement, true)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            Entry entry = new()
            {
                Style = ResourceHelper.Get<Style>("FieldValueEntryStyle"),
                Text = FormElement.Value ?? FormElement.DefaultValue,
                Keyboard = DataFormHelper.GetKeyboardForInternalField(FormElement),
            };
            entry.TextChanged += OnEntryTextChanged;
            ControlStackLayout.Children.Add(entry);
            Content = ControlStackLayout;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
        
    }
    
    private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            FormElement.Value = e.NewTextValue;
            // Validation errors clear only once the text is non-empty; deleting all text stores an
            // empty string but keeps the current error flag.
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
