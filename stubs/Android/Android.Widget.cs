// Stand-in for the Android views the app's handlers create (Android.Views.View and ViewGroup,
// Android.Widget's Switch, RadioButton, LinearLayout and ImageView): they keep what is set on
// them and raise their events, nothing is drawn. PerformClick is the user's tap.
using Android.Content;
using Android.Graphics.Drawables;
using Color = Android.Graphics.Color;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { Top = 0x30, Bottom = 0x50, Left = 0x3, Right = 0x5, CenterVertical = 0x10, CenterHorizontal = 0x1, Center = 0x11 }

    public class View(Context context) : Java.Lang.Object
    {
        public Context Context => context;
        public ViewGroup? Parent { get; internal set; }
        public object? Tag { get; set; }
        public (int Start, int Top, int End, int Bottom) PaddingRelative { get; private set; }

        public event EventHandler? Click;

        public void SetPaddingRelative(int start, int top, int end, int bottom) => PaddingRelative = (start, top, end, bottom);

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click is not null;
        }
    }

    public class ViewGroup(Context context) : View(context)
    {
        private readonly List<View> _children = [];

        public int ChildCount => _children.Count;

        public void AddView(View child, int index)
        {
            // Unlike Android, a child that already has a parent is not refused, and index -1,
            // which Android takes as appending at the end, throws here from List.Insert.
            _children.Insert(index, child);
            child.Parent = this;
        }

        public View? GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void RemoveView(View view)
        {
            if (_children.Remove(view)) view.Parent = null;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal, Vertical }

    public class LinearLayout(Context context) : ViewGroup(context)
    {
        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }

    public class ImageView(Context context) : View(context)
    {
        public int ImageResource { get; private set; }

        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class TextView(Context context) : View(context)
    {
        public string? Text { get; set; }
        public float TextSize { get; set; }
        public Color TextColor { get; private set; }

        public void SetTextColor(Color color) => TextColor = color;
    }

    public class CompoundButton(Context context) : TextView(context)
    {
        private bool _checked;

        public event EventHandler<CheckedChangeEventArgs>? CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public class CheckedChangeEventArgs(bool isChecked) : EventArgs
        {
            public bool IsChecked => isChecked;
        }
    }

    public class RadioButton(Context context) : CompoundButton(context);

    public class CheckBox(Context context) : CompoundButton(context);

    public class Switch(Context context) : CompoundButton(context)
    {
        public string? TextOn { get; set; }
        public string? TextOff { get; set; }
        public Drawable? TrackDrawable { get; set; }
        public int ThumbTextPadding { get; set; }
        public int SwitchMinWidth { get; set; }
        public int SwitchPadding { get; set; }
        public bool ShowText { get; set; }
    }
}
