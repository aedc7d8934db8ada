/*
 * A collapsible section: a header with a chevron icon and text is inflated into the control, and
 * every view after it is shown or hidden as a click toggles the control. The header's text, size
 * and color come from XML attributes read in the constructor and applied in OnFinishInflate.
 * OnFinishInflate also collapses the section once the XML children have been added.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.TalmeRex.Launcher.Windows10.Views.Controls
{
    public class ExpandableControl : LinearLayout, View.IOnClickListener
    {
        string buttonTextValueFromAttr;
        float buttonTextSizeValueFromAttr;

        Color buttonTextColorValueFromAttr;

        /// <summary>
        /// This backs Expanded; the children's visibility and the chevron follow it only through
        /// the setter.
        /// </summary>
        bool expanded;

        public ExpandableControl(Context context) : base(context)
        {
            DrawViews(context);
        }

        public ExpandableControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public ExpandableControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
            ReadAttributeValues(attrs);
        }

        public string ButtonText
        {
            set
            {
                var buttonText = FindViewById<TextView>(Resource.Id.buttonText);
                buttonText.Text = value;
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                var buttonIcon = FindViewById<JoanZapata.XamarinIconify.Widget.IconTextView>(Resource.Id.buttonIcon);
                // These are Iconify tokens: a chevron pointing up when open and a chevron pointing
                // right when closed.
                buttonIcon.Text = expanded ? "{fa_chevron_up}" : "{fa_chevron_right}";

                var childCount = ChildCount;
                // The loop starts at 1, so child 0, the header, never hides. Each later child is
                // Visible when expanded or Gone when collapsed, so collapsed content takes no
                // space.
                for (int i = 1; i < childCount; i++)
                {
                    var childView = GetChildAt(i);
                    childView.Visibility = expanded ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        void DrawViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.expandable_control, this);

            Orientation = Orientation.Vertical;
            // The control is its own click listener, so any tap that a child does not consume
            // toggles Expanded through OnClick.
            SetOnClickListener(this);
        }

        void ReadAttributeValues(IAttributeSet attrs)
        {
            var styledAttributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.expandable_control, 0, 0);

            try
            {
                buttonTextValueFromAttr = styledAttributes.GetString(Resource.Styleable.expandable_control_buttonText);
                buttonTextSizeValueFromAttr = styledAttributes.GetDimension(Resource.Styleable.expandable_control_buttonTextSize, -1);
                buttonTextColorValueFromAttr = styledAttributes.GetColor(Resource.Styleable.expandable_control_buttonTextColor, -1);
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

            var buttonText = FindViewById<TextView>(Resource.Id.buttonText);
            var buttonIcon = FindViewById<JoanZapata.XamarinIconify.Widget.IconTextView>(Resource.Id.buttonIcon);

            // This uses the same -1 sentinel as before: only a positive pixel size is applied, and
            // it goes to both icon and text so they stay matched.
            if (buttonTextSizeValueFromAttr > 0)
            {
                buttonText.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
                buttonIcon.SetTextSize(ComplexUnitType.Px, buttonTextSizeValueFromAttr);
            }

            buttonText.SetTextColor(buttonTextColorValueFromAttr);
            buttonIcon.SetTextColor(buttonTextColorValueFromAttr);

            // Collapsing here rather than in DrawViews matters. Inside the constructor the
            // XML-declared children have not been added yet, so the loop in Expanded would find
            // only the header.
            Expanded = false;
        }

        public void OnClick(View v)
        {
            Expanded = !Expanded;
        }
    }
}
