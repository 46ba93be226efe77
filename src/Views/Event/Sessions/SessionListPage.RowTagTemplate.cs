/*
 * Builds a tag chip in code: a styled vertical stack holding a border whose background follows the
 * tag color, with a label inside bound to the tag name and text color. Styles and converters are
 * looked up by key through FindResource.
 */
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionListPage : BaseContentPage
{
    private sealed partial class SessionRowTemplate
    {
        internal sealed partial class TagTemplate
        {
            internal object LoadDataTemplate()
            {
                var tagLayout = new VerticalStackLayout();
                var tagBorder = new Border();
                var tagLabel = new Label();

                // An unknown key gives null here, so Style is set to null and the element keeps
                // its default look. A missing converter likewise leaves its binding without
                // conversion.
                tagLayout.Style = FindResource("TagVerticalStackLayout") as Style;
                // The border and label inherit this context, so their bindings below resolve
                // against a SessionTagModel until another context is assigned.
                tagLayout.BindingContext = new SessionTagModel();

                tagBorder.SetBinding(
                    VisualElement.BackgroundColorProperty,
                    new Binding(
                        nameof(SessionTagModel.TagColor),
                        converter: FindResource("TagBackgroundColorConverter") as IValueConverter));
                tagBorder.Style = FindResource("TagBorder") as Style;

                tagLabel.Style = FindResource("TagLabel") as Style;
                tagLabel.SetBinding(Label.TextProperty, new Binding(nameof(SessionTagModel.TagName)));
                tagLabel.SetBinding(
                    Label.TextColorProperty,
                    new Binding(
                        nameof(SessionTagModel.TextColor),
                        converter: FindResource("TagTextColorConverter") as IValueConverter));

                // The label goes inside the border and the border inside the layout, which is the
                // template's root view.
                tagBorder.Content = tagLabel;
                tagLayout.Children.Add(tagBorder);
                return tagLayout;
            }

            /// <summary>
            /// Returns the first match in parentValues order, so an earlier element's entry hides
            /// any later one with the same key. Entries that are not VisualElements are skipped.
            /// Application resources are checked last, and null is returned when nothing matches.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var elementValue))
                        {
                            return elementValue;
                        }
                    }
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
