/*
 * Defines a checkbox view whose Checked state is stored in a bindable property and announced
 * through the CheckedChanged event. Setting DefaultValue copies its value into Checked. The
 * remaining properties hold caption text and font settings.
 */
using System.Diagnostics.CodeAnalysis;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Controls.CheckBox {
    public class CustomCheckBox : View {
        #region BindableProperties

        public static readonly BindableProperty CaptionForegroundColorProperty = BindableProperty.Create(
            nameof(CaptionForegroundColor), typeof(Color), typeof(CustomCheckBox),
            ResourceHelper.Get<Color>("TextColor"), BindingMode.OneWay
        );

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(CustomCheckBox), 18D, BindingMode.OneWay
        );

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            nameof(FontFamily), typeof(string), typeof(CustomCheckBox), string.Empty, BindingMode.OneWay
        );

        /// <summary>
        /// The callback assigns Checked through the CLR setter, but by then the stored value
        /// already equals newValue, so the setter returns early. A change made through a binding or
        /// SetValue therefore does not raise CheckedChanged.
        /// </summary>
        private static readonly BindableProperty CheckedProperty = BindableProperty.Create(
            nameof(Checked), typeof(bool), typeof(CustomCheckBox), false,
            BindingMode.TwoWay, null,
            (bindable, _, newValue) => {
                try {
                    if (bindable is not CustomCheckBox control) {
                        return;
                    }

                    control.Checked = (bool)newValue;
                } catch (Exception exc) {
                    exc.LogException();
                }
            }
        );

        /// <summary>
        /// This goes through the Checked setter, so a differing value does raise CheckedChanged.
        /// For example, setting DefaultValue to true on an unchecked box makes Checked true and
        /// fires the event with true; setting it back to false unchecks the box.
        /// </summary>
        private static readonly BindableProperty DefaultValueProperty = BindableProperty.Create(
            nameof(DefaultValue), typeof(bool), typeof(CustomCheckBox), false,
            BindingMode.TwoWay, null,
            (bindable, _, newValue) => {
                try {
                    if (bindable is not CustomCheckBox control) {
                        return;
                    }

                    control.Checked = (bool)newValue;
                } catch (Exception exc) {
                    exc.LogException();
                }
            }
        );

        private static readonly BindableProperty CaptionProperty = BindableProperty.Create(
            nameof(Caption), typeof(string), typeof(CustomCheckBox), string.Empty, BindingMode.TwoWay
        );

        #endregion

        #region Events

        /// <summary>
        /// Raised only from the Checked setter, after the new value is stored, with the new state
        /// as the event value.
        /// </summary>
        public event EventHandler<EventArgs<bool>> CheckedChanged;

        #endregion

        /// <summary>
        /// This is a plain property, not a bindable one; CheckBoxGroupControl sets it to the box's
        /// zero-based position.
        /// </summary>
        public int Id { get; set; }

        public bool Checked {
            get => (bool)GetValue(CheckedProperty);
            set {
                // Equal values return before SetValue, so each real change made through this
                // setter fires the event exactly once.
                if (Checked == value) {
                    return;
                }

                SetValue(CheckedProperty, value);
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public bool DefaultValue {
            get => (bool)GetValue(DefaultValueProperty);
            set => SetValue(DefaultValueProperty, value);
        }

        public string Caption {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public Color CaptionForegroundColor {
            get => (Color)GetValue(CaptionForegroundColorProperty);
            set => SetValue(CaptionForegroundColorProperty, value);
        }

        public double FontSize {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string FontFamily {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
    }
}
