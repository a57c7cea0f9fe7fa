using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace CompatibilityChecker
{
    /// <summary>
    /// The start: the update check of the UI, controller and device packages, then the UI plug-in.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            // The update check's Loading window and the UI use Application.Current.Dispatcher. The app ends
            // when Main returns: the Loading window is only hidden and MainUi shows its window as a dialog.
            Application oApp = new Application();
            oApp.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            new VersionCheckerDll.VersionChecker().StartCheckingAndUpdate(false);

            string strCurrentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            UiInterface.IUiDll oUiDll = (UiInterface.IUiDll)Assembly.LoadFile(strCurrentPath + "\\UiDll\\UiLibrary.dll").CreateInstance("UiLibrary.MainUi");
            oUiDll.InitAp(strCurrentPath);
            oUiDll.RunUi();
        }
    }
}
