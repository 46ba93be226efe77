/*
 * Builds the visual tree for one row of a session list in code. The row is a vertical stack whose
 * background, tap command, labels, tag list and favorite button are bound to properties of the
 * row's binding context. Styles and converters are found by LookupResource, which searches the
 * loader's parentValues chain, then root, then the application resources. A nested tag loader gets
 * this row's new elements prepended to that same chain, so tag items resolve resources from the
 * nearest element outward. root must be set before LoadDataTemplate runs, because the favorite
 * button's handler is taken from it.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvdeTo.LocalizedResources;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionListPage
{
    private sealed partial class SessionRowTemplate
    {
        /// <summary>
        /// Creates fresh controls on every call, so rows never share element instances, and returns
        /// them as object so the method can serve as a DataTemplate factory, as done for tags
        /// below.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var layout = new VerticalStackLayout();
            // The background follows IsLive through a converter found by key. If no resource has
            // that key, the cast yields null and the binding has no converter.
            layout.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsLive", converter: (IValueConverter)LookupResource("SessionItemBackgroundConverter")));

            var tapGesture = new TapGestureRecognizer();
            // The command path is resolved against each row's own binding context, so tapping a
            // row runs that session's command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ShowSessionDetailsCommand");
            layout.GestureRecognizers.Add(tapGesture);

            // Grid
            var grid = new Grid
            {
                Padding = new Thickness(20d, 10d, 10d, 10d),
                ColumnSpacing = 5d,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The star column takes the remaining width for the details, and the auto column
            // shrinks to fit the favorite button.
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

            // VerticalStackLayout
            var detailsLayout = new VerticalStackLayout
            {
                Spacing = 5d,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(detailsLayout, 0);

            var titleLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            titleLabel.SetValue(VisualElement.StyleProperty, LookupResource("ListItemH1TextStyle"));
            titleLabel.SetBinding(Label.TextProperty, "Title");
            detailsLayout.Children.Add(titleLabel);

            var liveLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16d,
                HorizontalOptions = LayoutOptions.Center
            };
            // This label shows only for live sessions. The plain time label below binds the
            // inverse of IsLive, so for any IsLive value exactly one of the two time displays is
            // visible.
            liveLabel.SetBinding(VisualElement.IsVisibleProperty, "IsLive");
            liveLabel.SetValue(Label.TextColorProperty, LookupResource("LiveSessionColor"));
            liveLabel.VerticalOptions = LayoutOptions.Start;
            var liveSpan = new Span();
            // The "." path hands the whole item to the converter, and the localized Live text goes
            // in as its parameter.
            liveSpan.SetBinding(Span.TextProperty,
                new Binding(".", converter: (IValueConverter)LookupResource("StringToUpperConverter"), converterParameter: Strings.Live));
            // The literal space keeps the first span's text apart from the session time.
            var liveSeparatorSpan = new Span { Text = " " };
            var liveTimeSpan = new Span();
            liveTimeSpan.SetBinding(Span.TextProperty, "EventSessionTimeString");
            var liveText = new FormattedString();
            liveText.Spans.Add(liveSpan);
            liveText.Spans.Add(liveSeparatorSpan);
            liveText.Spans.Add(liveTimeSpan);
            liveLabel.FormattedText = liveText;
            detailsLayout.Children.Add(liveLabel);

            var descriptionLabel = new Label();
            // Visibility comes from running ShortDescription through a converter, so the label can
            // be hidden while its text binding stays in place.
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShortDescription", converter: (IValueConverter)LookupResource("IsTextVisibleConverter")));
            descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
            descriptionLabel.SetValue(VisualElement.StyleProperty, LookupResource("ListItemH2TextStyle"));
            descriptionLabel.SetBinding(Label.TextProperty, "ShortDescription");
            detailsLayout.Children.Add(descriptionLabel);

            var timeLabel = new Label();
            timeLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsLive", converter: (IValueConverter)LookupResource("InverseBoolConverter")));
            timeLabel.LineBreakMode = LineBreakMode.TailTruncation;
            timeLabel.SetValue(VisualElement.StyleProperty, LookupResource("ListItemH2TextStyle"));
            timeLabel.SetBinding(Label.TextProperty, "EventSessionTimeString");
            detailsLayout.Children.Add(timeLabel);

            var notAllowedLabel = new Label();
            notAllowedLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowAttendeeNotAllowed");
            notAllowedLabel.SetValue(VisualElement.StyleProperty, LookupResource("ListItemH3TextStyle"));
            var notAllowedText = new FormattedString();
            // The brackets are fixed spans around the localized text, so only the middle part
            // changes with the language.
            notAllowedText.Spans.Add(new Span { Text = "[ " });
            notAllowedText.Spans.Add(new Span { Text = Strings.NotAllowed });
            notAllowedText.Spans.Add(new Span { Text = " ]" });
            notAllowedLabel.FormattedText = notAllowedText;
            detailsLayout.Children.Add(notAllowedLabel);

            var registrationRequiredLabel = new Label();
            registrationRequiredLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowRegistrationRequired");
            registrationRequiredLabel.SetValue(VisualElement.StyleProperty, LookupResource("ListItemH3TextStyle"));
            var registrationRequiredText = new FormattedString();
            registrationRequiredText.Spans.Add(new Span { Text = "[ " });
            registrationRequiredText.Spans.Add(new Span { Text = Strings.RegistrationRequired });
            registrationRequiredText.Spans.Add(new Span { Text = " ]" });
            registrationRequiredLabel.FormattedText = registrationRequiredText;
            detailsLayout.Children.Add(registrationRequiredLabel);

            var tagLayout = new FlexLayout();
            // BindableLayout creates one child per entry in Tags from the tag template.
            tagLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Tags");
            tagLayout.SetValue(VisualElement.StyleProperty, LookupResource("TagFlexLayout"));
            var tagTemplateLoader = new TagTemplate();
            var tagTemplate = new DataTemplate(tagTemplateLoader.LoadDataTemplate);
            // The chain is ordered from nearest to farthest: the template, the tag layout,
            // detailsLayout, grid and the row, then this loader's own chain. A null chain is
            // treated as empty.
            tagTemplateLoader.parentValues = new object[] { tagTemplate, tagLayout, detailsLayout, grid, layout }
                .Concat(parentValues ?? Array.Empty<object>())
                .ToArray();
            tagTemplateLoader.root = root;
            BindableLayout.SetItemTemplate(tagLayout, tagTemplate);
            detailsLayout.Children.Add(tagLayout);
            grid.Children.Add(detailsLayout);

            var favoriteButton = new ImageButton();
            Grid.SetColumn(favoriteButton, 1);
            favoriteButton.Margin = new Thickness(0d, 0d, 10d, 0d);
            // The handler lives on the page, so root must be non-null here. The command parameter
            // is bound to the whole item, which lets the handler tell which session was tapped.
            favoriteButton.Clicked += root.OnFavoriteTappedCommand;
            favoriteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            favoriteButton.SetBinding(VisualElement.IsVisibleProperty, "IsUserRegisteredForEvent");
            favoriteButton.SetBinding(ImageButton.SourceProperty,
                new Binding("IsFavorite", converter: (IValueConverter)LookupResource("FavoriteImageConverter")));
            favoriteButton.SetValue(VisualElement.StyleProperty, LookupResource("FavoriteButtonStyle"));
            grid.Children.Add(favoriteButton);
            layout.Children.Add(grid);

            // The border is appended after the grid, so it sits below the row's content in the
            // stack.
            var border = new Border();
            border.SetValue(VisualElement.StyleProperty, LookupResource("BorderLineStyle"));
            layout.Children.Add(border);

            return layout;
        }

        /// <summary>
        /// Returns the first match in this order: each VisualElement in parentValues, then root,
        /// then Application.Current, and finally null. For example, if an element in parentValues
        /// and the page both define a key, the element's value wins. Elements created inside
        /// LoadDataTemplate are not in the chain, so their resources are never searched here.
        /// </summary>
        private object LookupResource(string key)
        {
            object value;
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    // Entries that are not VisualElements, such as templates, are skipped.
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out value))
                        return value;
                }
            }
            if (root != null && root.Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
