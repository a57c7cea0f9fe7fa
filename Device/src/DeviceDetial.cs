/*
 * Describes one capture device model, BU113, through the IDeviceInfo interface: fixed name and
 * link strings, the build version, an embedded image, and a hardware compatibility check. The
 * constructor loads a limitation document from an embedded XML resource, and the USB step of
 * IsPcSupportDevice reads its deny and allow lists. IsPcSupportDevice walks a dictionary of
 * detected PC values in a fixed order. It parses each required key and compares numbers against
 * thresholds, some of which depend on an optional PcType. It returns named pass/fail flags, or
 * throws at the first missing or unparsable key. GetInputNessaryKeyWord lists those required keys
 * so a caller can collect them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDevice;
using System.Reflection;
using DeviceTool;
using static Device.Compatiblity;

namespace Device
{
    /// <summary>
    /// Every member is an explicit IDeviceInfo implementation, so it can only be reached through an
    /// IDeviceInfo reference, never through a DeviceDetial variable.
    /// </summary>
    public class DeviceDetial : IDeviceInfo
    {
        /// <summary>
        /// Set once by the constructor; IsPcSupportDevice reads only the first entry of its
        /// oDeviceList for the USB deny and allow lists, and skips the USB step entirely when
        /// oDeviceList is null.
        /// </summary>
        private Compatiblity.CompatiblityList CompatiblityListEmbedded;
        /// <summary>
        /// DeviceInfo
        /// </summary>
        private const string _strDeviceName = @"BU113";
        /// <summary>
        /// Holds the same value as the main device name.
        /// </summary>
        private const string _strDeviceNameJp = @"BU113";
        private const string _strProductName = @"Live Gamer ULTRA";
        private const string _strProductUrl = @"https://www.vendor.example/product-detail/BU113";
        /// <summary>
        /// AssemblyInfo
        /// </summary>
        Assembly assembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Used only by the constructor to parse the embedded limitation document.
        /// </summary>
        Compatiblity CompatiblityTool = new Compatiblity();


        /// <summary>
        /// Nothing in this class adds entries; the getter returns this same instance every time, so
        /// anything a caller adds stays visible to later callers.
        /// </summary>
        List<string> _NotSupportCountryList = new List<string>();

        public DeviceDetial()
        {
            try
            {
                // The resource name must match the embedded resource's manifest name exactly; if
                // reading or parsing fails, the catch below replaces the error with a generic one,
                // so the original exception type and message are lost and construction fails.
                CompatiblityListEmbedded = CompatiblityTool.LoadLocalDeviceLimitationDoc(this.assembly.GetEmbeddedStream("Device.DeviceLimitation.xml"));
            }
            catch
            {
                throw new Exception(@"[Device][BU113] Load DeviceLimitation Fial.");
            }
        }


        #region Public Property
        string IDeviceInfo.strDeviceNameJp
        {
            get
            {
                return _strDeviceNameJp;
            }
        }

        string IDeviceInfo.strDeviceName
        {
            get
            {
                return _strDeviceName;
            }
        }

        string IDeviceInfo.strProductName
        {
            get
            {
                return _strProductName;
            }
        }

        string IDeviceInfo.strVersion
        {
            get
            {
                // Read from the assembly that contains this class, so it follows the build rather
                // than a constant.
                return this.assembly.GetName().Version.ToString();
            }
        }

        byte[] IDeviceInfo.DeviceImage
        {
            get
            {
                byte[] picData;
                // A missing or unreadable PNG resource gives null instead of an exception, so
                // callers must allow for no image.
                if (this.assembly.GetEmbeddedResourceByte(out picData, "Device.DeviceImage.png"))
                {
                    return picData;
                }
                else
                {
                    return null;
                }
            }
        }

        string IDeviceInfo.DeviceUrl
        {
            get
            {
                return _strProductUrl;
            }
        }

        /// <summary>
        /// Ignores TestResult and returns a new empty list on each call.
        /// </summary>
        List<string> IDeviceInfo.GetResult(Dictionary<string, bool> TestResult)   //產生結果時需呼叫
        {
            return new List<string>();
        }

        List<string> IDeviceInfo.NotSupportCountryList
        {
            get
            {
                return _NotSupportCountryList;
            }
        }

        /// <summary>
        /// Builds a fresh result dictionary on each call; the caller gets either every flag or an
        /// exception, never a partial result.
        /// </summary>
        Dictionary<string, bool> IDeviceInfo.IsPcSupportDevice(Dictionary<string, object> DetectInfo)
        {
            Dictionary<string, bool> oDictionaryResult = new Dictionary<string, bool>();
            try
            {
                // The version goes into the log first, so each later log line of the run can be
                // matched to a build.
                Tool.LogToFileWithTime("[BU113][" + this.assembly.GetName().Version.ToString() + "]");
                int nPCtype = 0;
                object oPcType;
                // When PcType is absent, nPCtype keeps its initial 0. When it is present but not
                // an integer, TryParse already leaves 0. A null value makes ToString throw, and
                // the outer catch reports that as a failed check.
                if (DetectInfo.TryGetValue("PcType", out oPcType) && !Int32.TryParse(oPcType.ToString(), out nPCtype))
                {
                    nPCtype = 0;    //如果PC type抓不到，就正常走
                }
                bool bIsSupportHdr = false;
                object oIsSupportHdr;
                // Defaults to false when absent or unparsable, and false makes DisplayPoint_4K
                // fail whatever the display score.
                if (DetectInfo.TryGetValue("IsSupportHdr", out oIsSupportHdr) && !bool.TryParse(oIsSupportHdr.ToString(), out bIsSupportHdr))
                {
                    bIsSupportHdr = false;
                }
                // Shared by the two memory-copy steps; the second lookup overwrites it.
                object oMemoryCopySpeed;

                #region MemoryCopySpeed_4K30
                // Passes when the value is at most 1100. For example, 950 gives true, and 1101
                // gives false.
                if (DetectInfo.TryGetValue("MemoryCopySpeed_4K30", out oMemoryCopySpeed))
                {
                    int nMemoryCopySpeed = 0;
                    if (Int32.TryParse(oMemoryCopySpeed.ToString(), out nMemoryCopySpeed))
                    {
                        Tool.LogToFileWithTime("[BU113][MemoryCopySpeed_4K30][ " + nMemoryCopySpeed.ToString() + "<=1100 ][" + (nMemoryCopySpeed <= 1100).ToString() + "]");
                        // Dictionary.Add throws on a repeated key; each result key is added once
                        // per call into the fresh dictionary, so this cannot happen here.
                        oDictionaryResult.Add("MemoryCopySpeed_4K30", (nMemoryCopySpeed <= 1100));
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][MemoryCopySpeed_4K30][Fail at tansfer]");
                        throw new Exception("[MemoryCopySpeed_4K30] type is not correct(need int)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][MemoryCopySpeed_4K30][Fail at GetValue]");
                    throw new Exception("Cannot found MemoryCopySpeed_4K30, please try again.");
                }
                #endregion
                #region MemoryCopySpeed_1080P60
                // Uses the same 1100 upper limit as the 4K30 step.
                if (DetectInfo.TryGetValue("MemoryCopySpeed_1080P60", out oMemoryCopySpeed))
                {
                    int nMemoryCopySpeed = 0;
                    if (Int32.TryParse(oMemoryCopySpeed.ToString(), out nMemoryCopySpeed))
                    {
                        Tool.LogToFileWithTime("[BU113][MemoryCopySpeed_1080P60][ " + nMemoryCopySpeed.ToString() + "<=1100 ][" + (nMemoryCopySpeed <= 1100).ToString() + "]");
                        oDictionaryResult.Add("MemoryCopySpeed_1080P60", (nMemoryCopySpeed <= 1100));
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][MemoryCopySpeed_1080P60][Fail at tansfer]");
                        throw new Exception("[MemoryCopySpeed_1080P60] type is not correct(need int)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][MemoryCopySpeed_1080P60][Fail at GetValue]");
                    throw new Exception("Cannot found MemoryCopySpeed_1080P60, please try again.");
                }
                #endregion
                #region RamSize
                object oRamSize;
                if (DetectInfo.TryGetValue("RamSize", out oRamSize))
                {
                    double dRamSize = 0.0;
                    // Double.TryParse follows the current culture's number format. Passing needs
                    // at least 8.0: "8" gives true, and "7.9" gives false.
                    if (Double.TryParse(oRamSize.ToString(), out dRamSize))
                    {
                        Tool.LogToFileWithTime("[BU113][RamSize][ " + dRamSize.ToString() + ">=8 ][" + (dRamSize >= 8.0).ToString() + "]");
                        oDictionaryResult.Add("RamSize", (dRamSize >= 8.0));
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][RamSize][Fail at tansfer]");
                        throw new Exception("[RamSize] type is not correct(need double)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][RamSize][Fail at GetValue]");
                    throw new Exception("Cannot found RamSize, please try again.");
                }
                #endregion
                #region CpuPoint
                object oCpuPoint;
                if (DetectInfo.TryGetValue("CpuPoint", out oCpuPoint))
                {
                    int nCpuPoint = 0;
                    if (Int32.TryParse(oCpuPoint.ToString(), out nCpuPoint))
                    {
                        // PcType 0 (also the fallback when it is missing or bad) and 2 use the
                        // lower limits, and any other value uses the higher ones. For example, a
                        // score of 5500 with type 0 passes both (>=5000, >=4000), but with type 1
                        // fails both (<6500, <6000).
                        if (nPCtype == 0 || nPCtype == 2)
                        {
                            Tool.LogToFileWithTime("[BU113][CpuPoint_4K][ " + nCpuPoint.ToString() + ">=5000 ][" + (nCpuPoint >= 5000).ToString() + "][i5-6400]");
                            Tool.LogToFileWithTime("[BU113][CpuPoint_1080][ " + nCpuPoint.ToString() + ">=4000 ][" + (nCpuPoint >= 4000).ToString() + "][i5-3330]");
                            oDictionaryResult.Add("CpuPoint_4K", (nCpuPoint >= 5000));
                            oDictionaryResult.Add("CpuPoint_1080", (nCpuPoint >= 4000));
                        }
                        else
                        {
                            Tool.LogToFileWithTime("[BU113][CpuPoint_4K][ " + nCpuPoint.ToString() + ">=6500 ][" + (nCpuPoint >= 6500).ToString() + "][i7-7700HQ]");
                            Tool.LogToFileWithTime("[BU113][CpuPoint_1080][ " + nCpuPoint.ToString() + ">=6000 ][" + (nCpuPoint >= 6000).ToString() + "][i7-4810MQ]");
                            oDictionaryResult.Add("CpuPoint_4K", (nCpuPoint >= 6500));
                            oDictionaryResult.Add("CpuPoint_1080", (nCpuPoint >= 6000));
                        }
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][CpuPoint][Fail at tansfer]");
                        throw new Exception("[CpuPoint] type is not correct(need int)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][CpuPoint][Fail at GetValue]");
                    throw new Exception("Cannot found CpuPoint, please try again.");
                }
                #endregion
                #region DisplayPoint
                object oDisplayPoint;
                if (DetectInfo.TryGetValue("DisplayPoint", out oDisplayPoint))
                {
                    int nDisplayPoint = 0;
                    if (Int32.TryParse(oDisplayPoint.ToString(), out nDisplayPoint))
                    {
                        // The test !(n < 8900) is the same as n >= 8900, and HDR must also be
                        // true. For example, HDR true with a score of 7000 fails for type 0 but
                        // passes for type 1 (>=6000), and HDR false always fails.
                        if (nPCtype == 0 || nPCtype == 2)
                        {
                            Tool.LogToFileWithTime("[BU113][DisplayPoint_4K][ " + bIsSupportHdr.ToString() + "&&" + nDisplayPoint.ToString() + ">= " + 8900.ToString() + " ][" + ((bIsSupportHdr) && !(nDisplayPoint < 8900)).ToString() + "]");
                            oDictionaryResult.Add("DisplayPoint_4K", (bIsSupportHdr) && !(nDisplayPoint < 8900));
                        }
                        else
                        {
                            Tool.LogToFileWithTime("[BU113][DisplayPoint_4K][ " + bIsSupportHdr.ToString() + "&&" + nDisplayPoint.ToString() + ">= " + 6000.ToString() + " ][" + ((bIsSupportHdr) && !(nDisplayPoint < 6000)).ToString() + "]");
                            oDictionaryResult.Add("DisplayPoint_4K", (bIsSupportHdr) && !(nDisplayPoint < 6000));
                        }
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][DisplayPoint_4K][Fail at tansfer]");
                        throw new Exception("[DisplayPoint] type is not correct(need int)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][DisplayPoint_4K][Fail at GetValue]");
                    throw new Exception("Cannot found DisplayPoint, please try again.");
                }
                #endregion
                #region OsInfo_ENUM
                object oOsInfo_ENUM;
                if (DetectInfo.TryGetValue("OsInfo_ENUM", out oOsInfo_ENUM))
                {
                    int nOsInfo_ENUM = 0;
                    if (Int32.TryParse(oOsInfo_ENUM.ToString(), out nOsInfo_ENUM))
                    {
                        Tool.LogToFileWithTime("[BU113][oOsInfo_ENUM][ " + nOsInfo_ENUM.ToString() + ">= " + 100100.ToString() + " ][" + (nOsInfo_ENUM >= 100100).ToString() + "]");
                        // Passes at 100100 or above. The result key has a leading "o" that the
                        // input key lacks, so consumers must read "oOsInfo_ENUM" from the result.
                        oDictionaryResult.Add("oOsInfo_ENUM", (nOsInfo_ENUM >= 100100));
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][oOsInfo_ENUM][Fail at tansfer]");
                        throw new Exception("[oOsInfo_ENUM] type is not correct(need int)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][oOsInfo_ENUM][Fail at GetValue]");
                    throw new Exception("Cannot found oOsInfo_ENUM, please try again.");
                }
                #endregion
                #region Usb30Info
                object o_Usb30Info_PnpIdList;
                if (DetectInfo.TryGetValue("Usb30Info_PnpIdList", out o_Usb30Info_PnpIdList))
                {
                    // With a null oDeviceList, neither USB flag is added and no error is raised,
                    // so the result simply lacks both USB keys.
                    if (CompatiblityListEmbedded.oDeviceList != null)
                    {
                        // The as cast yields null for any other type, and the foreach below then
                        // throws, which the outer catch reports as a failure of the whole check.
                        Dictionary<int, Dictionary<string, string>> usbInfo = o_Usb30Info_PnpIdList as Dictionary<int, Dictionary<string, string>>;
                        List<UsbInfo> BlackListCollection = new List<UsbInfo>();
                        List<UsbInfo> WhiteListCollection = new List<UsbInfo>();

                        // The outer int keys and the inner values are not used; only the inner
                        // keys, the controller PnP id strings, are matched.
                        foreach (KeyValuePair<int, Dictionary<string, string>> value in usbInfo)
                        {
                            Dictionary<string, string> SingleControllerInfo = value.Value;
                            if (SingleControllerInfo != null && SingleControllerInfo.Count > 0)
                            {
                                foreach (KeyValuePair<string, string> item in SingleControllerInfo)
                                {
                                    string strPnpid;
                                    if (!string.IsNullOrWhiteSpace(item.Key))
                                    {
                                        strPnpid = item.Key;
                                    }
                                    else
                                    {
                                        strPnpid = "";
                                    }
                                    // Blank or whitespace keys are skipped, so an empty id can
                                    // never match a list entry.
                                    if (string.IsNullOrWhiteSpace(strPnpid))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        Tool.LogToFileWithTime("[BU113][Usb30Info][" + item.Key + "]");   //抓到的Controller
                                        // The first limitation entry is looked up again for each
                                        // id, so only that entry's lists ever apply.
                                        DeviceLimitInfo SettingInfo = CompatiblityListEmbedded.oDeviceList.FirstOrDefault();
                                        if (SettingInfo.usbLimit.BlackList != null && SettingInfo.usbLimit.BlackList.Count > 0)
                                        {
                                            // The match is a case-insensitive substring test: the
                                            // PnP id must contain strUsbId. For example,
                                            // "ven_1234" matches "PCI\VEN_1234&DEV_5678". A blank
                                            // strUsbId is excluded, because an empty string would
                                            // match every id. An entry can be collected once for
                                            // each controller id it matches.
                                            List<UsbInfo> ResultList = SettingInfo.usbLimit.BlackList.FindAll((UsbInfo x) => { return !string.IsNullOrWhiteSpace(x.strUsbId) && strPnpid.ToLower().Contains(x.strUsbId.ToLower()); });
                                            if (ResultList != null)
                                            {
                                                BlackListCollection.AddRange(ResultList);
                                            }
                                        }
                                        // Unlike the deny list, there is no Count check, but
                                        // FindAll on an empty list returns an empty list, so the
                                        // outcome is the same.
                                        if (SettingInfo.usbLimit.WhiteList != null)
                                        {
                                            List<UsbInfo> ResultList = SettingInfo.usbLimit.WhiteList.FindAll((UsbInfo x) => { return !string.IsNullOrWhiteSpace(x.strUsbId) && strPnpid.ToLower().Contains(x.strUsbId.ToLower()); });
                                            if (ResultList != null)
                                            {
                                                WhiteListCollection.AddRange(ResultList);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Each line logs the same count twice.
                        Tool.LogToFileWithTime("[BU113][Usb30Info_BlackList][ " + BlackListCollection.Count.ToString() + " ][" + BlackListCollection.Count.ToString() + "]");
                        Tool.LogToFileWithTime("[BU113][Usb30Info_WhiteList][ " + WhiteListCollection.Count.ToString() + " ][" + WhiteListCollection.Count.ToString() + "]");
                        // Each flag is true when at least one list entry matched any controller.
                        // Only the count matters, so entries collected more than once change
                        // nothing.
                        oDictionaryResult.Add("Usb30Info_BlackList", ((BlackListCollection != null) && (BlackListCollection.Count > 0)));
                        oDictionaryResult.Add("Usb30Info_WhiteList", ((WhiteListCollection != null) && (WhiteListCollection.Count > 0)));
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][Usb30Info][Fail at GetValue]");
                    throw new Exception("Cannot found Usb30Info_PnpIdList, please try again.");
                }
                #endregion
                #region bIsX64
                object oIsX64;
                if (DetectInfo.TryGetValue("bIsX64", out oIsX64))
                {
                    bool bIsX64 = false;
                    // The parsed value is passed through unchanged; there is no threshold.
                    if (bool.TryParse(oIsX64.ToString(), out bIsX64))
                    {
                        Tool.LogToFileWithTime("[BU113][bIsNeedX64][ " + bIsX64.ToString() + "]");
                        oDictionaryResult.Add("bIsX64", bIsX64);
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][bIsNeedX64][Fail at tansfer]");
                        throw new Exception("[bIsX64] type is not correct(need bool)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][bIsNeedX64][Fail at GetValue]");
                    throw new Exception("Cannot found bIsX64, please try again.");
                }
                #endregion
                #region GPU
                // Four GPU flags follow, each required and each copied as parsed under a
                // "Result"-prefixed key; the first missing or unparsable one aborts the check.
                object oIsNvidia;
                if (DetectInfo.TryGetValue("bIsNvidia", out oIsNvidia))
                {
                    bool bIsNvidia = false;
                    if (bool.TryParse(oIsNvidia.ToString(), out bIsNvidia))
                    {
                        Tool.LogToFileWithTime("[BU113][bIsNvidia][" + bIsNvidia.ToString() + "]");
                        // The GPU results are stored under "Result"-prefixed keys.
                        oDictionaryResult.Add("ResultbIsNvidia", bIsNvidia);
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][bIsNvidia][Fail at tansfer]");
                        throw new Exception("[bIsNvidia] type is not correct(need bool)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][bIsNvidiaIsSupportHardwareEnecode][Fail at GetValue]");
                    throw new Exception("Cannot found bIsNvidiaIsSupportHardwareEnecode, please try again.");
                }
                object oIsNvidiaIsSupportHardwareEnecode;
                if (DetectInfo.TryGetValue("bIsNvidiaIsSupportHardwareEnecode", out oIsNvidiaIsSupportHardwareEnecode))
                {
                    bool bIsNvidiaIsSupportHardwareEnecode = false;
                    if (bool.TryParse(oIsNvidiaIsSupportHardwareEnecode.ToString(), out bIsNvidiaIsSupportHardwareEnecode))
                    {
                        Tool.LogToFileWithTime("[BU113][bIsNvidiaIsSupportHardwareEnecode][" + bIsNvidiaIsSupportHardwareEnecode.ToString() + "]");
                        oDictionaryResult.Add("ResultbIsNvidiaIsSupportHardwareEnecode", bIsNvidiaIsSupportHardwareEnecode);
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][bIsNvidiaIsSupportHardwareEnecode][Fail at tansfer]");
                        throw new Exception("[bIsNvidiaIsSupportHardwareEnecode] type is not correct(need bool)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][bIsNvidiaIsSupportHardwareEnecode][Fail at GetValue]");
                    throw new Exception("Cannot found bIsNvidiaIsSupportHardwareEnecode, please try again.");
                }
                //GT1030
                object oGT1030bIsNvidia;
                // The second pair repeats the same pattern with its own input keys.
                if (DetectInfo.TryGetValue("GT1030bIsNvidia", out oGT1030bIsNvidia))
                {
                    bool GT1030bIsNvidia = false;
                    if (bool.TryParse(oGT1030bIsNvidia.ToString(), out GT1030bIsNvidia))
                    {
                        oDictionaryResult.Add("ResultGT1030bIsNvidia", GT1030bIsNvidia);
                        Tool.LogToFileWithTime("[BU113][GT1030bIsNvidia][" + GT1030bIsNvidia.ToString() + "]");
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][GT1030bIsNvidia][Fail at tansfer]");
                        throw new Exception("[GT1030bIsNvidia] type is not correct(need bool)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][GT1030bIsNvidia][Fail at GetValue]");
                    throw new Exception("Cannot found GT1030bIsNvidia, please try again.");
                }
                object oGT1030bIsNvidiaIsSupportHardwareEnecode;
                if (DetectInfo.TryGetValue("GT1030bIsNvidiaIsSupportHardwareEnecode", out oGT1030bIsNvidiaIsSupportHardwareEnecode))
                {
                    bool GT1030bIsNvidiaIsSupportHardwareEnecode = false;
                    if (bool.TryParse(oGT1030bIsNvidiaIsSupportHardwareEnecode.ToString(), out GT1030bIsNvidiaIsSupportHardwareEnecode))
                    {
                        oDictionaryResult.Add("ResultGT1030bIsNvidiaIsSupportHardwareEnecode", GT1030bIsNvidiaIsSupportHardwareEnecode);
                        Tool.LogToFileWithTime("[BU113][GT1030bIsNvidiaIsSupportHardwareEnecode][" + GT1030bIsNvidiaIsSupportHardwareEnecode.ToString() + "]");
                    }
                    else
                    {
                        Tool.LogToFileWithTime("[BU113][GT1030bIsNvidiaIsSupportHardwareEnecode][Fail at tansfer]");
                        throw new Exception("[GT1030bIsNvidiaIsSupportHardwareEnecode] type is not correct(need bool)");
                    }
                }
                else
                {
                    Tool.LogToFileWithTime("[BU113][GT1030bIsNvidiaIsSupportHardwareEnecode][Fail at GetValue]");
                    throw new Exception("Cannot found GT1030bIsNvidiaIsSupportHardwareEnecode, please try again.");
                }
                #endregion
                #region UVC Devices
                Tool.LogToFileWithTime("[BU113][UvcDevice]");
                // Set true unconditionally, but only reached once every earlier step has
                // succeeded.
                oDictionaryResult.Add("UvcDevice", true);
                #endregion
            }
            catch (Exception e)
            {
                // Only the message survives, prefixed with the method name. The original exception
                // type, stack trace and inner exception are dropped, and the partly filled
                // dictionary is discarded.
                throw new Exception("[IsPcSupportDevice]" + e.Message);
            }
            return oDictionaryResult;
        }

        /// <summary>
        /// PcType and IsSupportHdr are read by IsPcSupportDevice but fall back to defaults, so they
        /// are not listed; a new list is built on each call.
        /// </summary>
        List<string> IDeviceInfo.GetInputNessaryKeyWord()
        {
            // These are the keys the caller must supply; IsPcSupportDevice throws if any of them is absent.
            return new List<string>() { "MemoryCopySpeed_4K30",
                                        "MemoryCopySpeed_1080P60",
                                        "RamSize",
                                        "CpuPoint",
                                        "DisplayPoint",
                                        "OsInfo_ENUM",
                                        "Usb30Info_PnpIdList",
                                        "bIsX64",
                                        "bIsNvidia",
                                        "bIsNvidiaIsSupportHardwareEnecode",
                                        "GT1030bIsNvidia",
                                        "GT1030bIsNvidiaIsSupportHardwareEnecode"
                                      };
        }
        #endregion

    }

}
