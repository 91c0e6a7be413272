/*
 * Switches the UI language by loading a XAML resource dictionary of translations into the
 * application's resources. SetLanguage maps a language name to one of two files, using the current
 * thread's culture when the name is blank. It assigns the file through CurrentLanguageFile, whose
 * setter loads it, and stores the chosen name in the settings.
 */
using System;
using System.Threading;
using System.Windows;

namespace BriteNo
{
    class LanguageHelper
    {
        private static string currentLanguageFile = "lang/en_US.xaml";
        public static string CurrentLanguageFile
        {
            get
            {
                return currentLanguageFile;
            }
            set
            {
                currentLanguageFile = value;
                LoadLanguage(currentLanguageFile);
            }
        }

        private static void LoadLanguage(string currentLanguageFile)
        {
            var translationDictionary = new ResourceDictionary { Source = new Uri(currentLanguageFile, UriKind.RelativeOrAbsolute) };
            // Slot 0 of the merged dictionaries holds the translations. It is added when the list
            // is empty and overwritten otherwise, so a second call replaces the first language
            // instead of stacking on it.
            if (Application.Current.Resources.MergedDictionaries.Count == 0)
            {
                Application.Current.Resources.MergedDictionaries.Add(translationDictionary);
            }
            else
            {
                Application.Current.Resources.MergedDictionaries[0] = translationDictionary;
            }
        }

        public static void SetLanguage(string lang)
        {
            var langFile = lang;
            var langSet = lang;
            if (string.IsNullOrWhiteSpace(langFile))
            {
                langFile = Thread.CurrentThread.CurrentCulture.Name;
            }
            // Both zh-cn and zh_cn, in any letter case, pick the Chinese file. Anything else, e.g.
            // fr-FR, falls back to English.
            if ("zh-cn".Equals(langFile.ToLower()))
            {
                langFile = "lang/zh_CN.xaml";
                langSet = "zh_CN";
            }
            else if ("zh_cn".Equals(langFile.ToLower()))
            {
                langFile = "lang/zh_CN.xaml";
                langSet = "zh_CN";
            }
            else
            {
                langFile = "lang/en_US.xaml";
                langSet = "en_US";
            }

            CurrentLanguageFile = langFile;

            // Only the in-memory setting changes here. It reaches disk when Save runs, e.g. on app
            // exit.
            Properties.Settings.Default.Language = langSet;
        }
    }
}
