/*
 * Builds, in code, the view for one document row: a two-column grid whose stretching left column
 * stacks the document name and file name, and whose auto-sized right column holds an action icon.
 * Each tap recognizer binds its CommandParameter to the row's binding context and forwards to a
 * handler on root, so tapping the text views the document while the icon downloads or shares it.
 * Download shows on WinUI, share on iOS and Android, and neither elsewhere. Colors and font sizes
 * are dynamic resources, while the visibility converter is looked up once through LookupResource.
 */
using FFNord = FFImageLoading.Maui;
using EvdeTo.Controls;
using EvdeTo.Resources;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
	private sealed partial class DocumentRowTemplate
	{
		/// <summary>
		/// Each call builds a fresh element tree with its own recognizers, so every row gets
		/// separate handler subscriptions, and the grid is returned typed as object.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto)
				},
				BindingContext = new DocumentModel()
			};

			var verticalStackLayout = new VerticalStackLayout();
			Grid.SetColumn(verticalStackLayout, 0);

			var tapGestureRecognizer = new TapGestureRecognizer();
			// Binding to "." passes the row's whole binding context rather than one property, so
			// the handler can tell which document was tapped.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			tapGestureRecognizer.Tapped += root.ViewDocument_OnTapped;
			verticalStackLayout.GestureRecognizers.Add(tapGestureRecognizer);

			var label = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation
			};
			label.SetDynamicResource(Label.FontSizeProperty, "ListItemTitleFontSize");
			label.SetBinding(Label.TextProperty, new Binding(nameof(DocumentModel.DocumentName)));
			label.SetDynamicResource(Label.TextColorProperty, "HyperlinkColor");
			verticalStackLayout.Add(label);

			var label2 = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation
			};
			label2.SetDynamicResource(Label.FontSizeProperty, "ListItemAccentFontSize");
			// The converter is fetched once when the row is built, not tracked like the dynamic
			// resources; it decides visibility from the FileName value.
			label2.SetBinding(VisualElement.IsVisibleProperty,
				new Binding(nameof(DocumentModel.FileName), converter: (IValueConverter)LookupResource("IsTextVisibleConverter")));
			label2.SetBinding(Label.TextProperty, new Binding(nameof(DocumentModel.FileName)));
			label2.SetDynamicResource(Label.TextColorProperty, "ListItemAccentColor");
			verticalStackLayout.Add(label2);

			grid.Add(verticalStackLayout);

			var svgCachedImageTinted = new SvgCachedImageTinted
			{
				HeightRequest = 20.0,
				WidthRequest = 20.0,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = DeviceInfo.Platform == DevicePlatform.WinUI
			};
			Grid.SetColumn(svgCachedImageTinted, 1);
			// The icon source is fixed when the row is built, and only its tint follows the
			// HyperlinkColor resource, matching the title text.
			svgCachedImageTinted.SetValue(FFNord.CachedImage.SourceProperty, (ImageSource)Images.Download);
			svgCachedImageTinted.SetDynamicResource(SvgCachedImageTinted.TintColorProperty, "HyperlinkColor");

			var tapGestureRecognizer2 = new TapGestureRecognizer();
			tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			tapGestureRecognizer2.Tapped += root.DownloadDocument_OnTapped;
			svgCachedImageTinted.GestureRecognizers.Add(tapGestureRecognizer2);
			grid.Add(svgCachedImageTinted);

			var svgCachedImageTinted2 = new SvgCachedImageTinted
			{
				HeightRequest = 20.0,
				WidthRequest = 20.0,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android
			};
			Grid.SetColumn(svgCachedImageTinted2, 1);
			svgCachedImageTinted2.SetValue(FFNord.CachedImage.SourceProperty, (ImageSource)Images.Share);
			svgCachedImageTinted2.SetDynamicResource(SvgCachedImageTinted.TintColorProperty, "HyperlinkColor");

			var tapGestureRecognizer3 = new TapGestureRecognizer();
			tapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			tapGestureRecognizer3.Tapped += root.ShareDocument_OnTapped;
			svgCachedImageTinted2.GestureRecognizers.Add(tapGestureRecognizer3);
			grid.Add(svgCachedImageTinted2);

			return grid;
		}

		private object LookupResource(string key)
		{
			// Page resources are checked first, so an entry on the page overrides an
			// application-level entry under the same key; if Application.Current is null the
			// result is null.
			if (root.Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current?.Resources[key];
		}
	}
}
