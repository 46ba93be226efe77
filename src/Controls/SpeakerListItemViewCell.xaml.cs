/*
 * Builds one list cell for a speaker in code. The photo sits in the left column across the top
 * three rows. The name goes at the top of the right column, and the optional title, organization
 * and rating fill the next free rows below it. The event and speaker ids are copied from the model
 * when the cell is built, and a tap raises SpeakerListItemTappedEvent with them.
 */
using System;
using EvdeTo.Helpers;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Controls
{
    public class SpeakerListItemViewCell :ViewCell
    {
        /// <summary>
        /// The ids are kept in fields so OnTapped can report them without keeping the speaker
        /// model.
        /// </summary>
        private readonly int _eventId;
        private readonly int _speakerId;

        public delegate void SpeakerListItemTappedEventHandler(object sender, int eventId, int speakerId);

        public event SpeakerListItemTappedEventHandler SpeakerListItemTappedEvent;

        public SpeakerListItemViewCell(EventSpeakerSummaryModel speaker)
        {
            _eventId = speaker.EventId;
            _speakerId = speaker.EventSpeakerId;

            // The grid has four equal star rows and two equal star columns; only as many rows as
            // the optional fields need are filled.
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
                RowSpacing = 2,
                ColumnSpacing = 5
            };

            // A null or empty PhotoUri falls back to the bundled placeholder image. The circle
            // transformation crops the photo round. The cache duration is unboxed from
            // App.AppResources, so that entry must hold a TimeSpan.
            var photoImage = new FFImageLoading.Maui.CachedImage
            {
                Source = !string.IsNullOrEmpty(speaker.PhotoUri) ? speaker.PhotoUri : "placeholder.png",
                WidthRequest = 60d,
                HeightRequest = 60d,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5, 10, 0),
                CacheDuration = ((TimeSpan)App.AppResources["ImageCacheDurationInDays"]),
                Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation>
                {
                    new FFImageLoading.Transformations.CircleTransformation()
                }
            };

            // Grid spans here are ordered row, column, row span, so this places the photo in
            // column 0 and lets it cover the upper three rows.
            grid.AddWithSpan(photoImage,0, 0,3);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20,
                TextColor = ResourceHelper.Get<Color>("CellTitleColor"),
                Text = speaker.Name,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Unlike AddWithSpan, Add takes the column before the row, so the name goes in column
            // 1, row 0.
            grid.Add(nameLabel, 1, 0);

            // row is the next free row in column 1. For example, with no title but an
            // organization, the organization lands in row 1 and the rating in row 2. With both
            // present, the rating lands in row 3, the last row.
            var row = 1;

            if (!string.IsNullOrEmpty(speaker.Title))
            {
                var titleLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = ResourceHelper.Get<Color>("AccentTextColor"),
                    Text = speaker.Title,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                grid.Add(titleLabel, 1, row);
                row++;
            }         

            if (!string.IsNullOrEmpty(speaker.Organization))
            {
                var orgLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    TextColor = ResourceHelper.Get<Color>("AccentTextColor"),
                    Text = speaker.Organization,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                grid.Add(orgLabel,1, row);
                row++;
            }

            // The flag is read from the shared selected-event helper while the cell is built, so a
            // cell that already exists does not change if the flag changes later.
            if (SelectedEventHelper.Instance.EventInfo.AllowAttendeesToRateSpeakers)
            {
                var ratingControl = new ShowRatingControl
                {
                    Rating = speaker.Rating,
                    Margin = new Thickness(0, 2, 0, 0)
                };

                grid.Add(ratingControl,1, row);
            }
            
            View = grid;
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            // The base tap handling runs first, then subscribers get the ids captured in the
            // constructor.
            SpeakerListItemTappedEvent?.Invoke(this, _eventId, _speakerId);
        }
    }
}
