/*
 * Date-and-time field that places a DatePicker and a TimePicker side by side under the base
 * labels. The date is kept in Value as an invariant short date. The time is kept as three 12-hour
 * strings, Hour, Minute and Meridiem, which are converted to a 24-hour TimeSpan for the picker and
 * back again on each time change. Missing time parts fall back to the element's defaults. This
 * constructor has no try/catch of its own.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Controls.DataFormElements
{
    public class DateTimeControl : DataFormElementControl<MobileDateTimeFormElement>
    {
        private const int HoursPerMeridiem = 12;

        public DateTimeControl(MobileDateTimeFormElement mobileDateTimeFormElement)
        : base(mobileDateTimeFormElement)
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
                return;

            var calendarPicker = new DatePicker
            {
                Date = DateTime.Parse(FormElement.Value ?? FormElement.DefaultValue ?? DateTime.Now.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture),
                TextColor = ResourceHelper.Get<Color>("FieldValueColor"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            // Value is normalized to the invariant MM/dd/yyyy form right away, just as DateControl
            // does.
            FormElement.Value = calendarPicker.Date?.ToString("d", CultureInfo.InvariantCulture);

            // Defaults fill only null parts; an empty string is kept as it is.
            if (mobileDateTimeFormElement.Hour == null)
                mobileDateTimeFormElement.Hour = FormElement.DefaultHour;
            if (mobileDateTimeFormElement.Minute == null)
                mobileDateTimeFormElement.Minute = FormElement.DefaultMinute;
            if (mobileDateTimeFormElement.Meridiem == null)
                mobileDateTimeFormElement.Meridiem = FormElement.DefaultMeridiem;

            var selectedHour = 0;
            var selectedMinute = 0;
            // Converts 12-hour to 24-hour: "12" AM gives 0, "12" PM gives 12, and "3" PM gives 15.
            // An hour that cannot be parsed leaves 0 before the meridiem is applied.
            if (mobileDateTimeFormElement.Hour != null)
            {
                int.TryParse(mobileDateTimeFormElement.Hour, out selectedHour);
                selectedHour %= HoursPerMeridiem;  //The AM/PM is removed, but is shown as part of the time format
                if (mobileDateTimeFormElement.Meridiem == "PM")
                    selectedHour += HoursPerMeridiem;
            }
            // FormElement and mobileDateTimeFormElement are the same object, so this reads the
            // Minute that may have just been defaulted. A minute that cannot be parsed gives 0.
            if (FormElement.Minute != null)
                int.TryParse(FormElement.Minute, out selectedMinute);
            
            var timePicker = new TimePicker
            {
                Time = new TimeSpan(hours: selectedHour, minutes: selectedMinute, seconds: 0),
                TextColor = ResourceHelper.Get<Color>("FieldValueColor"),
                VerticalOptions = LayoutOptions.Start
            };
            
            calendarPicker.DateSelected += (_, e) =>
                  {
                      FormElement.Value = e.NewDate?.ToString("d", CultureInfo.InvariantCulture);
                  };
            // The filter on Time keeps unrelated picker property changes from overwriting the
            // stored time.
            timePicker.PropertyChanged += (_, e) =>
                  {
                      if (e.PropertyName != TimePicker.TimeProperty.PropertyName)
                          return;
                      // Converts 24-hour back to 12-hour: 0 becomes 12 AM, 12 becomes 12 PM, and
                      // 15 becomes 3 PM.
                      var meridiem = "AM";
                      selectedHour = timePicker.Time?.Hours ?? 0;
                      if (selectedHour >= HoursPerMeridiem)
                      {
                          selectedHour -= HoursPerMeridiem;
                          meridiem = "PM";
                      }
                      if (selectedHour == 0)
                          selectedHour = HoursPerMeridiem;
                      FormElement.Hour = selectedHour.ToString();
                      // Minute is stored as a multiple of five. For example, 37 minutes gives 37/5
                      // = 7, which is clamped to 1..12 and multiplied by 5 to give "35".
                      FormElement.Minute = (Math.Min(Math.Max((timePicker.Time?.Minutes ?? 0) / 5, 1), HoursPerMeridiem) * 5).ToString();
                      FormElement.Meridiem = meridiem;
                  };

            // The horizontal row keeps the two pickers on one line inside the vertical field
            // stack.
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            stackLayout.Children.Add(calendarPicker);
            stackLayout.Children.Add(timePicker);
            ControlStackLayout.Children.Add(stackLayout);
        }
    }
}
