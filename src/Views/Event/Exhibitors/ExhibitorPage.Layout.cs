/*
 * Builds the exhibitor detail page in code, without XAML. InitializeComponent assembles the logo,
 * header, action buttons, rating, favorite toggle, description, contact links and document list,
 * all bound to an ExhibitorViewModel. The helper methods create the repeated controls. Resource
 * resolves styles, sizes, colors and converters by key for every one of them.
 */
using System;
using EvdeTo.Controls;
using EvdeTo.LocalizedResources;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Exhibitors;

public partial class ExhibitorPage : BaseContentPage
{
    /// <summary>
    /// The binding context is set before anything is built so every binding resolves against the
    /// view model. The content stays hidden until IsLoaded is true. The busy indicator shares grid
    /// row 0 with the content, so it draws on top of it.
    /// </summary>
    private void InitializeComponent()
    {
        BindingContext = new ExhibitorViewModel();

        var content = new VerticalStackLayout
        {
            Margin = new Thickness(20),
            HorizontalOptions = LayoutOptions.Fill,
            MaximumWidthRequest = 800
        };
        content.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoaded"));

        var logo = new CachedImage
        {
            Aspect = Aspect.AspectFit,
            CacheDuration = Resource<TimeSpan?>("ImageCacheDurationInDays"),
            DownsampleToViewSize = false,
            ErrorPlaceholder = "image_placeholder.png",
            HeightRequest = 130,
            HorizontalOptions = LayoutOptions.Center,
            LoadingPlaceholder = "image_loading.png",
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = 130
        };
        logo.SetBinding(CachedImage.SourceProperty,
            new Binding("LogoUri", converter: Resource<IValueConverter>("ImageOrDefaultConverter")));
        content.Children.Add(logo);

        var header = new VerticalStackLayout
        {
            Margin = new Thickness(0, 20, 0, 10),
            Spacing = 5,
            VerticalOptions = LayoutOptions.Start
        };

        var nameLabel = new Label
        {
            FontSize = Resource<double>("PageHeaderTextSize"),
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Resource<Color>("TextColor")
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding("ExhibitorName"));
        header.Children.Add(nameLabel);

        var boothLabel = new Label
        {
            FontSize = Resource<double>("ListItemAccentFontSize"),
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Resource<Color>("TextColor")
        };
        boothLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("BoothNumber", converter: Resource<IValueConverter>("IsTextVisibleConverter")));
        boothLabel.SetBinding(Label.TextProperty, new Binding("BoothNumber"));
        header.Children.Add(boothLabel);
        content.Children.Add(header);

        var actions = new HorizontalStackLayout
        {
            Margin = new Thickness(0, 10),
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 15,
            VerticalOptions = LayoutOptions.Start
        };
        actions.Children.Add(CreateActionButton("ShowMessagingLink", "ibt_chat.png", "MessageIconColor",
            "SendMessageButtonCommand", new Thickness(0, 5, 0, 0)));
        actions.Children.Add(CreateActionButton("ShowMeetingLink", "ibt_meeting.png", "MeetingIconColor",
            "AddMeetingButtonCommand", null));
        actions.Children.Add(CreateActionButton("ShowNotesLink", "ibt_note.png", "NoteIconColor",
            "NotesTappedCommand", new Thickness(6, 0, 0, 5)));
        content.Children.Add(actions);

        var ratingSection = new VerticalStackLayout
        {
            Margin = new Thickness(0, 0, 0, 10),
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 5
        };
        ratingSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExhibitorRatingAllowed"));

        ratingSection.Children.Add(new Label
        {
            FontSize = Resource<double>("ListTitleFontSize"),
            HorizontalOptions = LayoutOptions.Center,
            Text = Strings.RateThisExhibitor,
            TextColor = Resource<Color>("ListItemAccentColor")
        });

        var rating = new RatingControl
        {
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Center
        };
        rating.SetValue(RatingControl.IsReadOnlyProperty, false);
        rating.SetBinding(RatingControl.ValueProperty, new Binding("Rating", BindingMode.TwoWay));
        ratingSection.Children.Add(rating);
        content.Children.Add(ratingSection);

        var favoriteButton = new ImageButton
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = Resource<Style>("FavoriteButtonStyle")
        };
        favoriteButton.SetBinding(ImageButton.CommandProperty, new Binding("FavoriteTappedCommand"));
        favoriteButton.SetBinding(ImageButton.SourceProperty,
            new Binding("IsFavorite", converter: Resource<IValueConverter>("FavoriteImageConverter")));
        content.Children.Add(favoriteButton);

        var aboutSection = new VerticalStackLayout
        {
            Margin = new Thickness(0, 20, 0, 0)
        };
        aboutSection.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("DescriptionForDisplay", converter: Resource<IValueConverter>("IsTextVisibleConverter")));

        var aboutTitle = new Label
        {
            FontSize = Resource<double>("ListTitleFontSize"),
            TextColor = Resource<Color>("ListTitleColor")
        };
        aboutTitle.SetBinding(Label.TextProperty,
            new Binding(".", converter: Resource<IValueConverter>("StringToUpperConverter"), converterParameter: Strings.About));
        aboutSection.Children.Add(aboutTitle);
        aboutSection.Children.Add(new Border { Style = Resource<Style>("BorderLineStyle") });

        var description = new Label
        {
            FontSize = Resource<double>("ListItemTitleFontSize"),
            TextColor = Resource<Color>("ListItemTitleColor"),
            MaximumWidthRequest = 780
        };
        description.SetBinding(Label.TextProperty, new Binding("DescriptionForDisplay"));
        aboutSection.Children.Add(description);
        content.Children.Add(aboutSection);

        var links = new VerticalStackLayout
        {
            Margin = new Thickness(0, 20, 0, 0),
            Spacing = 10
        };

        var websiteLink = CreateSocialLink(
            new Binding("Website", converter: Resource<IValueConverter>("IsTextVisibleConverter")),
            "HomeIconColor", "ibt_home.png", "WebsiteHyperlinkCommand");
        websiteLink.SetBinding(SocialMediaLink.HandleProperty, new Binding("Website"));
        links.Children.Add(websiteLink);

        var emailLink = CreateSocialLink(new Binding("ShowEmailLink"),
            "EmailIconColor", "ibt_email.png", "EmailLinkCommand");
        emailLink.SetBinding(SocialMediaLink.HandleProperty, new Binding("Email"));
        links.Children.Add(emailLink);

        var phoneLink = CreateSocialLink(
            new Binding("ExhibitorPhoneNumber", converter: Resource<IValueConverter>("IsTextVisibleConverter")),
            "PhoneIconColor", "ibt_phone.png", "PhoneHyperlinkCommand");
        phoneLink.SetBinding(SocialMediaLink.HandleProperty, new Binding("ExhibitorPhoneNumber"));
        links.Children.Add(phoneLink);

        var facebookLink = CreateSocialLink(
            new Binding("FacebookHandle", converter: Resource<IValueConverter>("IsTextVisibleConverter")),
            "FacebookIconColor", "ibt_facebook.png", "FacebookHyperlinkCommand");
        facebookLink.SetBinding(SocialMediaLink.HandleProperty, new Binding("FacebookHandle"));
        links.Children.Add(facebookLink);

        var twitterLink = CreateSocialLink(
            new Binding("TwitterHandle", converter: Resource<IValueConverter>("IsTextVisibleConverter")),
            "TwitterIconColor", "ibt_twitter.png", "TwitterHyperlinkCommand");
        twitterLink.SetBinding(SocialMediaLink.HandleProperty, new Binding("TwitterHandle"));
        links.Children.Add(twitterLink);

        var videoLink = CreateSocialLink(
            new Binding("VideoUri", converter: Resource<IValueConverter>("IsTextVisibleConverter")),
            "YouTubeIconColor", "ibt_youtube.png", "YouTubeHyperlinkCommand");
        videoLink.SetValue(SocialMediaLink.HandleProperty, Strings.Watch);
        links.Children.Add(videoLink);
        content.Children.Add(links);

        var documentsSection = new VerticalStackLayout
        {
            Margin = new Thickness(0, 20)
        };
        documentsSection.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("ExhibitorDocuments", converter: Resource<IValueConverter>("EmptyListVisibilityConverter")));

        var documentsTitle = new Label
        {
            FontSize = Resource<double>("ListTitleFontSize"),
            TextColor = Resource<Color>("ListTitleColor")
        };
        documentsTitle.SetBinding(Label.TextProperty,
            new Binding(".", converter: Resource<IValueConverter>("StringToUpperConverter"), converterParameter: Strings.Documents));
        documentsSection.Children.Add(documentsTitle);
        documentsSection.Children.Add(new Border { Style = Resource<Style>("BorderLineStyle") });

        var documentList = new VerticalStackLayout
        {
            Spacing = 10
        };
        documentList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ExhibitorDocuments"));
        BindableLayout.SetItemTemplate(documentList, new DataTemplate(LoadDocumentTemplate));
        documentsSection.Children.Add(documentList);
        content.Children.Add(documentsSection);

        var grid = new Grid();
        grid.Children.Add(content);

        var busyIndicator = new BusyIndicator();
        Grid.SetRow(busyIndicator, 0);
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsBusy"));
        grid.Children.Add(busyIndicator);

        Content = new ScrollView { Content = grid };
    }

    /// <summary>
    /// One document row: its name and file name open it; the download icon (Windows) and the share
    /// icon (phones) share the right-hand column.
    /// </summary>
    private object LoadDocumentTemplate()
    {
        // Tapping anywhere in the name and file-name stack opens the document.
        var text = new VerticalStackLayout();
        text.GestureRecognizers.Add(CreateDocumentTap(ViewDocument_OnTapped));
        var name = new Label
        {
            FontSize = Resource<double>("ListItemTitleFontSize"),
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = Resource<Color>("HyperlinkColor")
        };
        name.SetBinding(Label.TextProperty, new Binding("DocumentName"));
        text.Children.Add(name);

        var fileName = new Label
        {
            FontSize = Resource<double>("ListItemAccentFontSize"),
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = Resource<Color>("ListItemAccentColor")
        };
        // The file-name line collapses when the IsTextVisibleConverter result hides it, so a row
        // can show only the document name.
        fileName.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("FileName", converter: Resource<IValueConverter>("IsTextVisibleConverter")));
        fileName.SetBinding(Label.TextProperty, new Binding("FileName"));
        text.Children.Add(fileName);

        // Both icons go in the Auto column and their visibility is fixed by platform. WinUI shows
        // only download, iOS and Android show only share, and any other platform shows neither.
        var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        grid.Add(text, 0);
        grid.Add(CreateDocumentIcon(Images.Download, DeviceInfo.Platform == DevicePlatform.WinUI, DownloadDocument_OnTapped), 1);
        grid.Add(CreateDocumentIcon(Images.Share,
            DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android, ShareDocument_OnTapped), 1);
        return grid;
    }

    private SvgCachedImageTinted CreateDocumentIcon(string source, bool isVisible, EventHandler<TappedEventArgs> tapped)
    {
        var icon = new SvgCachedImageTinted
        {
            HeightRequest = 20,
            WidthRequest = 20,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Source = source,
            IsVisible = isVisible,
            TintColor = Resource<Color>("HyperlinkColor")
        };
        icon.GestureRecognizers.Add(CreateDocumentTap(tapped));
        return icon;
    }

    /// <summary>
    /// The row's document is the tap's parameter, which the page's handlers read.
    /// </summary>
    private static TapGestureRecognizer CreateDocumentTap(EventHandler<TappedEventArgs> tapped)
    {
        var tap = new TapGestureRecognizer();
        // The binding path is ".", so the parameter is the row's own binding context, which is the
        // item from ExhibitorDocuments.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        tap.Tapped += tapped;
        return tap;
    }

    private CustomImageButton CreateActionButton(string visibilityPath, string image, string colorKey,
        string commandPath, Thickness? imageMargin)
    {
        var button = new CustomImageButton();
        button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));
        button.SetValue(CustomImageButton.ImageProperty, image);
        button.SetValue(CustomImageButton.ButtonColorProperty, Resource<object>(colorKey));
        button.SetBinding(CustomImageButton.CommandProperty, new Binding(commandPath));
        button.SetValue(CustomImageButton.ImageHeightRequestProperty, 25d);
        button.SetValue(CustomImageButton.ImageWidthRequestProperty, 25d);
        button.SetValue(CustomImageButton.ButtonHeightRequestProperty, 50d);
        button.SetValue(CustomImageButton.ButtonWidthRequestProperty, 50d);
        // A null margin leaves the button's own ImageMargin default in place; the meeting button
        // passes null.
        if (imageMargin.HasValue)
        {
            button.SetValue(CustomImageButton.ImageMarginProperty, imageMargin.Value);
        }
        return button;
    }

    /// <summary>
    /// Visibility is passed in as a binding because the email link binds the ShowEmailLink flag
    /// directly, while the other links run their text through IsTextVisibleConverter. The caller
    /// sets Handle, which is why the video link can use fixed text.
    /// </summary>
    private SocialMediaLink CreateSocialLink(BindingBase visibility, string colorKey, string icon, string commandPath)
    {
        var link = new SocialMediaLink();
        link.SetBinding(VisualElement.IsVisibleProperty, visibility);
        link.SetValue(SocialMediaLink.ButtonColorProperty, Resource<object>(colorKey));
        link.SetValue(SocialMediaLink.IconProperty, icon);
        link.SetBinding(SocialMediaLink.CommandProperty, new Binding(commandPath));
        return link;
    }

    private T Resource<T>(string key)
    {
        // Page resources are checked first, so a page-level key overrides an application-level key
        // with the same name.
        if (Resources.TryGetValue(key, out var value)
            || Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            // The stored value must be exactly of type T, because a boxed value of a different
            // type makes this cast throw.
            return (T)value;
        }
        // A missing key yields default(T), for example 0 for a double font size or null for a
        // converter or style.
        return default;
    }
}
