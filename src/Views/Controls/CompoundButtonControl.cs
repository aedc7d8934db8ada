/*
 * A reusable button view that inflates its own icon-and-text layout, takes an optional icon, text,
 * size and color from XML attributes, and paints its background according to a latched flag. Every
 * constructor inflates first and only then reads attributes, so the children exist before any
 * setter looks them up. The attribute values wait in fields until OnFinishInflate applies them to
 * the children. Latched is reset to false both at inflation and after XML inflation finishes, so a
 * fresh control starts unlatched.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10.Utility;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    public class CompoundButtonControl : LinearLayout
    {
        /// <summary>
        /// These attribute values are held between the constructor and OnFinishInflate; the
        /// one-argument constructor never fills them.
        /// </summary>
        string buttonTextValueFromAttr;
        float buttonTextSizeValueFromAttr;
        string buttonIconValueFromAttr;
        Color buttonTextColorValueFromAttr;

        bool latched;

        public CompoundButtonControl(Context context) : base(context)
        {
            DrawViews(context);
        }

        public CompoundButtonControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public CompoundButtonControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public string ButtonIcon
        {
            set
            {
                // The view is looked up on every set rather than cached, so this only works after
                // DrawViews has inflated the layout.
                var buttonIcon = FindViewById<JoanZapata.XamarinIconify.Widget.IconTextView>(Resource.Id.buttonIcon);
                buttonIcon.Text = value;
            }
        }

        public string ButtonText
        {
            set
            {
                var buttonText = FindViewById<TextView>(Resource.Id.buttonText);
                buttonText.Text = value;
            }
        }

        public bool Latched
        {
            get { return latched; }
            set
            {
                latched = value;
                // Unlatched uses the accent color and latched uses the border color; the accent
                // color is looked up in both cases.
                var unlatchedColor = Utilities.ConvertColorResourceToColor(Context, Resource.Color.accentColor);
                var latchedColor = latched ? Utilities.ConvertColorResourceToColor(Context, Resource.Color.borderColor) : unlatchedColor;
                SetBackgroundColor(latchedColor);
            }
        }

        void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.compound_button_control, this);

            Latched = false;
        }

        /// <summary>
        /// LayoutParameters must already be set, e.g. by the parent, or this throws, and
        /// reassigning triggers a new layout.
        /// </summary>
        public void SetWidth(int width = ViewGroup.LayoutParams.MatchParent)
        {
            var currentLayoutParameters = LayoutParameters;
            currentLayoutParameters.Width = width;
            LayoutParameters = currentLayoutParameters;
        }

        void ReadAttributeValues(IAttributeSet attrs)
        {
            // The default style attribute and resource are both 0, so values come only from attrs.
            // The finally block recycles the typed array even if a getter throws.
            var styledAttributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.compound_button, 0, 0);

            try
            {
                buttonIconValueFromAttr = styledAttributes.GetString(Resource.Styleable.compound_button_buttonIcon);
                buttonTextValueFromAttr = styledAttributes.GetString(Resource.Styleable.compound_button_buttonText);
                // -1 marks a missing size. GetDimension returns pixels already scaled from dp or
                // sp, which is why OnFinishInflate applies the value as Px.
                buttonTextSizeValueFromAttr = styledAttributes.GetDimension(Resource.Styleable.compound_button_buttonTextSize, -1);
                // A missing color falls back to -1, which as an ARGB int is opaque white.
                buttonTextColorValueFromAttr = styledAttributes.GetColor(Resource.Styleable.compound_button_buttonTextColor, -1);
            }
            finally
            {
                styledAttributes.Recycle();
            }
        }

        protected override void OnFinishInflate()
        {
            if (!string.IsNullOrEmpty(buttonTextValueFromAttr))
            {
                ButtonText = buttonTextValueFromAttr;
            }

            if (!string.IsNullOrEmpty(buttonIconValueFromAttr))
            {
                ButtonIcon = buttonIconValueFromAttr;
            }

            var buttonText = FindViewById<TextView>(Resource.Id.buttonText);

            // Only a positive size is applied, so an unset attribute leaves -1 and the layout's
            // own size stays. For example, 14sp read at 3x density arrives as 42 and is set as 42
            // px.
            if (buttonTextSizeValueFromAttr > 0)
            {
                buttonText.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
            }

            // The color is set unconditionally, so without the attribute the text turns white from
            // the -1 fallback.
            buttonText.SetTextColor(buttonTextColorValueFromAttr);

            Latched = false;
        }
    }
}
