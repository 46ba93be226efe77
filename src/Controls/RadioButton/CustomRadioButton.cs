/*
 * A bindable view that holds a checked flag, a caption and the caption's colour, font size and
 * font family. Each property reads and writes its value through the BindableProperty store.
 * Setting Checked stores the new value first and then calls CheckedChanged with it.
 */
using EvdeTo.Helpers;

namespace EvdeTo.Controls.RadioButton
{
    public class CustomRadioButton : View
    {
        public int Id { get; set; }

        /// <summary>
        /// The default colour is looked up in the resources once, when the static fields are
        /// initialised, so later changes to that resource do not change this default.
        /// </summary>
        public static readonly BindableProperty CaptionForegroundColorProperty = BindableProperty.Create(
            nameof(CaptionForegroundColor),
            typeof(Color),
            typeof(CustomRadioButton),
            ResourceHelper.Get<Color>("TextColor"));

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize),
            typeof(double),
            typeof(CustomRadioButton),
            18d);

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            nameof(FontFamily),
            typeof(string),
            typeof(CustomRadioButton),
            string.Empty);

        private static readonly BindableProperty CheckedProperty = BindableProperty.Create(
            nameof(Checked),
            typeof(bool),
            typeof(CustomRadioButton));

        private static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            nameof(Caption),
            typeof(string),
            typeof(CustomRadioButton));

        /// <summary>
        /// This is a public delegate field, not an event, so any code holding the control can
        /// replace it or invoke it directly.
        /// </summary>
        public EventHandler<EventArgs<bool>> CheckedChanged;

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set
            {
                // The value is stored before the handler runs, so a handler that reads Checked
                // sees the new value. The handler runs on every assignment, including one that
                // sets the same value again.
                SetValue(CheckedProperty, value);
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public Color CaptionForegroundColor
        {
            get => (Color)GetValue(CaptionForegroundColorProperty);
            set => SetValue(CaptionForegroundColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
    }
}
