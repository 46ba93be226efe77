/*
 * A one-row list cell that shows a video address as wrapping text in the hyperlink colour. A tap
 * raises VideoUriTappedEvent, which passes only the sender, so a subscriber has to know the
 * address itself.
 */
using EvdeTo.Helpers;

namespace EvdeTo.Controls
{
    public class VideoViewCell : ViewCell
    {
        public delegate void VideoUriTappedEventHandler(object sender);

        public event VideoUriTappedEventHandler VideoUriTappedEvent;

        /// <summary>
        /// The font size defaults to 16 and is used only for the address label.
        /// </summary>
        public VideoViewCell(string videoUri, int textFontSize = 16)
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(),
                },
                Padding = new Thickness(20, 10),
                RowSpacing = 0,
                BackgroundColor = Colors.Transparent
            };
           
            var videoLabel= new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = textFontSize,
                TextColor = ResourceHelper.Get<Color>("HyperlinkColor"),
                Text = videoUri,
                LineBreakMode = LineBreakMode.WordWrap,
            };

            grid.Add(videoLabel, 0, 0);

            View = grid;
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            // The event carries no address, only the cell, and it runs after the base tap
            // handling.
            VideoUriTappedEvent?.Invoke(this);
        }
    }
}
