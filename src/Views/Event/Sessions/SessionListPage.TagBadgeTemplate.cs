/*
 * Builds a tag badge template: each item becomes a Border around a Label, bound by property name
 * to the item's tag name and colours.
 */
namespace EvdeTo.Views.Event.Sessions;

using CommunityToolkit.Maui.Views;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui.Controls;
using Mopups.Services;
using System.Runtime.CompilerServices;
using EvdeTo.Views.Shared;
using ZXing.Net.Maui;

public partial class SessionListPage : BaseContentPage
{
    private static DataTemplate CreateSessionTagTemplate()
    {
        // The factory runs once per item, so no two tags share views.
        return new DataTemplate(() =>
        {
            var tagLabel = new Label();
            tagLabel.SetBinding(Label.TextProperty, nameof(SessionTagModel.TagName));
            tagLabel.SetBinding(Label.TextColorProperty, nameof(SessionTagModel.TextColor));

            var tagBorder = new Border
            {
                Content = tagLabel
            };
            // The colour goes on the Border, so it fills the badge around the text.
            tagBorder.SetBinding(VisualElement.BackgroundColorProperty, nameof(SessionTagModel.TagColor));

            return tagBorder;
        });
    }
}
