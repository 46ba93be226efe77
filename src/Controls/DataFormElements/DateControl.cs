/*
 * Date field that adds a DatePicker below the base labels. The picker is seeded from the stored
 * value, then the default, then today. The element's Value is kept as the picked date in invariant
 * short-date form. A hidden or null element gets no picker.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Controls.DataFormElements
{
    public class DateControl : DataFormElementControl<MobileDateFormElement>
    {
        public DateControl(MobileDateFormElement mobileDateFormElement)
        : base(mobileDateFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                    return;

                // Now is formatted and the text is parsed with the invariant culture, so the round
                // trip does not depend on device culture. A value that fails to parse throws here,
                // is logged, and no picker is added.
                var calendarPicker = new DatePicker { Date = DateTime.Parse(FormElement.Value ?? FormElement.DefaultValue ?? DateTime.Now.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), TextColor = ResourceHelper.Get<Color>("FieldValueColor"), VerticalOptions = LayoutOptions.Start };
                // Value is rewritten at once, so a stored value that carried a time part becomes a
                // date-only MM/dd/yyyy string even if the user never touches the picker.
                FormElement.Value = calendarPicker.Date?.ToString("d", CultureInfo.InvariantCulture);
                calendarPicker.DateSelected += (_, e) =>
                {
                    FormElement.Value = e.NewDate?.ToString("d", CultureInfo.InvariantCulture);
                };
                ControlStackLayout.Children.Add(calendarPicker);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
