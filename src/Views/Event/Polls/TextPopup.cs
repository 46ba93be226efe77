using CommunityToolkit.Maui.Views;

namespace EvdeTo.Views.Event.Polls;

/// <summary>
/// An item TextPopup lists for picking.
/// </summary>
public class PollOptionSample
{
    public string? Answer { get; set; }
}

/// <summary>
/// What TextPopup closes with: whether OK was tapped, the typed text, the picked items and the
/// checkbox state (ShowAgain).
/// </summary>
public record TextPopupResult(bool PerformedOK, string? Text, List<PollOptionSample>? DefaultAnswerOptionSelected, bool ShowAgain);

/// <summary>
/// Asks for one line of text. Items are listed for picking, each shown through listItemDataTemplate
/// or else by its itemTextPath property; showCheckbox adds a checkbox whose state comes back as
/// ShowAgain.
/// </summary>
public class TextPopup : Popup<TextPopupResult>
{
    public TextPopup(string text, string title, string okText, string cancelText, List<PollOptionSample>? items = null, string? itemTextPath = null,
        bool showCheckbox = false, string? checkboxCaptionText = null, bool checkboxChecked = false, DataTemplate? listItemDataTemplate = null)
    {
        var entry = new Entry { Text = text };
        var list = new CollectionView
        {
            ItemsSource = items,
            IsVisible = items?.Count > 0,
            SelectionMode = SelectionMode.Multiple,
            ItemTemplate = listItemDataTemplate ?? new DataTemplate(() =>
            {
                var label = new Label { Padding = 5 };
                label.SetBinding(Label.TextProperty, itemTextPath ?? ".");
                return label;
            })
        };
        var checkBox = new CheckBox { IsChecked = checkboxChecked };
        var okButton = new Button { Text = okText };
        var cancelButton = new Button { Text = cancelText };
        okButton.Clicked += async (_, _) => await CloseAsync(new TextPopupResult(true, entry.Text?.Trim(), list.SelectedItems.OfType<PollOptionSample>().ToList(), checkBox.IsChecked));
        cancelButton.Clicked += async (_, _) => await CloseAsync(new TextPopupResult(false, null, null, false));

        Content = new VerticalStackLayout
        {
            Padding = 20,
            Spacing = 10,
            Children =
            {
                new Label { Text = title, FontSize = 18, FontAttributes = FontAttributes.Bold },
                entry,
                list,
                new HorizontalStackLayout { IsVisible = showCheckbox, Children = { checkBox, new Label { Text = checkboxCaptionText, VerticalOptions = LayoutOptions.Center } } },
                new HorizontalStackLayout { HorizontalOptions = LayoutOptions.End, Spacing = 10, Children = { cancelButton, okButton } }
            }
        };
    }
}
