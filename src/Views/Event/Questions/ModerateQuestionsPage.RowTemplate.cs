/*
 * Builds in code the row template for the question moderation list. Each row is a white grid
 * showing the question, the attendee name, a bold status line and a block of action buttons. There
 * are two button blocks, one for speakers and one for everyone else. Styles and converters are
 * looked up by key, first in the page's resources and then in the application's. Each button sends
 * either its whole bound item or only its QuestionId to the page's click handlers.
 */
using System;
using EvdeTo.LocalizedResources;
using EvdeTo.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace EvdeTo.Views.Event.Questions;
public partial class ModerateQuestionsPage : BaseContentPage
{
    object LoadDataTemplate ()
    {
        // Both button blocks share these colors. The first button in a block gets a filled
        // background, and the others get only a colored border and text.
        Color answerColor = Color.FromRgb (30, 144, 255);
        Color acceptColor = Color.FromRgb (75, 155, 75);
        Color rejectColor = Color.FromRgb (206, 70, 70);

        var grid = new Grid {
            Margin = new Thickness (0, 0, 0, 1),
            Padding = new Thickness (20, 20, 20, 20),
            BackgroundColor = Colors.White,
        };
        // Five auto-height rows, so each row sizes itself to its content; the content uses rows 0
        // through 3.
        for (int i = 0; i < 5; i++)
            grid.RowDefinitions.Add (new RowDefinition (GridLength.Auto));

        var questionLabel = new Label ();
        Grid.SetRow (questionLabel, 0);
        questionLabel.SetValue (VisualElement.StyleProperty, FindStaticResource ("ListItemH1TextStyle"));
        questionLabel.SetBinding (Label.TextProperty, new Binding ("Question"));
        grid.Children.Add (questionLabel);

        var attendeeLabel = new Label ();
        Grid.SetRow (attendeeLabel, 1);
        attendeeLabel.SetValue (VisualElement.StyleProperty, FindStaticResource ("ListItemH2TextStyle"));
        attendeeLabel.SetBinding (Label.TextProperty, new Binding ("AttendeeName"));
        grid.Children.Add (attendeeLabel);

        var statusLabel = new Label { FontAttributes = FontAttributes.Bold };
        Grid.SetRow (statusLabel, 2);
        statusLabel.SetValue (VisualElement.StyleProperty, FindStaticResource ("ListItemH3TextStyle"));
        statusLabel.SetBinding (Label.TextProperty, new Binding ("StatusForDisplay"));
        grid.Children.Add (statusLabel);

        // A CommandParameter path of "." passes the whole row item, while "QuestionId" passes only
        // the id. The localized label is the converter parameter, and the binding is to the item
        // itself, so the converter's result becomes the button text.
        Button CreateButton (string styleKey, string text, EventHandler clicked, string commandParameterPath, string visiblePath)
        {
            var button = new Button ();
            button.Clicked += clicked;
            button.SetBinding (Button.CommandParameterProperty, new Binding (commandParameterPath));
            button.SetBinding (VisualElement.IsVisibleProperty, new Binding (visiblePath));
            button.SetValue (VisualElement.StyleProperty, FindStaticResource (styleKey));
            button.SetBinding (Button.TextProperty, new Binding (".", converter: (IValueConverter) FindStaticResource ("StringToUpperConverter"), converterParameter: text));
            return button;
        }

        // Both blocks go into grid row 3 and overlap there. Visibility combines the speaker flag
        // with IsAnyButtonShown through the AllTrueMultiConverter resource. The non-speaker block
        // first sends the speaker flag through InverseBoolConverter, so the two blocks take
        // opposite sides of that flag.
        FlexLayout CreateButtonRow (bool forSpeaker)
        {
            var row = new FlexLayout {
                AlignItems = FlexAlignItems.Start,
                Direction = FlexDirection.Column,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
            };
            Grid.SetRow (row, 3);
            var speakerBinding = forSpeaker
                ? new Binding ("IsLoggedInUserSpeaker")
                : new Binding ("IsLoggedInUserSpeaker", converter: (IValueConverter) FindStaticResource ("InverseBoolConverter"));
            row.SetBinding (VisualElement.IsVisibleProperty, new MultiBinding {
                Converter = (IMultiValueConverter) FindStaticResource ("AllTrueMultiConverter"),
                Bindings = { speakerBinding, new Binding ("IsAnyButtonShown") }
            });
            return row;
        }

        var speakerButtons = CreateButtonRow (true);

        // In the speaker block, Answer is the filled primary button and Accept and Reject are
        // outlined. The moderator block below reverses this emphasis.
        var speakerAnswerButton = CreateButton ("ListButtonStyle", Strings.Answer, AnswerButton_OnClicked, ".", "ShowAnswerButton");
        speakerAnswerButton.BackgroundColor = answerColor;
        speakerButtons.Children.Add (speakerAnswerButton);

        var speakerAcceptButton = CreateButton ("ListSecondaryButtonStyle", Strings.Accept, AcceptButton_OnClicked, "QuestionId", "ShowAcceptButton");
        speakerAcceptButton.BorderColor = acceptColor;
        speakerAcceptButton.TextColor = acceptColor;
        speakerButtons.Children.Add (speakerAcceptButton);

        var speakerRejectButton = CreateButton ("ListSecondaryButtonStyle", Strings.Reject, RejectButton_OnClicked, "QuestionId", "ShowRejectButton");
        speakerRejectButton.BorderColor = rejectColor;
        speakerRejectButton.TextColor = rejectColor;
        speakerButtons.Children.Add (speakerRejectButton);

        grid.Children.Add (speakerButtons);

        var moderatorButtons = CreateButtonRow (false);

        var moderatorAcceptButton = CreateButton ("ListButtonStyle", Strings.Accept, AcceptButton_OnClicked, "QuestionId", "ShowAcceptButton");
        moderatorAcceptButton.BackgroundColor = acceptColor;
        moderatorButtons.Children.Add (moderatorAcceptButton);

        var moderatorRejectButton = CreateButton ("ListButtonStyle", Strings.Reject, RejectButton_OnClicked, "QuestionId", "ShowRejectButton");
        moderatorRejectButton.BackgroundColor = rejectColor;
        moderatorButtons.Children.Add (moderatorRejectButton);

        var moderatorAnswerButton = CreateButton ("ListSecondaryButtonStyle", Strings.Answer, AnswerButton_OnClicked, ".", "ShowAnswerButton");
        moderatorAnswerButton.BorderColor = answerColor;
        moderatorAnswerButton.TextColor = answerColor;
        moderatorButtons.Children.Add (moderatorAnswerButton);

        grid.Children.Add (moderatorButtons);

        // The grid is wrapped in a ViewCell so the result can serve as a list item template.
        return new ViewCell { View = grid };
    }

    /// <summary>
    /// Page resources are checked first, so a page-level key overrides an application-level one. If
    /// neither dictionary has the key, the result is null, and the callers' casts and style
    /// assignments receive that null.
    /// </summary>
    object FindStaticResource (string key)
    {
        if (Resources != null && Resources.TryGetValue (key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out value))
            return value;
        return null;
    }
}
