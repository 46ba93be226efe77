// Stand-in for FFImageLoading's image transformations: visual only, they keep their settings and
// change no pixels.
namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : Work.ITransformation { }

    public class GrayscaleTransformation : Work.ITransformation { }

    public class RoundedTransformation : Work.ITransformation
    {
        public double Radius { get; set; }
    }

    public class TintTransformation(int r, int g, int b, int a) : Work.ITransformation
    {
        public int R { get; } = r;
        public int G { get; } = g;
        public int B { get; } = b;
        public int A { get; } = a;
        public bool EnableSolidColor { get; set; }
    }
}

// Imported by the app without using a type from it; a namespace exists only with a type in it.
namespace FFImageLoading.Helpers.Exif { internal static class NamespaceMarker { } }
