// Stand-in for Android.Widget: layouts, text and compound buttons, seek bars, search views, images, toasts and
// popup windows (plain state and events; no rendering, no layout pass).
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override void ReadAttributes(XmlAttributeSet a)
        {
            base.ReadAttributes(a);
            if (a.Get("orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        public Orientation Orientation { get; set; }
        /// <summary>
        /// Gravity is ignored in this stub, unlike Android, which uses it to place the children.
        /// </summary>
        public virtual void SetGravity(GravityFlags gravity) { }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Vertical ? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        // Along the orientation the children stack (sum); across it the largest counts.
        internal override int WrapSize(bool horizontal)
        {
            if (horizontal != (Orientation == Orientation.Horizontal)) return base.WrapSize(horizontal);
            return children.Where(c => c.Visibility != ViewStates.Gone).Sum(c => c.Size(horizontal, true) + Margins(c, horizontal));
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams l) Weight = l.Weight;
            }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                if ((attrs as XmlAttributeSet)?.Get("layout_weight") is string w) Weight = float.Parse(w, System.Globalization.CultureInfo.InvariantCulture);
            }
            public float Weight { get; set; }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override void ReadAttributes(XmlAttributeSet a)
        {
            base.ReadAttributes(a);
            if (a.Get("text") is string t) Text = ResourceTable.Resolve(t);
            // Only a color that resolves to a '#' value is applied here; Android also accepts a
            // color state list resource, which this stub skips.
            if (a.Get("textColor") is string c && ResourceTable.Resolve(c) is string cv && cv.StartsWith("#")) SetTextColor(Resources.ParseColor(cv));
            if (a.Get("textSize") is string s) textSize = ResourceTable.Dimension(s);
        }

        string text = "";
        public virtual string Text { get => text; set => text = value ?? ""; }
        Color textColor = Color.Black;
        float textSize;
        public virtual void SetTextColor(Color color) => textColor = color;
        public virtual void SetTextSize(ComplexUnitType unit, float size) => textSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
        public GravityFlags Gravity { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
                OnCheckedChanged(value);
            }
        }

        internal virtual void OnCheckedChanged(bool value) { }
        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick() { Toggle(); return base.PerformClick(); }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // A checked radio button stays checked when clicked; its group unchecks the others.
        public override void Toggle() { if (!Checked) Checked = true; }
        internal override void OnCheckedChanged(bool value)
        {
            if (value && Parent is RadioGroup g)
                foreach (var other in g.children.OfType<RadioButton>().Where(r => r != this)) other.Checked = false;
        }
    }

    public class ProgressBar : View
    {
        int max = 100, progress;
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override void ReadAttributes(XmlAttributeSet a)
        {
            base.ReadAttributes(a);
            if (a.Get("max") is string m) max = Math.Max(0, ResourceTable.Integer(m));
        }

        public int Max
        {
            get => max;
            set { max = Math.Max(0, value); if (progress > max) SetProgress(max); }
        }
        public int Progress { get => progress; set => SetProgress(value); }

        internal void SetProgress(int value)
        {
            value = Math.Clamp(value, 0, max);
            if (value == progress) return;
            progress = value;
            OnProgressRefresh();
        }
        internal virtual void OnProgressRefresh() { }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// The event args here carry only Progress, while Xamarin.Android's also carry FromUser and
        /// the SeekBar; this stub also has no start or stop tracking events.
        /// </summary>
        internal override void OnProgressRefresh() =>
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(Progress));

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress) { Progress = progress; }
            public int Progress { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Empty in this stub: the drawable is dropped, unlike Android, which shows it.
        /// </summary>
        public virtual void SetImageDrawable(Drawable drawable) { }
    }

    public class SearchView : LinearLayout
    {
        IOnQueryTextListener listener;
        string query = "";

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetOnQueryTextListener(IOnQueryTextListener l) => listener = l;

        // The text box gets the query (a change when it differs); submit sends a non-empty query.
        public void SetQuery(string query, bool submit)
        {
            query ??= "";
            if (query != this.query)
            {
                this.query = query;
                listener?.OnQueryTextChange(query);
            }
            // Here any non-empty query submits, spaces included, and the listener's return values
            // are ignored; Android submits only when the trimmed text is non-empty and runs its
            // own search when the listener returns false.
            if (submit && query.Length > 0)
            {
                listener?.OnQueryTextSubmit(query);
            }
        }

        public interface IOnQueryTextListener
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The context and duration are ignored, and Show prints a "toast:" line instead of showing
        /// the text on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Device.Print("toast: " + text);
    }

    public class PopupWindow : Java.Lang.Object
    {
        internal readonly PopupRoot Root;
        View content;

        /// <summary>
        /// The focusable argument is ignored in this stub, unlike Android, where it lets the popup
        /// take focus.
        /// </summary>
        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            Root = new PopupRoot(this, contentView?.Context);
            Width = width; Height = height;
            ContentView = contentView;
        }

        public View ContentView
        {
            get => content;
            set
            {
                if (content != null) Root.RemoveView(content);
                content = value;
                if (value != null) Root.AddView(value, value.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsShowing { get; private set; }
        public event EventHandler DismissEvent;

        // Below the anchor, or above it when the screen has no room below.
        public void ShowAsDropDown(View anchor)
        {
            var o = anchor.ScreenOrigin();
            int h = Root.Height, y = (int)o.y + anchor.Height;
            if (y + h > (Device.Profile?.Screen.Height ?? int.MaxValue) && o.y - h >= 0) y = (int)o.y - h;
            Show((int)o.x, y);
        }

        void Show(int x, int y)
        {
            // Showing twice throws here, while Android ignores a show call on a popup that is
            // already showing.
            if (IsShowing) throw new InvalidOperationException("PopupWindow is already showing");
            Root.X = x; Root.Y = y;
            IsShowing = true;
            StandIn.Screen.Popups.Add(this);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            StandIn.Screen.Popups.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        // The popup's own frame: the given size, or the content's.
        internal class PopupRoot : FrameLayout
        {
            readonly PopupWindow popup;
            internal PopupRoot(PopupWindow popup, Context context) : base(context) { this.popup = popup; }
            internal override int Size(bool horizontal, bool insideWrap)
            {
                int v = horizontal ? popup.Width : popup.Height;
                if (v >= 0) return v;
                if (v == ViewGroup.LayoutParams.MatchParent) return horizontal ? Device.Profile?.Screen.Width ?? 0 : Device.Profile?.Screen.Height ?? 0;
                return WrapSize(horizontal);
            }
        }
    }
}
