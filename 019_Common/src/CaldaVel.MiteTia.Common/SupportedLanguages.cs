using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Represents a list of languages that are supported in MiteTia.
    /// </summary>
    public sealed class SupportedLanguages
    {
        /// <summary>
        /// Index i in strCultInfoNameArray, entry i in strLangList and SupportedLanguagesEnum value
        /// i all name the same language. A reordering must be made in all three.
        /// </summary>
        private struct SupportedLanguagesStruct
        {
            public static List<String> strLangList = new List<String>();
            /// <summary>
            /// "Windows" must stay last. It is not a culture name and stands for following the
            /// thread's user interface culture.
            /// </summary>
            public static String[] strCultInfoNameArray = new String[] { "ar", "cs-CZ", "nl", "en", "fr", "de", "el-GR", "it", "pt-BR", "ru-RU", "es", "tr", "Windows" };
        }
         
        /// <summary>
        /// Appends to the static list, so it must run once. Nested is the only caller.
        /// </summary>
        private SupportedLanguages()
        {
            // Stops before "Windows", which cannot be looked up as a culture and is added as-is
            // below. Every other entry becomes text such as "German - Deutsch".
            for (int i = 0; i < SupportedLanguagesStruct.strCultInfoNameArray.Length - 1; i++)
			{
                SupportedLanguagesStruct.strLangList.Add(CultureInfo.GetCultureInfo(SupportedLanguagesStruct.strCultInfoNameArray[i]).EnglishName + " - " +
                    CultureInfo.GetCultureInfo(SupportedLanguagesStruct.strCultInfoNameArray[i]).NativeName);
            }
            SupportedLanguagesStruct.strLangList.Add(SupportedLanguagesStruct.strCultInfoNameArray[SupportedLanguagesStruct.strCultInfoNameArray.Length - 1]);
        }

        /// <summary>
        /// Initializes an instance of a <c>SupportedLanguages</c> object.
        /// </summary>
        public static SupportedLanguages Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Gets the language list for the supported languages.
        /// </summary>
        public List<String> LangList { get { return SupportedLanguagesStruct.strLangList; } }

        /// <summary>
        /// Gets the string representation for the enumerable supported languages.
        /// </summary>
        /// <param name="langEnum">The langue enum to convert.</param>
        /// <returns>The string representation for the enumerable supported languages.</returns>
        public static String ToLangStr(SupportedLanguagesEnum langEnum)
        {
            return Instance.LangList[ (int)langEnum ];
        }

        /// <summary>
        /// Converts the system tray selected string representation to the enumerable supported languages.
        /// </summary>
        /// <param name="sysTraySelectedString">The system tray selected item to convert.</param>
        /// <returns>The enumerable supported language.</returns>
        public SupportedLanguagesEnum ToEnum(String sysTraySelectedString)
        {
            // Exact, case-sensitive match on the list text. With no match, -1 is cast to the enum.
            return (SupportedLanguagesEnum)SupportedLanguagesStruct.strLangList.FindIndex(sysTraySelectedString.Equals);
        }

        /// <summary>
        /// Converts the culture info name to the enumerable supported languages.
        /// </summary>
        /// <param name="cultInfoName">The culture info name to convert.</param>
        /// <returns>The enumerable supported language.</returns>
        public SupportedLanguagesEnum ToEnumFromCultureInfoName(String cultInfoName)
        {
            // The IndexOf-at-0 and equal-length test together make a case-insensitive whole-name
            // match. "EN" finds "en", "en-US" does not, and "windows" finds the Windows entry.
            // With no match the result is -1.
            return (SupportedLanguagesEnum)Array.FindIndex(SupportedLanguagesStruct.strCultInfoNameArray, t => (t.IndexOf(cultInfoName, StringComparison.InvariantCultureIgnoreCase) == 0 && cultInfoName.Length == t.Length));
        }

        /// <summary>
        /// Converts the culture info name to the list languages string representation.
        /// </summary>
        /// <param name="cultInfoName">The culture info name to convert.</param>
        /// <returns>The list languages string representation.</returns>
        public String ToStringLangListItem(String cultInfoName)
        {
            // Array.IndexOf is case-sensitive, unlike the lookup above, so "EN" falls back to
            // DefaultLangSelection.
            Int32 intIndexCultureInfoName = Array.IndexOf(SupportedLanguagesStruct.strCultInfoNameArray, cultInfoName);
            if (intIndexCultureInfoName >= 0 &&
                intIndexCultureInfoName < SupportedLanguagesStruct.strLangList.Count)
            {
                return SupportedLanguagesStruct.strLangList[intIndexCultureInfoName];
            }
            else
            {
                return DefaultLangSelection;
            }
        }

        /// <summary>
        /// The default language selection
        /// </summary>
        public const String DefaultLangSelection = "Windows";

        /// <summary>
        /// Converts the enumerable supported language to the culture info name.
        /// </summary>
        /// <param name="langEnum">The enumerable supported language to convert</param>
        /// <returns>The culture info name.</returns>
        public String ToCultureInfoName(SupportedLanguagesEnum langEnum)
        {
            if (langEnum == SupportedLanguagesEnum.Windows) 
            {                
                // Walks up from the UI culture. "de-AT" resolves to "de". "pt-PT" passes "pt"
                // without a match and reaches the invariant culture, giving "en".
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
                Int32 intIndex;
                do
                {
                    intIndex = Array.FindIndex(SupportedLanguagesStruct.strCultInfoNameArray, t => (t.IndexOf(culture.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && culture.Name.Length == t.Length));
                    if (intIndex > -1 || culture == CultureInfo.InvariantCulture)
                        break;
                    culture = culture.Parent;
                } while (true);

                // Reaching the invariant culture means no name matched, so intIndex is still -1
                // here.
                if (culture == CultureInfo.InvariantCulture)
                    return @"en";
                else
                    return SupportedLanguagesStruct.strCultInfoNameArray[intIndex];
            }
            else
            {
                return SupportedLanguagesStruct.strCultInfoNameArray[(int)langEnum];
            } 
        }

        /// <summary>
        /// Converts the supported language string representation to the culture info name.
        /// </summary>
        /// <param name="langListItem">The string representation of the supported language to convert.</param>
        /// <returns>The culture info name.</returns>
        public String ToCultureInfoName(String langListItem)
        {
            // Unknown text gives -1, and the indexing below then throws IndexOutOfRangeException.
            // The "Windows" item comes back as "Windows", not a resolved culture.
            Int32 intIndex = SupportedLanguagesStruct.strLangList.FindIndex(langListItem.Equals);
            return SupportedLanguagesStruct.strCultInfoNameArray[intIndex];
        }

        /// <summary>
        /// Checks whether a given name matches with CultureInfo name or not
        /// </summary>
        /// <param name="name">The name to check</param>
        /// <returns>True if name is a CultureInfo name, false otherwise</returns>
        public Boolean IsCultInfoName(String name)
        {
            // Uses the same whole-name match as ToEnumFromCultureInfoName, so "Windows" also
            // returns true.
            if (Array.FindIndex(SupportedLanguagesStruct.strCultInfoNameArray, t => (t.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0 && name.Length == t.Length)) > -1)
                return true;
            return false;
        }

        /// <summary>
        /// The empty static constructor stops the type being marked beforefieldinit. The instance
        /// is built on first use of Instance, and the runtime runs this initializer once, even
        /// under concurrent first calls.
        /// </summary>
        private class Nested
        {
            static Nested()
            {
            }

            internal static readonly SupportedLanguages instance = new SupportedLanguages();
        }
    }
}
