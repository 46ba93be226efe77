/*
 * Builds the row for a poll's free-text "other" option: a localized label above an Editor. The
 * Editor's IsEnabled and Text are bound to IsOtherEnabled and OtherValue on the row's binding
 * context. Its text changes are raised again as OtherTextBoxOnTextChangedEvent, with this grid as
 * the sender. The isMultiSelect flag chooses the layout: one column holding the label and the
 * editor, or two columns with a selection image bound to SelectionImageName beside them. Only the
 * single-select layout raises OtherTextBoxFocusedEvent.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Models;
using EvdeTo.LocalizedResources;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Controls;

public class PollOtherOptionGrid : Grid
{
    #region Custom Events

    #region OtherTextBoxOnTextChanged

    public delegate void OtherTextBoxOnTextChangedEventHandler(object sender, TextChangedEventArgs args);

    public event OtherTextBoxOnTextChangedEventHandler OtherTextBoxOnTextChangedEvent;

    #endregion

    #region OtherOptionFocused

    public delegate void OtherTextBoxFocusedEventHandler(object sender, FocusEventArgs args);

    public event OtherTextBoxFocusedEventHandler OtherTextBoxFocusedEvent;

    #endregion

    #endregion
    
    public PollOtherOptionGrid(bool isMultiSelect)
    {
        RowDefinitions = new RowDefinitionCollection
        {
            new RowDefinition { Height = new GridLength(30, GridUnitType.Auto) },
            new RowDefinition { Height = new GridLength(30, GridUnitType.Auto) }
        };

        Margin = new Thickness(5, 0, 0, 5);

        var otherLabel = new Label
        {
            Text = Strings.Other,
            VerticalTextAlignment = TextAlignment.Center,
            FontSize = 18,
            TextColor = ResourceHelper.Get<Color>("CellTitleColor")
        };

        var otherTextBox = new Editor
        {
            Style = ResourceHelper.Get<Style>("PollOtherValueEditorStyle")
        };
        // These binding paths resolve against the inherited BindingContext, so they take effect
        // once the owner sets it to the option model.
        otherTextBox.SetBinding(IsEnabledProperty, "IsOtherEnabled");
        otherTextBox.SetBinding(Editor.TextProperty, "OtherValue");
        otherTextBox.TextChanged += (_, e) => { OtherTextBoxOnTextChangedEvent?.Invoke(this, e); };

        if (isMultiSelect)
        {
            otherLabel.Margin = new Thickness(5, 0, 0, 0);
            this.Add(otherLabel, 0, 0);
            this.Add(otherTextBox, 0, 1);
        }
        else
        {
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            };

            var checkImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(left: 5, top: 3, right: 5, bottom: 0)
            };
            checkImage.SetBinding(Image.SourceProperty, "SelectionImageName");

            // Focus is reported only while the option is unselected, so focusing the editor of an
            // option that is already chosen raises nothing. The cast requires the BindingContext
            // to be a PollOptionModel by the time focus happens; any other type throws here.
            otherTextBox.Focused += (_, e) =>
            {
                if (((PollOptionModel)otherTextBox.BindingContext).IsSelected)
                    return;
                OtherTextBoxFocusedEvent?.Invoke(this, e);
            };

            this.Add(checkImage, 0, 0);
            this.Add(otherLabel, 1, 0);
            this.Add(otherTextBox, 1, 1);
        }
    }
}
