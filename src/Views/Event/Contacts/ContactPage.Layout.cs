/*
 * Builds the contact page's view tree in code: a scroll view wraps a grid holding a centred stack,
 * capped at 800 wide, with the photo, name header, phone and email rows, message and meeting
 * buttons, about-me text, social links and done and delete actions. Almost every text, command and
 * visibility is a binding resolved against the page's binding context. Styles, colours and
 * converters come from StaticResource. The delete label calls a page handler instead of a bound
 * command.
 */
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Behaviors;
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Contacts;

public partial class ContactPage : BaseContentPage
{
	private void InitializeComponent()
	{
		var scrollView = new ScrollView();
		var rootGrid = new Grid();

		Title = Strings.Contact;

		var contentStack = new VerticalStackLayout
		{
			Margin = new Thickness(20),
			HorizontalOptions = LayoutOptions.Fill,
			MaximumWidthRequest = 800
		};

		// Photo
		var photo = new CachedImage
		{
			Aspect = Aspect.AspectFit,
			DownsampleToViewSize = false,
			HeightRequest = 130,
			WidthRequest = 130,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Start
		};
		photo.SetValue(CachedImage.CacheDurationProperty, (TimeSpan?)StaticResource("ImageCacheDurationInDays"));
		photo.SetValue(CachedImage.ErrorPlaceholderProperty, new FFImageLoading.Maui.ImageSourceConverter().ConvertFromInvariantString("user_placeholder.png"));
		photo.SetValue(CachedImage.LoadingPlaceholderProperty, new FFImageLoading.Maui.ImageSourceConverter().ConvertFromInvariantString("image_loading.png"));
		photo.SetBinding(CachedImage.SourceProperty, new Binding("PhotoUri", converter: (IValueConverter)StaticResource("PhotoOrDefaultConverter")));
		photo.Transformations.Add(new CircleTransformation());
		contentStack.Children.Add(photo);

		// Name, organisation and title
		var headerStack = new VerticalStackLayout
		{
			Margin = new Thickness(0, 20, 0, 0),
			Spacing = 5,
			VerticalOptions = LayoutOptions.Start
		};

		var currentUserRow = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			Margin = new Thickness(20, 0, 0, 0)
		};
		currentUserRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCurrentUser"));

		var currentUserName = new Label
		{
			FontSize = (double)StaticResource("PageHeaderTextSize"),
			HorizontalOptions = LayoutOptions.Center,
			TextColor = (Color)StaticResource("TextColor")
		};
		currentUserName.SetBinding(Label.TextProperty, new Binding("FullName"));
		currentUserRow.Children.Add(currentUserName);

		var editProfileLabel = new Label
		{
			FontFamily = (string)StaticResource("FontAwesomeSolid"),
			FontSize = 12,
			Text = "\uF304",
			Style = (Style)StaticResource("AccentTextLinkStyle"),
			Margin = new Thickness(10, 0, 0, 0)
		};
		var editProfileTap = new TapGestureRecognizer();
		editProfileTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("EditMyProfileCommand"));
		editProfileLabel.GestureRecognizers.Add(editProfileTap);
		currentUserRow.Children.Add(editProfileLabel);
		headerStack.Children.Add(currentUserRow);

		var fullNameLabel = new Label
		{
			FontSize = (double)StaticResource("PageHeaderTextSize"),
			HorizontalOptions = LayoutOptions.Center
		};
		fullNameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
		fullNameLabel.TextColor = (Color)StaticResource("TextColor");
		fullNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCurrentUser", converter: (IValueConverter)StaticResource("InverseBoolConverter")));
		headerStack.Children.Add(fullNameLabel);

		var organizationLabel = new Label
		{
			FontSize = (double)StaticResource("ListItemAccentFontSize"),
			HorizontalOptions = LayoutOptions.Center
		};
		organizationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Organization", converter: (IValueConverter)StaticResource("IsTextVisibleConverter")));
		organizationLabel.SetBinding(Label.TextProperty, new Binding("Organization"));
		organizationLabel.TextColor = (Color)StaticResource("TextColor");
		headerStack.Children.Add(organizationLabel);

		var titleLabel = new Label
		{
			FontSize = (double)StaticResource("ListItemAccentFontSize"),
			HorizontalOptions = LayoutOptions.Center
		};
		titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Title", converter: (IValueConverter)StaticResource("IsTextVisibleConverter")));
		titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
		titleLabel.TextColor = (Color)StaticResource("TextColor");
		headerStack.Children.Add(titleLabel);

		contentStack.Children.Add(headerStack);

		// Phone and email links
		var linksStack = new VerticalStackLayout
		{
			Margin = new Thickness(0, 20, 0, 0),
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 10,
			VerticalOptions = LayoutOptions.Start
		};
		linksStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPhoneOrEmailLinks"));

		linksStack.Children.Add(CreateContactLinkRow("Phone", "PhoneHyperlinkCommand"));
		linksStack.Children.Add(CreateContactLinkRow("Email", "EmailHyperlinkCommand"));

		contentStack.Children.Add(linksStack);

		// Messaging and meeting buttons
		var actionRow = new HorizontalStackLayout
		{
			Margin = new Thickness(0, 20, 0, 0),
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 15,
			VerticalOptions = LayoutOptions.Start
		};
		actionRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMessagingOrMeetingLinks"));

		var messageButton = new CustomImageButton();
		messageButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMessagingLink"));
		messageButton.SetValue(CustomImageButton.ImageProperty, "ibt_chat.png");
		messageButton.SetValue(CustomImageButton.ButtonColorProperty, StaticResource("MessageIconColor"));
		messageButton.SetBinding(CustomImageButton.CommandProperty, new Binding("SendMessageButtonCommand"));
		messageButton.SetValue(CustomImageButton.ImageHeightRequestProperty, 25d);
		messageButton.SetValue(CustomImageButton.ImageWidthRequestProperty, 25d);
		messageButton.SetValue(CustomImageButton.ButtonHeightRequestProperty, 50d);
		messageButton.SetValue(CustomImageButton.ButtonWidthRequestProperty, 50d);
		messageButton.SetValue(CustomImageButton.ImageMarginProperty, new Thickness(0, 5, 0, 0));
		actionRow.Children.Add(messageButton);

		var meetingButton = new CustomImageButton();
		meetingButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMeetingLink"));
		meetingButton.SetValue(CustomImageButton.ImageProperty, "ibt_meeting.png");
		meetingButton.SetValue(CustomImageButton.ButtonColorProperty, StaticResource("MeetingIconColor"));
		meetingButton.SetBinding(CustomImageButton.CommandProperty, new Binding("AddMeetingButtonCommand"));
		meetingButton.SetValue(CustomImageButton.ImageHeightRequestProperty, 25d);
		meetingButton.SetValue(CustomImageButton.ImageWidthRequestProperty, 25d);
		meetingButton.SetValue(CustomImageButton.ButtonHeightRequestProperty, 50d);
		meetingButton.SetValue(CustomImageButton.ButtonWidthRequestProperty, 50d);
		actionRow.Children.Add(meetingButton);

		contentStack.Children.Add(actionRow);

		// About me, social links and actions
		var bodyStack = new VerticalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center
		};

		var aboutMeStack = new VerticalStackLayout
		{
			Margin = new Thickness(0, 20, 0, 0)
		};
		aboutMeStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("AboutMe", converter: (IValueConverter)StaticResource("IsTextVisibleConverter")));

		var aboutMeTitle = new Label
		{
			FontSize = (double)StaticResource("ListTitleFontSize"),
			Text = Strings.AboutMe,
			TextTransform = TextTransform.Uppercase,
			TextColor = (Color)StaticResource("ListTitleColor")
		};
		aboutMeStack.Children.Add(aboutMeTitle);

		var aboutMeBorder = new Border
		{
			Style = (Style)StaticResource("BorderLineStyle")
		};
		aboutMeStack.Children.Add(aboutMeBorder);

		var aboutMeLabel = new Label
		{
			FontSize = (double)StaticResource("ListItemTitleFontSize")
		};
		aboutMeLabel.SetBinding(Label.TextProperty, new Binding("AboutMe"));
		aboutMeLabel.LineBreakMode = LineBreakMode.WordWrap;
		aboutMeLabel.TextColor = (Color)StaticResource("AttendeeDetailsColor");
		aboutMeLabel.MaximumWidthRequest = 760;
		aboutMeStack.Children.Add(aboutMeLabel);

		bodyStack.Children.Add(aboutMeStack);

		var socialStack = new VerticalStackLayout
		{
			Margin = new Thickness(0, 20, 0, 0),
			Spacing = 10,
			HorizontalOptions = LayoutOptions.Start
		};
		socialStack.Children.Add(CreateSocialMediaLink("Website", "HomeIconColor", "ibt_home.png", "WebsiteHyperlinkCommand"));
		socialStack.Children.Add(CreateSocialMediaLink("FacebookHandle", "FacebookIconColor", "ibt_facebook.png", "FacebookHyperlinkCommand"));
		socialStack.Children.Add(CreateSocialMediaLink("LinkedInHandle", "LinkedInIconColor", "ibt_linked_in.png", "LinkedInHyperlinkCommand"));
		socialStack.Children.Add(CreateSocialMediaLink("TwitterHandle", "TwitterIconColor", "ibt_twitter.png", "TwitterHyperlinkCommand"));
		bodyStack.Children.Add(socialStack);

		var doneButton = new Button
		{
			Style = (Style)StaticResource("OvalButtonStyle"),
			Text = Strings.Done,
			Margin = new Thickness(0, 30)
		};
		doneButton.SetBinding(Button.CommandProperty, new Binding("DoneButtonCommand"));
		doneButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDoneButton"));
		bodyStack.Children.Add(doneButton);

		var deleteLabel = new Label
		{
			Text = Strings.Delete,
			Margin = new Thickness(0, 20),
			TextTransform = TextTransform.Uppercase,
			FontSize = 12,
			FontAttributes = FontAttributes.Bold,
			TextColor = (Color)StaticResource("ErrorTextColor"),
			HorizontalOptions = LayoutOptions.Center
		};
		deleteLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeleteButton"));
		var deleteTap = new TapGestureRecognizer();
		deleteTap.Tapped += DeleteContactTapped;
		deleteLabel.GestureRecognizers.Add(deleteTap);
		bodyStack.Children.Add(deleteLabel);

		contentStack.Children.Add(bodyStack);
		rootGrid.Children.Add(contentStack);

		var busyIndicator = new BusyIndicator();
		busyIndicator.SetValue(Grid.RowProperty, 0);
		busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsBusy"));
		rootGrid.Children.Add(busyIndicator);

		scrollView.Content = rootGrid;
		Content = scrollView;
	}

	/// <summary>
	/// Tapping the value runs its hyperlink command, and tapping the copy glyph runs
	/// CopyToClipboardCommand with that same value as the parameter.
	/// </summary>
	private HorizontalStackLayout CreateContactLinkRow(string valuePath, string hyperlinkCommandPath)
	{
		var row = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 10,
			Margin = new Thickness(25, 0, 0, 0)
		};
		// The row hides whenever IsTextVisibleConverter rejects the bound value, so a contact with
		// no email shows no email row.
		row.SetBinding(VisualElement.IsVisibleProperty, new Binding(valuePath, converter: (IValueConverter)StaticResource("IsTextVisibleConverter")));

		var valueLabel = new Label
		{
			FontSize = (double)StaticResource("ListItemAccentFontSize"),
			HorizontalOptions = LayoutOptions.Center
		};
		valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath));
		valueLabel.TextColor = (Color)StaticResource("HyperlinkColor");
		var hyperlinkTap = new TapGestureRecognizer();
		hyperlinkTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(hyperlinkCommandPath));
		valueLabel.GestureRecognizers.Add(hyperlinkTap);
		row.Children.Add(valueLabel);

		var copyLabel = new Label
		{
			Style = (Style)StaticResource("CopyGlyphStyle")
		};
		var copyTap = new TapGestureRecognizer();
		copyTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CopyToClipboardCommand"));
		copyTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(valuePath));
		copyLabel.GestureRecognizers.Add(copyTap);
		copyLabel.Behaviors.Add(new AnimationBehavior
		{
			AnimationType = new FadeAnimation { Opacity = 1 }
		});
		row.Children.Add(copyLabel);

		return row;
	}

	/// <summary>
	/// The same path drives both the shown handle and the link's visibility.
	/// </summary>
	private SocialMediaLink CreateSocialMediaLink(string handlePath, string colorKey, string icon, string commandPath)
	{
		var link = new SocialMediaLink();
		link.SetBinding(VisualElement.IsVisibleProperty, new Binding(handlePath, converter: (IValueConverter)StaticResource("IsTextVisibleConverter")));
		link.SetValue(SocialMediaLink.ButtonColorProperty, StaticResource(colorKey));
		link.SetValue(SocialMediaLink.IconProperty, icon);
		link.SetBinding(SocialMediaLink.HandleProperty, new Binding(handlePath));
		link.SetBinding(SocialMediaLink.CommandProperty, new Binding(commandPath));
		return link;
	}

	/// <summary>
	/// Page resources are searched before application resources, so a page key overrides an
	/// application key with the same name. A key found in neither throws, which stops the page from
	/// being built. Callers cast the returned value, so a value of the wrong type also fails.
	/// </summary>
	private object StaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
		{
			return value;
		}

		var application = Microsoft.Maui.Controls.Application.Current;
		if (application != null && application.Resources.TryGetValue(key, out value))
		{
			return value;
		}

		throw new InvalidOperationException($"StaticResource not found for key {key}");
	}
}
