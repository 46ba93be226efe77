/*
 * Builds a session row from a bold, wrapping title above a time string, both bound by path to the
 * row's BindingContext. Colours are dynamic resources, so they follow resource changes.
 */
namespace EvdeTo.Controls;

/// <summary>
/// Row of a session list: title and time; a tap runs the session's ShowSessionDetailsCommand.
/// </summary>
public class SessionListItem : ContentView
{
    public SessionListItem()
    {
        var title = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.WordWrap };
        title.SetDynamicResource(Label.TextColorProperty, "ListItemTitleColor");
        title.SetBinding(Label.TextProperty, "Title");

        var time = new Label { FontSize = 14 };
        time.SetDynamicResource(Label.TextColorProperty, "ListItemAccentColor");
        time.SetBinding(Label.TextProperty, "EventSessionTimeString");

        // The command is resolved from each row's own item, so every row runs its own session's
        // command.
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowSessionDetailsCommand");
        GestureRecognizers.Add(tap);

        Content = new VerticalStackLayout { Padding = new Thickness(0, 10), Spacing = 2, Children = { title, time } };
    }
}
