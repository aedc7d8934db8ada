// Stand-in for Android.Views.LayoutInflater and Window, Android.Views.Animations and Android.Views.InputMethods:
// layouts are read from the XML in src/Resources and views made by tag (no Android here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using StandIn;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static Dictionary<string, Type> viewTypes;

        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var el = Load(resource);
            if (el.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(el, root);
                return root;
            }
            var view = Create(el);
            ViewGroup.LayoutParams lp = root?.GenerateLayoutParams(new XmlAttributeSet(el));
            if (lp != null && !attachToRoot) view.LayoutParameters = lp;
            InflateChildren(el, view as ViewGroup);
            view.FinishInflate();
            if (root != null && attachToRoot) { root.AddView(view, lp); return root; }
            return view;
        }

        static XElement Load(int resource)
        {
            string file = ResourceTable.FileOf(resource) ?? throw new InvalidOperationException("No layout resource 0x" + resource.ToString("x8"));
            return XDocument.Load(file).Root;
        }

        void InflateChildren(XElement parent, ViewGroup parentView)
        {
            if (parentView == null) return;
            foreach (var el in parent.Elements())
            {
                var v = Create(el);
                var lp = parentView.GenerateLayoutParams(new XmlAttributeSet(el));
                InflateChildren(el, v as ViewGroup);
                v.FinishInflate();
                parentView.AddView(v, lp);
            }
        }

        // A view by tag: short Android.Widget / Android.Views names, or a full (case-insensitive) class name.
        View Create(XElement el)
        {
            string tag = el.Name.LocalName;
            // Tags with no view class, such as include, fragment or requestFocus, fail here,
            // whereas Android's inflater handles them itself.
            var type = FindType(tag) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + tag);
            var ctor = type.GetConstructors().FirstOrDefault(c =>
            {
                var p = c.GetParameters();
                return p.Length == 2 && p[0].ParameterType.IsInstanceOfType(Context) && p[1].ParameterType == typeof(IAttributeSet);
            }) ?? throw new InvalidOperationException("Binary XML: Error inflating class " + tag + ": no (Context, IAttributeSet) constructor");
            // An exception thrown by the view's constructor is rethrown as itself, whereas Android
            // wraps it in an InflateException.
            try { return (View)ctor.Invoke(new object[] { Context, new XmlAttributeSet(el) }); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        static Type FindType(string tag)
        {
            string key = tag.Contains('.') ? tag.ToLowerInvariant() : null;
            for (int pass = 0; pass < 2; pass++)
            {
                if (viewTypes == null || pass == 1)
                    viewTypes = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                        .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsNested)
                        .GroupBy(t => t.FullName.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First());
                if (key != null && viewTypes.TryGetValue(key, out var t1)) return t1;
                if (key == null && (viewTypes.TryGetValue("android.widget." + tag.ToLowerInvariant(), out var t2)
                                    || viewTypes.TryGetValue("android.views." + tag.ToLowerInvariant(), out t2))) return t2;
            }
            return null;
        }
    }
}

namespace Android.Views.Animations
{
    // An animation read from res/anim; starting it changes nothing on screen (no rendering here).
    public class Animation : Java.Lang.Object
    {
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            string file = ResourceTable.FileOf(id) ?? throw new InvalidOperationException("No animation resource 0x" + id.ToString("x8"));
            // The file only has to exist and its XML is never parsed, so an invalid animation
            // loads here but would throw on Android.
            return new Animation();
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum ShowFlags { Implicit = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always returns true and shows nothing, whereas Android returns false when the view is
        /// not the one the input method is serving.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) { Device.Print("keyboard: shown"); return true; }
    }
}
