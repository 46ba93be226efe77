/*
 * Builds the survey list view in code for a page whose binding context is a SurveyListViewModel.
 * The layout has two stacked panels: a notice with a log-in button, and a content grid holding the
 * Open/Submitted tabs, an empty-state label and a pull-to-refresh list. The two panels get
 * opposite visibility bindings on ShowMustBeRegisteredUserMessage. Tab highlighting comes only
 * from data triggers made by CreateStatusTrigger that compare SelectedSurveyStatus, so the view
 * keeps no tab state of its own.
 */
using System;
using CommunityToolkit.Maui.Converters;
using EvdeTo.ViewModel.Event.Surveys;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Surveys
{
    public partial class SurveyListPage
    {
        /// <summary>
        /// Returns a single root grid. Every binding here uses a relative path, so the result only
        /// works once it sits under the view model's binding context.
        /// </summary>
        private View CreateSurveyListLayout()
        {
            var registeredUserMessage = new VerticalStackLayout { Padding = new Thickness(20), Spacing = 12 };
            // This notice panel shows while the flag is true. The content grid uses the same flag
            // inverted, so for a true or false flag exactly one of the two is visible.
            registeredUserMessage.SetBinding(VisualElement.IsVisibleProperty, nameof(SurveyListViewModel.ShowMustBeRegisteredUserMessage));

            var registeredUserMessageLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            registeredUserMessageLabel.SetBinding(Label.TextProperty, nameof(SurveyListViewModel.MustBeRegisteredUserMessage));
            registeredUserMessage.Children.Add(registeredUserMessageLabel);

            var logInButton = new Button { Text = "Log in" };
            logInButton.SetBinding(Button.CommandProperty, nameof(SurveyListViewModel.LogOutAndGoToLogInEmailPageCommand));
            registeredUserMessage.Children.Add(logInButton);

            var surveysContent = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };
            // A "." path binds the grid's context to the inherited source object itself, so the
            // paths below resolve against the view model.
            surveysContent.SetBinding(BindableObject.BindingContextProperty, ".");
            surveysContent.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(SurveyListViewModel.ShowMustBeRegisteredUserMessage), converter: new InvertedBoolConverter()));

            var noSurveysLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(20) };
            noSurveysLabel.SetBinding(Label.TextProperty, nameof(SurveyListViewModel.NoSurveysAvailableMessage));
            // A null or empty message hides the label. Its Auto-height row 1 then collapses to
            // nothing.
            noSurveysLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(SurveyListViewModel.NoSurveysAvailableMessage), converter: new IsStringNotNullOrEmptyConverter()));
            surveysContent.Add(noSurveysLabel, 0, 1);

            var refreshView = new RefreshView();
            // The refresh spinner follows IsBusy. EnableUi, also bound on the tab row, blocks
            // pulling and tab taps together.
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(SurveyListViewModel.IsBusy));
            refreshView.SetBinding(VisualElement.IsEnabledProperty, nameof(SurveyListViewModel.EnableUi));

            var surveysView = new CollectionView();
            // The list sits in the Star row 2 and takes whatever height the tabs and message rows
            // leave.
            surveysView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SurveyListViewModel.SelectedSurveyList));
            refreshView.Content = surveysView;
            refreshView.SetBinding(RefreshView.CommandProperty, nameof(SurveyListViewModel.RefreshCommand));
            surveysContent.Add(refreshView, 0, 2);

            var tabs = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            tabs.SetBinding(VisualElement.IsEnabledProperty, nameof(SurveyListViewModel.EnableUi));

            var openButton = new Button { Text = "Open" };
            openButton.SetBinding(Button.CommandProperty, nameof(SurveyListViewModel.ShowOpenSurveysCommand));
            // Bold applies while Open is selected and None while Submitted is. When the status
            // matches neither value, no trigger applies and the button keeps its own default.
            openButton.Triggers.Add(CreateStatusTrigger(typeof(Button), SurveyListViewModel.SurveyStatus.Open, Button.FontAttributesProperty, FontAttributes.Bold));
            openButton.Triggers.Add(CreateStatusTrigger(typeof(Button), SurveyListViewModel.SurveyStatus.Submitted, Button.FontAttributesProperty, FontAttributes.None));

            // The count sits top-right in the same single-cell grid as the button, drawn over it
            // as a badge.
            var openCountLabel = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            // This string path reads Count through the OpenSurveys property of the context.
            openCountLabel.SetBinding(Label.TextProperty, "OpenSurveys.Count");
            openCountLabel.Triggers.Add(CreateStatusTrigger(typeof(Label), SurveyListViewModel.SurveyStatus.Open, Label.FontAttributesProperty, FontAttributes.Bold));

            var openTab = new Grid();
            openTab.Add(openButton);
            openTab.Add(openCountLabel);
            tabs.Add(openTab, 0, 0);

            var submittedButton = new Button { Text = "Submitted" };
            submittedButton.SetBinding(Button.CommandProperty, nameof(SurveyListViewModel.ShowSubmittedSurveysCommand));
            submittedButton.Triggers.Add(CreateStatusTrigger(typeof(Button), SurveyListViewModel.SurveyStatus.Submitted, Button.FontAttributesProperty, FontAttributes.Bold));
            submittedButton.Triggers.Add(CreateStatusTrigger(typeof(Button), SurveyListViewModel.SurveyStatus.Open, Button.FontAttributesProperty, FontAttributes.None));

            var submittedCountLabel = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            submittedCountLabel.SetBinding(Label.TextProperty, "SubmittedSurveys.Count");
            submittedCountLabel.Triggers.Add(CreateStatusTrigger(typeof(Label), SurveyListViewModel.SurveyStatus.Submitted, Label.FontAttributesProperty, FontAttributes.Bold));

            var submittedTab = new Grid();
            submittedTab.Add(submittedButton);
            submittedTab.Add(submittedCountLabel);
            tabs.Add(submittedTab, 1, 0);

            // The underline starts hidden. The trigger shows it only while Open is selected, and
            // it is pinned 2 units tall to the bottom of column 0, on top of the tab.
            var openUnderline = new BoxView { HeightRequest = 2, VerticalOptions = LayoutOptions.End, IsVisible = false };
            openUnderline.Triggers.Add(CreateStatusTrigger(typeof(BoxView), SurveyListViewModel.SurveyStatus.Open, VisualElement.IsVisibleProperty, true));
            tabs.Add(openUnderline, 0, 0);

            var submittedUnderline = new BoxView { HeightRequest = 2, VerticalOptions = LayoutOptions.End, IsVisible = false };
            submittedUnderline.Triggers.Add(CreateStatusTrigger(typeof(BoxView), SurveyListViewModel.SurveyStatus.Submitted, VisualElement.IsVisibleProperty, true));
            tabs.Add(submittedUnderline, 1, 0);

            surveysContent.Add(tabs, 0, 0);

            // Both panels share the root's one cell, so the visibility bindings decide which one
            // fills it.
            var root = new Grid();
            root.Add(registeredUserMessage);
            root.Add(surveysContent);
            return root;
        }

        /// <summary>
        /// Makes one DataTrigger that sets property to value while SelectedSurveyStatus equals
        /// status, and reverts it otherwise. For example, with status Open on openUnderline,
        /// IsVisible is true while Open is selected and falls back to false otherwise. targetType
        /// must match the element the trigger is attached to.
        /// </summary>
        private static DataTrigger CreateStatusTrigger(Type targetType, SurveyListViewModel.SurveyStatus status, BindableProperty property, object value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(nameof(SurveyListViewModel.SelectedSurveyStatus)),
                Value = status
            };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }
    }
}
