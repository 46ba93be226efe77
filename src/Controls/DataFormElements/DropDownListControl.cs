/*
 * Drop-down field that fills a Picker with the element's Items below the base labels and keeps the
 * element's Value equal to the chosen item's text. A hidden or null element gets no picker.
 */
using Microsoft.Maui.Controls;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Common.FormElements;
using EvdeTo.Helpers.Extensions;
using System;
using Microsoft.Maui.Devices;

namespace EvdeTo.Controls.DataFormElements
{
    public class DropDownListControl : DataFormElementControl<MobileDropDownListFormElement>
    {
        public DropDownListControl(MobileDropDownListFormElement downListFormElement)
        : base(downListFormElement)
        {
            try
            {
                if (FormElement == null || FormElement.InvisibleToAttendee)
                    return;

                // On WinUI the picker gets an empty title; on other platforms it shows the
                // localized Select prompt.
                var picker = new Picker
                {
                    Title = DeviceInfo.Platform == DevicePlatform.WinUI ? string.Empty : LocalizedResources.Strings.Select, 
                    Style = ResourceHelper.Get<Style>("FieldValuePickerStyle")
                };
                foreach (var item in FormElement.Items)
                    picker.Items.Add(item);
                // A stored value, or else the default, is preselected only when it exactly matches an
                // item; otherwise nothing is selected and Value is left as it was.
                var defaultIndex = FormElement.Items.FindIndex(a => a == FormElement.Value);
                // FindIndex compares exact strings, so a value that differs only by case or
                // spacing matches nothing.
                if (defaultIndex < 0)
                    defaultIndex = FormElement.Items.FindIndex(a => a == FormElement.DefaultValue);
                if (defaultIndex > -1)
                {
                    picker.SelectedIndex = defaultIndex;
                    // Writing Value here keeps the model in step with the preselected item.
                    FormElement.Value = FormElement.Items[defaultIndex];
                }
                // The handler maps the picker index back into FormElement.Items, which works
                // because the picker items were added from that list in the same order.
                picker.SelectedIndexChanged += (sender, _) => {
                    if (sender is Picker p)
                        FormElement.Value = FormElement.Items[p.SelectedIndex];
                };
                ControlStackLayout.Children.Add(picker);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
