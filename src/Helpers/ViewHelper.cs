/*
 * Works out where a view sits by adding up its own position and margin and those of all its View
 * ancestors, then truncating the totals to whole numbers. GetBoundingRectangle is the public entry
 * point; it returns Rect.Zero for anything that is not a View, or when the calculation fails.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class ViewHelper
    {
        public static Rect GetBoundingRectangle(this object element)
        {
            try
            {
                var view = element as View;

                return view == null
                    ? Rect.Zero
                    : view.GetAbsoluteBounds().ToSystemRectangle();
            }
            catch (Exception ex)
            {
                ex.LogException();
                return Rect.Zero;
            }
        }

        private static Rect GetAbsoluteBounds(this View element)
        {
            try
            {
                if (element == null)
                {
                    return default;
                }

                var target = (Element)element;

                // X is offset by the left margin and Y by the top margin.
                var x = (element.X + element.Margin.Left);
                var y = (element.Y + element.Margin.Top);

                // Ancestors that are not Views, such as a page, add nothing, but the walk
                // continues past them up to the root. Example: X=10 with a left margin of 5,
                // inside a View at X=20 with margin 0, gives x=35.
                while (target.Parent != null)
                {
                    target = target.Parent;

                    if (target is View parent)
                    {
                        x += (parent.X + parent.Margin.Left);
                        y += (parent.Y + parent.Margin.Top);
                    }
                }

                return new Rect(x, y, element.Width, element.Height);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return default;
            }
        }

        private static Rect ToSystemRectangle(this Rect rect)
        {
            try
            {
                // The casts truncate toward zero, so 35.7 becomes 35 and -0.5 becomes 0.
                return new Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return Rect.Zero;
            }
        }
    }
}
