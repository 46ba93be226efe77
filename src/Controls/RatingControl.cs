/*
 * Declares two rating views. RatingControl only exposes bindable Value, Count and IsReadOnly
 * properties, with defaults 0, 0 and false. ShowRatingControl draws a row of five stars from a
 * double Rating. It reads the rating back as a count of half stars rounded to a whole number, then
 * picks a full, half or empty image for each star. Every change to Rating rebuilds the whole row
 * of images.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace EvdeTo.Controls;

public class RatingControl : ContentView
{
    #region Dependency Properties

    //value
    public static BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(int), typeof(RatingControl), 0,
        BindingMode.OneWay);

    //scale
    public static BindableProperty CountProperty = BindableProperty.Create("Count", typeof(int), typeof(RatingControl), 0,
        BindingMode.OneWay);

    //is readonly
    public static BindableProperty IsReadOnlyProperty = BindableProperty.Create("IsReadOnly", typeof(bool),
        typeof(RatingControl), false, BindingMode.OneWay);

    #endregion

    public RatingControl()
    {
    }

    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public int Count
    {
        get => (int)GetValue(CountProperty);
        set => SetValue(CountProperty, value);
    }

    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }
}

public class ShowRatingControl : ContentView
{
    #region DependencyProperties

    public static readonly BindableProperty RatingProperty = BindableProperty.Create(
        propertyName: nameof(Rating),
        returnType: typeof(double),
        declaringType: typeof(ShowRatingControl),
        defaultValue: (double)0,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            var control = (ShowRatingControl)bindable;
            control.GenerateDisplay();
        });

    public double Rating
    {
        // Math.Round uses banker's rounding here, so exact midpoints go to the even count. A
        // rating of 1.25 gives 2.5 half stars, which rounds to 2; a rating of 1.75 gives 3.5,
        // which rounds to 4.
        get
        {
            // Rounding to full star or half or empty 
            var r = (int)Math.Round((double)GetValue(RatingProperty) * 2);
            return r;
        }
        set => SetValue(RatingProperty, value);
    }

    #endregion

    private List<Image> StarImages { get; set; }

    public ShowRatingControl()
    {
        GenerateDisplay();
    }

    //Rating is 2x our rating out of 10.
    //For ratings out of 5, this allows for the half-star display
    private void GenerateDisplay()
    {
        StarImages = new List<Image>();
        for (var i = 0; i < 5; i++) StarImages.Add(new Image());

        var sl = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Start,
            Padding = 0,
            Spacing = 0,
            Children = {
                StarImages[0],
                StarImages[1],
                StarImages[2],
                StarImages[3],
                StarImages[4] }
        };

        UpdateStarsDisplay();

        Content = sl;
    }

    public void UpdateStarsDisplay()
    {
        for (var i = 0; i < StarImages.Count; i++)
            StarImages[i].Source = GetStarFileName(i);
    }

    /// <summary>
    /// The star at index position is full when the half-star count reaches (position + 1) * 2, and
    /// half when it reaches one less than that. For a stored rating of 3.7, Rating is 7. Stars 0 to
    /// 2 (thresholds 2, 4, 6) are full. Star 3 (threshold 8) is half, since 7 &gt;= 7. Star 4
    /// (threshold 10) is empty.
    /// </summary>
    private string GetStarFileName(int position)
    {
        var threshold = (position + 1) * 2;
        if (Rating >= threshold)
            return "star_full_small.png";

        return Rating >= threshold - 1 ? "star_half_small.png" : "star_empty_small.png";
    }
}
