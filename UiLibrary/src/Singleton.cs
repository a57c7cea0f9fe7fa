/*
 * Holds process-wide static state shared across the UI: the main window and its view model, the
 * device controller, device info and the device list, and the culture name. strCulture is kept in
 * the file named by LanguagePath. Each read reopens the whole file and keeps the cached name when
 * the file is empty, and each write overwrites the file before the cache is updated.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using UiLibrary;

namespace UiLibrary
{
    public class Singleton
    {
        public static MainWindow mainWindow = null;
        public static VIEWMODEL.MainWindowViewModel mainWindowViewModel = null;
        public static DeviceControllerInterface.IDeviceControllerInterface DeviceController = null;
        public static Dictionary<System.IO.FileInfo, Dictionary<string, object>> DeviceInfoDictionary = new Dictionary<System.IO.FileInfo, Dictionary<string, object>>();
        public static ObservableCollection<VIEWMODEL.DeviceItemViewModel> DeviceList = new ObservableCollection<VIEWMODEL.DeviceItemViewModel>();
        public static Dictionary<string, Dictionary<string,bool>> DetectResultList = new Dictionary<string, Dictionary<string,bool>>();
        public static Grid MainUiResultGrig = new Grid();
        public static string LanguagePath = "Lan.config";
        private static string m_strCulture = "en-US";
        public static string strCulture
        {
            get
            {
                // A missing file makes the getter throw instead of returning the cached name. The
                // path is relative, so it resolves against the process's current directory.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(LanguagePath))
                {
                    string strData = sr.ReadToEnd();
                    if (!string.IsNullOrEmpty(strData))
                    {
                        m_strCulture = strData;
                    }
                }
                return m_strCulture;
            }
            set
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(LanguagePath))
                {
                    sw.Write(value);
                }
                m_strCulture = value;

            }
        }
    }
}
