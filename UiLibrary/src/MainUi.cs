/*
 * Serves as the UI entry point reached through UiInterface.IUiDll. InitAp prepares all shared
 * state and RunUi shows the window, so InitAp must run first. InitAp settles the culture and loads
 * the device controller assembly from the given folder. It then passes the controller's DLL
 * version map back to it, turns the controller's device info into view models kept on Singleton,
 * and builds the main window with its view model. System details are gathered on a background
 * thread and written into the view model afterwards. An exception inside InitAp's main block or
 * inside RunUi ends the process with exit code 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using UiLibrary.VIEWMODEL;

namespace UiLibrary
{
    public class MainUi : UiInterface.IUiDll
    {
        //讓DLL起始功能
        bool UiInterface.IUiDll.InitAp(string strCurrentPath)
        {
            // Runs outside the try, so an exception while reading or writing the language file
            // propagates to the caller instead of ending the process.
            UpdateInitCulture();
            // Set once every step has run. Any exception ends the process instead of returning.
            bool _bIsSuccess = false;
            try
            {
                //取得功能指針
                Singleton.DeviceController = GetDeviceController(strCurrentPath);

                //取得各個DLL的版本號
                Dictionary<String, Version> oMatchDllVersion = Singleton.DeviceController.GetAllDllVersion();

                //過濾並下載需更新的DLL
                Singleton.DeviceController.GetDeviceNeedUpdateDllPahtList(oMatchDllVersion);           

                //取得所有Device的資訊
                Singleton.DeviceInfoDictionary = Singleton.DeviceController.GetAllDeviceInfo();

                //刷新列表
                RefreshDeviceList();

                // The view model and window are created only after the device list is filled.
                // RunUi depends on Singleton.mainWindow being set here.
                Singleton.mainWindowViewModel = new MainWindowViewModel();
                Singleton.mainWindow = new MainWindow();
                Singleton.mainWindow.DataContext = Singleton.mainWindowViewModel;

                //取得系統資訊
                new Thread(new ParameterizedThreadStart((object o) =>
                {
                    // Runs on a background thread, so InitAp returns without waiting for these
                    // queries, and the thread does not keep the process alive once the UI closes.
                    // An exception thrown on this thread is not caught by InitAp's catch.
                    double dMemorySize=PlatformAbility.AbilityTool.GetMemoryGbSize();//單位是GB
                    PlatformAbility.OsInfo oOsInfo=PlatformAbility.AbilityTool.GetOsInfo();
                    string strCpuName=PlatformAbility.AbilityTool.GetCpuName();
                    List<PlatformAbility.DisplayCardPoint.DisplayCardInfo> oDispalyCardNameList=PlatformAbility.AbilityTool.GetDisplayCardNameList();
                    // The default is the first adapter's name, or an empty string when no adapter
                    // is reported.
                    string strDisplayCardName= oDispalyCardNameList.Count == 0 ? "" : oDispalyCardNameList.FirstOrDefault().strDisplayCardName;
                    //如果一個顯示卡會導致持續被某些程式開啟關閉，那就進行篩選
                    if (oDispalyCardNameList != null && oDispalyCardNameList.Count > 1)
                    {
                        // With more than one adapter, the first whose lower-cased name contains
                        // one of these keywords replaces the default. For example, an adapter
                        // without a keyword listed first and a keyword match listed second yields
                        // the second name.
                        var oVendorDisplayCard = oDispalyCardNameList.FirstOrDefault(x =>
                        {
                            if (x.strDisplayCardName != null && (
                            x.strDisplayCardName.ToLower().Contains("nvidia") ||
                            x.strDisplayCardName.ToLower().Contains("geforce") ||
                            x.strDisplayCardName.ToLower().Contains("quadro") ||
                            x.strDisplayCardName.ToLower().Contains("amd") ||
                            x.strDisplayCardName.ToLower().Contains("radeon") ||
                            x.strDisplayCardName.ToLower().Contains("ryzen")))
                            {
                                return true;
                            }
                            return false;
                        });
                        // A null name on the result of FirstOrDefault keeps the default chosen
                        // above.
                        if (oVendorDisplayCard.strDisplayCardName != null)
                        {
                            strDisplayCardName = oVendorDisplayCard.strDisplayCardName;
                        }                    
                    }
                    Singleton.mainWindowViewModel.strGraphicCard =strDisplayCardName;
                    Singleton.mainWindowViewModel.strCpuName = strCpuName;
                    // For example, 15.9 becomes "15.9 GB". The number is formatted with the
                    // current culture, so a comma can appear as the decimal separator.
                    Singleton.mainWindowViewModel.strMemory = dMemorySize.ToString()+" GB";
                    // For example, a 64-bit system shows its product name followed by " x64".
                    Singleton.mainWindowViewModel.strSystemName = oOsInfo.strOsProductName + " " + (oOsInfo.bIsX64 ? "x64":"x86");
                    Singleton.mainWindowViewModel.bIsDesktop = !PlatformAbility.AbilityTool.IsNoteBook();
                }))
                { IsBackground = true }.Start();
                _bIsSuccess = true;
            }
            catch (Exception ex)
            {
                Environment.Exit(0);
            }

            return _bIsSuccess; 
        }
        //開啟畫面
        void UiInterface.IUiDll.RunUi()
        {
            try
            {
                // ShowDialog blocks until the window closes, so RunUi returns only then. If InitAp
                // has not set Singleton.mainWindow, the null access is caught and the process
                // exits.
                Singleton.mainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Singleton.mainWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Environment.Exit(0);
            }


        }
        //更新語系
        private void UpdateInitCulture()
        {
            try
            {
                // Reading strCulture opens the language file. A missing file, or a name
                // CultureInfo does not recognise, throws here and is ignored; the missing-file
                // case is handled below.
                System.Globalization.CultureInfo currentCulture= new System.Globalization.CultureInfo(Singleton.strCulture);
            }
            catch (Exception e)
            {
            }
            // Without a language file, the name of the system's current culture is written through
            // the strCulture setter. The setter creates the file, so later reads succeed.
            if (!System.IO.File.Exists(Singleton.LanguagePath))
            {
                Singleton.strCulture = Convert.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            // Traditional Chinese names such as "zh-CHT", "zh-HK" and "zh-MO" map to "zh-TW". Any other
            // "zh" name without TW maps to "zh-CN". All other values are left as they are.
            if (Singleton.strCulture.Contains("zh") && (Singleton.strCulture.Contains("CHT") || Singleton.strCulture.Contains("HK") || Singleton.strCulture.Contains("MO")))
            {
                Singleton.strCulture = "zh-TW";
                return;
            }
            // The tests are case-sensitive. For example, "zh-SG" becomes "zh-CN", while "zh-TW"
            // passes both tests unchanged.
            if (Singleton.strCulture.Contains("zh") && !Singleton.strCulture.Contains("CHT") && !Singleton.strCulture.Contains("TW"))
            {
                Singleton.strCulture = "zh-CN";
                return;
            }
        }
        //取得功能指針
        private DeviceControllerInterface.IDeviceControllerInterface GetDeviceController(string assemblyFolder)
        {
            DeviceControllerInterface.IDeviceControllerInterface _DeviceController = null;

            try
            {
                // LoadFile loads the DLL from an explicit path, and such an assembly is not found
                // by normal probing. The AssemblyResolve handler below returns it when the runtime
                // asks for it by full name.
                var assemblyDeviceController = Assembly.LoadFile(assemblyFolder + "\\DeviceController\\DeviceController.dll");
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    if (e.Name == assemblyDeviceController.GetName().FullName)
                    {
                        return assemblyDeviceController;
                    }
                    return null;
                };
                // CreateInstance returns null when the assembly has no type of that name, and the
                // cast then keeps null. The error is logged and null is returned, so the caller's
                // first call on the controller throws and InitAp ends the process.
                _DeviceController = (DeviceControllerInterface.IDeviceControllerInterface)assemblyDeviceController.CreateInstance("Controll.DeviceController");

            }
            catch (Exception ex)
            {
                Tool.LogToFileWithTime("[MainUi][GetDeviceController] " + ex.Message);
            }

            return _DeviceController;
        }

        private void RefreshDeviceList()
        {
            // A device becomes a DeviceItemViewModel only when all six keys are present with
            // non-null values. The keys are matched case-insensitively, and a device missing any
            // of them is skipped without notice. A missing key yields a default KeyValuePair whose
            // Value is null.
            foreach (var item in Singleton.DeviceInfoDictionary)
            {
                if (item.Value != null)
                {
                    var oSingelDeviceInfo = item.Value;
                    if (oSingelDeviceInfo != null)
                    {
                        var oImage = oSingelDeviceInfo.FirstOrDefault(x => x.Key.Equals("DeviceImage", StringComparison.InvariantCultureIgnoreCase));
                        if (oImage.Value != null)
                        {
                            var oProductUrl = oSingelDeviceInfo.FirstOrDefault(x => x.Key.Equals("DeviceUrl", StringComparison.InvariantCultureIgnoreCase));
                            if (oProductUrl.Value != null)
                            {
                                var oDeviceName = oSingelDeviceInfo.FirstOrDefault(x => x.Key.Equals("strDeviceName", StringComparison.InvariantCultureIgnoreCase));
                                if (oDeviceName.Value != null)
                                {
                                    var oDeviceJpName = oSingelDeviceInfo.FirstOrDefault(x => x.Key.Equals("strDeviceNameJp", StringComparison.InvariantCultureIgnoreCase));
                                    if (oDeviceJpName.Value != null)
                                    {
                                        var oProductName = oSingelDeviceInfo.FirstOrDefault(x => x.Key.Equals("strProductName", StringComparison.InvariantCultureIgnoreCase));
                                        if (oProductName.Value != null)
                                        {
                                            var oVersion = oSingelDeviceInfo.FirstOrDefault(x => x.Key.Equals("strVersion", StringComparison.InvariantCultureIgnoreCase));
                                            if (oVersion.Value != null)
                                            {
                                                DeviceItemViewModel _DeviceItemViewModel = new DeviceItemViewModel(oDeviceName.Value as string, oDeviceJpName.Value as string);
                                                _DeviceItemViewModel.strDeviceProductUrl = oProductUrl.Value as string;
                                                _DeviceItemViewModel.strDeviceProductName = oProductName.Value as string;
                                                _DeviceItemViewModel.oDeviceImage = Tool.LoadImage(oImage.Value as byte[]);
                                                // Every device added here starts out selected.
                                                _DeviceItemViewModel.bSelectDevice = true;
                                                // Values are read with as, so a value of the wrong
                                                // type becomes null instead of throwing. The
                                                // exception is Version, which throws for a null or
                                                // malformed string; that exception reaches InitAp
                                                // and ends the process.
                                                _DeviceItemViewModel.DeviceDllVersion = new Version(oVersion.Value as string);
                                                Singleton.DeviceList.Add(_DeviceItemViewModel);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //反轉列表
            try
            {
                // Reverse is LINQ's Enumerable.Reverse, copied into a new collection that replaces
                // Singleton.DeviceList. For example, devices added as A, B, C end up as C, B, A.
                // Code holding the earlier collection instance still sees the old order.
                Singleton.DeviceList = new System.Collections.ObjectModel.ObservableCollection<DeviceItemViewModel>(Singleton.DeviceList.Reverse());
            }
            catch (Exception ex)
            {

            }
        }
    }
}
