// Stand-in for the resource and view parts of Android.Content.Context (resources, strings, styled attributes,
// the layout inflater and input method services); the rest of Context is the SYSTEM part.
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract partial class Context
    {
        public virtual Resources Resources => Resources.Shared;

        public string GetString(int resId) => Resources.GetString(resId);

        // Java format specifiers (%s, %d, %1$s, ...) filled from the arguments.
        public string GetString(int resId, params Java.Lang.Object[] formatArgs)
        {
            int next = 0;
            return Regex.Replace(Resources.GetString(resId), @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([a-zA-Z%])", m =>
            {
                if (m.Groups[2].Value == "%") return "%";
                int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                return i < formatArgs.Length ? formatArgs[i]?.ToString() ?? "null" : m.Value;
            });
        }

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        private partial Java.Lang.Object GetViewSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return new LayoutInflater(this);
                case InputMethodService: return new InputMethodManager();
                default: return null;
            }
        }
    }
}
