/*
 * Builds, in code, the view for one row of the speaker page's session list: a stack holding a
 * title label and a date-and-time label, with taps sent to the owning page. Font sizes and colours
 * are looked up first in the page's resources, then in the application's.
 */
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.Event.Speakers;


public partial class SpeakerPage : BaseContentPage
{
		private sealed partial class SessionRowTemplate
		{
			/// <summary>
			/// Must be set before LoadDataTemplate runs, since the tap handler and each resource
			/// lookup read it.
			/// </summary>
			internal SpeakerPage root = null!;

			internal object LoadDataTemplate()
			{
				VerticalStackLayout verticalStackLayout = new VerticalStackLayout
				{
					Spacing = 0.0,
					BindingContext = new SessionListItemViewModel()
				};

				TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
				// The "." binding passes the row's whole binding context, the session item, as the
				// tap's parameter.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				tapGestureRecognizer.Tapped += root.SessionListItem_OnTapped;
				verticalStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

				Label label = new Label();
				// The key must hold a double; if it is missing, FindResource returns null and this
				// cast throws.
				label.SetValue(Label.FontSizeProperty, (double)FindResource("ListItemTitleFontSize"));
				label.LineBreakMode = LineBreakMode.TailTruncation;
				label.SetBinding(Label.TextProperty, "Title");
				label.SetValue(Label.TextColorProperty, FindResource("ListItemTitleColor"));
				verticalStackLayout.Children.Add(label);

				Label label2 = new Label();
				label2.SetValue(Label.FontSizeProperty, (double)FindResource("ListItemAccentFontSize"));
				label2.LineBreakMode = LineBreakMode.TailTruncation;
				label2.SetBinding(Label.TextProperty, "EventSessionDateTimeString");
				label2.SetValue(Label.TextColorProperty, FindResource("ListItemAccentColor"));
				verticalStackLayout.Children.Add(label2);

				return verticalStackLayout;
			}

			/// <summary>
			/// A key in the page's resources wins over the same key in the application's; null
			/// means neither has it.
			/// </summary>
			private object FindResource(string key)
			{
				if (root.Resources != null && root.Resources.TryGetValue(key, out object value))
				{
					return value;
				}
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
				{
					return appValue;
				}
				return null;
			}
		}
}
