/*
 * Builds a full-screen help page that lists FAQ entries, each as a collapsible question with its
 * answer inside. The constructors only inflate the base layout. The entries are filled in later,
 * when Initialize is given the shell. Initialize reads the entries from the help_data XML
 * resource, in document order. It then wraps each one in a rounded, tinted container holding an
 * ExpandableControl that starts collapsed.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;
using System.Xml;
using System;
using Android.Graphics;
using Android.Support.V4.Content;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
	public class HelpPageView : LinearLayout, IWindow
	{
		/// <summary>
		/// Resolved once in Initialize and reused for every entry's background; it stays zero until
		/// Initialize runs.
		/// </summary>
		private int roundedLayoutColor;
		
		public MainActivity MainActivity { get; private set; }
		public WindowsViewLayout Shell { get; private set; }
		public WindowMode WindowMode => WindowMode.Singleton;
		
		public HelpPageView(Context context) : base(context)
		{
			DrawViews(context);
		}

		public HelpPageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			DrawViews(context);
		}

		public HelpPageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			DrawViews(context);
		}
		
		/// <summary>
		/// All three constructors share this, so every construction path ends with the same layout,
		/// full size, vertical and white.
		/// </summary>
		private void DrawViews(Context context)
		{
			((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.view_settings_help, this);
			// settings appearance
			LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Orientation = Orientation.Vertical;
            SetBackgroundResource(Android.Resource.Color.White);
		}
		
		public void Initialize(WindowsViewLayout shell)
		{
			Shell = shell;
			// The cast throws if the context is not a MainActivity; it must come before parsing,
			// which reads MainActivity.Resources.
			MainActivity = (MainActivity) Context;

			roundedLayoutColor = ContextCompat.GetColor(MainActivity, Resource.Color.settingsPageRoundedLayoutColor);
			
			var helpQuerySection = FindViewById<LinearLayout>(Resource.Id.help_query_section);
			// Adds one section per faq element, in the order the XML lists them.
			foreach (var helpData in ParseHelpDataXml())
			{
				InflateQuerySection(helpQuerySection, helpData);
			}
		}

		private List<HelpData> ParseHelpDataXml()
		{
			var helpData = Resource.Xml.help_data;

			var dataList = new List<HelpData>();
			
			using (var reader = MainActivity.Resources.GetXml(helpData))
			{
				// This stops on the root element, and the first Read steps past it, so the root
				// itself is never counted even if it is named faq.
				reader.MoveToContent();
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "faq")
						{
							var data = new HelpData();
							// Attribute names are matched by substring, ignoring case. If several
							// match, the last one wins. A name containing both words sets only
							// Question. A missing match leaves the value null.
							for (var i = 0; i < reader.AttributeCount; i++)
							{
								reader.MoveToAttribute(i);
								if (reader.Name.Contains("question", StringComparison.OrdinalIgnoreCase))
								{
									data.Question = reader.Value;
								}
								else if (reader.Name.Contains("answer", StringComparison.OrdinalIgnoreCase))
								{
									data.Answer = reader.Value;
								}
							}
							// Added even when no attribute matched, giving an entry with null
							// text.
							dataList.Add(data);
						}
					}
				}
			}

			return dataList;
		}

		private void InflateQuerySection(LinearLayout container, HelpData helpData)
		{
			var wrapper = new LinearLayout(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
				{
					BottomMargin = (int) Context.Resources.GetDimension(Resource.Dimension.SettingsPageMainContent_Top_Control_Vertical_Spacing)
				}
			};
			// The cast below requires this drawable to load as a GradientDrawable.
			wrapper.SetBackgroundResource(Resource.Drawable.settings_page_rounded_layout);
			
			// change background color
			var bg = (GradientDrawable) wrapper.Background;
			bg.SetColor(roundedLayoutColor);

			container.AddView(wrapper);
			
			var expandableControl = new ExpandableControl(Context)
			{
				LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent),
				ButtonText = helpData.Question
			};
			
			var padding = (int)Context.Resources.GetDimension(Resource.Dimension.SettingsPage_Feedback_padding);
			
			expandableControl.SetPadding(padding, padding, padding, padding);
			wrapper.AddView(expandableControl);

			var answer = new TextView(Context)
			{
				Text = helpData.Answer
			};
			answer.SetTextColor(Color.White);
			answer.SetPadding(padding, padding, padding, padding);
			// The answer goes inside the expandable control, so setting Expanded to false
			// afterwards hides it until the question is tapped.
			expandableControl.AddView(answer);
			
			// default to not expanded
			expandableControl.Expanded = false;
		}
		
		private class HelpData
		{
			public string Question { get; set; }
			public string Answer { get; set; }
		}
	}
}
