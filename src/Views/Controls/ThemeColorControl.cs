/*
 * A theme color swatch: Initialize records an id and a color string and paints the swatch, and the
 * Selected override shows or hides a selector icon over it. Initialize must run before Selected is
 * set, because Initialize assigns the selector view that the override touches.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Views.Data.Settings;
using Android.Graphics;
using JoanZapata.XamarinIconify.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    public class ThemeColorControl : LinearLayout
    {
        LinearLayout themeColorLayout;
        IconTextView selectorLayout;

        public ThemeColor ThemeColor { get; private set; }

        public override bool Selected
        {
            get => base.Selected;
            set
            {
                base.Selected = value;
                selectorLayout.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public ThemeColorControl(Context context) : base(context)
        {
            DrawViews(context);
        }

        public ThemeColorControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public ThemeColorControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.theme_color_control, this);

            Orientation = Orientation.Vertical;
            // The control wraps its content unless a parent replaces these layout params.
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public void Initialize(int id, string color)
        {
            ThemeColor = new ThemeColor
            {
                Id = id,
                Color = color,
            };

            themeColorLayout = FindViewById<LinearLayout>(Resource.Id.themeColorLayout);
            // Color.ParseColor accepts strings such as "#FF0000" or "#80FF0000" and throws on a
            // string it cannot parse, which stops Initialize before the selector is found.
            themeColorLayout.SetBackgroundColor(Color.ParseColor(color));

            selectorLayout = FindViewById<IconTextView>(Resource.Id.selectorLayout);

            // Each swatch starts unselected, with its selector hidden.
            Selected = false;
        }
    }
}
