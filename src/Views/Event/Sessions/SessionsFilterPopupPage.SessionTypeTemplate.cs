/*
 * Builds the row template for session types in the filter popup. Each row pairs a checkbox bound
 * to the item's IsSelected with a label showing its Title, and tapping the row sends the item to
 * the popup view model's selection command.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls;
using Mopups.Pages;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionsFilterPopupPage : PopupPage
{
    private DataTemplate CreateSessionTypeItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var tapGesture = new TapGestureRecognizer();
            // The command is not on the row's item, so the relative source searches ancestors for
            // a binding context of the popup view model type.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                nameof(SessionsFilterPopupPageViewModel.SessionTypeSelectedCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SessionsFilterPopupPageViewModel))));
            // The "." path passes the row's whole item as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var checkBox = new CheckBox();
            // TwoWay lets a direct checkbox click write back to IsSelected.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(SessionTypesViewModel.IsSelected), BindingMode.TwoWay));

            var titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(SessionTypesViewModel.Title)));

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { checkBox, titleLabel }
            };
            layout.GestureRecognizers.Add(tapGesture);
            return layout;
        });
    }
}
