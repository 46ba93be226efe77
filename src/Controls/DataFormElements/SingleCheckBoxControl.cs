/*
 * Shows a yes/no form element as a row holding a numbered index label and a CustomCheckBox that
 * carries the caption, followed by an optional description and a validation error label. Unlike
 * the other element controls here it builds its own ControlStackLayout and sets it as Content. The
 * checkbox state is stored on the element as the strings "Yes" and "No", and a PropertyChanged
 * subscription on the element keeps the error label in step with ValidationErrors.
 */
using EvdeTo.Controls.CheckBox;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using EventArgs = EvdeTo.Helpers.EventArgs<bool>;

namespace EvdeTo.Controls.DataFormElements;

public class SingleCheckBoxControl : DataFormElementControl<MobileSingleCheckboxFormElement>
{
    public SingleCheckBoxControl(MobileSingleCheckboxFormElement singleCheckBoxFormElement)
        : base(singleCheckBoxFormElement, false)
    {
        try
        {
            if (FormElement == null || FormElement.InvisibleToAttendee)
            {
                return;
            }

            // Subscribing to the element lets validation that runs elsewhere still update this
            // control's error label.
            FormElement.PropertyChanged += OnDataFormElementPropertyChanged;
            ControlStackLayout = new VerticalStackLayout { Spacing = 5 };
            // One star column and one auto column: the index label takes the remaining width and
            // the checkbox sizes to its content on the right.
            Grid controlGrid = new()
            {
                ColumnSpacing = 5,
                RowDefinitions = new RowDefinitionCollection
                {
                    new() {  Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new()
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new()
                    {
                        Width = new GridLength(1, GridUnitType.Auto),
                    },
                },
            };

            // Only the index is shown here, so index 3 gives "3. "; the caption text itself is
            // drawn by the checkbox.
            Label captionLabel = new()
            {
                Text = FormElement.DataFieldIndex + ". ",
                Style = ResourceHelper.Get<Style>("FieldCaptionStyle"),
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(captionLabel, 0);
            Grid.SetColumn(captionLabel, 0);
            controlGrid.Children.Add(captionLabel);
            // Checked is true only for the exact string "Yes" taken from Value, or from
            // DefaultValue when Value is null; "yes", "No" or any other text starts unchecked.
            CustomCheckBox customCheckBox = new()
            {
                Caption = FormElement.Caption,
                Style = ResourceHelper.Get<Style>("FieldValueCheckboxStyle"),
                Checked = (FormElement.Value ?? FormElement.DefaultValue) == "Yes",
            };
            customCheckBox.CheckedChanged += OnCheckedChanged;
        
            if(DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Fonts are a little small inside the checkBox, so a negative left margin helps show them better
                customCheckBox.Margin = new Thickness(-10, 0, 0, 0);
            }
        
            Grid.SetColumn(customCheckBox, 1);
            Grid.SetRow(customCheckBox, 0);
            controlGrid.Children.Add(customCheckBox);
            ControlStackLayout.Children.Add(controlGrid);
            if (!string.IsNullOrEmpty(FormElement.Description))
            {
                var fieldDescLabel = new Label { Text = FormElement.Description, Style = ResourceHelper.Get<Style>("FieldDescriptionStyle") };
                ControlStackLayout.Children.Add(fieldDescLabel);
            }
            // The error label starts visible only if the field already has errors; later changes
            // update its text and visibility.
            var errorLabel = new Label { Text = FormElement.ValidationErrors, Style = ResourceHelper.Get<Style>("FieldValidationErrorLabelStyle"), IsVisible = FormElement.HasValidationErrors };
            ErrorLabel = errorLabel;
            ControlStackLayout.Children.Add(ErrorLabel);
            Content = ControlStackLayout;
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    /// <summary>
    /// Assigned only in the constructor, so it stays null when the constructor returns early for a
    /// null or invisible element.
    /// </summary>
    private Label ErrorLabel { get; }

    /// <summary>
    /// Maps the checkbox's boolean onto the element's string answer: false stores "No" and true
    /// stores "Yes". Events whose sender is not a CustomCheckBox are ignored.
    /// </summary>
    private void OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is not CustomCheckBox)
            {
                return;
            }

            if (!e.Value)
            {
                FormElement.Value = "No";
                return;
            }

            if (e.Value)
            {
                FormElement.Value = "Yes";
            }
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }    
    
    private void OnDataFormElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        try
        {
            if (FormElement == null)
            {
                return;
            }
            // Only a ValidationErrors change refreshes the label; its visibility is read from
            // HasValidationErrors at that moment, so a change to HasValidationErrors alone neither
            // shows nor hides it.
            if (e.PropertyName == nameof(FormElement.ValidationErrors))
            {
                ErrorLabel.Text = FormElement.ValidationErrors;
                ErrorLabel.IsVisible = FormElement.HasValidationErrors;
            }
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
