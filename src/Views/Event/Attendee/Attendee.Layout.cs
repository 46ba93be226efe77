/*
 * Builds the attendee profile page in code. It lays out a scrolling grid with the profile content
 * and a busy indicator, and binds every element by property path to a new AttendeeViewModel.
 * Colors, sizes, styles and converters are looked up by key in the application resources.
 */
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Attendee;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ImageSourceConverter = Microsoft.Maui.Controls.ImageSourceConverter;

namespace EvdeTo.Views.Event.Attendee;

public partial class Attendee : BaseContentPage
{
	public Attendee()
	{
		InitializeComponent();
	}

	private static object Resource(string key)
	{
		object value = null;
		// If there is no current application, or the key is missing, value stays null and null is
		// returned.
		Application.Current?.Resources.TryGetValue(key, out value);
		return value;
	}

	private static IValueConverter Converter(string key)
	{
		// A resource that is not a converter yields null, and a Binding with a null converter
		// passes values through unconverted.
		return Resource(key) as IValueConverter;
	}

	private void InitializeComponent()
	{
		Title = Strings.Profile;
		BindingContext = new AttendeeViewModel();

		var profileImage = new CachedImage
		{
			Aspect = Aspect.AspectFit,
			DownsampleToViewSize = false,
			HeightRequest = 130d,
			WidthRequest = 130d,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Start
		};
		profileImage.SetValue(CachedImage.CacheDurationProperty, (System.TimeSpan?)Resource("ImageCacheDurationInDays"));
		profileImage.SetValue(CachedImage.ErrorPlaceholderProperty, new ImageSourceConverter().ConvertFromInvariantString("user_placeholder.png"));
		profileImage.SetValue(CachedImage.LoadingPlaceholderProperty, new ImageSourceConverter().ConvertFromInvariantString("image_loading.png"));
		profileImage.SetBinding(CachedImage.SourceProperty, new Binding("PhotoUri", converter: Converter("PhotoOrDefaultConverter")));
		profileImage.Transformations.Add(new CircleTransformation());

		var currentUserNameLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center
		};
		currentUserNameLabel.SetValue(Label.FontSizeProperty, Resource("PageHeaderTextSize"));
		currentUserNameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
		currentUserNameLabel.SetValue(Label.TextColorProperty, Resource("TextColor"));

		var editProfileLabel = new Label
		{
			FontSize = 12d,
			Text = "\uF304",
			Margin = new Thickness(10d, 0d, 0d, 0d)
		};
		editProfileLabel.SetValue(Label.FontFamilyProperty, Resource("FontAwesomeSolid"));
		editProfileLabel.SetValue(VisualElement.StyleProperty, Resource("AccentTextLinkStyle"));
		var editProfileTap = new TapGestureRecognizer();
		editProfileTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("EditMyProfileCommand"));
		editProfileLabel.GestureRecognizers.Add(editProfileTap);

		var currentUserHeader = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			Margin = new Thickness(20d, 0d, 0d, 0d)
		};
		currentUserHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCurrentUser"));
		currentUserHeader.Children.Add(currentUserNameLabel);
		currentUserHeader.Children.Add(editProfileLabel);

		var nameLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center
		};
		nameLabel.SetValue(Label.FontSizeProperty, Resource("PageHeaderTextSize"));
		nameLabel.SetBinding(Label.TextProperty, new Binding("FullName"));
		nameLabel.SetValue(Label.TextColorProperty, Resource("TextColor"));
		nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCurrentUser", converter: Converter("InverseBoolConverter")));

		var organizationLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center
		};
		organizationLabel.SetValue(Label.FontSizeProperty, Resource("ListItemAccentFontSize"));
		organizationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Organization", converter: Converter("IsTextVisibleConverter")));
		organizationLabel.SetBinding(Label.TextProperty, new Binding("Organization"));
		organizationLabel.SetValue(Label.TextColorProperty, Resource("TextColor"));

		var jobTitleLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center
		};
		jobTitleLabel.SetValue(Label.FontSizeProperty, Resource("ListItemAccentFontSize"));
		jobTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Title", converter: Converter("IsTextVisibleConverter")));
		jobTitleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
		jobTitleLabel.SetValue(Label.TextColorProperty, Resource("TextColor"));

		var headerStack = new VerticalStackLayout
		{
			Margin = new Thickness(0d, 20d, 0d, 0d),
			Spacing = 5d,
			VerticalOptions = LayoutOptions.Start
		};
		headerStack.Children.Add(currentUserHeader);
		headerStack.Children.Add(nameLabel);
		headerStack.Children.Add(organizationLabel);
		headerStack.Children.Add(jobTitleLabel);

		var messageButton = new CustomImageButton();
		messageButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMessagingLink"));
		messageButton.SetValue(CustomImageButton.ImageProperty, "ibt_chat.png");
		messageButton.SetValue(CustomImageButton.ButtonColorProperty, Resource("MessageIconColor"));
		messageButton.SetBinding(CustomImageButton.CommandProperty, new Binding("SendMessageButtonCommand"));
		messageButton.SetValue(CustomImageButton.ImageHeightRequestProperty, 25d);
		messageButton.SetValue(CustomImageButton.ImageWidthRequestProperty, 25d);
		messageButton.SetValue(CustomImageButton.ButtonHeightRequestProperty, 50d);
		messageButton.SetValue(CustomImageButton.ButtonWidthRequestProperty, 50d);
		messageButton.SetValue(CustomImageButton.ImageMarginProperty, new Thickness(0d, 5d, 0d, 0d));

		var meetingButton = new CustomImageButton();
		meetingButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMeetingLink"));
		meetingButton.SetValue(CustomImageButton.ImageProperty, "ibt_meeting.png");
		meetingButton.SetValue(CustomImageButton.ButtonColorProperty, Resource("MeetingIconColor"));
		meetingButton.SetBinding(CustomImageButton.CommandProperty, new Binding("AddMeetingButtonCommand"));
		meetingButton.SetValue(CustomImageButton.ImageHeightRequestProperty, 25d);
		meetingButton.SetValue(CustomImageButton.ImageWidthRequestProperty, 25d);
		meetingButton.SetValue(CustomImageButton.ButtonHeightRequestProperty, 50d);
		meetingButton.SetValue(CustomImageButton.ButtonWidthRequestProperty, 50d);

		var actionButtons = new HorizontalStackLayout
		{
			Margin = new Thickness(0d, 20d, 0d, 0d),
			HorizontalOptions = LayoutOptions.Center,
			Spacing = 15d,
			VerticalOptions = LayoutOptions.Start
		};
		actionButtons.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowMessagingOrMeetingLinks"));
		actionButtons.Children.Add(messageButton);
		actionButtons.Children.Add(meetingButton);

		var aboutMeTitle = new Label
		{
			Text = Strings.AboutMe,
			TextTransform = TextTransform.Uppercase
		};
		aboutMeTitle.SetValue(Label.FontSizeProperty, Resource("ListTitleFontSize"));
		aboutMeTitle.SetValue(Label.TextColorProperty, Resource("ListTitleColor"));

		var aboutMeBorder = new Border();
		aboutMeBorder.SetValue(VisualElement.StyleProperty, Resource("BorderLineStyle"));

		var aboutMeText = new Label
		{
			LineBreakMode = LineBreakMode.WordWrap,
			MaximumWidthRequest = 760d
		};
		aboutMeText.SetValue(Label.FontSizeProperty, Resource("ListItemTitleFontSize"));
		aboutMeText.SetBinding(Label.TextProperty, new Binding("AboutMe"));
		aboutMeText.SetValue(Label.TextColorProperty, Resource("AttendeeDetailsColor"));

		var aboutMeSection = new VerticalStackLayout
		{
			Margin = new Thickness(0d, 20d, 0d, 0d)
		};
		aboutMeSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("AboutMe", converter: Converter("IsTextVisibleConverter")));
		aboutMeSection.Children.Add(aboutMeTitle);
		aboutMeSection.Children.Add(aboutMeBorder);
		aboutMeSection.Children.Add(aboutMeText);

		var websiteLink = CreateSocialMediaLink("Website", "HomeIconColor", "ibt_home.png", "WebsiteHyperlinkCommand");
		var facebookLink = CreateSocialMediaLink("FacebookHandle", "FacebookIconColor", "ibt_facebook.png", "FacebookHyperlinkCommand");
		var linkedInLink = CreateSocialMediaLink("LinkedInHandle", "LinkedInIconColor", "ibt_linked_in.png", "LinkedInHyperlinkCommand");
		var twitterLink = CreateSocialMediaLink("TwitterHandle", "TwitterIconColor", "ibt_twitter.png", "TwitterHyperlinkCommand");

		var socialLinks = new VerticalStackLayout
		{
			Margin = new Thickness(0d, 20d, 0d, 0d),
			Spacing = 10d,
			HorizontalOptions = LayoutOptions.Start
		};
		socialLinks.Children.Add(websiteLink);
		socialLinks.Children.Add(facebookLink);
		socialLinks.Children.Add(linkedInLink);
		socialLinks.Children.Add(twitterLink);

		var detailsStack = new VerticalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center
		};
		detailsStack.Children.Add(aboutMeSection);
		detailsStack.Children.Add(socialLinks);

		var contentStack = new VerticalStackLayout
		{
			Margin = new Thickness(20d),
			HorizontalOptions = LayoutOptions.Fill,
			MaximumWidthRequest = 800d
		};
		contentStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoaded"));
		contentStack.Children.Add(profileImage);
		contentStack.Children.Add(headerStack);
		contentStack.Children.Add(actionButtons);
		contentStack.Children.Add(detailsStack);

		var busyIndicator = new BusyIndicator();
		Grid.SetRow(busyIndicator, 0);
		busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsBusy"));

		var grid = new Grid();
		grid.Children.Add(contentStack);
		grid.Children.Add(busyIndicator);

		Content = new ScrollView
		{
			Content = grid
		};
	}

	private static SocialMediaLink CreateSocialMediaLink(string handlePath, string colorKey, string icon, string commandPath)
	{
		var link = new SocialMediaLink();
		// The same handle path drives both this visibility check and the shown handle text, so
		// each link hides when its handle is empty.
		link.SetBinding(VisualElement.IsVisibleProperty, new Binding(handlePath, converter: Converter("IsTextVisibleConverter")));
		link.SetValue(SocialMediaLink.ButtonColorProperty, Resource(colorKey));
		link.SetValue(SocialMediaLink.IconProperty, icon);
		link.SetBinding(SocialMediaLink.HandleProperty, new Binding(handlePath));
		link.SetBinding(SocialMediaLink.CommandProperty, new Binding(commandPath));
		return link;
	}
}
