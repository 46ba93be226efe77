/*
 * Radio button group driven by bindable properties. Setting ItemsSource rebuilds one
 * CustomRadioButton per option, and HasOther adds an extra Other button with a free-text Entry.
 * Checking a button unchecks the rest and updates SelectedIndex and SelectedValue. Each button's
 * Id is its position in ItemsSource, so the Other button's Id equals the option count. Setting
 * SelectedValue finds the caption and sets SelectedIndex, and that checks the button, which raises
 * CheckedChanged. HasOther must be set after ItemsSource, because rebuilding from ItemsSource
 * clears all children, including the Other button and its Entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Controls.RadioButton
{
    /// <summary>
    /// A control based on CustomRadioButton, this controllist is a group of multiple radiobuttons.
    /// </summary>
    public class RadioButtonGroupControl : StackLayout
    {
        readonly static BindableProperty CaptionForegroundColorProperty =
            BindableProperty.Create(nameof(CaptionForegroundColor), typeof(Color), typeof(RadioButtonGroupControl),
                ResourceHelper.Get<Color>("TextColor"), BindingMode.OneWay);

        readonly static BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RadioButtonGroupControl), 12.0, BindingMode.OneWay);

        readonly static BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<string>), typeof(RadioButtonGroupControl), null, BindingMode.OneWay, null,
               (bindable, _, _) =>
               {
                   try
                   {
                       if (bindable is not RadioButtonGroupControl control) return;
                       control.Items ??= new();
                       // Old buttons are detached first, so removed buttons can no longer change
                       // the selection.
                       foreach (CustomRadioButton button in control.Items)
                           button.CheckedChanged -= control.OnCheckedChanged;
                       control.Items.Clear();
                       // Clearing Children also removes the subtext labels and any Other button
                       // and Entry added earlier.
                       control.Children.Clear();
                       // Ids run from 0 in option order. SelectedIndex lookups and the Other
                       // button's Id both depend on this numbering.
                       var id = 0;
                       // If ItemsSource is null, iterating it throws; the exception is logged and
                       // the group stays empty.
                       foreach (var option in control.ItemsSource)
                       {
                           string[] optionParts = option.Split(["*!*"], StringSplitOptions.None);
                           string sOption = "";
                           if (optionParts.Length > 0) sOption = optionParts[0];
                           var button = new CustomRadioButton { Id = id++, Caption = sOption, Style = ResourceHelper.Get<Style>("FieldValueRadioButtonStyle"), Margin = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(-4, 5, 0, 10) : new Thickness(0, 5, 0, 10) };
                           button.CheckedChanged += control.OnCheckedChanged; 
                           control.Items.Add(button);
                           control.Children.Add(button);
                           if (optionParts.Length > 1)
                           {
                               string sSubtext = optionParts[1];
                               // A subtext that is only whitespace gets no label.
                               if (!string.IsNullOrWhiteSpace(sSubtext))
                               {
                                   Thickness labelMargin;
                                   if (DeviceInfo.Platform == DevicePlatform.Android)
                                       labelMargin = new Thickness(28, -10, 0, 10);
                                   else if (DeviceInfo.Platform == DevicePlatform.iOS)
                                       labelMargin = new Thickness(40, -5, 0, 10);
                                   else
                                       labelMargin = new Thickness(30, -10, 0, 10);
                                   var label = new Label { Text = sSubtext, Style = ResourceHelper.Get<Style>("FieldDescriptionStyle"), Margin = labelMargin };
                                   control.Children.Add(label);
                               }
                           }
                           // On iOS the whole group is shifted left. This is set once per option,
                           // always to the same value.
                           if (DeviceInfo.Platform == DevicePlatform.iOS) control.Margin = new Thickness(-10, 0, 0, 0);
                       }
                   }
                   catch (Exception ex)
                   {
                       ex.LogException();
                   }
               });

        readonly static BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadioButtonGroupControl), -1, BindingMode.TwoWay, null,
               (bindable, _, newValue) =>
               {
                   try
                   {
                       // An index of -1 is ignored, so clearing SelectedIndex leaves the current
                       // check marks unchanged.
                       if ((int)newValue == -1) return;
                       if (bindable is not RadioButtonGroupControl bindableRadioGroup) return;
                       // Checking the matching button runs OnCheckedChanged, which unchecks the
                       // others and updates SelectedValue.
                       foreach (var button in bindableRadioGroup.Items.Where(button => button.Id == bindableRadioGroup.SelectedIndex)) button.Checked = true;
                   }
                   catch (Exception ex)
                   {
                       ex.LogException();
                   }
               });

        readonly static BindableProperty HasOtherProperty =
            BindableProperty.Create(nameof(HasOther), typeof(bool), typeof(RadioButtonGroupControl), false, BindingMode.OneWay, null,
               (bindableObject, _, newValue) =>
               {
                   try
                   {
                       // Only a change to true does anything; turning HasOther off does not remove
                       // the Other button.
                       if (!(bool)newValue) return;
                       if (bindableObject is not RadioButtonGroupControl bindableRadioGroup) return;
                       if (!bindableRadioGroup.HasOther) return;
                       // The Other button's Id is the option count when ItemsSource is an
                       // ICollection<string>, otherwise 0. For example, three options give it Id
                       // 3.
                       var numberOfOptions = (bindableRadioGroup.ItemsSource as ICollection<string>)?.Count;
                       var radioButton = new CustomRadioButton
                       {
                           Id = numberOfOptions ?? 0,
                           Caption = EvdeTo.LocalizedResources.Strings.Other,
                           Style = ResourceHelper.Get<Style>("FieldValueRadioButtonStyle")
                       };
                       radioButton.CheckedChanged += bindableRadioGroup.OnCheckedChanged;
                       bindableRadioGroup.Items.Add(radioButton);
                       bindableRadioGroup.Children.Add(radioButton);

                       // The Entry is seeded from OtherValue, so text set before this point still
                       // appears.
                       var entry = new Entry { Text = bindableRadioGroup.OtherValue, Style = ResourceHelper.Get<Style>("FieldValueEntryStyle"), Margin = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(10, 10, 0, 0) : new Thickness(0, 10, 0, 0) };
                       bindableRadioGroup.OtherEntry = entry;
                       entry.TextChanged += bindableRadioGroup.OnOtherTextChanged;
                       bindableRadioGroup.Children.Add(entry);
                   }
                   catch (Exception ex)
                   {
                       ex.LogException();
                   }
               });

        readonly static BindableProperty OtherValueProperty =
            BindableProperty.Create(nameof(OtherValue), typeof(string), typeof(RadioButtonGroupControl), string.Empty, BindingMode.TwoWay, null,
               (bindable, _, newValue) =>
               {
                   try
                   {
                       if (bindable is not RadioButtonGroupControl bindableRadioGroup) return;
                       // If the Entry does not exist yet, the null dereference is caught and
                       // logged. The value still shows later, because the Entry is seeded from
                       // OtherValue when it is created.
                       bindableRadioGroup.OtherEntry.Text = (string)newValue;
                   }
                   catch (Exception ex)
                   {
                       ex.LogException();
                   }
               });

        readonly static BindableProperty SelectedValueProperty =
            BindableProperty.Create(nameof(SelectedValue), typeof(string), typeof(RadioButtonGroupControl), string.Empty, BindingMode.TwoWay, null,
               (bindable, _, newValue) =>
               {
                   try
                   {
                       if (bindable is not RadioButtonGroupControl bindableRadioButtonGroup) return;
                       // Captions are matched after trimming, so " Yes " selects "Yes". If several
                       // captions match, the last one wins. No match, or a null value, leaves
                       // SelectedIndex unchanged.
                       foreach (CustomRadioButton button in bindableRadioButtonGroup.Items)
                           if (((string)newValue)?.Trim() == button.Caption.Trim()) bindableRadioButtonGroup.SelectedIndex = button.Id;
                   }
                   catch (Exception ex)
                   {
                       ex.LogException();
                   }
               });

        /// <summary>
        /// OtherEntry stays null until HasOther is set to true.
        /// </summary>
        public Entry OtherEntry { get; set; }

        /// <summary>
        /// Items holds only the radio buttons, in Id order; the subtext labels and the Entry live
        /// only in Children.
        /// </summary>
        ObservableCollection<CustomRadioButton> Items { get; set; } = new();

        public IEnumerable<string> ItemsSource
        {
            get => (IEnumerable<string>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        // The Index property to access Radiobuttons to set initial value
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool HasOther
        {
            get => (bool)GetValue(HasOtherProperty);
            set => SetValue(HasOtherProperty, value);
        }

        public string OtherValue
        {
            get => (string)GetValue(OtherValueProperty);
            set => SetValue(OtherValueProperty, value);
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

        /// <summary>
        /// Raised with the Id of the button that became checked.
        /// </summary>
        public event EventHandler<int> CheckedChanged;

        public string SelectedValue
        {
            get => (string)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        public RadioButtonGroupControl()
        {
        }

        private void OnCheckedChanged(object sender, EventArgs<bool> e)
        {
            try
            {
                // Uncheck events are ignored, including the ones this loop causes by unchecking
                // the other buttons, so the handler does not recurse.
                if (!e.Value) return;
                if (sender is not CustomRadioButton checkedButton) return;
                var numberOfOptions = (ItemsSource as ICollection<string>)?.Count ?? 0;
                foreach (CustomRadioButton button in Items)
                {
                    // Buttons are matched by Id rather than by reference.
                    if (!checkedButton.Id.Equals(button.Id))
                    {
                        button.Checked = false;
                        continue;
                    }

                    SelectedIndex = checkedButton.Id;
                    // When Other is chosen its Entry is enabled and its text becomes
                    // SelectedValue. Choosing any other button disables the Entry and uses that
                    // button's caption.
                    if (HasOther && checkedButton.Id == numberOfOptions)
                    {
                        OtherEntry.IsEnabled = true;
                        SelectedValue = OtherEntry.Text;
                    }
                    else
                    {
                        if (HasOther) OtherEntry.IsEnabled = false;
                        SelectedValue = checkedButton.Caption;
                    }

                    CheckedChanged?.Invoke(sender, button.Id);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnOtherTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is not Entry) return;
                var numberOfOptions = (ItemsSource as ICollection<string>)?.Count ?? 0;
                // SelectedValue follows the typed text only while Other is the selected button.
                // OtherValue is always updated, so the typed text is kept for the binding either
                // way.
                if (SelectedIndex == numberOfOptions) SelectedValue = e.NewTextValue;
                OtherValue = e.NewTextValue;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
