/*
 * Builds in code the visual tree for one tag in a session item: a vertical stack holding a
 * bordered label, styled from resources and bound to the tag's data. Styles and converters come
 * from a lookup that searches the elements in parentValues first, then the application resources,
 * and throws if the key is found in neither.
 */
#nullable disable
using System.Collections.Generic;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Sessions;
/// <summary>
/// View for session list
/// </summary>
public partial class SessionListPage : BaseContentPage
{
    private sealed partial class SessionItemTemplate
    {
        internal sealed partial class TagTemplate
        {
            /// <summary>
            /// Each call builds fresh elements for the caller. The bindings resolve against the
            /// element's binding context: TagColor sets the border background, TagName sets the
            /// text and TextColor sets the text color.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var tagVerticalStackLayout = new VerticalStackLayout();
                var tagBorder = new Border();
                var tagLabel = new Label();

                tagVerticalStackLayout.SetValue(VisualElement.StyleProperty, FindResource("TagVerticalStackLayout"));

                var tagBackgroundColorBinding = new Binding("TagColor", converter: (IValueConverter)FindResource("TagBackgroundColorConverter"));
                tagBorder.SetBinding(VisualElement.BackgroundColorProperty, tagBackgroundColorBinding);
                tagBorder.SetValue(VisualElement.StyleProperty, FindResource("TagBorder"));

                tagLabel.SetValue(VisualElement.StyleProperty, FindResource("TagLabel"));
                var tagLabelNameBinding = new Binding("TagName");
                tagLabel.SetBinding(Label.TextProperty, tagLabelNameBinding);
                var tagLabelColorBinding = new Binding("TextColor", converter: (IValueConverter)FindResource("TagTextColorConverter"));
                tagLabel.SetBinding(Label.TextColorProperty, tagLabelColorBinding);

                // The label sits inside the border, and the border inside the stack, so the stack
                // is the root that is returned.
                tagBorder.SetValue(Border.ContentProperty, tagLabel);
                tagVerticalStackLayout.Children.Add(tagBorder);
                return tagVerticalStackLayout;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    // The first match in parentValues order wins, so a key on an earlier element
                    // shadows the same key later in the list and in the application.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // A missing key makes the whole template load fail instead of applying a null
                // style or converter.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
