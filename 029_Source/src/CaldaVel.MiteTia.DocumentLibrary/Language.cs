/*
 * Keeps a shared static list of registered languages and a current language code, which starts as
 * the thread's UI culture name. Entries must be added with AddLangItem before selectedLang is set,
 * because setting it maps the enum to a culture name and looks that name up in the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;
namespace CaldaVel.MiteTia.DocumentLibrary
{
    public class LanguageManager
    {
        /// <summary>
        /// Language code (e.g. "en")
        /// </summary>
        private static string _lang;
        private static List<LangItem> _langs;
        /// <summary>
        /// static constructor
        /// </summary>
        static LanguageManager()
        {
            _langs = new List<LangItem>();
            _lang  = Thread.CurrentThread.CurrentUICulture.Name;
        }

        public static void AddLangItem(string ciName, int lcid, string name)
        {
            LangItem item = new LangItem();
            // Names are stored lowercased so the Lang setter's lookup, which also lowercases its
            // input, ignores case; a null ciName or name throws.
            item.CultureInfoName = ciName.ToLower();
            item.Id = lcid;
            item.Name = name.ToLower();
            _langs.Add(item);
        }
        /// <summary>
        /// Function to get the current language code
        /// </summary>
        public static string Lang
        {
            get
            {
                return _lang;
            }
            private set
            {
                // "EN" becomes "", so English only matches an entry registered with an empty
                // culture name and then sets _lang to "".
                if (value.ToLower() == "en")
                {
                    value = ""; // default locale has no language code
                }
                LangItem item = _langs.Find(y => y.CultureInfoName.Equals(value.ToLower()));
                if (item == null)
                {
                    // A name with no registered entry falls back to the thread's UI culture rather
                    // than keeping the previous language.
                    _lang = Thread.CurrentThread.CurrentUICulture.Name;
                    Log.Debug("Language is set to the Windows Default UI Language {0}", _lang);
                }
                else
                {
                    _lang = item.CultureInfoName;
                    if (_lang == "")
                    {
                        Log.Debug("Language is set to Default english LCID is 127");
                    }
                    else
                    {
                        Log.Debug("Language is set to {0}", _lang);
                    }
                }
            }
        }
        /// <summary>
        /// Set language to the support language
        /// </summary>
        public static SupportedLanguagesEnum selectedLang
        {
            set
            {
                Lang = SupportedLanguages.Instance.ToCultureInfoName(value);
            }
        }
        /// <summary>
        /// default constructor
        /// </summary>
        public LanguageManager()
        {
        }
    }
}
