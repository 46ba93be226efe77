/*
 * Shows a RatingControl as a horizontal row of five star images. _starState records whether each
 * star index is filled. Both star clicks and Value changes go through UpdateStars, which first
 * writes Value as index + 1 and then redraws. Redrawing replaces each star whose state must change
 * with a new ImageView from GetStarIcon, placed at the same index. IsReadOnly, copied from the
 * control, blocks both paths.
 */
using Android.Widget;
using EvdeTo.Helpers.Extensions;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using ImageView = Android.Widget.ImageView;

namespace EvdeTo.Handlers;

public class RatingControlHandler : ViewHandler<Controls.RatingControl, LinearLayout>
{
    public new static IPropertyMapper<Controls.RatingControl, RatingControlHandler> PropertyMapper =
        new PropertyMapper<Controls.RatingControl, RatingControlHandler>(ViewHandler.ViewMapper) {
            [nameof(Controls.RatingControl.IsReadOnly)] = MapIsReadOnly,
            [nameof(Controls.RatingControl.Count)] = MapCount,
            [nameof(Controls.RatingControl.Value)] = MapValue,
        };

    public RatingControlHandler() : base(PropertyMapper)
    {
    }

    /// <summary>
    /// The number of stars is fixed at five, and it sets the valid index range to 0 through 4.
    /// </summary>
    private readonly int _noOfStars = 5;
    /// <summary>
    /// Maps a star index to whether that star is drawn filled. FillStars and UnFillStars read it to
    /// skip stars that already show the right state.
    /// </summary>
    private readonly Dictionary<int, bool> _starState = new();
    public bool IsReadOnly { get; set; }

    private static void MapValue(RatingControlHandler handler, Controls.RatingControl rating)
    {
        try
        {
            // While the control is read-only, a change to Value does not redraw the stars.
            if (handler.IsReadOnly) return;

            var ratingValue = rating.Value;
            // Value is turned into a star index. For example, Value 3 gives index 2, and Value 0
            // gives -1, which clears every star. UpdateStars then sets Value to the same number
            // again.
            handler.UpdateStars(ratingValue - 1);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private static void MapCount(RatingControlHandler handler, Controls.RatingControl rating)
    {
    }

    private static void MapIsReadOnly(RatingControlHandler handler, Controls.RatingControl rating)
    {
        handler.IsReadOnly = rating.IsReadOnly;
    }

    protected override LinearLayout CreatePlatformView()
    {
        var starContainer = new LinearLayout(Context) {
            Orientation = Orientation.Horizontal
        };
        starContainer.Orientation = Orientation.Horizontal;
        starContainer.SetGravity(Android.Views.GravityFlags.Left);
        IsReadOnly = VirtualView.IsReadOnly;
        for (var i = 0; i < _noOfStars; i++)
        {
            // Stars whose index is below Value start filled. For example, Value 3 fills indices 0,
            // 1 and 2.
            var isStarFilled = i < VirtualView.Value;
            var starView = GetStarIcon(i, isStarFilled);
            starContainer.AddView(starView, i);
        }

        return starContainer;
    }

    private ImageView GetStarIcon(int tag, bool isFilled)
    {
        try
        {
            var starImageView = new ImageView(Context);
            starImageView.SetImageResource(isFilled ? Resource.Drawable.star_select : Resource.Drawable.star);
            // Every star that is created records its state here, which keeps _starState in line
            // with what is shown.
            _starState[tag] = isFilled;
            // The star's index is stored in Tag so the click handler can tell which star was
            // tapped.
            starImageView.Tag = tag;
            starImageView.Click += OnStarImageViewOnClick;
            return starImageView;
        }
        catch (System.Exception exception)
        {
            exception.LogException();
            return null;
        }
    }

    private void OnStarImageViewOnClick(object? sender, System.EventArgs args)
    {
        try
        {
            if (IsReadOnly) return;
            if (sender is not ImageView starImageView) return;
            var tag = (int)starImageView.Tag;
            UpdateStars(tag);
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private void UpdateStars(int tag)
    {
        try
        {
            // Value is updated before the redraw. For example, clicking index 2 sets Value to 3.
            VirtualView.SetValue(Controls.RatingControl.ValueProperty, tag + 1);
            if (tag < 0)
            {
                UnFillStars(-1);
                return;
            }
            // Clicking a filled star keeps it and every star before it, and clears the stars after
            // it. Clicking an empty star fills every star up to it. For example, with 3 filled,
            // clicking index 1 clears index 2; clicking index 3 fills index 3.
            if (_starState[tag])
            {
                UnFillStars(tag);
            }
            else
            {
                FillStars(tag);
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private void UnFillStars(int tag)
    {
        try
        {
            // The loop walks down from the last star to just above tag. A tag of -1 therefore
            // reaches every star.
            for (var i = _noOfStars - 1; i > tag; i--)
            {
                if (_starState[i])
                {
                    var newStarImage = GetStarIcon(i, false);
                    // The old view is removed before the new one is inserted at the same index, so
                    // child positions keep matching the star indices.
                    var oldStarImage = PlatformView.GetChildAt(i);
                    oldStarImage?.RemoveFromParent();
                    PlatformView.AddView(newStarImage, i);
                }
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }

    private void FillStars(int tag)
    {
        try
        {
            for (var i = 0;  i <= tag; i++)
            {
                if (!_starState[i])
                {
                    var newStarImage = GetStarIcon(i, true);
                    var oldStarImage = PlatformView.GetChildAt(i);
                    oldStarImage?.RemoveFromParent();
                    PlatformView.AddView(newStarImage, i);
                }
            }
        }
        catch (System.Exception exception)
        {
            exception.LogException();
        }
    }
}
