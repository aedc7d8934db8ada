// Stand-in for Android.Views.View, ViewGroup and their layout params, listeners and touch events (no rendering,
// no layout engine: sizes come from layout params, X/Y are what the code sets).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.Animations;
using StandIn;

namespace Android.Views
{
    /// <summary>
    /// Models views as a tree of plain objects. A view's size comes from its layout params,
    /// resolved against its parent or its children, and its screen position sums its own and every
    /// ancestor's X/Y. A touch goes to the view it is sent to: first its touch listener, then its
    /// own click handling. Clicks, long clicks and touches each keep one listener slot, shared with
    /// the matching event. Groups keep their children in order, with later ones on top, and a
    /// subclass can hide some children from drawing and lookup.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum SoundEffects { Click = 0 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    [Flags]
    public enum GravityFlags
    {
        Left = 3, Center = 17,
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, float rawX, float rawY)
        {
            Action = action; RawX = rawX; RawY = rawY;
        }
        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        ViewStates visibility;
        IOnClickListener clickListener;
        IOnLongClickListener longClickListener;
        IOnTouchListener touchListener;
        bool pressed;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        /// <summary>
        /// defStyleAttr is ignored here, while Android applies the style it names.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
            if (attrs is XmlAttributeSet a) ReadAttributes(a);
        }

        // What the (Context, IAttributeSet) constructor reads from the layout XML.
        internal virtual void ReadAttributes(XmlAttributeSet a)
        {
            // Only id, visibility and background are read. Attributes such as clickable, enabled
            // or padding leave the view unchanged, unlike Android.
            if (a.Get("id") is string id) Id = StandIn.ResourceTable.RefId(id);
            switch (a.Get("visibility")) { case "invisible": visibility = ViewStates.Invisible; break; case "gone": visibility = ViewStates.Gone; break; }
            if (a.Get("background") is string bg)
                Background = bg.StartsWith("#") ? new ColorDrawable(Resources.ParseColor(bg)) : Resources.Shared.GetDrawable(StandIn.ResourceTable.RefId(bg));
        }

        public Context Context { get; }
        public Resources Resources => Context?.Resources ?? Resources.Shared;
        public int Id { get; set; } = NoId;
        public IViewParent Parent { get; internal set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Selected { get; set; }
        internal bool Clickable { get; set; }
        internal bool LongClickable { get; set; }
        // Padding takes no room here: there is no layout pass.
        public void SetPadding(int left, int top, int right, int bottom) { }

        public ViewStates Visibility { get => visibility; set => visibility = value; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        // Width/Height from the layout params: px as given; MatchParent = parent's size; WrapContent = content.
        public int Width => Size(true, false);
        public int Height => Size(false, false);

        internal virtual int Size(bool horizontal, bool insideWrap)
        {
            var lp = LayoutParameters;
            int v = lp == null ? ViewGroup.LayoutParams.WrapContent : horizontal ? lp.Width : lp.Height;
            if (v >= 0) return v;
            if (v == ViewGroup.LayoutParams.MatchParent && !insideWrap)
                return Parent is View p ? p.Size(horizontal, false) : 0;
            return WrapSize(horizontal);
        }

        internal virtual int WrapSize(bool horizontal) => 0;

        public float X { get; set; }
        public float Y { get; set; }
        public float GetX() => X;
        public float GetY() => Y;
        public void SetX(float x) => X = x;
        public void SetY(float y) => Y = y;

        // Position on the screen: own X/Y plus every ancestor's.
        internal (float x, float y) ScreenOrigin()
        {
            float x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View) { x += v.X; y += v.Y; }
            return (x, y);
        }

        public virtual Drawable Background { get; set; }
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public virtual void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.Shared.GetDrawable(resid);

        // Listeners: one slot each; the Xamarin events go through the same slot.
        public void SetOnClickListener(IOnClickListener l) { clickListener = l; if (l != null) Clickable = true; }
        public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; if (l != null) LongClickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        internal bool HasTouchListener => touchListener != null;

        public event EventHandler Click
        {
            add { if (!(clickListener is EventListeners e) || e.Owner != this) SetOnClickListener(e = new EventListeners(this)); e.click += value; }
            remove { if (clickListener is EventListeners e) e.click -= value; }
        }
        public event EventHandler<LongClickEventArgs> LongClick
        {
            add { if (!(longClickListener is EventListeners e) || e.Owner != this) SetOnLongClickListener(e = new EventListeners(this)); e.longClick += value; }
            remove { if (longClickListener is EventListeners e) e.longClick -= value; }
        }
        public event EventHandler<TouchEventArgs> Touch
        {
            add { if (!(touchListener is EventListeners e) || e.Owner != this) SetOnTouchListener(e = new EventListeners(this)); e.touch += value; }
            remove { if (touchListener is EventListeners e) e.touch -= value; }
        }

        class EventListeners : IOnClickListener, IOnLongClickListener, IOnTouchListener
        {
            internal readonly View Owner;
            internal EventHandler click;
            internal EventHandler<LongClickEventArgs> longClick;
            internal EventHandler<TouchEventArgs> touch;
            internal EventListeners(View owner) { Owner = owner; }
            public void OnClick(View v) => click?.Invoke(v, EventArgs.Empty);
            public bool OnLongClick(View v) { var a = new LongClickEventArgs(true); longClick?.Invoke(v, a); return a.Handled; }
            public bool OnTouch(View v, MotionEvent e) { var a = new TouchEventArgs(true, e); touch?.Invoke(v, a); return a.Handled; }
        }

        internal bool ListensToInput =>
            Clickable || LongClickable || touchListener != null;

        public virtual bool PerformClick()
        {
            if (clickListener != null) { clickListener.OnClick(this); return true; }
            return false;
        }

        public virtual bool PerformLongClick()
        {
            if (longClickListener != null) return longClickListener.OnLongClick(this);
            return false;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && touchListener != null && touchListener.OnTouch(this, e)) return true;
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable || LongClickable;
            if (!Enabled || !clickable) return clickable;
            // A held Down never leads to PerformLongClick here, unlike Android, which posts a
            // long-press check after Down. A Move is not checked against the view's bounds either.
            if (e.Action == MotionEventActions.Down) pressed = true;
            else if (e.Action == MotionEventActions.Up && pressed) { pressed = false; if (Clickable) PerformClick(); }
            return true;
        }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        // Draw pass: OnDraw unless it will not draw, then the children.
        internal virtual bool WillNotDrawDefault => false;
        public virtual void Draw(Canvas canvas)
        {
            if (visibility != ViewStates.Visible) return;
            if (!WillNotDrawDefault || Background != null) OnDraw(canvas);
            DispatchDraw(canvas);
        }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }
        public virtual void RequestLayout() { }
        public void RefreshDrawableState() { }
        public void PlaySoundEffect(SoundEffects soundConstant) { }
        /// <summary>
        /// Returns Enabled without recording any focus, unlike Android, which also needs the view
        /// focusable and moves focus to it.
        /// </summary>
        public bool RequestFocus() => Enabled;
        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();

        public virtual void BringToFront() => (Parent as ViewGroup)?.BringChildToFront(this);

        /// <summary>
        /// The animation is ignored, while Android runs it on the view.
        /// </summary>
        public void StartAnimation(Animation animation) { }

        // Shown: visible with shown ancestors, attached to the screen (activity content or an open popup).
        public bool IsShown
        {
            get
            {
                View v = this;
                for (; v.Parent is ViewGroup p; v = p)
                    if (v.visibility != ViewStates.Visible || !p.IsChildShown(v)) return false;
                return v.visibility == ViewStates.Visible && StandIn.Screen.IsScreenRoot(v);
            }
        }

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        internal readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override bool WillNotDrawDefault => true;

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = CheckLayoutParams(@params) ? @params : GenerateLayoutParams(@params);
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && children.Remove(view)) view.Parent = null;
        }
        public virtual void RemoveAllViews() { foreach (var c in children.ToArray()) RemoveView(c); }
        internal void BringChildToFront(View child)
        {
            if (children.Remove(child)) children.Add(child);
        }

        // The layout params each kind of group gives its children (default, from XML, converted).
        internal virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        internal virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;
        internal virtual bool CheckLayoutParams(LayoutParams p) => p != null;

        /// <summary>
        /// Nothing here calls this, and a group passes no touch to its children. In Android, a
        /// ViewGroup routes events to the child under the finger after asking this method.
        /// </summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        // Children the draw pass, the dump and the targets see.
        internal virtual bool IsChildShown(View child) => true;
        internal IEnumerable<View> ShownChildren() => children.Where(c => c.Visibility == ViewStates.Visible && IsChildShown(c)).ToArray();

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in ShownChildren()) child.Draw(canvas);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in children.ToArray())
                if (c.FindViewTraversal(id) is View v) return v;
            return null;
        }

        // Largest child extent (position + size + margins) of children that are not gone.
        internal override int WrapSize(bool horizontal) =>
            children.Where(c => c.Visibility != ViewStates.Gone)
                .Select(c => (int)(horizontal ? c.X : c.Y) + c.Size(horizontal, true) + Margins(c, horizontal)).DefaultIfEmpty(0).Max();

        internal static int Margins(View c, bool horizontal) =>
            c.LayoutParameters is MarginLayoutParams m ? (horizontal ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin) : 0;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                var a = attrs as XmlAttributeSet;
                Width = Parse(a?.Get("layout_width")); Height = Parse(a?.Get("layout_height"));
            }
            /// <summary>
            /// A missing layout_width or layout_height gives WrapContent here, while Android
            /// throws.
            /// </summary>
            static int Parse(string v) =>
                v == null || v == "wrap_content" ? WrapContent : v == "match_parent" || v == "fill_parent" ? MatchParent : (int)StandIn.ResourceTable.Dimension(v);
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var a = attrs as XmlAttributeSet;
                int D(string name) => a?.Get(name) is string v ? (int)StandIn.ResourceTable.Dimension(v) : -1;
                int all = D("layout_margin");
                int Pick(params int[] xs) => Math.Max(0, xs.FirstOrDefault(x => x >= 0, 0));
                // Only layout_margin and layout_marginBottom are read. The other side-specific
                // margins are ignored, unlike Android.
                SetMargins(Pick(all), Pick(all), Pick(all), Pick(D("layout_marginBottom"), all));
            }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }
}
