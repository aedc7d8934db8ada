/*
 * Lists the languages named in an XML resource and wires a button that opens the system locale
 * settings. Initialize parses the resource into a sorted list of names. It then appends one white
 * TextView per name to a LinearLayout. The population hooks do no work, and the recurring hook
 * uses a zero interval and returns false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.Windows10;
using Com.TalmeRex.Launcher.Windows10.Utility;
using Com.TalmeRex.Launcher.Windows10.Views.Controls;

namespace Com.TalmeRex.Launcher.Windows10.Views
{
    public class LanguagesViewLayout : DynamicViewLayoutBase
    {

        private CompoundButtonControl changeLanguageSettings;
        private LinearLayout supportedLanguages;

        public LanguagesViewLayout(Context context)
                : base(context)
        {
        }

        public LanguagesViewLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public LanguagesViewLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            changeLanguageSettings = FindViewById<CompoundButtonControl>(Resource.Id.languagesSettings);
            supportedLanguages = FindViewById<LinearLayout>(Resource.Id.supportedLanguages);
            List<string> languages = ParseLanguagesXml();
            // GetDimension returns a pixel size as a float, and the cast truncates it. The padding
            // goes on left, top and right but not the bottom, so the rows stay separated only by
            // their top padding.
            int padding = (int)base.Context.Resources.GetDimension(Resource.Dimension.settings_item_left_right_padding);
            // Views are appended with no clearing step, so each call to Initialize adds another
            // full set of rows.
            foreach (string language in languages)
            {
                TextView v = new TextView(this.mainActivity)
                {
                    Text = language
                };
                v.SetTextColor(Color.White);
                v.SetPadding(padding, padding, padding, 0);
                supportedLanguages.AddView(v);
            }

            changeLanguageSettings.ConfigureAsyncButtonHandlers(mainActivity, null, this.OnButtonClick);
        }

        private async Task OnButtonClick(MainActivity mainActivity, View button, int? buttonId)
        {
            await Task.Delay(0);
            Intent intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionLocaleSettings);
            mainActivity.StartActivityForResult(intent, 0);
        }

        protected override int RecurringIntervalInMilliSeconds => 0;

        protected override async Task OneTimePopulationWorkAsync()
        {
            await Task.Delay(0);
        }

        protected override async Task<bool> RecurringPopulationWorkAsync()
        {
            await Task.Delay(0);
            return false;
        }

        private List<string> ParseLanguagesXml()
        {
            int xmlResourceId = Resource.Xml.languageanglecountrynames;
            List<string> list = new List<string>();
            // The using block disposes the resource reader once parsing ends, even if it throws.
            using (XmlReader xmlReader = this.mainActivity.Resources.GetXml(xmlResourceId))
            {
                // MoveToContent stops on the root element, and the first Read moves past it, so
                // the root itself is never tested as a language element.
                xmlReader.MoveToContent();
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "language")
                    {
                        for (int i = 0; i < xmlReader.AttributeCount; i++)
                        {
                            xmlReader.MoveToAttribute(i);
                            // Every attribute whose name contains "name", ignoring case, is taken.
                            // An element with both name and nativeName attributes would add two
                            // entries.
                            if (xmlReader.Name.Contains("name", StringComparison.OrdinalIgnoreCase))
                            {
                                list.Add(xmlReader.Value);
                            }
                        }
                    }
                }
            }
            // Sort uses the default culture-aware string comparer and keeps duplicates.
            list.Sort();
            return list;
        }

    }
}
