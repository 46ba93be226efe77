/*
 * Builds the list item template for sponsors: a vertical stack of logo, name and short
 * description, each bound by property name to the item's sponsor model. The short description is
 * also the stack's accessibility description, and a tap on the stack passes the item to
 * SponsorListItem_OnTapped.
 */
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    DataTemplate CreateSponsorItemTemplate()
    {
        // The factory runs for each item created, so every item gets its own controls and tap
        // recognizer.
        return new DataTemplate(() =>
        {
            var logoImage = new Image();
            logoImage.SetBinding(Image.SourceProperty, nameof(EventSponsorSummaryModel.LogoUri));

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(EventSponsorSummaryModel.Name));

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, nameof(EventSponsorSummaryModel.ShortDescription));

            var sponsorLayout = new VerticalStackLayout
            {
                Children = { logoImage, nameLabel, descriptionLabel }
            };
            sponsorLayout.SetBinding(SemanticProperties.DescriptionProperty, nameof(EventSponsorSummaryModel.ShortDescription));

            var tapGesture = new TapGestureRecognizer();
            // Binding to "." hands the whole sponsor item, not one of its properties, to the tap
            // handler as its parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tapGesture.Tapped += SponsorListItem_OnTapped;
            // The recognizer sits on the stack, so the logo and both labels form one tap target.
            sponsorLayout.GestureRecognizers.Add(tapGesture);

            return sponsorLayout;
        });
    }
}
