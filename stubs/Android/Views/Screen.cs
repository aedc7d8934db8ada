// Stand-in for the phone's screen and the user's fingers on it (the hub's StandIn.Screen): draw passes, dumps of the
// shown view tree, targets, taps, presses, drags and typed input (no Android, no rendering).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace StandIn
{
    /// <summary>
    /// Drives a view tree in place of a device's screen and fingers. Draw passes run over the
    /// activity's content root and then each open popup, and a dump writes one indented line per
    /// shown view. Targets are found by id name or by "text:", searching the topmost views first.
    /// Taps, long taps, drags, strokes, typed queries, seeks and check changes are simulated on the
    /// target. A tap or long tap on a view without a touch listener calls PerformClick or
    /// PerformLongClick directly. Otherwise a Down and an Up go to the view's DispatchTouchEvent at
    /// its centre; a long tap runs the looper 800 ms between them.
    /// </summary>
    public static class Screen
    {
        static bool drawing;
        public static List<PopupWindow> Popups = new List<PopupWindow>();

        // The current activity's content root, screen sized.
        public static View Decor => (Device.CurrentActivity as Android.App.Activity)?.ContentRoot;

        public static void Reset()
        {
            drawing = false;
            Popups = new List<PopupWindow>();
            Android.Content.Res.Resources.Reset();
            JoanZapata.XamarinIconify.Iconify.Reset();
        }

        internal static bool IsScreenRoot(View v) => v != null && (v == Decor || Popups.Any(p => p.Root == v));

        static IEnumerable<View> Roots() => Enumerable.Reverse(Popups.Select(p => (View)p.Root).ToList()).Append(Decor).Where(r => r != null);

        public static void Draw()
        {
            if (drawing) return;
            drawing = true;
            try
            {
                var canvas = new Canvas();
                Decor?.Draw(canvas);
                foreach (var p in Popups.ToArray()) p.Root.Draw(canvas);
            }
            finally { drawing = false; }
        }

        // One line a shown view, indented two spaces per depth.
        public static string Dump(View root = null)
        {
            var sb = new StringBuilder();
            void Walk(View v, int depth)
            {
                if (v.Visibility != ViewStates.Visible) return;
                sb.Append(' ', depth * 2).Append(Line(v)).Append('\n');
                if (v is ViewGroup g) foreach (var c in g.ShownChildren()) Walk(c, depth + 1);
            }
            if (root != null) Walk(root, 0);
            else
            {
                if (Decor != null) Walk(Decor, 0);
                foreach (var p in Popups.ToArray()) Walk(p.Root, 0);
            }
            return sb.ToString();
        }

        static string Line(View v)
        {
            var sb = new StringBuilder(v is PopupWindow.PopupRoot ? "PopupWindow" : v is ContentFrame ? "FrameLayout" : v.GetType().Name);
            if (v.Id != View.NoId) sb.Append(" #").Append(ResourceTable.NameOf(v.Id) ?? v.Id.ToString());
            if (v is TextView t && !string.IsNullOrEmpty(t.Text)) sb.Append(" \"").Append(t.Text.Replace("\n", "\\n")).Append('"');
            if (v is CompoundButton cb && cb.Checked) sb.Append(" checked");
            if (v is ProgressBar pb) sb.Append(" progress=").Append(pb.Progress).Append('/').Append(pb.Max);
            var colors = v.Background?.DumpColors.ToList();
            if (colors != null && colors.Count > 0) sb.Append(" bg=").Append(string.Join("/", colors.Select(c => "#" + c.ToString("X8"))));
            return sb.Append(' ').Append((int)v.X).Append(',').Append((int)v.Y).Append(' ').Append(v.Width).Append('x').Append(v.Height).ToString();
        }

        // Tree order, or with topmostFirst the order a finger meets them: later children lie on top.
        static IEnumerable<View> Shown(View v, bool topmostFirst)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            if (!topmostFirst) yield return v;
            if (v is ViewGroup g)
                foreach (var c in topmostFirst ? g.ShownChildren().Reverse() : g.ShownChildren())
                    foreach (var d in Shown(c, topmostFirst)) yield return d;
            if (topmostFirst) yield return v;
        }

        // "idname", or "text:VALUE" taken up to the nearest ancestor that listens to input; open popups first.
        public static View FindTarget(string target)
        {
            var shown = Roots().SelectMany(r => Shown(r, true));
            if (target.StartsWith("text:"))
            {
                string text = target.Substring(5);
                return Listener(shown.FirstOrDefault(x => x is TextView t && t.Text == text));
            }
            int id = ResourceTable.IdOf("id", target);
            return id == 0 ? null : shown.FirstOrDefault(x => x.Id == id);
        }

        // A finger on a view that listens to nothing reaches its nearest ancestor that does.
        static View Listener(View v)
        {
            for (var a = v; a != null; a = a.Parent as View)
                if (a.ListensToInput) return a;
            return v;
        }

        static (float x, float y) Centre(View v)
        {
            var o = v.ScreenOrigin();
            return (o.x + v.Width / 2f, o.y + v.Height / 2f);
        }

        static void Send(View v, MotionEventActions action, float rawX, float rawY)
        {
            v.DispatchTouchEvent(new MotionEvent(action, rawX, rawY));
        }

        static void Stroke(View v, float x1, float y1, float x2, float y2, int holdMs)
        {
            Send(v, MotionEventActions.Down, x1, y1);
            if (holdMs > 0) Device.RunLooper(holdMs);
            for (int i = 1; i <= 10; i++) Send(v, MotionEventActions.Move, x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f);
            Send(v, MotionEventActions.Up, x2, y2);
        }

        public static void Tap(View v)
        {
            v = Listener(v);
            if (!v.Enabled) return;
            if (!v.HasTouchListener) { v.PerformClick(); return; }
            var (x, y) = Centre(v);
            Send(v, MotionEventActions.Down, x, y);
            Send(v, MotionEventActions.Up, x, y);
        }

        public static void LongTap(View v)
        {
            v = Listener(v);
            if (!v.Enabled) return;
            if (!v.HasTouchListener) { v.PerformLongClick(); return; }
            var (x, y) = Centre(v);
            Send(v, MotionEventActions.Down, x, y);
            Device.RunLooper(800);
            Send(v, MotionEventActions.Up, x, y);
        }

        public static void Drag(View v, int dx, int dy)
        {
            v = Listener(v);
            var (x, y) = Centre(v);
            Stroke(v, x, y, x + dx, y + dy, 800);
        }

        // The target's touch listener: its own or its nearest ancestor's.
        public static void Touch(View v, int x1, int y1, int x2, int y2)
        {
            var a = v;
            while (a != null && !a.HasTouchListener) a = a.Parent as View;
            Stroke(a ?? v, x1, y1, x2, y2, 0);
        }

        // The target itself, or the nearest one in its subtree or its ancestors' (a SeekBar beside its label).
        static T Find<T>(View v) where T : View
        {
            for (var a = v; a != null; a = a.Parent as View)
                if (Shown(a, false).OfType<T>().FirstOrDefault() is T found) return found;
            throw new InvalidOperationException($"{v.GetType().Name} is no {typeof(T).Name}");
        }

        public static void Type(View v, string text, bool submit) => Find<SearchView>(v).SetQuery(text, submit);

        public static void Seek(View v, int progress) => Find<SeekBar>(v).SetProgress(progress);

        public static void Check(View v, bool on)
        {
            var cb = Find<CompoundButton>(v);
            if (!cb.Enabled) return;
            if (cb.Checked != on) cb.PerformClick();
            if (cb.Checked != on) throw new InvalidOperationException($"{cb.GetType().Name} cannot be turned {(on ? "on" : "off")} by a tap");
        }
    }

    // An activity's content root: a FrameLayout the size of the screen.
    internal class ContentFrame : FrameLayout
    {
        internal ContentFrame(Android.Content.Context context) : base(context) { }
        internal override int Size(bool horizontal, bool insideWrap) =>
            horizontal ? Device.Profile?.Screen.Width ?? 0 : Device.Profile?.Screen.Height ?? 0;
    }
}
