/*
 * Loads the device controller plug-in and drives it from the console in the order the controller
 * needs: plug-in versions and updates first, then device info, detection, per-device results and
 * the report. Progress arrives through the two callback properties and is printed on a single
 * console line. Returns 1 when detection fails, otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DeviceControllerInterface;

namespace ControllerExample
{
    /// <summary>
    /// Does MainUi's and MainWindow's part without the WPF UI: loads
    /// &lt;app&gt;\DeviceController\DeviceController.dll, asks it for the plug-in versions, updates
    /// and info, detects, prints each device's result flags and sends the report of the devices.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // BaseDirectory ends with a separator, so it is trimmed before
            // "\\DeviceController\\..." is appended; "C:\App\" becomes
            // "C:\App\DeviceController\DeviceController.dll".
            string strCurrentPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            Assembly oAssembly = Assembly.LoadFile(strCurrentPath + "\\DeviceController\\DeviceController.dll");
            IDeviceControllerInterface oController = (IDeviceControllerInterface)oAssembly.CreateInstance("Controll.DeviceController");

            Dictionary<string, Version> oDllVersion = oController.GetAllDllVersion();
            foreach (var oDll in oDllVersion)
                Console.WriteLine("DLL " + oDll.Key + " " + oDll.Value);
            // Updates have to run before GetAllDeviceInfo, whose first call loads the plug-ins and
            // caches them; a DLL replaced after that is not reloaded.
            foreach (string strPath in oController.GetDeviceNeedUpdateDllPahtList(oDllVersion))
                Console.WriteLine("Updated " + strPath);

            foreach (var oDevice in oController.GetAllDeviceInfo())
            {
                Console.WriteLine("Device " + oDevice.Key.Name);
                foreach (var oInfo in oDevice.Value)
                    Console.WriteLine("  " + oInfo.Key + ": " + (oInfo.Value is byte[] ? ((byte[])oInfo.Value).Length + " bytes" : oInfo.Value));
            }

            // "\r" returns to the start of the line, so each percentage overwrites the previous
            // one.
            oController.CallBackPersent_GetDetect += n => Console.Write("\rDetecting " + n + "% ");
            bool bResult = oController.StartDetect();
            Console.WriteLine();
            Console.WriteLine("StartDetect: " + bResult);
            if (!bResult)
                return 1;

            // Attached before GetAllDeviceResult, which reports once per plug-in as it goes.
            oController.CallBackPersent_GetResult += n => Console.Write("\rResults " + n + "% ");
            Dictionary<string, Dictionary<string, bool>> oResultList = oController.GetAllDeviceResult();
            Console.WriteLine();
            foreach (var oResult in oResultList)
            {
                Console.WriteLine("Result " + oResult.Key);
                foreach (var oFlag in oResult.Value)
                    Console.WriteLine("  " + oFlag.Key + ": " + oFlag.Value);
            }

            Console.WriteLine("SendReport: " + oController.SendReport(oResultList.Keys.ToList()));
            return 0;
        }
    }
}
