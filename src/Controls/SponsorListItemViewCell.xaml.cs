/*
 * Builds one list cell for a sponsor in code. The logo sits in the left column across three rows,
 * the name is at the top of the right column, and an optional short description goes directly
 * below it. A tap raises SponsorListItemTappedEvent with the event and sponsor ids copied when the
 * cell was built.
 */
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Controls
{
    public class SponsorListItemViewCell : ViewCell
    {
        /// <summary>
        /// The ids are stored so that OnTapped can pass them on without keeping the sponsor model.
        /// </summary>
        private readonly int _eventId;
        private readonly int _sponsorId;

        public delegate void SponsorListItemTappedEventHandler(object sender, int eventId, int sponsorId);

        public event SponsorListItemTappedEventHandler SponsorListItemTappedEvent;

        public SponsorListItemViewCell(EventSponsorSummaryModel sponsor)
        {
            _eventId = sponsor.EventId;
            _sponsorId = sponsor.SponsorId;

            var grid = new Grid
            {
                Padding = new Thickness(20, 10, 10, 10),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                BackgroundColor = Colors.Transparent,
                RowSpacing = 5,
                ColumnSpacing = 5
            };

            // A null or empty LogoUri falls back to the placeholder image. No transformation is
            // applied, so the logo keeps its own shape instead of being cropped round. The cache
            // duration comes through ResourceHelper rather than a direct cast.
            var logoImage = new FFImageLoading.Maui.CachedImage
            {
                Source = !string.IsNullOrEmpty(sponsor.LogoUri) ? sponsor.LogoUri : "placeholder.png",
                WidthRequest = 60d,
                HeightRequest = 60d,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5, 10, 0),
                CacheDuration = ResourceHelper.Get<TimeSpan>("ImageCacheDurationInDays")
            };

            // The arguments are row 0, column 0, row span 3.
            grid.AddWithSpan(logoImage,0, 0, 3);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20,
                TextColor = ResourceHelper.Get<Color>("CellTitleColor"),
                Text = sponsor.Name,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Add takes the column first, so the name is at column 1, row 0.
            grid.Add(nameLabel, 1, 0);

            if (!string.IsNullOrEmpty(sponsor.ShortDescription))
            {
                var shortDescriptionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = ResourceHelper.Get<Color>("AccentTextColor"),
                    Text = sponsor.ShortDescription,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                // The description always goes in row 1. When it is missing, that row stays empty
                // and nothing moves up.
                grid.Add(shortDescriptionLabel, 1, 1);
            }

            View = grid;
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            // Subscribers receive the ids captured in the constructor after the base tap handling
            // has run.
            SponsorListItemTappedEvent?.Invoke(this, _eventId, _sponsorId);
        }
    }
}
