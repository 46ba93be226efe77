/*
 * Builds each session-list group header in code as a Border wrapping a Label bound to the group's
 * Key. Both styles are looked up in root's resources first, then in the application's.
 */
namespace EvdeTo.Views.Event.Sessions;

using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

public partial class SessionListPage : BaseContentPage
{
    private sealed partial class DayHeaderTemplate
    {
        /// <summary>
        /// Each call creates a new Border and Label, so no two headers share a visual tree.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var border2 = new Border();
            var label2 = new Label();
            border2.SetValue(VisualElement.StyleProperty, FindStaticResource("CollectionViewGroupHeaderBorder"));
            label2.SetValue(VisualElement.StyleProperty, FindStaticResource("CollectionViewGroupHeaderLabel"));
            label2.SetBinding(Label.TextProperty, new Binding(nameof(SessionListItemViewModelGroup.Key)));
            border2.SetValue(Border.ContentProperty, label2);
            return border2;
        }

        private object FindStaticResource(string key)
        {
            // Only applies when root is a VisualElement, and a matching key there takes precedence
            // over the application entry.
            if (root is VisualElement page && page.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Application resources are the last lookup tried for the key.
            return Application.Current.Resources[key];
        }
    }
}
