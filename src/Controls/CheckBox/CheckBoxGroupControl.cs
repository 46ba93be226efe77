/*
 * Builds a vertical list of CustomCheckBox controls from a bound sequence of strings and keeps a
 * parallel List<bool> of their checked states. A string may carry a description after a "*!*"
 * separator, shown as a label under its checkbox. Each ItemsSource change rebuilds the checkboxes.
 * Each checkbox's CheckedChanged event writes its state into SelectedIndexes at the same position.
 * Setting HasOther to true appends an "Other" label and a text entry whose text stays in step with
 * OtherValue in both directions.
 */
using System.Collections.ObjectModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace EvdeTo.Controls.CheckBox {
public class CheckBoxGroupControl : VerticalStackLayout {
  /// <summary>
  /// The default list is created once, when the static field initializes. Assigning a fresh list
  /// here gives each group its own SelectedIndexes instead of one list shared by every instance.
  /// </summary>
  public CheckBoxGroupControl() {
    Items = new ObservableCollection<CustomCheckBox>();
    SelectedIndexes = new List<bool>();
  }

  public Entry OtherEntry { get; set; }

  /// <summary>
  /// Holds only the checkboxes, in source order. Children also holds description labels and the
  /// Other controls, so positions in Children do not line up with SelectedIndexes.
  /// </summary>
  private ObservableCollection<CustomCheckBox> Items { get; set; }

  public IEnumerable<string> ItemsSource {
    get => (IEnumerable<string>)GetValue(ItemsSourceProperty);
    set => SetValue(ItemsSourceProperty, value);
  }

  public List<bool> SelectedIndexes {
    get => (List<bool>)GetValue(SelectedIndexesProperty);
    set => SetValue(SelectedIndexesProperty, value);
  }

  public bool HasOther {
    get => (bool)GetValue(HasOtherProperty);
    set => SetValue(HasOtherProperty, value);
  }

  public string OtherValue {
    get => (string)GetValue(OtherValueProperty);
    set => SetValue(OtherValueProperty, value);
  }

  public Color CaptionForegroundColor {
    get => (Color)GetValue(CaptionForegroundColorProperty);
    set => SetValue(CaptionForegroundColorProperty, value);
  }

  public double FontSize {
    get => (double)GetValue(FontSizeProperty);
    set => SetValue(FontSizeProperty, value);
  }

  #region BindableProperties

  /// <summary>
  /// Rebuilding on every ItemsSource change: handlers on old checkboxes are detached, Children
  /// cleared, and Items and SelectedIndexes emptied in place, so indexes match the Ids of the new
  /// source.
  /// </summary>
  private static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
      "ItemsSource", typeof(IEnumerable<string>), typeof(CheckBoxGroupControl), null, BindingMode.OneWay, null,
      propertyChanged: (bindable, _, _) => {
      try {
        if (bindable is not CheckBoxGroupControl control) {
          return;
        }

        control.Items ??= new ObservableCollection<CustomCheckBox>();
        foreach (var item in control.Items) {
          item.CheckedChanged -= control.OnCheckedChanged;
        }

        control.Items.Clear();
        control.SelectedIndexes?.Clear();

        // Clearing Children also removes any Other label and entry added by HasOther, and nothing
        // here adds them back.
        control.Children.Clear();
        var i = 0;
        // A null ItemsSource throws here after everything has been cleared; the catch below logs
        // it, and the group is left empty.
        foreach (var itemSource in control.ItemsSource) {
          // For example, "Yes*!*Applies to all rooms" gives the caption "Yes" and the description
          // "Applies to all rooms". A string without the separator gives a one-element array, so
          // only the checkbox is added.
          var data = itemSource.Split(new[] { "*!*" }, StringSplitOptions.None);
          var val = "";
          if (data.Length != 0) {
            val = data[0];
          }

          // Id is the zero-based position in Items, which is also the position used in
          // SelectedIndexes.
          CustomCheckBox checkBox = new() {
              Id = i++,
              Caption = val,
              Style = ResourceHelper.Get<Style>("FieldValueCheckboxStyle"),
              Margin = DeviceInfo.Platform == DevicePlatform.Android
                  ? new Thickness(-4D, 5D, 0D, 10D)
                  : new Thickness(0D, 5D, 0D, 10D),
          };
          checkBox.CheckedChanged += control.OnCheckedChanged;
          control.Items.Add(checkBox);
          control.Children.Add(checkBox);

          if (data.Length > 1) {
            var description = data[1];
            var margin = new Thickness(0);
            // The negative top margin pulls the description up toward the checkbox above it; the
            // left inset differs per platform.
            if (DeviceInfo.Platform == DevicePlatform.Android) {
              margin = new Thickness(28D, -10D, 0D, 10D);
            } else if (DeviceInfo.Platform == DevicePlatform.iOS) {
              margin = new Thickness(40D, -5D, 0D, 10D);
            } else {
              margin = new Thickness(30D, -10D, 0D, 10D);
            }

            if (!string.IsNullOrEmpty(description)) {
              var detailLabel = new Microsoft.Maui.Controls.Label {
                  Text = description, Style = ResourceHelper.Get<Style>("FieldDescriptionStyle"), Margin = margin,
              };

              control.Children.Add(detailLabel);
            }
          }

          // One false entry per checkbox keeps SelectedIndexes the same length as Items, so every
          // rebuilt box starts unselected.
          control.SelectedIndexes.Add(false);

          if (DeviceInfo.Platform == DevicePlatform.iOS) {
            control.Margin = new Thickness(-10D, 0D, 0D, 0D);
          }
        }
      } catch (Exception exc) {
        exc.LogException();
      }
    }
  );

  private static readonly BindableProperty SelectedIndexesProperty = BindableProperty.Create(
      nameof(SelectedIndexes), typeof(List<bool>), typeof(CheckBoxGroupControl), new List<bool>(), BindingMode.TwoWay
  );

  private static readonly BindableProperty HasOtherProperty = BindableProperty.Create(
      nameof(HasOther), typeof(bool), typeof(CheckBoxGroupControl), false,
      BindingMode.OneWay, null,
      (bindable, _, newValue) => {
        try {
          // Only a change to true does anything. Setting HasOther back to false leaves the Other
          // controls in place, and setting it true again appends a second pair.
          if (!(bool)newValue) {
            return;
          }

          if (bindable is not CheckBoxGroupControl control) {
            return;
          }

          if (!control.HasOther) {
            return;
          }

          // These are appended after whatever Children holds at this moment. The Other controls
          // therefore sit below the checkboxes only if HasOther becomes true after ItemsSource has
          // been built.
          Microsoft.Maui.Controls.Label otherOptionLabel = new() {
              Text = Strings.Other,
              Style = ResourceHelper.Get<Style>("FieldCaptionStyle"),
              Margin = DeviceInfo.Platform == DevicePlatform.iOS
                  ? new Thickness(10D, 0D, 0D, 0D)
                  : new Thickness(0D),
          };
          control.Children.Add(otherOptionLabel);

          control.OtherEntry = new Entry {
              Text = control.OtherValue,
              Style = ResourceHelper.Get<Style>("FieldValueEntryStyle"),
              Margin = DeviceInfo.Platform == DevicePlatform.iOS
                  ? new Thickness(10, 10, 0, 0)
                  : new Thickness(0, 10, 0, 0),
          };

          control.OtherEntry.TextChanged += control.OnOtherTextChanged;

          control.Children.Add(control.OtherEntry);
        } catch (Exception exc) {
          exc.LogException();
        }
      }
  );

  private static readonly BindableProperty OtherValueProperty = BindableProperty.Create(
      nameof(OtherValue), typeof(string), typeof(CheckBoxGroupControl), string.Empty,
      BindingMode.TwoWay, null,
      (bindable, _, newValue) => {
        try {
          if (bindable is not CheckBoxGroupControl control) {
            return;
          }

          // Until HasOther has created OtherEntry, this line dereferences null; the exception is
          // logged, and the value stays stored in the property. When the entry raised the change,
          // writing back the same text raises no second TextChanged, so the two do not loop.
          control.OtherEntry.Text = (string)newValue;
        } catch (Exception exc) {
          exc.LogException();
        }
      }
  );

  private static readonly BindableProperty CaptionForegroundColorProperty = BindableProperty.Create(
      nameof(CaptionForegroundColor), typeof(Color), typeof(CheckBoxGroupControl),
      ResourceHelper.Get<Color>("FieldCaptionColor"), BindingMode.OneWay
  );

  private static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
      nameof(FontSize), typeof(double), typeof(CheckBoxGroupControl), 12D, BindingMode.OneWay
  );
  #endregion
  #region PrivateActions
  /// <summary>
  /// Writes the new state into the slot that matches the sender's position in Items. The list is
  /// changed in place, so the SelectedIndexes property raises no change, and readers must inspect
  /// the list's contents.
  /// </summary>
  private void OnCheckedChanged(object sender, EventArgs<bool> e) {
    try {
      var checkbox = sender as CustomCheckBox;
      if (checkbox == null) {
        return;
      }

      var index = Items.IndexOf(checkbox);
      if (!e.Value) {
        SelectedIndexes[index] = false;
        return;
      }

      if (e.Value) {
        SelectedIndexes[index] = true;
      }
    } catch (Exception exc) {
      exc.LogException();
    }
  }

  /// <summary>
  /// Pushes typed text into OtherValue, whose TwoWay binding carries it outward.
  /// </summary>
  private void OnOtherTextChanged(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e) {
    try {
      OtherValue = e.NewTextValue;
    } catch (Exception exc) {
      exc.LogException();
    }
  }
  #endregion
}
}
