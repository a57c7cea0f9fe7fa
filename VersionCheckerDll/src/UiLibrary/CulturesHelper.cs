/*
 * Swaps the localized string dictionary of a WPF window or user control by loading a per-culture
 * XAML resource dictionary embedded in the UiLibrary assembly. Each UpdateCulture overload first
 * finds the first merged dictionary whose source contains "dictionary.xaml". It then loads
 * "CULTURE/<culture>.xaml" through a pack URI, falling back to en-US when that lookup throws, and
 * makes the loaded dictionary the only child of the one it found. The one-argument overloads use
 * the culture captured once in a static field, while the two-argument overloads take the culture
 * name from the caller and also make sure a CULTURE folder exists beside the assembly. Every
 * failure is caught, leaving the current strings in place.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Globalization;
using System.Reflection;

namespace UiLibrary
{
    public class CulturesHelper
    {
	    public CulturesHelper()
        {

        }
        /// <summary>
        /// Captured once during type initialization from the current culture's name, e.g. "zh-CN";
        /// a later change of CurrentCulture does not reach the one-argument overloads, which always
        /// build the resource path from this value.
        /// </summary>
        static string strCulture = Convert.ToString(System.Globalization.CultureInfo.CurrentCulture);

        private List<System.Globalization.CultureInfo> m_oCultureInfoList = new List<System.Globalization.CultureInfo>();

        /// <summary>
        /// The target is found by a case-insensitive substring match on each merged dictionary's
        /// Source, so "Styles/MainDictionary.xaml" also qualifies, and only the first match in
        /// order is changed.
        /// </summary>
        public static void UpdateCulture(System.Windows.Window oWindow)
        {
            // Fallback when no merged dictionary matches; it is attached to nothing, so the loaded
            // strings then go into a detached dictionary and the window shows no change.
            ResourceDictionary oCultureDict = new ResourceDictionary();

            foreach (ResourceDictionary rdDictionary in oWindow.Resources.MergedDictionaries.ToList())
            {
                if (rdDictionary.Source != null && rdDictionary.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    oCultureDict = rdDictionary;
                    List<ResourceDictionary> oList = rdDictionary.MergedDictionaries.ToList();
                    break;
                }
            }

            try
            {
                StreamResourceInfo StreamInfo;
                try
                {
                    // Resolves an embedded resource of the UiLibrary assembly, e.g. culture
                    // "de-DE" gives ".../UiLibrary;component/CULTURE/de-DE.xaml"; if this lookup
                    // throws, the catch retries with en-US.
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + strCulture + ".xaml", UriKind.Absolute));
                }
                catch
                {
                    // If the en-US lookup throws too, the outer catch ends the method with the
                    // dictionary untouched.
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));
                }
                System.Windows.Markup.XamlReader xamlReader = new System.Windows.Markup.XamlReader();

                // The cast needs the XAML root to be a ResourceDictionary; any other root or a
                // parse error throws into the outer catch before anything is cleared.
                ResourceDictionary dict = (ResourceDictionary)xamlReader.LoadAsync(StreamInfo.Stream);

                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                oCultureDict.MergedDictionaries.Clear();
                oCultureDict.MergedDictionaries.Add(dict);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same lookup and replacement as the Window overload, applied to the control's own
        /// Resources instead of a window's.
        /// </summary>
        public static void UpdateCulture(UserControl oControl)
        {
            ResourceDictionary oCultureDict = new ResourceDictionary();

            foreach (ResourceDictionary rdDictionary in oControl.Resources.MergedDictionaries.ToList())
            {
                if (rdDictionary.Source != null && rdDictionary.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    oCultureDict = rdDictionary;
                    List<ResourceDictionary> oList = rdDictionary.MergedDictionaries.ToList();
                    break;
                }
            }

            try
            {
                StreamResourceInfo StreamInfo;
                try
                {
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + strCulture + ".xaml", UriKind.Absolute));
                }
                catch
                {
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));
                }

                System.Windows.Markup.XamlReader xamlReader = new System.Windows.Markup.XamlReader();
                ResourceDictionary dict = (ResourceDictionary)xamlReader.LoadAsync(StreamInfo.Stream);

                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                oCultureDict.MergedDictionaries.Clear();
                oCultureDict.MergedDictionaries.Add(dict);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The parameter strCulture hides the static field, so the resource path comes from the
        /// caller's name, e.g. "fr-FR", with the same en-US fallback when the lookup throws.
        /// </summary>
        public static void UpdateCulture(System.Windows.Window oWindow, string strCulture)
        {
            // Folder beside the executing assembly; creation errors are ignored so that a
            // read-only install folder does not block the switch, since the dictionary itself is
            // read from embedded pack resources.
            DirectoryInfo oDic = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CULTURE");

            if(oDic != null && !oDic.Exists)
            {
                try
                {
                    oDic.Create();
                }
                catch { }
            }

            ResourceDictionary oCultureDict = new ResourceDictionary();

            foreach (ResourceDictionary rdDictionary in oWindow.Resources.MergedDictionaries.ToList())
            {
                if (rdDictionary.Source != null && rdDictionary.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    oCultureDict = rdDictionary;
                    List<ResourceDictionary> oList = rdDictionary.MergedDictionaries.ToList();
                    break;
                }
            }

            try
            {
                StreamResourceInfo StreamInfo;
                try
                {
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + strCulture + ".xaml", UriKind.Absolute));
                }
                catch
                {
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));
                }
                System.Windows.Markup.XamlReader xamlReader = new System.Windows.Markup.XamlReader();

                ResourceDictionary dict = (ResourceDictionary)xamlReader.LoadAsync(StreamInfo.Stream);

                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                oCultureDict.MergedDictionaries.Clear();
                oCultureDict.MergedDictionaries.Add(dict);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// UserControl counterpart of the two-argument Window overload, with the same folder
        /// creation, dictionary search and culture-specific load with en-US fallback.
        /// </summary>
        public static void UpdateCulture(UserControl oControl, string strCulture)
        {
            DirectoryInfo oDic = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\CULTURE");

            if(oDic != null && !oDic.Exists)
            {
                try
                {
                    oDic.Create();
                }
                catch { }
            }

            ResourceDictionary oCultureDict = new ResourceDictionary();

            foreach (ResourceDictionary rdDictionary in oControl.Resources.MergedDictionaries.ToList())
            {
                if (rdDictionary.Source != null && rdDictionary.Source.ToString().ToLower().Contains("dictionary.xaml"))
                {
                    oCultureDict = rdDictionary;
                    List<ResourceDictionary> oList = rdDictionary.MergedDictionaries.ToList();
                    break;
                }
            }

            try
            {
                StreamResourceInfo StreamInfo;
                try
                {
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/" + strCulture + ".xaml", UriKind.Absolute));
                }
                catch
                {
                    StreamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/UiLibrary;component/CULTURE/en-US.xaml", UriKind.Absolute));
                }

                System.Windows.Markup.XamlReader xamlReader = new System.Windows.Markup.XamlReader();
                ResourceDictionary dict = (ResourceDictionary)xamlReader.LoadAsync(StreamInfo.Stream);

                // Cleared only once the new culture is loaded, so a failure keeps the old strings.
                oCultureDict.MergedDictionaries.Clear();
                oCultureDict.MergedDictionaries.Add(dict);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
