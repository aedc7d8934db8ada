// Stand-in for the Android Support library's ViewPager, PagerAdapter, PagerTitleStrip/PagerTabStrip and
// ContextCompat: only the current page is shown, the strip shows its title (no swiping, no rendering).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    /// <summary>
    /// Keeps the adapter's pages within one position of the current item and destroys the rest.
    /// Only the current page counts as shown to draws and targets, and each populate refreshes the
    /// title strips. Changing the item sends one scroll callback with zero offset, then the
    /// selection.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        const int OffscreenPageLimit = 1;
        public int CurrentItem { get => current; set => SetCurrentItem(value, false); }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= DataSetChanged;
                    foreach (var kv in items.ToArray()) adapter.DestroyItem(this, kv.Key, kv.Value);
                }
                items.Clear();
                current = 0;
                adapter = value;
                if (adapter != null) adapter.Changed += DataSetChanged;
                Populate();
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        // A new page: one scroll callback, then the selection.
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // smoothScroll is ignored and the page changes at once, unlike the Support library,
            // which animates the scroll when it is true.
            if (adapter == null || adapter.Count == 0) return;
            item = System.Math.Clamp(item, 0, adapter.Count - 1);
            if (item == current && items.ContainsKey(item)) return;
            current = item;
            Populate();
            foreach (var l in listeners.ToArray()) l.OnPageScrolled(item, 0f, 0);
            foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
        }

        void DataSetChanged()
        {
            foreach (var kv in items.ToArray())
                if (adapter.GetItemPosition(kv.Value) == PagerAdapter.PositionNone) { items.Remove(kv.Key); adapter.DestroyItem(this, kv.Key, kv.Value); }
            Populate();
        }

        // Pages within the offscreen limit of the current one exist; the others are destroyed.
        void Populate()
        {
            if (adapter != null)
            {
                int count = adapter.Count;
                if (current >= count) current = System.Math.Max(0, count - 1);
                foreach (var kv in items.ToArray())
                    if (kv.Key >= count || System.Math.Abs(kv.Key - current) > OffscreenPageLimit) { items.Remove(kv.Key); adapter.DestroyItem(this, kv.Key, kv.Value); }
                for (int p = System.Math.Max(0, current - OffscreenPageLimit); p < count && p <= current + OffscreenPageLimit; p++)
                    if (!items.ContainsKey(p)) items[p] = adapter.InstantiateItem(this, p);
            }
            foreach (var strip in children.OfType<PagerTitleStrip>()) strip.Update(this);
        }

        internal override bool IsChildShown(View child) =>
            child is PagerTitleStrip || (adapter != null && items.TryGetValue(current, out var o) && adapter.IsViewFromObject(child, o));

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

        public override void AddView(View child, int index, LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child is PagerTitleStrip strip) strip.Update(this);
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;
        internal event System.Action Changed;

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new System.NotSupportedException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new System.NotSupportedException("Required method destroyItem was not overridden");
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        internal string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    // Shows the current page's title in a text child.
    public class PagerTitleStrip : ViewGroup
    {
        readonly TextView current;
        public PagerTitleStrip(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // One text child holds only the current title, unlike the Support library's strip,
            // which also shows the previous and next titles.
            current = new TextView(context);
            AddView(current, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
        }

        // The current item's title; empty while the adapter has no page.
        internal void Update(ViewPager pager) =>
            current.Text = pager.Adapter == null || pager.CurrentItem >= pager.Adapter.Count ? "" : pager.Adapter.GetPageTitle(pager.CurrentItem) ?? "";
    }

    public class PagerTabStrip : PagerTitleStrip
    {
        /// <summary>
        /// No tab indicator is drawn and no tap changes the page, unlike the Support library's
        /// PagerTabStrip.
        /// </summary>
        public PagerTabStrip(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
    }
}
