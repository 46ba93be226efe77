/*
 * Builds, in code, the cell for one survey row: a vertical stack holding the survey name, an
 * optional session title, an optional message and a one-unit separator, wrapped in a ViewCell.
 * Each label binds to a property of the row's binding context. Styles, colour and converter are
 * looked up by key through FindResource.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Surveys;

public partial class SurveyListPage : global::EvdeTo.Views.Shared.BaseContentPage
{
	private sealed partial class SurveyRowTemplate
	{
		/// <summary>
		/// Must be set before LoadDataTemplate runs; while it is null, FindResource skips the page
		/// and searches only application resources.
		/// </summary>
		internal SurveyListPage root = null!;

		internal object LoadDataTemplate()
		{
			var layout = new VerticalStackLayout
			{
				Padding = new Thickness(20, 10, 10, 0),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};

			var surveyNameLabel = new Label
			{
				Style = FindResource("ListItemH1TextStyle") as Style
			};
			surveyNameLabel.SetBinding(Label.TextProperty, new Binding("SurveyName"));
			layout.Children.Add(surveyNameLabel);

			var sessionTitleLabel = new Label();
			// Visibility comes from SessionTitle passed through the converter, so an empty title
			// can hide the label while its text binding stays in place.
			sessionTitleLabel.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("SessionTitle", converter: FindResource("IsTextVisibleConverter") as IValueConverter));
			sessionTitleLabel.Style = FindResource("ListItemH2TextStyle") as Style;
			sessionTitleLabel.SetBinding(Label.TextProperty, new Binding("SessionTitle"));
			layout.Children.Add(sessionTitleLabel);

			var messageLabel = new Label();
			messageLabel.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("DisplayMessageInList", converter: FindResource("IsTextVisibleConverter") as IValueConverter));
			messageLabel.Style = FindResource("ListItemH2TextStyle") as Style;
			messageLabel.SetBinding(Label.TextProperty, new Binding("DisplayMessageInList"));
			layout.Children.Add(messageLabel);

			var separator = new BoxView
			{
				Margin = new Thickness(0, 10, 0, 0),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.Fill,
				Color = FindResource("ListSeparatorColor") as Microsoft.Maui.Graphics.Color
			};
			layout.Children.Add(separator);

			return new ViewCell { View = layout };
		}

		private object FindResource(string key)
		{
			// Page resources are searched first, so a page key overrides an application key of the
			// same name.
			if (root is VisualElement page && page.Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// A missing key throws instead of returning null, so building the template stops at
			// the first absent resource.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
