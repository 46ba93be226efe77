/*
 * Shows a registration option group as an upper-case heading with a separator line below it, then
 * one wrapped label for each option in its own row. With a null or empty option list, the view is
 * left with no content.
 */
using EvdeTo.Helpers;

namespace EvdeTo.Controls
{
    public class TicketContentView : ContentView
    {
        public TicketContentView(string registrationOptionGroupName, List<string> options)
        {
            // Returning here leaves Content unset, so even the group name is not shown.
            if (options == null || options.Count < 1)
            { 
                return;
            }
            var grid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                },
                Padding = new Thickness(0, 0, 0, 20)
            };

            var registratorOptionGroupNameLabel = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                FontSize = ResourceHelper.Get<double>("ListTitleFontSize"),
                TextColor = ResourceHelper.Get<Color>("ListTitleColor"),
                Text = registrationOptionGroupName?.ToUpper() ?? string.Empty,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = 0,
            };

            var border = new Border
            {
                Style = ResourceHelper.Get<Style>("BorderLineStyle")
            };

            grid.Add(registratorOptionGroupNameLabel, 0, 0);
            // Add takes the column then the row, so the heading is in row 0 and the separator in
            // row 1.
            grid.Add(border, 0, 1);

            // Options start after the two header rows. For example, three options fill rows 2, 3
            // and 4, giving five rows in all.
            var row = 2;
            foreach (var option in options)
            {
                // The two rows declared above are already used by the header, so each option adds
                // its own row before its label is placed there.
                grid.RowDefinitions.Add(new RowDefinition());

                var nameLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, 5),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = ResourceHelper.Get<double>("ListItemTitleFontSize"),
                    TextColor = ResourceHelper.Get<Color>("TextColor"),
                    Text = option,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                grid.Add(nameLabel, 0, row++);
            }

            Content = grid;
        }
    }
}
