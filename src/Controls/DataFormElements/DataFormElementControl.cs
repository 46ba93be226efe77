/*
 * Base view for a single data form field. It builds a vertical stack, can put a numbered caption
 * and a description at the top, and derived controls append their input below. When the element
 * reports a change to ValidationErrors, the caption is rebuilt so the error text appears beside
 * it. Any exception during setup or refresh is logged, not rethrown.
 */
using Microsoft.Maui.Controls;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using System;
using System.ComponentModel;

namespace EvdeTo.Controls.DataFormElements
{
    /// <summary>
    /// T is the element model being edited, and ElementId exposes its Id through IHasElementGuid.
    /// </summary>
    public abstract class DataFormElementControl<T> : ContentView, IHasElementGuid where T : MobileDataFormElement
    {
        protected DataFormElementControl(T formElement, bool showStandardLabels = true)
        {
            try
            {
                // Content is set before the null check, so ControlStackLayout exists for derived
                // constructors even when formElement is null.
                Content = ControlStackLayout = new() { Spacing = 5 };

                FormElement = formElement;
                if (formElement == null)
                    return;

                if (showStandardLabels)
                {
                    // The handler writes to CaptionLabel, so it is attached only when the labels
                    // are built; otherwise CaptionLabel stays null.
                    FormElement.PropertyChanged += OnDataFormElementPropertyChanged;

                    ControlStackLayout.Children.Add(CaptionLabel = new Label { FormattedText = GetFormattedCaptionString() });
                    if (!string.IsNullOrEmpty(FormElement.Description))
                    {
                        // The description label is added only when the element has non-empty
                        // description text.
                        ControlStackLayout.Children.Add(DescriptionLabel = new Label { Text = FormElement.Description, Style = ResourceHelper.Get<Style>("FieldDescriptionStyle") });
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected VerticalStackLayout ControlStackLayout { get; set; }

        protected T FormElement { get; set; }

        Label CaptionLabel { get; }

        protected Label DescriptionLabel { get; set; }

        public Guid? ElementId => FormElement?.Id;

        private void OnDataFormElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (FormElement == null)
                    return;
                // Only ValidationErrors triggers a rebuild, so later changes to Caption,
                // IsRequired or DataFieldIndex are not reflected.
                if (e.PropertyName == "ValidationErrors")
                    CaptionLabel.FormattedText = GetFormattedCaptionString();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Example: DataFieldIndex 3, Caption "Name", IsRequired true and ValidationErrors
        /// "Required" give "3. Name * Required". The asterisk and the error share the error style.
        /// If anything throws, null is returned.
        /// </summary>
        private FormattedString GetFormattedCaptionString()
        {
            try
            {
                var captionString = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = $"{FormElement.DataFieldIndex}. {FormElement.Caption}", Style = ResourceHelper.Get<Style>("FieldCaptionSpanStyle") },
                    }
                };
                if (FormElement.IsRequired)
                    captionString.Spans.Add(new Span { Text = " *", Style = ResourceHelper.Get<Style>("FieldValidationErrorSpanStyle") });
                if (!string.IsNullOrEmpty(FormElement.ValidationErrors))
                    captionString.Spans.Add(new Span { Text = $" {FormElement.ValidationErrors}", Style = ResourceHelper.Get<Style>("FieldValidationErrorSpanStyle") });
                return captionString;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
