/*
 * An SVG image that is recoloured by TintColor. Each time that property changes, a solid-colour
 * tint transformation is built and replaces any tint already in the Transformations list.
 */
using FFImageLoading.Maui;
using FFImageLoading.Transformations;

namespace EvdeTo.Controls
{
    internal class SvgCachedImageTinted : SvgCachedImage
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create("TintColor", typeof(Color), typeof(SvgCachedImageTinted), Colors.Black);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Changes to any other property are passed to the base class and otherwise ignored.
            if (propertyName != TintColorProperty.PropertyName)
                return;
            var color = TintColor;
            // MAUI colour channels run from 0 to 1 and are scaled to whole numbers from 0 to 255
            // by truncation, so a channel of 0.5 becomes 127. EnableSolidColor paints the whole
            // image in the tint colour.
            var tintTransformation = new TintTransformation((int)(color.Red * 255), (int)(color.Green * 255), (int)(color.Blue * 255), (int)(color.Alpha * 255))
            {
                EnableSolidColor = true
            };
            if (Transformations != null)
            {
                // If the list has no tint yet, Find returns null and Remove simply returns false.
                var transformation2 = Transformations.Find(transformation => transformation is TintTransformation);
                Transformations.Remove(transformation2);
                // A new list with the tint added is assigned to Transformations, so the property
                // is set again instead of only editing the old list in place.
                Transformations = new System.Collections.Generic.List<FFImageLoading.Work.ITransformation>(Transformations) { tintTransformation };
            }
            else
            {
                Transformations = [tintTransformation];
            }
        }
    }
}
