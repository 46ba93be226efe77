/*
 * Builds a data template for one favorite-type filter row, showing a check box and a title label
 * side by side, both bound to the row's FavoriteTypesViewModel item. Tapping the row passes that
 * item to FavoriteTypeSelectedCommand on the nearest ancestor binding context of type
 * SessionsFilterPopupPageViewModel.
 */
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Sessions
{
    /// <summary>
    /// Sessions Filter Popup Page
    /// </summary>
    public partial class SessionsFilterPopupPage : Mopups.Pages.PopupPage
    {
        /// <summary>
        /// Each read of this property creates a new DataTemplate, and its factory builds a fresh
        /// view tree for each item it is used on.
        /// </summary>
        private DataTemplate FavoriteTypeItemTemplate => new DataTemplate(() =>
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding(
                    nameof(SessionsFilterPopupPageViewModel.FavoriteTypeSelectedCommand),
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(SessionsFilterPopupPageViewModel))));
            // The "." path binds the parameter to the whole binding context, so the command
            // receives the row's item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var checkBox = new CheckBox();
            checkBox.SetBinding(CheckBox.IsCheckedProperty, nameof(FavoriteTypesViewModel.IsSelected));

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(FavoriteTypesViewModel.Title));
            // The title turns bold while IsSelected is true and goes back to normal when it
            // becomes false.
            titleLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(FavoriteTypesViewModel.IsSelected)),
                Value = true,
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            var layout = new HorizontalStackLayout
            {
                checkBox,
                titleLabel
            };
            // Putting the gesture on the layout lets a tap anywhere in the row fire the command.
            layout.GestureRecognizers.Add(tapGesture);
            return layout;
        });
    }
}
