// Stand-in for the resource and view parts of Android.Content.Context (resources, strings, styled attributes,
// the layout inflater and input method services); the rest of Context is the SYSTEM part.
using System.Linq;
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
