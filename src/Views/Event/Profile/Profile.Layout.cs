/*
 * Builds the profile editing page in code as a scrollable form bound to a new ProfileViewModel,
 * with a busy overlay, a success indicator and a "Saved" badge layered over it in one root Grid.
 * InitializeComponent calls the Create* helpers, each of which returns a small Grid of caption
 * plus input. The entries made by CreateEntry and the about-me editor call SaveProfile when they
 * lose focus, while the photo and the privacy switch route to ChangeProfilePic and
 * ShareInfo_OnToggled. Styles, colors, fonts and cache settings are looked up by key through
 * FindResource, and bindings name view model properties by string path.
 */
namespace EvdeTo.Views.Event.Profile;

using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Profile;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using EvdeTo.Views.Shared;

public partial class Profile : BaseContentPage
{
    /// <summary>
    /// Stays null until InitializeComponent assigns it. Its PropertyChanged event is routed to
    /// SavedIndicator_OnPropertyChanged.
    /// </summary>
    private Border? SavedIndicator;

    /// <summary>
    /// The root Grid has no row or column definitions, so all four children share one cell and
    /// later ones draw on top. The busy overlay covers the form, and the Saved badge sits above
    /// everything. The form stays hidden until IsLoaded is true, and the email entry is disabled
    /// with no Unfocused handler, so it is shown but never edited or saved here.
    /// </summary>
    private void InitializeComponent()
    {
        Title = Strings.ProfileSettings;
        BackgroundColor = Colors.White;
        HideSoftInputOnTapped = true;
        BindingContext = new ProfileViewModel();

        var form = new VerticalStackLayout
        {
            MaximumWidthRequest = 800,
            Margin = new Thickness(0, 0, 0, 20),
            Padding = new Thickness(20, 10),
            Spacing = 20,
            HorizontalOptions = LayoutOptions.Fill
        };
        form.SetBinding(VisualElement.IsVisibleProperty, "IsLoaded");

        form.Add(CreatePrivacySection());
        form.Add(CreatePhotoSection());
        form.Add(CreateValidatedField(Strings.FirstName, "FirstNameValidationError", "FirstName"));
        form.Add(CreateValidatedField(Strings.LastName, "LastNameValidationError", "LastName"));
        form.Add(CreateField(Strings.Organization, CreateEntry("Organization", 50)));
        form.Add(CreateField(Strings.Title, CreateEntry("Title", 50)));

        var emailEntry = new Entry
        {
            Style = FindResource("FieldValueEntryStyle") as Style,
            IsEnabled = false
        };
        emailEntry.SetBinding(Entry.TextProperty, "Email");
        form.Add(CreateContactField(Strings.Email, emailEntry));
        form.Add(CreateContactField(Strings.Phone, CreateEntry("Phone", 50)));

        form.Add(CreateField(Strings.Website, CreateEntry("Website", 255)));

        var aboutMeEditor = new Editor
        {
            Style = FindResource("FieldValueEditorStyle") as Style,
            MaxLength = 2000
        };
        aboutMeEditor.SetBinding(Editor.TextProperty, "AboutMe");
        aboutMeEditor.Unfocused += SaveProfile;
        form.Add(CreateField(Strings.AboutMe, aboutMeEditor));

        form.Add(CreateSocialsSection());

        var scrollView = new ScrollView { Content = form };

        var busyIndicator = new ActivityIndicator
        {
            BackgroundColor = Colors.Transparent,
            VerticalOptions = LayoutOptions.Center,
            Color = FindResource("TextColor") as Color
        };
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
        busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

        var busyOverlay = new Grid
        {
            BackgroundColor = Colors.White,
            Opacity = 0.7
        };
        busyOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
        busyOverlay.Add(busyIndicator);

        var actionSuccessfulIndicator = new EvdeTo.Controls.ActionSuccessfulIndicator();
        actionSuccessfulIndicator.SetBinding(VisualElement.IsVisibleProperty, "ShowActionSuccessfulMessage");

        SavedIndicator = new Border
        {
            StyleId = "SavedIndicator",
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) },
            Margin = new Thickness(0, 0, 0, 20),
            Padding = new Thickness(20, 5),
            StrokeThickness = 2,
            BackgroundColor = FindResource("HyperlinkColor") as Color,
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.Center,
            Content = new Label
            {
                Text = "Saved",
                TextColor = Colors.White,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextTransform = TextTransform.Uppercase,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }
        };
        AbsoluteLayout.SetLayoutBounds(SavedIndicator, new Rect(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        AbsoluteLayout.SetLayoutFlags(SavedIndicator, AbsoluteLayoutFlags.PositionProportional);
        SavedIndicator.SetBinding(VisualElement.IsVisibleProperty, "ShowSavedIndicator");
        SavedIndicator.PropertyChanged += SavedIndicator_OnPropertyChanged;

        var root = new Grid();
        root.Add(scrollView);
        root.Add(busyOverlay);
        root.Add(actionSuccessfulIndicator);
        root.Add(SavedIndicator);

        Content = root;
    }

    /// <summary>
    /// Puts a Privacy caption above a row whose star column holds the wrapping description and
    /// whose auto column holds the switch. This way the switch keeps its natural width and the text
    /// wraps around it.
    /// </summary>
    private Grid CreatePrivacySection()
    {
        var description = new Label
        {
            Style = FindResource("FieldCaptionStyle") as Style,
            LineBreakMode = LineBreakMode.WordWrap,
            VerticalTextAlignment = TextAlignment.Center,
            Text = Strings.PublicProfileDesc
        };

        var shareSwitch = new Switch
        {
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0),
            VerticalOptions = LayoutOptions.Center
        };
        // TwoWay writes the user's toggle back to ShareProfile. The Toggled handler below runs in
        // addition to that write-back.
        shareSwitch.SetBinding(Switch.IsToggledProperty, "ShareProfile", BindingMode.TwoWay);
        shareSwitch.Toggled += ShareInfo_OnToggled;

        var shareRow = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
        };
        shareRow.Add(description, 0, 0);
        shareRow.Add(shareSwitch, 1, 0);

        var section = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            RowSpacing = 0,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        section.Add(CreateCaptionLabel(Strings.Privacy), 0, 0);
        section.Add(shareRow, 0, 1);
        return section;
    }

    /// <summary>
    /// Builds a 2x2 grid with the caption spanning both columns in row 0, and the 130x130 photo
    /// beside the change button in row 1. Tapping the photo and pressing the button both call
    /// ChangeProfilePic.
    /// </summary>
    private Grid CreatePhotoSection()
    {
        var caption = CreateCaptionLabel("Photo");
        caption.Margin = new Thickness(0, 0, 0, 10);

        var captionStack = new VerticalStackLayout();
        captionStack.Add(caption);

        var photo = new CachedImage
        {
            Aspect = Aspect.AspectFit,
            CacheDuration = FindResource("ImageCacheDurationInDays") as System.TimeSpan?,
            DownsampleToViewSize = false,
            ErrorPlaceholder = Microsoft.Maui.Controls.ImageSource.FromFile("user_placeholder.png"),
            HeightRequest = 130,
            HorizontalOptions = LayoutOptions.Start,
            LoadingPlaceholder = Microsoft.Maui.Controls.ImageSource.FromFile("image_loading.png"),
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = 130
        };
        photo.SetBinding(CachedImage.SourceProperty, "PhotoUri");

        var tap = new TapGestureRecognizer();
        tap.Tapped += ChangeProfilePic;
        photo.GestureRecognizers.Add(tap);
        // Makes the image render as a circle.
        photo.Transformations.Add(new CircleTransformation());

        var changePhotoButton = new Button
        {
            VerticalOptions = LayoutOptions.Start,
            Style = FindResource("BorderedButtonStyle") as Style,
            Text = Strings.ChangeProfilePic
        };
        changePhotoButton.Pressed += ChangeProfilePic;

        var section = new Grid
        {
            ColumnSpacing = 10,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto))
        };
        section.Add(captionStack, 0, 0);
        Grid.SetColumnSpan(captionStack, 2);
        section.Add(photo, 0, 1);
        section.Add(changePhotoButton, 1, 1);
        return section;
    }

    /// <summary>
    /// Places the caption and a validation error label side by side above a 50-character entry. For
    /// example, valuePath "FirstName" with errorPath "FirstNameValidationError" shows the error
    /// text next to the caption. The label is visible only when IsTextVisibleConverter accepts that
    /// text.
    /// </summary>
    private Grid CreateValidatedField(string caption, string errorPath, string valuePath)
    {
        var errorLabel = new Label
        {
            Style = FindResource("FieldValidationErrorLabelStyle") as Style
        };
        errorLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(errorPath, converter: FindResource("IsTextVisibleConverter") as IValueConverter));
        errorLabel.SetBinding(Label.TextProperty, errorPath);

        var header = new HorizontalStackLayout { Spacing = 5 };
        header.Add(CreateCaptionLabel(caption));
        header.Add(errorLabel);

        var field = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        field.Add(header, 0, 0);
        field.Add(CreateEntry(valuePath, 50), 0, 1);
        return field;
    }

    /// <summary>
    /// Stacks a caption over any input view. The caller owns that input's binding and any
    /// save-on-unfocus wiring.
    /// </summary>
    private Grid CreateField(string caption, View input)
    {
        var field = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        field.Add(CreateCaptionLabel(caption), 0, 0);
        field.Add(input, 0, 1);
        return field;
    }

    /// <summary>
    /// Uses three rows: caption, the "only shown to contacts" note, then the entry. The caption
    /// margin is zeroed so the note sits directly beneath it.
    /// </summary>
    private Grid CreateContactField(string caption, Entry input)
    {
        var captionLabel = CreateCaptionLabel(caption);
        captionLabel.Margin = new Thickness(0);

        var description = new Label
        {
            Style = FindResource("FieldDescriptionStyle") as Style,
            Text = Strings.OnlyShownToContacts
        };

        var field = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        field.Add(captionLabel, 0, 0);
        field.Add(description, 0, 1);
        field.Add(input, 0, 2);
        return field;
    }

    /// <summary>
    /// Builds a three-row grid with an auto-width icon column and a star-width entry column, placed
    /// under a Socials caption.
    /// </summary>
    private Grid CreateSocialsSection()
    {
        var socials = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            RowSpacing = 10,
            ColumnSpacing = 10
        };
        socials.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        socials.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        socials.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        socials.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        socials.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        // The first row gets no top icon margin. The next two get 5 units of top margin.
        AddSocialRow(socials, 0, "\uF09A", "FacebookIconColor", "FacebookHandle", new Thickness(0));
        AddSocialRow(socials, 1, "\uF08C", "LinkedInIconColor", "LinkedInHandle", new Thickness(0, 5, 0, 0));
        AddSocialRow(socials, 2, "\uF099", "TwitterIconColor", "TwitterHandle", new Thickness(0, 5, 0, 0));

        var section = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        section.Add(CreateCaptionLabel(Strings.Socials), 0, 0);
        section.Add(socials, 0, 1);
        return section;
    }

    /// <summary>
    /// Puts a glyph from the FontAwesomeBrands font, colored by colorKey, in column 0 of the given
    /// row. A 50-character entry bound to path goes in column 1.
    /// </summary>
    private void AddSocialRow(Grid grid, int row, string icon, string colorKey, string path, Thickness iconMargin)
    {
        var iconLabel = new Label
        {
            Margin = iconMargin,
            FontFamily = FindResource("FontAwesomeBrands") as string,
            FontSize = 20,
            Text = icon,
            TextColor = FindResource(colorKey) as Color,
            VerticalTextAlignment = TextAlignment.Center
        };
        grid.Add(iconLabel, 0, row);
        grid.Add(CreateEntry(path, 50), 1, row);
    }

    private Label CreateCaptionLabel(string text)
    {
        return new Label
        {
            Style = FindResource("FieldCaptionStyle") as Style,
            Text = text
        };
    }

    /// <summary>
    /// Every entry built here is limited to maxLength characters and saves the profile when it
    /// loses focus.
    /// </summary>
    private Entry CreateEntry(string path, int maxLength)
    {
        var entry = new Entry
        {
            Style = FindResource("FieldValueEntryStyle") as Style,
            MaxLength = maxLength
        };
        entry.SetBinding(Entry.TextProperty, path);
        entry.Unfocused += SaveProfile;
        return entry;
    }

    /// <summary>
    /// Looks up the key in page resources first, then in application resources.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        // Returns null when neither dictionary has the key. The callers' 'as' casts then leave
        // that property null.
        return null;
    }
}
