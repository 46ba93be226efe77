/*
 * Builds the data template for each sponsor row on the session page: a rounded, cached logo beside
 * the sponsor's name and short description, all bound to the row's item. Sizes, colours, cache
 * duration and converters come from FindSponsorItemResource. A tap hands the row's bound item to
 * SponsorListItem_OnTapped.
 */
using System;
using Microsoft.Maui.Controls;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
namespace EvdeTo.Views.Event.Sessions
{
  public partial class SessionPage : BaseContentPage
  {
    private DataTemplate CreateSponsorListItemTemplate()
    {
      return new DataTemplate(() =>
      {
        // The list sets each row's binding context to its item, which replaces this initial model.
        var itemLayout = new HorizontalStackLayout
        {
          BindingContext = new EventSponsorSummaryModel()
        };

        var tapGesture = new TapGestureRecognizer();
        // The self path binds the parameter to the binding context itself, so the tap handler
        // receives the whole sponsor item.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(Binding.SelfPath));
        tapGesture.Tapped += SponsorListItem_OnTapped;
        itemLayout.GestureRecognizers.Add(tapGesture);

        var logoImage = new CachedImage
        {
          Margin = new Thickness(0, 0, 10, 0),
          Aspect = Aspect.AspectFit,
          HorizontalOptions = LayoutOptions.Center,
          VerticalOptions = LayoutOptions.Start
        };
        logoImage.CacheDuration = (TimeSpan?)FindSponsorItemResource("ImageCacheDurationInDays");
        // A missing key makes the lookup return null, which throws on these double casts, while
        // the nullable TimeSpan cast above just yields null.
        logoImage.HeightRequest = (double)FindSponsorItemResource("ListItemImageSize");
        logoImage.SetBinding(CachedImage.SourceProperty,
          new Binding("LogoUri", converter: (IValueConverter)FindSponsorItemResource("SponsorOrDefaultConverter")));
        logoImage.WidthRequest = (double)FindSponsorItemResource("ListItemImageSize");
        logoImage.Transformations.Add(new RoundedTransformation { Radius = 20 });
        itemLayout.Children.Add(logoImage);

        var textLayout = new VerticalStackLayout
        {
          Spacing = 0,
          VerticalOptions = LayoutOptions.Start
        };

        var nameLabel = new Label
        {
          FontSize = (double)FindSponsorItemResource("ListItemTitleFontSize"),
          LineBreakMode = LineBreakMode.TailTruncation
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
        // SetValue takes the looked-up object without a cast, so a missing colour resource passes
        // null instead of throwing.
        nameLabel.SetValue(Label.TextColorProperty, FindSponsorItemResource("ListItemTitleColor"));
        textLayout.Children.Add(nameLabel);

        var descriptionLabel = new Label
        {
          FontSize = (double)FindSponsorItemResource("ListItemAccentFontSize")
        };
        // Visibility comes from the same ShortDescription value as the text, run through the
        // looked-up converter.
        descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
          new Binding("ShortDescription", converter: (IValueConverter)FindSponsorItemResource("IsTextVisibleConverter")));
        descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
        descriptionLabel.SetBinding(Label.TextProperty, new Binding("ShortDescription"));
        descriptionLabel.SetValue(Label.TextColorProperty, FindSponsorItemResource("ListItemAccentColor"));
        textLayout.Children.Add(descriptionLabel);

        itemLayout.Children.Add(textLayout);
        return itemLayout;
      });
    }

    private object FindSponsorItemResource(string key)
    {
      // Page resources are checked before the application's, so a page-level key overrides an
      // application one; if neither has the key, the result is null.
      if (Resources.TryGetValue(key, out var value))
        return value;
      if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        return value;
      return null;
    }
  }
}
