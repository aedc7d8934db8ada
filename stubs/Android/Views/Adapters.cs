// Stand-in for Android.Widget's adapter views, adapters and filters: a ListView holds one child per adapter row
// and rebuilds when its adapter's data changes (no recycling, no scrolling).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface IFilterable { }

    public class ListView : ViewGroup
    {
        IListAdapter adapter;
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                // Only BaseAdapter subclasses are watched for data changes, whereas Android's
                // ListView observes every adapter it is given.
                if (adapter is BaseAdapter old) old.Changed -= Rebuild;
                adapter = value;
                if (adapter is BaseAdapter b) b.Changed += Rebuild;
                Rebuild();
            }
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        // One child per row, in order.
        void Rebuild()
        {
            RemoveAllViews();
            // Every row gets a fresh view with a null convertView and stays a child, unlike
            // Android's ListView, which creates only the visible rows and passes recycled views
            // back in.
            for (int i = 0; adapter != null && i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }

        internal override int WrapSize(bool horizontal) =>
            horizontal ? base.WrapSize(true) : children.Where(c => c.Visibility != ViewStates.Gone).Sum(c => c.Size(false, true) + Margins(c, false));
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        internal readonly List<object> items;
        readonly int resource, textViewResourceId;
        bool notifyOnChange = true;

        internal ArrayAdapter(Context context, int resource, int textViewResourceId, IEnumerable<object> objects)
        {
            Context = context; this.resource = resource; this.textViewResourceId = textViewResourceId;
            items = objects?.ToList() ?? new List<object>();
        }

        public Context Context { get; }
        public override int Count => items.Count;
        public void SetNotifyOnChange(bool notifyOnChange) => this.notifyOnChange = notifyOnChange;
        public override void NotifyDataSetChanged() { base.NotifyDataSetChanged(); notifyOnChange = true; }
        internal void ItemsChanged() { if (notifyOnChange) NotifyDataSetChanged(); }
        public void Clear() { items.Clear(); ItemsChanged(); }

        // The row layout with the item's text in its TextView.
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            var text = textViewResourceId == 0 ? (TextView)view : view.FindViewById<TextView>(textViewResourceId);
            text.Text = items[position]?.ToString();
            return view;
        }

        // Plain stand-in: no filter of its own; a filtering adapter gives its own.
        public virtual Filter Filter => null;
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects?.Cast<object>()) { }

        public T GetItem(int position) => (T)items[position];
        public void AddAll(ICollection<T> collection) { items.AddRange(collection.Cast<object>()); ItemsChanged(); }
    }

    // Filtering runs at once: PerformFiltering, then PublishResults.
    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);
        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);
        public void InvokeFilter(string constraint)
        {
            var c = constraint == null ? null : new Java.Lang.String(constraint);
            // Both steps run synchronously on the caller's thread, unlike Android, which filters
            // on a worker thread and publishes the results later on the UI thread.
            PublishResults(c, PerformFiltering(c));
        }

        public class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
    }
}
