/*
 * Builds in code the item template that shows a session tag as a styled label inside a coloured
 * border inside a vertical stack. The label binds TagName and TextColor, and the border binds
 * TagColor, through converters. Styles and converters are looked up by key, first in the page's
 * resources and then in the application's.
 */
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Sessions;

[XamlFilePath("Views\\Event\\Sessions\\SessionPage.xaml")]
public partial class SessionPage : BaseContentPage
{
    public SessionPage()
    {
        InitializeComponent();
    }

    private DataTemplate CreateTagTemplate()
    {
        // The factory runs once for each item the template creates, so every tag gets its own
        // label, border and stack, and repeats the resource lookups.
        return new DataTemplate(() =>
        {
            var tagLabel = new Label
            {
                Style = (Style)FindTagResource("TagLabel")
            };
            tagLabel.SetBinding(Label.TextProperty, new Binding("TagName"));
            // If the converter key is found nowhere, the lookup gives null and the binding runs
            // without a converter.
            tagLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor",
                converter: (IValueConverter)FindTagResource("TagTextColorConverter")));

            var tagBorder = new Border
            {
                Style = (Style)FindTagResource("TagBorder"),
                Content = tagLabel
            };
            tagBorder.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TagColor",
                converter: (IValueConverter)FindTagResource("TagBackgroundColorConverter")));

            var tagLayout = new VerticalStackLayout
            {
                Style = (Style)FindTagResource("TagVerticalStackLayout"),
                BindingContext = new SessionTagModel()
            };
            tagLayout.Children.Add(tagBorder);

            return tagLayout;
        });
    }

    private object FindTagResource(string key)
    {
        // Page resources win over application resources with the same key. A key found in neither
        // returns null, which the casts above turn into a null style or converter.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
