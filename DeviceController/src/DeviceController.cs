/*
 * Runs a compatibility check built from device plug-ins. It reads the plug-in versions in the
 * DeviceDll folder, replaces outdated ones from the server's module list, and then loads each
 * plug-in once and caches it. StartDetect gathers the PC's values through PlatformInfoLibrary into
 * a keyed dictionary and a feedback record, and keeps both only when detection finishes.
 * GetAllDeviceResult passes that dictionary to each plug-in's rules, and SendReport builds its
 * report from the kept feedback. Updates must run before the first call that loads the plug-ins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using DeviceControllerInterface;
using DeviceTool;
using IDevice;
using JasonLibrary;
using PlatformInfoLibrary;
using VersionCheckerDll;

namespace Controll
{
    /// <summary>
    /// 裝置控制器: loads the device plug-ins of its DeviceDll folder, detects the PC through
    /// PlatformInfoLibrary, runs each plug-in's rules on the detected values and sends the
    /// feedback and the reports to the update server.
    /// </summary>
    public class DeviceController : IDeviceControllerInterface
    {
        /// <summary>
        /// The module list URL is this base plus strGetListUrl, and each zip's path from the list
        /// is also appended to this base.
        /// </summary>
        private const string strServerUrl = "http://update.dortero.example";
        private const string strGetListUrl = "/detection_api/getmodule.php";

        /// <summary>
        /// Plug-ins live in a DeviceDll folder beside this controller's own assembly, not beside
        /// the executable.
        /// </summary>
        private string m_strDeviceDllFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DeviceDll");
        /// <summary>
        /// Null until the first GetDeviceList call, which fills it once. Later calls return the
        /// same dictionary, even when it is empty, so DLLs added or replaced afterwards are not
        /// picked up.
        /// </summary>
        private Dictionary<FileInfo, IDeviceInfo> m_oDeviceList = null;
        /// <summary>
        /// Holds the keys and values the plug-ins' rules read. Only a successful StartDetect
        /// replaces it as a whole; before that it is empty.
        /// </summary>
        private Dictionary<string, object> m_oDetectInfo = new Dictionary<string, object>();
        private DetectFeedBackInfo m_oFeedBackInfo = new DetectFeedBackInfo();
        /// <summary>
        /// Comma-joined names of the HDR-capable cards. It is written during StartDetect itself, so
        /// it changes even when a later detection step fails.
        /// </summary>
        private string m_strHdrList = "";

        /// <summary>
        /// Either callback may be null; ReportPersent checks for that and swallows anything the
        /// callback throws.
        /// </summary>
        public Action<int> CallBackPersent_GetDetect { get; set; }
        public Action<int> CallBackPersent_GetResult { get; set; }

        /// <summary>
        /// 取得各個DLL的版本號, keyed by the plug-in file name without ".dll"; the files are not
        /// loaded, so they can still be replaced by an update.
        /// </summary>
        public Dictionary<string, Version> GetAllDllVersion()
        {
            Dictionary<string, Version> oVersionList = new Dictionary<string, Version>();
            try
            {
                // A missing folder throws here and ends in the outer catch, which gives an empty
                // dictionary.
                foreach (FileInfo oFile in new DirectoryInfo(m_strDeviceDllFolder).GetFiles("*.dll"))
                {
                    try
                    {
                        // GetAssemblyName reads the version from the file's metadata. A .dll that
                        // is not a .NET assembly throws and is only logged.
                        oVersionList[Path.GetFileNameWithoutExtension(oFile.Name)] = AssemblyName.GetAssemblyName(oFile.FullName).Version;
                    }
                    catch (Exception ex)
                    {
                        Tool.LogToFileWithTime("[DeviceController][GetAllDllVersion][" + oFile.Name + "] " + ex.Message, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Tool.LogToFileWithTime("[DeviceController][GetAllDllVersion] " + ex.Message, false);
            }
            return oVersionList;
        }

        /// <summary>
        /// 過濾並下載需更新的DLL: a module list entry whose category is a plug-in's name and whose
        /// version is newer is downloaded and its zip extracted into the DeviceDll folder. Returns
        /// the paths of the updated DLLs.
        /// </summary>
        public List<string> GetDeviceNeedUpdateDllPahtList(Dictionary<string, Version> oDllVersion)
        {
            List<string> strUpdatedList = new List<string>();
            try
            {
                string strJsonText;
                string strMessage;
                // When there is nothing to compare, or the GET returns any code other than 0,
                // there are no updates and the list stays empty.
                if (oDllVersion == null || oDllVersion.Count == 0 || JsonControl.Get(strServerUrl + strGetListUrl, out strJsonText, out strMessage) != 0)
                {
                    return strUpdatedList;
                }
                DllList oDllList = JsonControl.GetJsonObj<DllList>(strJsonText);
                if (oDllList == null || oDllList.data == null)
                {
                    return strUpdatedList;
                }
                foreach (KeyValuePair<string, Version> oDll in oDllVersion)
                {
                    DllInfo oNewest = oDllList.data.Where(x => x != null && oDll.Key.Equals(x.category, StringComparison.OrdinalIgnoreCase)).OrderByDescending(x => x.oVersion).FirstOrDefault();
                    // Only a strictly newer version is downloaded. Equal or older versions are
                    // skipped, as are plug-ins with no local version or no list entry.
                    if (oNewest == null || oDll.Value == null || oNewest.oVersion <= oDll.Value)
                    {
                        continue;
                    }
                    Tool.LogToFileWithTime("[DeviceController][Update][" + oDll.Key + "][" + oDll.Value + " -> " + oNewest.version + "]", false);
                    string strZipPath = Path.Combine(m_strDeviceDllFolder, oDll.Key + ".zip");
                    try
                    {
                        using (WebClient oClient = new WebClient())
                        {
                            oClient.DownloadFile(strServerUrl + oNewest.path, strZipPath);
                        }
                        // Every extracted file is written, but only paths ending in .dll are
                        // reported.
                        strUpdatedList.AddRange(ExtractZip(strZipPath, m_strDeviceDllFolder).Where(x => x.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)));
                    }
                    catch (Exception ex)
                    {
                        // A failed download or extraction is logged, and the loop moves on to the
                        // next plug-in.
                        Tool.LogToFileWithTime("[DeviceController][Update][" + oDll.Key + "] " + ex.Message, false);
                    }
                    try
                    {
                        // The zip is removed after each attempt, whether or not it succeeded; a
                        // failure to delete is ignored.
                        File.Delete(strZipPath);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Tool.LogToFileWithTime("[DeviceController][GetDeviceNeedUpdateDllPahtList] " + ex.Message, false);
            }
            return strUpdatedList;
        }

        /// <summary>
        /// Extracts every file entry of the zip that stays inside the folder, overwriting; returns
        /// the written paths.
        /// </summary>
        private static List<string> ExtractZip(string strZipPath, string strFolder)
        {
            List<string> strFileList = new List<string>();
            // The trailing separator on the base keeps a sibling folder such as DeviceDllOld from
            // passing the prefix test below.
            string strBase = Path.GetFullPath(strFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            using (ZipArchive oZip = ZipFile.OpenRead(strZipPath))
            {
                foreach (ZipArchiveEntry oEntry in oZip.Entries)
                {
                    // GetFullPath resolves ".." segments, so an entry named ..\x.dll ends outside
                    // the folder and fails the StartsWith test. A rooted entry name also fails,
                    // because Path.Combine returns it unchanged.
                    string strTarget = Path.GetFullPath(Path.Combine(strFolder, oEntry.FullName));
                    // Directory entries have an empty Name and are skipped; the folders are
                    // created from each file's own path below.
                    if (string.IsNullOrEmpty(oEntry.Name) || !strTarget.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
                    // Existing files are overwritten, which is how a newer plug-in takes the old
                    // DLL's place.
                    oEntry.ExtractToFile(strTarget, true);
                    strFileList.Add(strTarget);
                }
            }
            return strFileList;
        }

        /// <summary>
        /// 載入DeviceDll資料夾內的所有裝置DLL (the types implementing IDevice.IDeviceInfo), once.
        /// A DLL that fails to load or to create its device is logged and skipped.
        /// </summary>
        private Dictionary<FileInfo, IDeviceInfo> GetDeviceList()
        {
            if (m_oDeviceList != null)
            {
                return m_oDeviceList;
            }
            // The dictionary is assigned before scanning, so a failure below still leaves it
            // cached, possibly empty, and the scan is never retried.
            m_oDeviceList = new Dictionary<FileInfo, IDeviceInfo>();
            try
            {
                foreach (FileInfo oFile in new DirectoryInfo(m_strDeviceDllFolder).GetFiles("*.dll"))
                {
                    try
                    {
                        Assembly oAssembly = Assembly.LoadFile(oFile.FullName);
                        // Only the first concrete class implementing IDeviceInfo in each DLL
                        // becomes its device; a DLL without one gets no entry.
                        foreach (Type oType in oAssembly.GetTypes().Where(x => typeof(IDeviceInfo).IsAssignableFrom(x) && x.IsClass && !x.IsAbstract))
                        {
                            m_oDeviceList.Add(oFile, (IDeviceInfo)Activator.CreateInstance(oType));
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Activator.CreateInstance wraps a constructor's exception in a
                        // TargetInvocationException, so the inner message is logged when there is
                        // one.
                        Tool.LogToFileWithTime("[DeviceController][LoadDevice][" + oFile.Name + "] " + (ex.InnerException ?? ex).Message, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Tool.LogToFileWithTime("[DeviceController][LoadDevice] " + ex.Message, false);
            }
            return m_oDeviceList;
        }

        /// <summary>
        /// 取得所有Device的資訊
        /// </summary>
        public Dictionary<FileInfo, Dictionary<string, object>> GetAllDeviceInfo()
        {
            Dictionary<FileInfo, Dictionary<string, object>> oInfoList = new Dictionary<FileInfo, Dictionary<string, object>>();
            foreach (KeyValuePair<FileInfo, IDeviceInfo> oDevice in GetDeviceList())
            {
                try
                {
                    // The dictionary is built before Add runs, so a plug-in whose property getter
                    // throws gets no entry at all rather than a partial one.
                    oInfoList.Add(oDevice.Key, new Dictionary<string, object>
                    {
                        { "DeviceImage", oDevice.Value.DeviceImage },
                        { "DeviceUrl", oDevice.Value.DeviceUrl },
                        { "strDeviceName", oDevice.Value.strDeviceName },
                        { "strDeviceNameJp", oDevice.Value.strDeviceNameJp },
                        { "strProductName", oDevice.Value.strProductName },
                        { "strVersion", oDevice.Value.strVersion },
                    });
                }
                catch (Exception ex)
                {
                    Tool.LogToFileWithTime("[DeviceController][GetAllDeviceInfo][" + oDevice.Key.Name + "] " + ex.Message, false);
                }
            }
            return oInfoList;
        }

        /// <summary>
        /// 偵測電腦: gathers every value the plug-ins ask for, fills and sends the detection
        /// feedback. False when the detection itself failed.
        /// </summary>
        public bool StartDetect()
        {
            bool bRet = false;
            Tool.InitResultLastLog();
            Tool.LogToFileWithTime("[DeviceController][StartDetect] +");
            try
            {
                // Values are built in locals and stored in the fields only after every step
                // succeeds, so a failed detection leaves the previous one in force.
                Dictionary<string, object> oDetectInfo = new Dictionary<string, object>();
                DetectFeedBackInfo oFeedBackInfo = new DetectFeedBackInfo();
                // Collects the keys all plug-ins ask for, once each; a plug-in whose
                // GetInputNessaryKeyWord throws contributes none. The list is used only to log
                // keys that no step below detected.
                List<string> strNeedKeyList = GetDeviceList().Values.SelectMany(x => { try { return x.GetInputNessaryKeyWord(); } catch { return new List<string>(); } }).Distinct().ToList();
                Tool.LogToFileWithTime("[DeviceController][NeedKey][" + string.Join(",", strNeedKeyList) + "]");
                // Progress runs 5, 15, 30, 45, 55, 65, 75, 82, 88, 94 and then 100 across the
                // steps.
                ReportPersent(CallBackPersent_GetDetect, 5);

                //OS
                Library.RefreshOsInfo();
                oDetectInfo["OsInfo_ENUM"] = Library.GetOsType();
                oDetectInfo["bIsX64"] = Library.GetOsIsX64();
                // If the friendly name throws, the product name is used instead.
                try
                {
                    oFeedBackInfo.OsInfo = Library.GetOSFriendlyName();
                }
                catch
                {
                    oFeedBackInfo.OsInfo = Library.GetOsProductName();
                }
                oFeedBackInfo.OsVersion = Library.GetOsTypeName() + " " + Library.GetOsReleaseId();
                // PcType goes to the plug-ins as its int value and to the feedback as its enum
                // name.
                oDetectInfo["PcType"] = (int)Library.GetPcType();
                oFeedBackInfo.PcType = Library.GetPcType().ToString();
                oDetectInfo["RamSize"] = Library.GetMemoryGbSize();
                oFeedBackInfo.MemorySize = (double)oDetectInfo["RamSize"];
                ReportPersent(CallBackPersent_GetDetect, 15);

                //CPU
                Library.RefreshCpuInfoFromEmbededResource();
                oFeedBackInfo.CpuName = Library.GetCpuName();
                oDetectInfo["CpuPoint"] = Library.GetCpuPoint(oFeedBackInfo.CpuName);
                ReportPersent(CallBackPersent_GetDetect, 30);

                //VGA
                Library.RefreshVgaInfoFromEmbededResource();
                Library.RefreshHdrInfoFromEmbededResource();
                Library.RefreshCurrentVgaList();
                List<string> strVgaNameList = Library.GetDisplayCardNameList();
                // Takes the highest nVgaPoint among the non-null entries of VgaInfoList, or 0 when
                // there are none.
                oDetectInfo["DisplayPoint"] = Library.VgaInfoList.Where(x => x != null).Select(x => x.nVgaPoint).DefaultIfEmpty(0).Max();
                // A detected card counts for HDR when GetHdr accepts its name, and one such card
                // is enough to set IsSupportHdr.
                List<string> strHdrNameList = strVgaNameList.Where(x => Library.GetHdr(x)).ToList();
                oDetectInfo["IsSupportHdr"] = strHdrNameList.Count > 0;
                m_strHdrList = string.Join(",", strHdrNameList);
                oFeedBackInfo.VgaList = string.Join(",", strVgaNameList);
                // A GT 1030 gets its own pair and leaves the general pair false.
                string strNvidiaName = strVgaNameList.FirstOrDefault(x => Library.bIsNvidia(x));
                bool bIsNvidia = strNvidiaName != null;
                // Only the first Nvidia card in the list is judged. Spaces are removed and the
                // name is lower-cased first, so "GeForce GT 1030" becomes "geforcegt1030" and
                // matches.
                bool bIsGT1030 = bIsNvidia && strNvidiaName.Replace(" ", "").ToLower().Contains("gt1030");
                bool bIsNvidiaIsSupportHardwareEnecode = bIsNvidia && Library.bIsNvidiaIsSupportHardwareEnecode(strNvidiaName);
                oDetectInfo["bIsNvidia"] = bIsNvidia && !bIsGT1030;
                oDetectInfo["bIsNvidiaIsSupportHardwareEnecode"] = bIsNvidiaIsSupportHardwareEnecode && !bIsGT1030;
                oDetectInfo["GT1030bIsNvidia"] = bIsNvidia && bIsGT1030;
                oDetectInfo["GT1030bIsNvidiaIsSupportHardwareEnecode"] = bIsNvidiaIsSupportHardwareEnecode && bIsGT1030;
                ReportPersent(CallBackPersent_GetDetect, 45);

                //USB
                Library.RefreshUsbHostControllerList();
                // Keys are 0, 1, 2 and so on in discovery order. Each value holds one PnP ID
                // mapped to its driver version, with null read as an empty string.
                Dictionary<int, Dictionary<string, string>> oUsb30Info = new Dictionary<int, Dictionary<string, string>>();
                foreach (USB_INFO oUsb in Library.GetUsbControllerInfo().Where(x => x.bSupportUsb30))
                {
                    oUsb30Info.Add(oUsb30Info.Count, new Dictionary<string, string> { { oUsb.strDevicePnpid ?? "", oUsb.strDriverVersion ?? "" } });
                }
                oDetectInfo["Usb30Info_PnpIdList"] = oUsb30Info;
                // Lists the same USB 3.0 controllers as caption[PnP ID][driver version], joined
                // with commas.
                oFeedBackInfo.Usb3List = string.Join(",", Library.GetUsbControllerInfo().Where(x => x.bSupportUsb30).Select(x => x.strCaption + "[" + x.strDevicePnpid + "][" + x.strDriverVersion + "]"));
                ReportPersent(CallBackPersent_GetDetect, 55);

                //Motherboard, PCI
                Library.RefreshMotherBoardInfo();
                oFeedBackInfo.OsMotherBoardName = Library.GetMotherBoardProductName();
                oFeedBackInfo.PciSlotCount = Library.GetPciSlotCount();
                oFeedBackInfo.Pcie4To16SlotCount = Library.GetPcie4To16SlotCount();
                oFeedBackInfo.IsPciePayloadSizePass = Library.IsPciePayloadSizePass().ToString();
                ReportPersent(CallBackPersent_GetDetect, 65);

                //Memory copy: one second of 32-bit frames, copied once per frame
                oFeedBackInfo.MemoryCopy4K60 = Library.MemoryCopyTest(3840 * 2160, 60, 32, 1);
                ReportPersent(CallBackPersent_GetDetect, 75);
                oFeedBackInfo.MemoryCopy4K30 = Library.MemoryCopyTest(3840 * 2160, 30, 32, 1);
                ReportPersent(CallBackPersent_GetDetect, 82);
                oFeedBackInfo.MemoryCopy1080P60 = Library.MemoryCopyTest(1920 * 1080, 60, 32, 1);
                ReportPersent(CallBackPersent_GetDetect, 88);
                oFeedBackInfo.MemoryCopy1080P30 = Library.MemoryCopyTest(1920 * 1080, 30, 32, 1);
                oDetectInfo["MemoryCopySpeed_4K60"] = oFeedBackInfo.MemoryCopy4K60;
                oDetectInfo["MemoryCopySpeed_4K30"] = oFeedBackInfo.MemoryCopy4K30;
                oDetectInfo["MemoryCopySpeed_1080P60"] = oFeedBackInfo.MemoryCopy1080P60;
                oDetectInfo["MemoryCopySpeed_1080P30"] = oFeedBackInfo.MemoryCopy1080P30;
                ReportPersent(CallBackPersent_GetDetect, 94);

                foreach (KeyValuePair<string, object> oValue in oDetectInfo)
                {
                    Tool.LogToFileWithTime("[DeviceController][" + oValue.Key + "][" + FormatValue(oValue.Value) + "]");
                }
                // A key that a plug-in needs but no step detected is logged, and the plug-in then
                // finds it missing from the dictionary.
                foreach (string strKey in strNeedKeyList.Where(x => !oDetectInfo.ContainsKey(x)))
                {
                    Tool.LogToFileWithTime("[DeviceController][" + strKey + "][Not detected]");
                }
                oFeedBackInfo.DeviceNameList = string.Join(",", GetDeviceList().Values.Select(x => x.strDeviceName));
                // Stored before sending, so the results and the report use this detection even if
                // the feedback send fails.
                m_oDetectInfo = oDetectInfo;
                m_oFeedBackInfo = oFeedBackInfo;
                // Set before the feedback is sent, so an exception from SendDetectInfo is logged
                // and StartDetect still returns true, without reporting 100.
                bRet = true;

                Tool.LogToFileWithTime("[DeviceController][SendDetectInfo][" + Library.SendDetectInfo(oFeedBackInfo) + "]", false);
                ReportPersent(CallBackPersent_GetDetect, 100);
            }
            catch (Exception ex)
            {
                Tool.LogToFileWithTime("[DeviceController][StartDetect] " + ex.Message);
            }
            Tool.LogToFileWithTime("[DeviceController][StartDetect] - " + bRet);
            return bRet;
        }

        private static string FormatValue(object oValue)
        {
            Dictionary<int, Dictionary<string, string>> oUsb30Info = oValue as Dictionary<int, Dictionary<string, string>>;
            if (oUsb30Info != null)
            {
                // Each inner pair becomes ID=version, and the pairs are joined with commas; any
                // other value goes through Convert.ToString.
                return string.Join(",", oUsb30Info.Values.SelectMany(x => x).Select(x => x.Key + "=" + x.Value));
            }
            return Convert.ToString(oValue);
        }

        private static void ReportPersent(Action<int> oCallBack, int nPersent)
        {
            try
            {
                if (oCallBack != null)
                {
                    oCallBack(nPersent);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 各Device的結果: each plug-in's rules on the last detection, keyed by its
        /// strDeviceName; a plug-in that throws gets no entry.
        /// </summary>
        public Dictionary<string, Dictionary<string, bool>> GetAllDeviceResult()
        {
            Dictionary<string, Dictionary<string, bool>> oResultList = new Dictionary<string, Dictionary<string, bool>>();
            // Before any successful StartDetect, each plug-in receives the empty dictionary from
            // the field initializer.
            List<IDeviceInfo> oDeviceList = GetDeviceList().Values.ToList();
            for (int i = 0; i < oDeviceList.Count; i++)
            {
                try
                {
                    // Results are keyed by strDeviceName through the indexer, so when two plug-ins
                    // share a name only the later one's flags remain.
                    oResultList[oDeviceList[i].strDeviceName] = oDeviceList[i].IsPcSupportDevice(m_oDetectInfo);
                }
                catch (Exception ex)
                {
                    Tool.LogToFileWithTime("[DeviceController][GetAllDeviceResult] " + ex.Message);
                }
                // Reports an integer percent after each plug-in, whether or not it threw; with
                // three plug-ins that is 33, 66 and 100. The loop body never runs with zero
                // plug-ins, so the division is never by zero.
                ReportPersent(CallBackPersent_GetResult, (i + 1) * 100 / oDeviceList.Count);
            }
            return oResultList;
        }

        /// <summary>
        /// 傳送報告: the last detection with its log, for the selected devices.
        /// </summary>
        public bool SendReport(List<string> DeviceNameList)
        {
            try
            {
                ReportJson oReport = new ReportJson();
                // Reads the feedback of the last successful detection. Before one exists, these
                // values come from a freshly constructed DetectFeedBackInfo and the HDR list is
                // empty.
                oReport.OsInfo = m_oFeedBackInfo.OsInfo + " " + m_oFeedBackInfo.OsVersion;
                oReport.CpuName = m_oFeedBackInfo.CpuName;
                oReport.OsMotherBoardName = m_oFeedBackInfo.OsMotherBoardName;
                oReport.MemorySize = m_oFeedBackInfo.MemorySize.ToString();
                oReport.VgaList = m_oFeedBackInfo.VgaList;
                oReport.HdrList = m_strHdrList;
                oReport.Usb3List = m_oFeedBackInfo.Usb3List;
                // A null list sends an empty device name string.
                oReport.DeviceNameList = DeviceNameList == null ? "" : string.Join(",", DeviceNameList);
                // Packs four detection values as name=value pairs joined by commas, in this fixed
                // order.
                oReport.OtherInfo = "PcType=" + m_oFeedBackInfo.PcType + ",IsPciePayloadSizePass=" + m_oFeedBackInfo.IsPciePayloadSizePass + ",PciSlotCount=" + m_oFeedBackInfo.PciSlotCount + ",Pcie4To16SlotCount=" + m_oFeedBackInfo.Pcie4To16SlotCount;
                try
                {
                    // The log at strDebugLogLastFilePath is attached as the detection report; if
                    // it cannot be read, DetectReport is left unset.
                    oReport.DetectReport = File.ReadAllText(Tool.strDebugLogLastFilePath);
                }
                catch
                {
                }
                // Returns the send result; any exception while building or sending the report
                // gives false.
                return Library.SendDetectInfo(oReport);
            }
            catch (Exception ex)
            {
                Tool.LogToFileWithTime("[DeviceController][SendReport] " + ex.Message, false);
            }
            return false;
        }
    }
}
