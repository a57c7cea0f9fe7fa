/*
 * Swaps the culture-specific string resources of a WPF window or user control at runtime. Each
 * overload finds the merged dictionary whose Source names "dictionary.xaml" and loads a culture
 * XAML file embedded in the UiLibrary assembly through a pack URI. It then makes that file the
 * found dictionary's only merged dictionary, falling back to en-US when the requested file cannot
 * be opened. Overloads without a culture argument take the name from Singleton.strCulture, which
 * reads the language file. Overloads with one use the given name and first try to create a CULTURE
 * folder next to the executing assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Resources;

namespace UiLibrary
{
    public class CulturesHelper
    {
        private List<CultureInfo> m_oCultureInfoList = new List<CultureInfo>();

        public CulturesHelper()
        {
        }

        public static void UpdateCulture(System.Windows.Window oWindow)
        {

            ResourceDictionary ResourceDictionaryLanguageData = new ResourceDictionary();
            // If no match is found, a fresh detached dictionary is cleared and filled, so the
            // window does not change. A merged entry with a null Source is passed over.
            foreach (ResourceDictionary item in oWindow.Resources.MergedDictionaries.ToList())
            {
                // The Source text is lower-cased before the test, so "Dictionary.xaml" or a longer
                // name such as "LanguageDictionary.xaml" also matches. The first match in list
                // order wins.
                if (item.Source != null && item.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    ResourceDictionaryLanguageData = item;
                    break;
                }
            }

            try
            {
                StreamResourceInfo oStreamInfo;
                try
                {
                    // GetResourceStream throws when the culture file does not exist as a resource,
                    // and the catch falls back to en-US. A null result instead fails at oStreamInfo.Stream,
                    // which the outer catch swallows.
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + Singleton.strCulture + ".xaml", UriKind.Absolute));

                }
                catch
                {
                    // If the en-US resource cannot be opened either, that exception reaches the
                    // outer catch, and the dictionary keeps whatever it held before.
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));
                }


                XamlReader reader = new XamlReader();
                // LoadAsync parses the stream into an object tree. The as-cast yields null when
                // the file's root element is not a ResourceDictionary.
                ResourceDictionary dictionary = reader.LoadAsync(oStreamInfo.Stream) as ResourceDictionary;
                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                ResourceDictionaryLanguageData.MergedDictionaries.Clear();
                // Nesting the culture dictionary inside the found entry leaves the window's other
                // merged dictionaries untouched.
                ResourceDictionaryLanguageData.MergedDictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {


            }
        }
        /// <summary>
        /// Repeats the Window overload's steps against the control's own Resources, so a control
        /// can be switched apart from its window.
        /// </summary>
        public static void UpdateCulture(System.Windows.Controls.UserControl oControl)
        {

            ResourceDictionary ResourceDictionaryLanguageData = new ResourceDictionary();
            foreach (ResourceDictionary item in oControl.Resources.MergedDictionaries.ToList())
            {
                if (item.Source != null && item.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    ResourceDictionaryLanguageData = item;
                    break;
                }
            }

            try
            {
                StreamResourceInfo oStreamInfo;
                try
                {
                    // Reading Singleton.strCulture opens the language file. A missing file throws
                    // inside this inner try, so en-US is loaded instead.
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + Singleton.strCulture + ".xaml", UriKind.Absolute));

                }
                catch
                {
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));
                }


                XamlReader reader = new XamlReader();
                ResourceDictionary dictionary = reader.LoadAsync(oStreamInfo.Stream) as ResourceDictionary;
                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                ResourceDictionaryLanguageData.MergedDictionaries.Clear();
                ResourceDictionaryLanguageData.MergedDictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {


            }
        }
        /// <summary>
        /// Uses strCulture directly, so the language file is neither read nor written. For example,
        /// "ja-JP" looks for CULTURE/ja-JP.xaml inside the UiLibrary assembly.
        /// </summary>
        public static void UpdateCulture(System.Windows.Window oWindow, string strCulture)
        {
            // The path is built from the directory of the executing assembly's file on disk. A
            // failure to create the folder is ignored, and the method goes on to load the culture.
            DirectoryInfo culturePath = new DirectoryInfo(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\CULTURE");

            if (culturePath != null && !culturePath.Exists)
            {
                try
                {
                    culturePath.Create();
                }
                catch (Exception e)
                {
                }
            }

            ResourceDictionary ResourceDictionaryLanguageData = new ResourceDictionary();
            foreach (ResourceDictionary item in oWindow.Resources.MergedDictionaries.ToList())
            {
                if (item.Source != null && item.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    ResourceDictionaryLanguageData = item;
                    break;
                }
            }
            try
            {
                StreamResourceInfo oStreamInfo;
                try
                {
                    // A null strCulture is concatenated as an empty string, which gives a path
                    // ending in "/CULTURE/.xaml"; that resource cannot be opened, so en-US is
                    // used.
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + strCulture + ".xaml", UriKind.Absolute));

                }
                catch
                {
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));

                }


                XamlReader reader = new XamlReader();
                ResourceDictionary dictionary = reader.LoadAsync(oStreamInfo.Stream) as ResourceDictionary;
                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                ResourceDictionaryLanguageData.MergedDictionaries.Clear();
                ResourceDictionaryLanguageData.MergedDictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {


            }
        }
        /// <summary>
        /// Same steps as the Window overload that takes a culture name, applied to the control's
        /// own resources.
        /// </summary>
        public static void UpdateCulture(System.Windows.Controls.UserControl oControl, string strCulture)
        {

            DirectoryInfo culturePath = new DirectoryInfo(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\CULTURE");

            if (culturePath != null && !culturePath.Exists)
            {
                try
                {
                    culturePath.Create();
                }
                catch (Exception e)
                {

                }
            }

            ResourceDictionary ResourceDictionaryLanguageData = new ResourceDictionary();
            foreach (ResourceDictionary item in oControl.Resources.MergedDictionaries.ToList())
            {
                if (item.Source != null && item.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    ResourceDictionaryLanguageData = item;
                    break;
                }
            }
            try
            {
                StreamResourceInfo oStreamInfo;
                try
                {
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + strCulture + ".xaml", UriKind.Absolute));

                }
                catch
                {
                    oStreamInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));

                }


                XamlReader reader = new XamlReader();
                ResourceDictionary dictionary = reader.LoadAsync(oStreamInfo.Stream) as ResourceDictionary;
                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                ResourceDictionaryLanguageData.MergedDictionaries.Clear();
                ResourceDictionaryLanguageData.MergedDictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {


            }
        }
    }
}
