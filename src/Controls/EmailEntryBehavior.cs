/*
 * Keeps a read-only bindable IsValid in step with whether an Entry's text passes
 * StringHelper.IsEmailAddressValid; attaching checks the current text and subscribes to
 * TextChanged, and detaching unsubscribes.
 */
using EvdeTo.Helpers;

namespace EvdeTo.Controls;

/// <summary>
/// Keeps IsValid true while the entry holds a valid email address, so a send button can bind to
/// it.
/// </summary>
public class EmailEntryBehavior : Behavior<Entry>
{
    /// <summary>
    /// Read-only key: only this behavior sets IsValid, while bindings read it through
    /// IsValidProperty.
    /// </summary>
    private static readonly BindablePropertyKey IsValidPropertyKey =
        BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EmailEntryBehavior), false);

    public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        private set => SetValue(IsValidPropertyKey, value);
    }

    protected override void OnAttachedTo(Entry bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.TextChanged += OnTextChanged;
        // Text present before attaching raises no TextChanged, so it is checked here.
        IsValid = StringHelper.IsEmailAddressValid(bindable.Text);
    }

    protected override void OnDetachingFrom(Entry bindable)
    {
        bindable.TextChanged -= OnTextChanged;
        base.OnDetachingFrom(bindable);
    }

    private void OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        IsValid = StringHelper.IsEmailAddressValid(e.NewTextValue);
    }
}
