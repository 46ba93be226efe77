using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Helpers;

/// <summary>
/// Checks the answers of a survey or feedback form and picks the keyboard of a text field.
/// </summary>
public static class DataFormHelper
{
    /// <summary>
    /// Marks every required field the attendee sees and left unanswered with the required-field
    /// error and clears the error of the others. Returns false, with the first failing field's id,
    /// when any field failed.
    /// </summary>
    public static bool ValidateDataFormResponses(IEnumerable<MobileFormElements>? form, out Guid? failedElementGuid)
    {
        failedElementGuid = null;
        try
        {
            foreach (var element in form ?? [])
            {
                (MobileDataFormElement? field, bool answered) = element.ElementType switch
                {
                    MobileFormElementType.ShortText => (element.MobileShortTextFormElement, HasText(element.MobileShortTextFormElement?.Value)),
                    MobileFormElementType.LongText => (element.MobileLongTextFormElement, HasText(element.MobileLongTextFormElement?.Value)),
                    MobileFormElementType.Date => (element.MobileDateFormElement, HasText(element.MobileDateFormElement?.Value)),
                    MobileFormElementType.DateTime => ((MobileDataFormElement?)element.MobileDateTimeFormElement, HasText(element.MobileDateTimeFormElement?.Value) && HasText(element.MobileDateTimeFormElement?.Hour)),
                    MobileFormElementType.DropDownList => (element.MobileDropDownListFormElement, HasText(element.MobileDropDownListFormElement?.Value)),
                    MobileFormElementType.SingleCheckbox => (element.MobileSingleCheckboxFormElement, element.MobileSingleCheckboxFormElement?.Value == "Yes"),
                    MobileFormElementType.MultiSelectCheckboxes => (element.MobileMultiSelectCheckboxFormElement, element.MobileMultiSelectCheckboxFormElement?.IsSelected.Contains(true) == true || HasText(element.MobileMultiSelectCheckboxFormElement?.OtherValue)),
                    MobileFormElementType.RadioButtons => (element.MobileRadioButtonFormElement, HasText(element.MobileRadioButtonFormElement?.Value) || HasText(element.MobileRadioButtonFormElement?.OtherValue)),
                    MobileFormElementType.RateSlider => (element.MobileSliderFormElement, HasText(element.MobileSliderFormElement?.Value)),
                    _ => (null, true)
                };

                if (field == null)
                {
                    continue;
                }

                var failed = field.IsRequired && !field.InvisibleToAttendee && !answered;
                field.ValidationErrors = failed ? Strings.RequiredField : null;
                field.HasValidationErrors = failed;
                if (failed)
                {
                    failedElementGuid ??= field.Id;
                }
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }

        return failedElementGuid == null;
    }

    /// <summary>
    /// A text field that asks for an email address, phone number or web address (as its caption
    /// says) gets the matching keyboard; any other gets the default one.
    /// </summary>
    public static Keyboard GetKeyboardForInternalField(MobileShortTextFormElement? formElement)
    {
        var caption = formElement?.Caption ?? string.Empty;
        return caption.Contains("mail", StringComparison.OrdinalIgnoreCase) ? Keyboard.Email
            : caption.Contains("phone", StringComparison.OrdinalIgnoreCase) ? Keyboard.Telephone
            : caption.Contains("web", StringComparison.OrdinalIgnoreCase) ? Keyboard.Url
            : Keyboard.Default;
    }

    private static bool HasText(string? text) => !string.IsNullOrWhiteSpace(text);
}
