/*
 * Checks an update server for newer packages of three modules and installs them beside the
 * executing assembly. StartCheckingAndUpdate fetches a JSON module list and splits it by category
 * on a background thread. It passes the UiDll, DeviceController and DeviceDll entries, in that
 * order, to their check methods while the UI thread blocks in a modal loading window. Each check
 * method picks the highest listed version, compares it with the installed one and calls UpdateDll,
 * which downloads the zip, checks its size and entry paths, clears the old module files and
 * extracts the package. The worker's finally block hides the window, which ends ShowDialog, and
 * the caller then waits up to 60 s for the worker.
 */
using Ionic.Zip;
using JasonLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace VersionCheckerDll
{
    public class VersionChecker
    {
        /// <summary>
        /// Relative endpoints appended to the server URL; the test one is used when
        /// StartCheckingAndUpdate is called with bIsTestService true.
        /// </summary>
        const string strGetListUrl = "/detection_api/getmodule.php";
        const string strGetListTestUrl = "/detection_api/gettestmodule.php";
        /// <summary>
        /// Base URL chosen on each StartCheckingAndUpdate call; UpdateDll puts it in front of every
        /// package path, so it must be set before any download.
        /// </summary>
        string strFinalServiceUrl = "";

        private const string strServerUrl = "http://update.dortero.example";
        private const string strServerTestUrl = "http://update.dortero.example";

        /// <summary>
        /// When true, the embedded Test list replaces the server response and UpdateDll skips the
        /// download, so the zip must already be on disk.
        /// </summary>
        private bool bIsTestMode = false;

        /// <summary>
        /// Folder of the executing assembly, the root under which every module is looked up and
        /// installed.
        /// </summary>
        private DirectoryInfo CurrentDirectoryInfo = new DirectoryInfo(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

        private DllInfo oUiDll = new DllInfo();
        private DllInfo oDeviceControl = new DllInfo();
        private DllInfo oDeviceDll = new DllInfo();

        /// <summary>
        /// Sample module list in the shape DllList deserializes: a category and a data array whose
        /// entries carry filename, version, category, server path, size in bytes as text, and a
        /// creation date field.
        /// </summary>
        String Test = "{ category: \"Dll List\", data: [ { filename: \"DeviceController_1.0.2.1.zip\", version: \"1.0.2.1\", category: \"DeviceController\", path: \"/uploads/DeviceController_1.0.2.1.zip\", size: \"1890795\", createdate: \"2019-10-22 16:39:03.460912\" }, { filename: \"DeviceDll_1.0.2.1.zip\", version: \"1.0.2.1\", category: \"DeviceDll\", path: \"/uploads/DeviceDll_1.0.2.1.zip\", size: \"109570\", createdate: \"2019-10-22 16:39:03.464426\" }, { filename: \"UiDll_1.0.2.1.zip\", version: \"1.0.2.1\", category: \"UiDll\", path: \"/uploads/UiDll_1.0.2.1.zip\", size: \"764601\", createdate: \"2019-10-22 16:39:03.466684\" }, { filename: \"DeviceController_1.0.2.0.zip\", version: \"1.0.2.0\", category: \"DeviceController\", path: \"/uploads/DeviceController_1.0.2.0.zip\", size: \"1890795\", createdate: \"2019-10-22 16:38:05.847436\" }, { filename: \"DeviceDll_1.0.2.0.zip\", version: \"1.0.2.0\", category: \"DeviceDll\", path: \"/uploads/DeviceDll_1.0.2.0.zip\", size: \"109570\", createdate: \"2019-10-22 16:38:05.853954\" }, { filename: \"UiDll_1.0.2.0.zip\", version: \"1.0.2.0\", category: \"UiDll\", path: \"/uploads/UiDll_1.0.2.0.zip\", size: \"764601\", createdate: \"2019-10-22 16:38:05.855605\" } ] }";

        /// <summary>
        /// 开始进行版本检测与升级的入口方法
        /// </summary>
        /// <param name="bIsTestService">是否是测试服务器的开关</param>
        public void StartCheckingAndUpdate(bool bIsTestService)
        {
            strFinalServiceUrl = strServerUrl;
            if (bIsTestService == true)
            {
                strFinalServiceUrl = strServerTestUrl;
            }

            DllList oDllList = new DllList();

            // With no connection the method returns at once and no window is shown.
            if (Tools.CheckInternetConnection())
            {
                // The worker touches the loading window only through the dispatcher, because a WPF
                // window belongs to the thread that created it.
                var oCheckThread = new Thread((o) =>
                {
                    try
                    {
                        string strAllJsonText = "";
                        string strJsonText = "";

                        // Goes on when test mode is on or JsonControl.Get returns 0; because of
                        // the short-circuit, the server is not queried in test mode.
                        if (bIsTestMode || JsonControl.Get(strFinalServiceUrl + (bIsTestService ? strGetListTestUrl : strGetListUrl), out strJsonText, out strAllJsonText) == 0)
                        {
                            if (bIsTestMode)
                            {
                                strJsonText = Test;
                            }
                            oDllList = JsonControl.GetJsonObj<DllList>(strJsonText);
                            if (oDllList != null && oDllList.data != null && oDllList.data.Count > 0)
                            {
                                // Exact, case-sensitive category matches. These queries are lazy,
                                // so the Count and ToList calls below each run the filter again.
                                // An entry with a null category makes Equals throw into the outer
                                // catch, which skips every module.
                                var oDeviceControllerList = oDllList.data.Where(x => x.category.Equals("DeviceController"));
                                var oUidList = oDllList.data.Where(x => x.category.Equals("UiDll"));
                                var oDeviceDllList = oDllList.data.Where(x => x.category.Equals("DeviceDll"));

                                if (oUidList != null && oUidList.Count() > 0)
                                {
                                    // Each module update has its own try, so a failure in one
                                    // still lets the later ones run; DeviceController comes before
                                    // DeviceDll, which is installed inside the DeviceController
                                    // folder.
                                    try
                                    {
                                        CheckAndUpdateUiDll(oUidList.ToList());
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                if (oDeviceControllerList != null && oDeviceControllerList.Count() > 0)
                                {
                                    try
                                    {
                                        CheckAndUpdateDeviceController(oDeviceControllerList.ToList());
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                                if (oDeviceDllList != null && oDeviceDllList.Count() > 0)
                                {
                                    try
                                    {
                                        CheckAndUpdateDeviceDll(oDeviceDllList.ToList());
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Keeps the loading window visible for one more second after the work
                        // ends.
                        Thread.Sleep(1000);

                        // Needs Application.Current; hiding the modal window ends the ShowDialog
                        // call on the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            window.Visibility = Visibility.Hidden;
                        });
                    }
                });

                oCheckThread.IsBackground = true;
                oCheckThread.Start();
                // Blocks this thread in a modal loop until the worker hides the window.
                window.ShowDialog();
                // When ShowDialog returns, the worker is already in its finally block, so this
                // wait is capped at 60 s.
                oCheckThread.Join(60 * 1 * 1000);
            }
        }

#region ChechkForCrossPlatform

        /// <summary>
        /// 检测并升级UiDll
        /// </summary>
        /// <param name="oDllList">UiDll包的List，通过VersionChecker方法获得</param>
        /// <returns>是否执行成功（完成检测与升级操作）</returns>
        private bool CheckAndUpdateUiDll(List<DllInfo> oDllList)
        {
            bool bReturnValue = false;

            try
            {
                if (oDllList != null && oDllList.Count > 0)
                {

                    DllInfo oUiDll =
                               oDllList.FirstOrDefault(y => y.oVersion == oDllList.Max(x => x.oVersion));

                    // Null when the DLL is missing or GetVersion rejects it, which the condition
                    // below treats as not installed and so triggers an install.
                    Version oCurrentUiVersion = GetVersion(CurrentDirectoryInfo.FullName + "\\UiDll\\UiLibrary.dll");

                    // Updates only when nothing usable is installed or the installed version is
                    // lower; an equal or higher installed version leaves the folder untouched.
                    if ((oCurrentUiVersion == null && oUiDll != null) ||
                        (oUiDll != null && oCurrentUiVersion != null && oCurrentUiVersion < oUiDll.oVersion))
                    {
                        //判断UiDll是否需要升级
                        if ((oCurrentUiVersion == null && oUiDll != null) ||
                            (oUiDll != null && oCurrentUiVersion != null && oCurrentUiVersion < oUiDll.oVersion))
                        {
                            UpdateDll(oUiDll, CurrentDirectoryInfo.FullName, "UiDll", true, false, bIsTestMode);
                        }
                    }

                }

                // Reports true after any run that raised no exception, whether or not an update
                // happened or UpdateDll succeeded.
                bReturnValue = true;
            }
            catch { }

            return bReturnValue;
        }

        /// <summary>
        /// 检测并升级DeviceController
        /// </summary>
        /// <param name="oDllList">DeviceController包的List，通过VersionChecker方法获得</param>
        /// <returns>是否执行成功（完成检测与升级操作）</returns>
        private bool CheckAndUpdateDeviceController(List<DllInfo> oDllList)
        {
            bool bReturnValue = false;

            try
            {
                if (oDllList != null && oDllList.Count > 0)
                {
                    DllInfo oDeviceController =
                               oDllList.FirstOrDefault(y => y.oVersion == oDllList.Max(x => x.oVersion));

                    // The installed version comes from the file version of DeviceController.dll,
                    // filtered by GetVersion's company check.
                    Version oCurrentDeviceCtrlVersion = GetVersion(CurrentDirectoryInfo.FullName + "\\DeviceController\\DeviceController.dll");

                    // Unlike the UiDll check, the result is UpdateDll's outcome, so a module that
                    // is already current returns false.
                    if ((oCurrentDeviceCtrlVersion == null && oDeviceController != null) ||
                        (oDeviceController != null && oCurrentDeviceCtrlVersion != null && oCurrentDeviceCtrlVersion < oDeviceController.oVersion))
                    {
                        //升级DeviceController
                        bReturnValue = UpdateDll(oDeviceController, CurrentDirectoryInfo.FullName, "DeviceController", true, false, bIsTestMode);

                    }
                }
            }
            catch { }

            return bReturnValue;
        }

        /// <summary>
        /// 检测并升级DeviceController下的DeviceDll
        /// </summary>
        /// <param name="oDllList">DeviceController包的List，通过VersionChecker方法获得</param>
        /// <returns>是否执行成功（完成检测与升级操作）</returns>
        private bool CheckAndUpdateDeviceDll(List<DllInfo> oDllList)
        {
            bool bReturnValue = false;

            try
            {
                if (oDllList != null && oDllList.Count > 0)
                {
                    DllInfo oDeviceDll =
                               oDllList.FirstOrDefault(y => y.oVersion == oDllList.Max(x => x.oVersion));


                    //获取Device版本文件（没有时为null，即尚未安装）
                    string strVersionConfig = CurrentDirectoryInfo.FullName + "\\DeviceController\\DeviceDll\\Version.config";
                    Version oCurrentDevicePackVersion = File.Exists(strVersionConfig) ? new Version(File.ReadAllText(strVersionConfig)) : null;

                    // The package is extracted relative to the DeviceController folder instead of
                    // the install root, so its own paths land under that folder.
                    if ((oCurrentDevicePackVersion == null && oDeviceDll != null) ||
                        (oDeviceDll != null && oCurrentDevicePackVersion != null && oCurrentDevicePackVersion < oDeviceDll.oVersion))
                    {
                        //升级DeviceDll
                        bReturnValue = UpdateDll(oDeviceDll, CurrentDirectoryInfo.FullName + "\\DeviceController", "DeviceDll", true, false, bIsTestMode);
                    }

                }
            }
            catch { }

            return bReturnValue;
        }

        /// <summary>
        /// Returns true only when download, size check, path check, cleanup and extraction all
        /// finish. The parameter bIsTestMode hides the field of the same name.
        /// </summary>
        private bool UpdateDll(DllInfo info, string strExtractPath, string DllName, bool bDeleteAfterExtract, bool bIsNeedSaveOld = false, bool bIsTestMode = false)
        {
            bool bReturnValue = false;

            try
            {
                double dDownloadPercent = 0;
                double dDownloadSize = 0;

                // In test mode the zip already on disk is used; otherwise a zip left by an earlier
                // run whose length matches the server's reported length is reused without
                // downloading.
                if (bIsTestMode || Tools.DownLoadBinFile(strFinalServiceUrl + info.path, strExtractPath + "\\" + DllName + ".zip", ref dDownloadPercent, ref dDownloadSize))
                {
                    // info.size must parse as a byte count, e.g. "109570" requires exactly 109570
                    // bytes. A listed size of 0 accepts any existing file, and a non-numeric size
                    // throws and fails the update.
                    if (!Tools.CheckFileSizeIsCorrect(double.Parse(info.size), strExtractPath + "\\" + DllName + ".zip"))
                    {
                        throw new InvalidDataException("Package size differs from the module list: " + info.path);
                    }

                    using (ZipFile zip = ZipFile.Read(strExtractPath + "\\" + DllName + ".zip"))
                    {
                        // Every entry is checked before anything is deleted, so one entry that
                        // points outside the folder stops the update with the installed files
                        // intact.
                        foreach (ZipEntry oEntry in zip)
                        {
                            if (!IsInsideFolder(strExtractPath, oEntry.FileName))
                            {
                                throw new InvalidDataException("Zip entry is outside the extraction folder: " + oEntry.FileName);
                            }
                        }

                        if (!Directory.Exists(strExtractPath + "\\" + DllName))
                        {
                            Directory.CreateDirectory(strExtractPath + "\\" + DllName);
                        }
                        //If need save, backup the directory
                        if (bIsNeedSaveOld)
                        {
                            try
                            {
                                DirectoryInfo oBackupDir = new DirectoryInfo(strExtractPath + "\\" + DllName);
                                // Picks the lowest unused suffix: with UiDll_0 and UiDll_1
                                // present, the current folder becomes UiDll_2.
                                int dwDirIndex = 0;
                                while (Directory.Exists(strExtractPath + "\\" + DllName+ "_" + dwDirIndex))
                                    dwDirIndex++;
                                oBackupDir.MoveTo(strExtractPath + "\\" + DllName + "_" + dwDirIndex);
                                // The move empties the live location, so the directory tree and
                                // then every file are copied back from the backup. Any error here
                                // is ignored and the update goes on.
                                string[] strSubFolders = Directory.GetDirectories(strExtractPath + "\\" + DllName + "_" + dwDirIndex, "*", System.IO.SearchOption.AllDirectories);
                                foreach (string sSub in strSubFolders)
                                {
                                    Directory.CreateDirectory(sSub.Replace(strExtractPath + "\\" + DllName + "_" + dwDirIndex, strExtractPath + "\\" + DllName));
                                }
                                string[] sFiles = Directory.GetFiles(strExtractPath + "\\" + DllName + "_" + dwDirIndex, "*.*", System.IO.SearchOption.AllDirectories);
                                foreach (string sFile in sFiles)
                                {
                                    File.Copy(sFile, sFile.Replace(strExtractPath + "\\" + DllName + "_" + dwDirIndex, strExtractPath + "\\" + DllName), true);
                                }

                            }
                            catch { }
                        }
                        //删除旧的文件：新包已下载且可读取后才删除
                        foreach (FileInfo oOldFile in new DirectoryInfo(strExtractPath + "\\" + DllName).GetFiles()) oOldFile.Delete();
                        // Only top-level files of the module folder were deleted above; files in
                        // its subfolders stay and are overwritten where the archive has the same
                        // paths. Entries are placed relative to strExtractPath, so an entry such
                        // as "UiDll/UiLibrary.dll" lands in the module folder.
                        zip.ExtractAll(strExtractPath, ExtractExistingFileAction.OverwriteSilently);
                    }

                    // Keeping the zip lets a later run skip the download while its length still
                    // matches.
                    if (bDeleteAfterExtract)
                    {
                        File.Delete(strExtractPath + "\\" + DllName + ".zip");
                    }

                    bReturnValue = true;
                }
            }
            catch (Exception ex)
            {
            }

            return bReturnValue;
        }


        private static bool IsInsideFolder(string strBasePath, string strEntryName)
        {
            // The added separator stops a sibling such as "C:\AppOld" from counting as inside
            // "C:\App". The entry "../x.dll" resolves to "C:\x.dll" and is rejected, and the
            // comparison ignores case.
            string strBase = Path.GetFullPath(strBasePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string strTarget = Path.GetFullPath(Path.Combine(strBasePath, strEntryName));
            return strTarget.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取文件版本信息
        /// </summary>
        /// <param name="strPath">文件路径</param>
        /// <returns>文件版本号</returns>
        private Version GetVersion(String strPath)
        {
            Version oReturnVersion = null;

            try
            {
                // Throws for a missing file, which the catch turns into null.
                FileVersionInfo oVersionInfo = FileVersionInfo.GetVersionInfo(strPath);

                if (oVersionInfo != null && oVersionInfo.CompanyName != null && oVersionInfo.CompanyName.ToLower().Contains("dortero"))
                {
                    oReturnVersion = new Version(oVersionInfo.ProductVersion);
                }
            }
            catch (Exception ex)
            {
            }

            return oReturnVersion;
        }
#endregion

        /// <summary>
        /// One loading window shared by all instances and created during type initialization; it
        /// belongs to the creating thread, so the type should first be used on the UI thread that
        /// later calls ShowDialog and the dispatcher.
        /// </summary>
        static Loading window = new Loading() { WindowStartupLocation = WindowStartupLocation.CenterScreen, ShowInTaskbar = false };
    }
    #region OtherClass
    /// <summary>
    /// Deserialization target for the module list: a category label and the package entries.
    /// </summary>
    public class DllList
    {
        public string category = "";
        public List<DllInfo> data = new List<DllInfo>();
    }

    public class DllInfo
    {
        /// <summary>
        /// Setting the version text also parses it into oVersion, which the check methods compare.
        /// Blank or unparsable text leaves oVersion at its earlier value, at first 0.0, so such an
        /// entry wins only if no other entry has a higher version.
        /// </summary>
        public string version
        {
            get { return m_version; }
            set
            {
                m_version = value;
                try
                {
                    if (!string.IsNullOrWhiteSpace(m_version))
                    {
                        oVersion = new Version(m_version);
                    }
                }
                catch { }
            }
        }

        public string filename = "";
        private string m_version = "";
        public string category = "";
        public string path = "";
        public string size = "";
        public string createdate = "";
        public Version oVersion = new Version();
    }
    #endregion
}
