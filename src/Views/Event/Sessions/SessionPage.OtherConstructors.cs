/*
 * Shows one event session: the page binds a SessionPageViewModel, and each time it appears it
 * gives every presenter, moderator, other speaker, sponsor and activity in the session a command
 * that opens the matching details page through NavigationService. When the page disappears, it
 * clears those commands again for the speakers and sponsors. It also builds a speaker row template
 * in code, with sizes, colours and converters taken from resources that are looked up on the page
 * first and then on the application.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Actions;
using EvdeTo.Api;
using EvdeTo.Models;
using EvdeTo.ViewModels.Event.Sessions;
using EvdeTo.ViewModels.Event.Speakers;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Actions.Navigation;
using EvdeTo.Interfaces;
using EvdeTo.ViewModels.Event.Exhibitors;
using EvdeTo.ViewModels.Event.Activities;
using EvdeTo.Views.Event.Activities;
using EvdeTo.Views.Event.Exhibitors;
using EvdeTo.Views.Event.Speakers;
using EvdeTo.Views.Shared;
using EvdeTo.Actions.Mail;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;

namespace EvdeTo.Views.Event.Sessions;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SessionPage : BaseContentPage
{
    /// <summary>
    /// Set by either constructor and also used as the BindingContext; OnAppearing and
    /// OnDisappearing read its Session.
    /// </summary>
    private SessionPageViewModel _viewModel;

    public SessionPage()
    {
        InitializeComponent();

        // GetRequiredService throws if no SessionPageViewModel is registered, so this constructor
        // depends on that registration.
        _viewModel = ServiceProvider.GetRequiredService<SessionPageViewModel>();
        BindingContext = _viewModel;
    }

    /// <summary>
    /// Uses the supplied instance rather than resolving one, so a caller can pass in a view model
    /// that is already initialized.
    /// </summary>
    public SessionPage(SessionPageViewModel viewModel)
    {
        InitializeComponent();

        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // ToList copies each collection so ForEach can run on it, and each lambda captures its own
        // x, so a tapped row navigates with that row's data; if Session or a list is null, the ?.
        // chain skips the assignment.
        _viewModel.Session?.Presenters?.ToList().ForEach(x => x.ListItemCommand = new RelayCommand(() => NavigateToSpeaker(x)));
        _viewModel.Session?.Moderators?.ToList().ForEach(x => x.ListItemCommand = new RelayCommand(() => NavigateToSpeaker(x)));
        _viewModel.Session?.Other?.ToList().ForEach(x => x.ListItemCommand = new RelayCommand(() => NavigateToSpeaker(x)));

        // Sponsors are speaker summary models too, but they route to the exhibitor details page
        // instead.
        _viewModel.Session?.Sponsors?.ToList().ForEach(x => x.ListItemCommand = new RelayCommand(() => NavigateToExhibitor(x)));

        _viewModel.Session?.Activities?.ToList().ForEach(x => x.ListItemCommand = new RelayCommand(() => NavigateToActivity(x)));
    }

    private void NavigateToSpeaker(EventSpeakerSummaryModel x)
    {
        Action navCommand = NavToSpeakerDetailsWrapper;
        navCommand!.Invoke();

        // x.Id!.Value throws InvalidOperationException when Id is null, so every speaker row needs
        // an Id before it is tapped.
        void NavToSpeakerDetailsWrapper() => NavigationService.NavigateFromMenuAsync<SpeakerDetailsPage, SpeakerDetailsPageViewModel>(vm => vm
            .Initialize(x.Id!.Value, x.Id, x.Name!, x.PhotoUri!));
    }

    private void NavigateToActivity(EventActivityListModel x)
    {
        Action navCommand = NavToActivityDetailsWrapper;
        navCommand!.Invoke();

        // Passes ShortName when it is present and falls back to FullName, so the details title
        // gets the shorter name where one exists.
        void NavToActivityDetailsWrapper() => NavigationService.NavigateFromMenuAsync<ActivityDetailsPage, ActivityDetailsPageViewModel>(vm => vm
            .Initialize(x.ActivityId, x.ActivityId, x.ShortName ?? x.FullName!, x.LogoUri!, x.DescriptionHtml!, x.MapLink!, x.T1Model, x.Hours, x.PhoneT1, x.Mhnum, x.WebsiteUri));
    }

    private void NavigateToExhibitor(EventSpeakerSummaryModel x)
    {
        Action navCommand = NavToExhibitorDetailsWrapper;
        navCommand!.Invoke();

        // Only the id and name are known for a sponsor, so every later argument is passed as null.
        void NavToExhibitorDetailsWrapper() => NavigationService.NavigateFromMenuAsync<ExhibitorDetailsPage, ExhibitorDetailsPageViewModel>(vm => vm
            .Initialize(x.Id!.Value, x.Id, x.Name!, null, null, null, null, null, null, null, null, null, null, null, null));
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Setting the commands to null drops the closures that refer to this page; OnAppearing
        // assigns fresh ones the next time the page is shown.
        _viewModel.Session?.Presenters?.ToList().ForEach(x => x.ListItemCommand = null);
        _viewModel.Session?.Moderators?.ToList().ForEach(x => x.ListItemCommand = null);
        _viewModel.Session?.Other?.ToList().ForEach(x => x.ListItemCommand = null);

        _viewModel.Session?.Sponsors?.ToList().ForEach(x => x.ListItemCommand = null);
    }

    private DataTemplate CreateSpeakerListItemTemplate() => new DataTemplate(() =>
    {
        var tapGestureRecognizer = new TapGestureRecognizer();
        // Binding "." makes the row's own item the CommandParameter, so SpeakerListItem_OnTapped
        // receives the tapped speaker.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        tapGestureRecognizer.Tapped += SpeakerListItem_OnTapped;

        // The casts throw if a resource is missing or has another type, for example if
        // ListItemImageSize is not a double.
        var photoImage = new CachedImage
        {
            Margin = new Thickness(0, 0, 10, 0),
            Aspect = Aspect.AspectFit,
            CacheDuration = (TimeSpan?)FindResource("ImageCacheDurationInDays"),
            HeightRequest = (double)FindResource("ListItemImageSize"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = (double)FindResource("ListItemImageSize"),
        };
        photoImage.SetBinding(CachedImage.SourceProperty, new Binding("PhotoUri", converter: (IValueConverter)FindResource("PhotoOrDefaultConverter")));
        // Crops the photo to a circle after loading; the converter above supplies the image source
        // from PhotoUri.
        photoImage.Transformations.Add(new CircleTransformation());

        var nameLabel = new Label
        {
            FontSize = (double)FindResource("ListItemTitleFontSize"),
            LineBreakMode = LineBreakMode.TailTruncation,
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
        nameLabel.SetValue(Label.TextColorProperty, FindResource("ListItemTitleColor"));

        var titleLabel = new Label
        {
            FontSize = (double)FindResource("ListItemAccentFontSize"),
            LineBreakMode = LineBreakMode.TailTruncation,
        };
        // The visibility comes from Title through IsTextVisibleConverter, so the line's presence
        // depends on the converter's result for that text; Organization is handled the same way
        // below.
        titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Title", converter: (IValueConverter)FindResource("IsTextVisibleConverter")));
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
        titleLabel.SetValue(Label.TextColorProperty, FindResource("ListItemAccentColor"));

        var organizationLabel = new Label
        {
            FontSize = (double)FindResource("ListItemAccentFontSize"),
            LineBreakMode = LineBreakMode.TailTruncation,
        };
        organizationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Organization", converter: (IValueConverter)FindResource("IsTextVisibleConverter")));
        organizationLabel.SetBinding(Label.TextProperty, new Binding("Organization"));
        organizationLabel.SetValue(Label.TextColorProperty, FindResource("ListItemAccentColor"));

        var textLayout = new VerticalStackLayout
        {
            Spacing = 0,
            VerticalOptions = LayoutOptions.Start,
        };
        textLayout.Children.Add(nameLabel);
        textLayout.Children.Add(titleLabel);
        textLayout.Children.Add(organizationLabel);

        var itemLayout = new HorizontalStackLayout
        {
            BindingContext = new EventSpeakerSummaryModel(),
        };
        itemLayout.GestureRecognizers.Add(tapGestureRecognizer);
        itemLayout.Children.Add(photoImage);
        itemLayout.Children.Add(textLayout);

        return itemLayout;
    });

    /// <summary>
    /// Checks the page's Resources first, then the application's; the indexer throws
    /// KeyNotFoundException if neither has the key, and Application.Current must be set.
    /// </summary>
    private object FindResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key];
}
