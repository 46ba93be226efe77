/*
 * Shows a poll's options as a vertical stack and rebuilds one row view per PollOptionModel each
 * time ItemsSource is assigned. A plain option becomes a PollOptionGrid. An option flagged
 * IsOtherOption becomes a PollOtherOptionGrid, whose focus and text-change events are passed on
 * through OtherOptionFocusedEvent and OtherOptionTextChangedEvent. Each row has a tap recognizer
 * that carries its model, so a tap reports that model through OptionClickedEvent. Every relay
 * sends this layout as the sender, and every handler logs and swallows exceptions.
 */
using System;
using System.Collections;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Models;
using Microsoft.Maui.Controls;

namespace EvdeTo.Controls;

public class PollOptionsStackLayout : StackLayout
{
    #region DependencyProperty

    /// <summary>
    /// Any new value, including null, triggers a full rebuild of the children. Only assigning the
    /// property does this, because the code does not subscribe to changes inside the collection.
    /// Items added to an existing collection stay hidden until the source is assigned again.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
        propertyName: nameof(ItemsSource),
        returnType: typeof(IEnumerable),
        declaringType: typeof(PollOptionsStackLayout),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            var control = (PollOptionsStackLayout)bindable;
            control.PopulateItems();
        });

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    #endregion

    #region Custom Events

    #region OptionClicked

    public delegate void OptionClickedEventHandler(object sender, PollOptionModel args);

    public event OptionClickedEventHandler OptionClickedEvent;

    #endregion

    #region OtherOptionTextChanged

    public delegate void OtherOptionTextChangedEventHandler(object sender, EventArgs args);

    public event OtherOptionTextChangedEventHandler OtherOptionTextChangedEvent;

    #endregion

    #region OtherOptionFocused

    public delegate void OtherOptionFocusedEventHandler(object sender, FocusEventArgs args);

    public event OtherOptionFocusedEventHandler OtherOptionFocusedEvent;

    #endregion

    #endregion

    private void PopulateItems()
    {
        try
        {
            // Clearing comes first, so a null source leaves the stack empty instead of showing
            // stale rows.
            Children.Clear();

            if (ItemsSource == null)
                return;

            // Entries that are not PollOptionModel are skipped without notice, so a mixed list
            // renders only its poll options.
            foreach (var returned in ItemsSource)
                if (returned is PollOptionModel item)
                {
                    Grid view;
                    if (item.IsOtherOption)
                    {
                        var otherOptionGrid = new PollOtherOptionGrid(item.IsMultiSelect);
                        otherOptionGrid.OtherTextBoxFocusedEvent += OtherTextBoxFocused;
                        otherOptionGrid.OtherTextBoxOnTextChangedEvent += OtherTextBoxOnTextChangedEvent;
                        view = otherOptionGrid;
                    }
                    else
                    {
                        view = new PollOptionGrid();
                    }

                    // The model is stored on the recognizer as CommandParameter and comes back in
                    // TappedEventArgs.Parameter, which tells the tap handler which option was hit.
                    var tapGestureRecognizer = new TapGestureRecognizer { CommandParameter = returned };
                    tapGestureRecognizer.Tapped += TapGestureRecognizerOnTapped;
                    view.GestureRecognizers.Add(tapGestureRecognizer);
                    view.BindingContext = returned;
                    Children.Add(view);
                }
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void TapGestureRecognizerOnTapped(object sender, EventArgs e)
    {
        try
        {
            if (e is not TappedEventArgs eventArgs)
                return;

            var item = eventArgs.Parameter as PollOptionModel;
            OptionClickedEvent?.Invoke(this, item);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OtherTextBoxOnTextChangedEvent(object sender, EventArgs e)
    {
        try
        {
            OtherOptionTextChangedEvent?.Invoke(this, e);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    private void OtherTextBoxFocused(object sender, FocusEventArgs e)
    {
        try
        {
            OtherOptionFocusedEvent?.Invoke(this, e);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
