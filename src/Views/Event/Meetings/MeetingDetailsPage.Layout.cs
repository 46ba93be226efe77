/*
 * Builds the meeting details page in code: header with accept/decline links, meeting info,
 * response buttons, a participants list and overlays, all bound to view-model properties and
 * commands.
 */
using EvdeTo.Controls;
using EvdeTo.Converters;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Meetings
{
    public partial class MeetingDetailsPage : BaseContentPage
    {
        MeetingDetailsPage MeetingDetails;
        public MeetingDetailsPage(MeetingDetailsViewModel viewModel)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the given view model replaces the one created
            // there.
            BindingContext = _viewModel = viewModel;
        }

        /// <summary>
        /// Resources are looked up on the page first, then in the application's resources.
        /// </summary>
        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("MeetingDetails", this);
            if (StyleId == null)
                StyleId = "MeetingDetails";
            MeetingDetails = this;

            Resources = new ResourceDictionary
            {
                { "MeetingUserStatusStringConverter", new MeetingUserStatusStringConverter() },
                { "MeetingStatusStringColorConverter", new MeetingStatusStringColorConverter() },
                { "UserHasNotRespondedToMeetingInvitationConverter", new UserHasNotRespondedToMeetingInvitationConverter() }
            };

            object Resource(string key)
            {
                if (Resources.TryGetValue(key, out var value))
                    return value;
                object appValue = null;
                Application.Current?.Resources.TryGetValue(key, out appValue);
                return appValue;
            }

            Title = Strings.MeetingDetails;
            SetValue(VisualElement.BackgroundColorProperty, Resource("EventPageBackgroundColor"));
            BindingContext = new MeetingDetailsViewModel();

            // Header: title with accept / decline links
            var titleLabel = new Label { FontSize = 22d, LineBreakMode = LineBreakMode.TailTruncation };
            Grid.SetColumn(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titleLabel.SetValue(Label.TextColorProperty, Resource("CellTitleColor"));

            var acceptImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 10d,
                WidthRequest = 10d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("check_green.png")
            };
            var acceptImageTap = new TapGestureRecognizer();
            acceptImageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AcceptCommand"));
            acceptImage.GestureRecognizers.Add(acceptImageTap);

            var acceptLabel = new Label
            {
                BackgroundColor = Colors.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            acceptLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)Resource("StringToUpperConverter"), converterParameter: Strings.Accept));
            acceptLabel.SetValue(Label.TextColorProperty, Resource("MeetingAcceptedColor"));
            var acceptLabelTap = new TapGestureRecognizer();
            acceptLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AcceptCommand"));
            acceptLabel.GestureRecognizers.Add(acceptLabelTap);

            var acceptLink = new HorizontalStackLayout();
            acceptLink.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptLink"));
            acceptLink.Children.Add(acceptImage);
            acceptLink.Children.Add(acceptLabel);

            var declineImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 10d,
                WidthRequest = 10d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("times_red.png")
            };
            var declineImageTap = new TapGestureRecognizer();
            declineImageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeclineCommand"));
            declineImage.GestureRecognizers.Add(declineImageTap);

            var declineLabel = new Label
            {
                BackgroundColor = Colors.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            declineLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)Resource("StringToUpperConverter"), converterParameter: Strings.Decline));
            declineLabel.SetValue(Label.TextColorProperty, Resource("MeetingDeclinedColor"));
            var declineLabelTap = new TapGestureRecognizer();
            declineLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeclineCommand"));
            declineLabel.GestureRecognizers.Add(declineLabelTap);

            var declineLink = new HorizontalStackLayout();
            declineLink.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineLink"));
            declineLink.Children.Add(declineImage);
            declineLink.Children.Add(declineLabel);

            var links = new VerticalStackLayout();
            Grid.SetColumn(links, 1);
            links.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDeclineMeetingDisabled", converter: (IValueConverter)Resource("InverseBoolConverter")));
            links.Children.Add(acceptLink);
            links.Children.Add(declineLink);

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.Children.Add(titleLabel);
            headerGrid.Children.Add(links);

            // Meeting information
            var dateLabel = new Label { FontSize = 16d, LineBreakMode = LineBreakMode.TailTruncation };
            dateLabel.SetBinding(Label.TextProperty, new Binding("FormattedMeetingDate"));
            dateLabel.SetValue(Label.TextColorProperty, Resource("TextColor"));

            var locationLabel = new Label { FontSize = 14d, LineBreakMode = LineBreakMode.TailTruncation };
            locationLabel.SetBinding(Label.TextProperty, new Binding("Location"));
            locationLabel.SetValue(Label.TextColorProperty, Resource("AccentTextColor"));

            var descriptionLabel = new Label { FontSize = 14d, LineBreakMode = LineBreakMode.WordWrap };
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: (IValueConverter)Resource("IsTextVisibleConverter")));
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            descriptionLabel.SetValue(Label.TextColorProperty, Resource("AccentTextColor"));

            // Accept / decline buttons
            var acceptButton = new Button
            {
                Margin = new Thickness(0d, 0d, 10d, 0d),
                BorderWidth = 1d,
                CornerRadius = 23,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14d,
                HeightRequest = 46d,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 130d,
                TextColor = Colors.White
            };
            acceptButton.SetValue(VisualElement.BackgroundColorProperty, Resource("MeetingAcceptedColor"));
            acceptButton.SetValue(Button.BorderColorProperty, Resource("MeetingAcceptedColor"));
            acceptButton.SetBinding(Button.CommandProperty, new Binding("AcceptCommand"));
            acceptButton.SetBinding(Button.TextProperty, new Binding(".", converter: (IValueConverter)Resource("StringToUpperConverter"), converterParameter: Strings.Accept));

            var declineButton = new Button
            {
                BackgroundColor = Colors.White,
                BorderWidth = 1d,
                CornerRadius = 23,
                FontAttributes = FontAttributes.None,
                FontSize = 14d,
                HeightRequest = 46d,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 130d
            };
            declineButton.SetValue(Button.BorderColorProperty, Resource("MeetingDeclinedColor"));
            declineButton.SetBinding(Button.CommandProperty, new Binding("DeclineCommand"));
            declineButton.SetBinding(Button.TextProperty, new Binding(".", converter: (IValueConverter)Resource("StringToUpperConverter"), converterParameter: Strings.Decline));
            declineButton.SetValue(Button.TextColorProperty, Resource("MeetingDeclinedColor"));

            var buttons = new HorizontalStackLayout
            {
                Margin = new Thickness(0d, 15d, 0d, 0d),
                VerticalOptions = LayoutOptions.Center
            };
            buttons.SetBinding(VisualElement.IsVisibleProperty, new Binding("MeetingUserStatus", converter: (IValueConverter)Resource("UserHasNotRespondedToMeetingInvitationConverter")));
            buttons.Children.Add(acceptButton);
            buttons.Children.Add(declineButton);

            var buttonsContainer = new VerticalStackLayout();
            buttonsContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDeclineMeetingDisabled", converter: (IValueConverter)Resource("InverseBoolConverter")));
            buttonsContainer.Children.Add(buttons);

            var detailsLayout = new VerticalStackLayout { Margin = new Thickness(20d, 0d) };
            Grid.SetRow(detailsLayout, 0);
            detailsLayout.Children.Add(headerGrid);
            detailsLayout.Children.Add(dateLabel);
            detailsLayout.Children.Add(locationLabel);
            detailsLayout.Children.Add(descriptionLabel);
            detailsLayout.Children.Add(buttonsContainer);

            // Participants
            var participantsLabel = new Label { FontSize = 18d, Text = Strings.Participants };
            Grid.SetRow(participantsLabel, 0);
            participantsLabel.SetValue(Label.TextColorProperty, Resource("TitleColor"));

            var separator = new BoxView
            {
                BackgroundColor = Colors.LightGray,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(separator, 1);

            var attendeesList = new CollectionView();
            Grid.SetRow(attendeesList, 2);
            attendeesList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("MeetingAttendees"));
            attendeesList.ItemTemplate = new DataTemplate(new AttendeeRowTemplate { root = this }.LoadDataTemplate);

            var participantsGrid = new Grid
            {
                Padding = new Thickness(20d),
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(participantsGrid, 1);
            participantsGrid.SetValue(VisualElement.BackgroundColorProperty, Resource("BodyBackgroundColor"));
            participantsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            participantsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            participantsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            participantsGrid.Children.Add(participantsLabel);
            participantsGrid.Children.Add(separator);
            participantsGrid.Children.Add(attendeesList);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0d, 20d, 0d, 0d),
                RowSpacing = 30d,
                VerticalOptions = LayoutOptions.Fill
            };
            contentGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoaded"));
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.Children.Add(detailsLayout);
            contentGrid.Children.Add(participantsGrid);

            // Overlays
            var actionSuccessfulIndicator = new ActionSuccessfulIndicator();
            Grid.SetRow(actionSuccessfulIndicator, 0);
            actionSuccessfulIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowActionSuccessfulMessage"));

            var busyIndicator = new BusyIndicator();
            Grid.SetRow(busyIndicator, 0);
            busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsBusy"));

            var rootGrid = new Grid();
            rootGrid.Children.Add(contentGrid);
            rootGrid.Children.Add(actionSuccessfulIndicator);
            rootGrid.Children.Add(busyIndicator);

            Content = new ScrollView { Content = rootGrid };
        }
    }
}
