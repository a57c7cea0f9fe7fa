/*
 * Collects facts about the host machine through WMI queries in System.Management, the registry and
 * two native DLLs: whether it is a laptop, the CPU name, installed memory, display adapters,
 * hardware encoder support, the Windows version and memory-copy timings. All members are static
 * and share no state, so they can be called in any order. GetPCInfo is the generic single-property
 * WMI reader that IsNoteBook, GetCpuName and GetDisplayCardNameList build on.
 * GetDisplayCardNameList tries GetPCDisplayCardInfo first and falls back to GetPCInfo only when no
 * named controller is found. GetOsInfo turns registry version data into an OS_ENUM code and gets
 * its display text from GetDescription, and many wrappers catch every exception and return a
 * default such as false, 0, "" or an empty list.
 */
using static PlatformAbility.DisplayCardPoint;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
namespace PlatformAbility
{
    /// <summary>
    /// Result of GetOsInfo; string fields stay null when the matching registry value is absent, and
    /// strException holds the message of any exception caught while reading.
    /// </summary>
    public struct OsInfo
    {
        public string strException;
        public bool bIsX64;
        public string strOsFormatName;
        public string strOsProductName;
        public string strBuild;
        public string strReleaseId;
        public string strCsdVersion;

        /// <summary>
        /// Numeric code computed by GetOsInfo; Init survives only when GetOsInfo returns early
        /// because CurrentVersion is empty, otherwise an unmatched result becomes Other.
        /// </summary>
        public OS_ENUM eTag;
    }
    /// <summary>
    /// Filled by IsSupportHwEncode from the flag value returned by the native
    /// GetAvailableHwEncoder; all three stay false if that call fails or throws.
    /// </summary>
    public struct HwEncodeSupport
    {
        public bool bIsIntelSupport;

        public bool bIsNvidiaSupport;

        public bool bIsAmdSupport;
    }

    /// <summary>
    /// For version 6.0 and later a code is major*10000 plus minor*1000, plus 100 on a 64-bit OS, so
    /// Windows 7 64-bit is 61100. GetOsInfo casts its computed number to this type and reads the
    /// Description text through GetDescription, so a number with no member here yields an empty
    /// description and ends as Other.
    /// </summary>
    public enum OS_ENUM
    {
        [Description("Windows 2000")]
        Windows_2000        = (5 * 10000),	//Windows 2000 5.0
        [Description("Windows 2000 SP1")]
        Windows_2000_SP1    = (5 * 10000 + 1),
        [Description("Windows 2000 SP2")]
        Windows_2000_SP2    = (5 * 10000 + 2),
        [Description("Windows 2000 SP3")]
        Windows_2000_SP3    = (5 * 10000 + 3),
        [Description("Windows 2000 SP4")]
        Windows_2000_SP4    = (5 * 10000 + 4),
        [Description("Windows XP Home")]
        Windows_XP_Home     = (5 * 10000 + 1 * 100 + 10),
        [Description("Windows XP Home SP1")]
        Windows_XP_Home_SP1 = (5 * 10000 + 1 * 100 + 10 + 1),
        [Description("Windows XP Home SP2")]
        Windows_XP_Home_SP2 = (5 * 10000 + 1 * 100 + 10 + 2),
        [Description("Windows XP Professional")]
        Windows_XP_Professional      = (5 * 10000 + 1 * 100 + 20),	//Windows XP 5.1
        [Description("Windows XP Professional SP1")]
        Windows_XP_Professional_SP1  = (5 * 10000 + 1 * 100 + 20 + 1),
        [Description("Windows XP Professional SP2")]
        Windows_XP_Professional_SP2  = (5 * 10000 + 1 * 100 + 20 + 2),
        [Description("Windows XP Professional SP3")]
        Windows_XP_Professional_SP3  = (5 * 10000 + 1 * 100 + 20 + 3),
        [Description("Windows Vista 32bit")]
        Windows_Vista32     = (6 * 10000),				// Windows Vista 6.0
        [Description("Windows Vista 64bit")]
        Windows_Vista64     = (6 * 10000 + 1 * 100),
        [Description("Windows 7 32bit")]
        Windows_7_32        = (6 * 10000 + 1 * 1000),	// Windows 7    6.1
        [Description("Windows 7 64bit")]
        Windows_7_64        = (6 * 10000 + 1 * 1000 + 1 * 100),
        [Description("Windows 8 32bit")]
        Windows_8_32        = (6 * 10000 + 2 * 1000),	// Windows 8    6.2
        [Description("Windows 8 64bit")]
        Windows_8_64        = (6 * 10000 + 2 * 1000 + 1 * 100),
        [Description("Windows 10 32bit")]
        Windows_10_32       = 10 * 10000,				// Windows 10   10.0
        [Description("Windows 10 64bit")]
        Windows_10_64       = 10 * 10000 + 1 * 100,

        [Description("Other")]
        Other               = 10 * 10000 + 1 * 100 + 1,

        Init                = -1,
    }

    /// <summary>
    /// Member values are the chassis codes 1 to 24 reported in the ChassisTypes array of
    /// Win32_SystemEnclosure; GetCurrentChassisType only casts values in that range.
    /// </summary>
    public enum ChassisTypes
    {
        Other               = 0x01,
        Unknown             = 0x02,
        Desktop             = 0x03,
        LowProfileDesktop   = 0x04,
        PizzaBox            = 0x05,
        MiniTower           = 0x06,
        Tower               = 0x07,
        Portable            = 0x08,
        Laptop              = 0x09,
        Notebook            = 0x0A,
        Handheld            = 0x0B,
        DockingStation      = 0x0C,
        AllInOne            = 0x0D,
        SubNotebook         = 0x0E,
        SpaceSaving         = 0x0F,
        LunchBox            = 0x10,
        MainSystemChassis   = 0x11,
        ExpansionChassis    = 0x12,
        SubChassis          = 0x13,
        BusExpansionChassis = 0x14,
        PeripheralChassis   = 0x15,
        StorageChassis      = 0x16,
        RackMountChassis    = 0x17,
        SealedCasePC        = 0x18,
    }

    public enum HOST_CTRL_MFG
    {
        Fail                = 0,
        Unknown             = 1,
        Intel               = 2,
        Intel_7             = 3,
        Intel_8_9_100       = 4,
        Intel_Server8C7F    = 5,
        Intel_Server9C7F    = 6,
        Intel_HPProBook     = 7,
        VIA                 = 8,
        ASMedia             = 9,
        Renesas             = 10,
        Fresco              = 11,
        AMD                 = 12,
    }

    /// <summary>
    /// Filled by the four-case MemorySpeedTest overload; each field is the native result times 1000
    /// truncated to int, or 0 when that case threw.
    /// </summary>
    public struct MemoryCpoySpeedTest
    {
        public int Multi4K;
        public int Single4K;
        public int Multi1080P;
        public int Single1080P;
    }

    /// <summary>
    /// Both numbers are passed unchanged as buf_size and iters to the native memcpy_speed entry
    /// point.
    /// </summary>
    public struct MemoryCpoySpeedTestSetting
    {
        public UInt64 ulongResolutionWithColorSize;
        public UInt64 ulongFpsWithCopyTimes;
    }

    public class AbilityTool
    {
        /// <summary>
        /// 获取GPU編碼支持
        /// </summary>
        /// <param name="_bINTEL">是否支持INTEL顯卡</param>
        /// <param name="_bAMD">是否支持AMD顯卡</param>
        /// <param name="_bNVIDIA">是否支持NVIDIA顯卡</param>
        /// <returns>返回值：-1獲取失敗，其他：返回枚舉值集合，可|起來看支持的類型
        /// const int HW_ENCODER_INTEL_4 = 0x00000004;
        /// const int HW_ENCODER_AMD_8 = 0x00000008;
        /// const int HW_ENCODER_NVIDIA_10 = 0x00000010;</returns>
        [DllImport("DisplayCardDetect.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetAvailableHwEncoder")]
        public static extern Int32 GetAvailableHwEncoder(bool _bINTEL, bool _bAMD, bool _bNVIDIA);

        /// <summary>內存帶寬計算</summary>
        /// <param name="nCopySize">Byte</param>
        /// <param name="nSplitCount"></param>
        /// <param name="nRuns"></param>
        /// <returns>微秒</returns>
        [DllImport("MemcpyPerformance.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMemcpySpendTime")]
        public static extern double GetMemcpySpendTime(Int32 nCopySize, Int32 nSplitCount, Int32 nRuns);

        /// <summary>內存帶寬計算</summary>
        /// <param name="buf_Size">Byte</param>
        /// <param name="iters">buf_Size = (分辨率w*分辨率h*顏色深度YUV，12,16/8) iters = (FPS*memory_fps*秒)</param>
        /// <returns>微秒(us) = 0.000001s    </returns>
        [DllImport("MemcpyPerformance.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memcpy_speed")]
        public static extern double GetMemcpySpendTime2(UInt64 buf_size, UInt64 iters);

        /// <summary>判断机型是否为笔记本</summary>
        public static bool IsNoteBook()
        {
            bool bRet           = false;
            ChassisTypes Res    = GetCurrentChassisType();

            // These four chassis codes count as portable without any further query; any other
            // code, including Unknown, falls through to the battery check.
            if (ChassisTypes.Portable == Res || ChassisTypes.Laptop == Res || ChassisTypes.Notebook == Res || ChassisTypes.SubNotebook == Res)
            {
                bRet = true;
            }
            // 备用检测方案
            else
            {
                string strName = "Name";

                // Only existence is checked here, so the contents of strName are not used afterwards.
                bRet = GetPCInfo("Win32_Battery", ref strName, true);     // 通过检测电池判断
                // Win32_PortableBattery is queried only when Win32_Battery gave no instance with
                // properties or its query threw, so either class being present is enough.
                if (!bRet)
                {
                    bRet = GetPCInfo("Win32_PortableBattery", ref strName, true);     // 通过检测电池判断
                }
            }

            return bRet;
        }

        /// <summary>获取cpu名</summary>
        public static string GetCpuName()
        {
            string strCpuName = "Name";
            try
            {
                GetPCInfo("Win32_Processor", ref strCpuName, false);
            }
            catch (Exception) { }

            // Returns whatever GetPCInfo left in strCpuName: the processor Name, "" after an exception
            // there, or the input string if no instance matched.
            return strCpuName;
        }

        /// <summary>获取主机内存合计(GB)</summary>
        public static double GetMemoryGbSize()
        {
            double dMemorySize  = 0;
            Int64 l64TotalMemory= 0;
            try
            {
                // GetInstallTotalMemory catches nothing itself, so a WMI failure there is
                // swallowed here and 0 is returned; 0 also comes back when no module reports a
                // capacity.
                if (GetInstallTotalMemory(ref l64TotalMemory))
                {
                    // The three divisions run in Int64 before the value is stored as double, so
                    // the result is a whole number of gigabytes: 17179869184 bytes gives 16.
                    dMemorySize = l64TotalMemory / 1024 / 1024 / 1024;
                }
            }
            catch (Exception) { }

            return dMemorySize;
        }

        /// <summary>获取显卡名称集合</summary>
        public static List<DisplayCardInfo> GetDisplayCardNameList()
        {
            string strDescription = "";
            List<DisplayCardInfo> list = new List<DisplayCardInfo>();

            try
            {
                // GetPCDisplayCardInfo clears the list and returns true only when at least one
                // Win32_VideoController has a non-blank name, so the fallback below starts with an
                // empty list.
                if (!GetPCDisplayCardInfo(ref list, false))
                {
                    strDescription = "Description";
                    // The property name goes in through strDescription and GetPCInfo replaces it
                    // with the matched value; the second class is tried only when this query
                    // returns false, not when it yields a blank description.
                    if (GetPCInfo("Win32_DisplayConfiguration", ref strDescription, false))
                    {
                        if (!string.IsNullOrWhiteSpace(strDescription))
                        {
                            // Adds the description only if no entry already carries the same name,
                            // compared case-insensitively.
                            if (-1 == list.FindIndex(x => (!string.IsNullOrWhiteSpace(x.strDisplayCardName) && x.strDisplayCardName.Equals(strDescription, StringComparison.InvariantCultureIgnoreCase))))
                            {
                                list.Add(new DisplayCardInfo { strDisplayCardName = strDescription });
                            }
                        }
                    }
                    else
                    {
                        // A failed query may have left strDescription as "" (after an exception)
                        // or unchanged, so the property name is set again before the second query.
                        strDescription = "Description";
                        if (GetPCInfo("Win32_DisplayControllerConfiguration", ref strDescription, false))
                        {
                            if (!string.IsNullOrWhiteSpace(strDescription))
                            {
                                if (-1 == list.FindIndex(x => (!string.IsNullOrWhiteSpace(x.strDisplayCardName) && x.strDisplayCardName.Equals(strDescription, StringComparison.InvariantCultureIgnoreCase))))
                                {
                                    list.Add(new DisplayCardInfo { strDisplayCardName = strDescription });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            return list;
        }

        /// <summary>获取主机硬编支持</summary>
        public static HwEncodeSupport IsSupportHwEncode()
        {
            int nAvailablenHwEncoderCode    = 0;
            HwEncodeSupport hes             = new HwEncodeSupport();
            hes.bIsAmdSupport               = false;
            hes.bIsIntelSupport             = false;
            hes.bIsNvidiaSupport            = false;

            try
            {
                nAvailablenHwEncoderCode    = GetAvailableHwEncoder(true, true, true);
                // GetAvailableHwEncoder returns OR-ed flags 4 (Intel), 8 (AMD) and 16 (NVIDIA), so
                // each vendor is tested against every sum that contains its flag: NVIDIA against
                // 16, 16+4, 16+8 and 16+4+8. The failure value -1 and any other code match none of
                // these and leave all three false.
                hes.bIsNvidiaSupport        = nAvailablenHwEncoderCode == 16 || nAvailablenHwEncoderCode == 20 || nAvailablenHwEncoderCode == 24 || nAvailablenHwEncoderCode == 28;
                hes.bIsAmdSupport           = nAvailablenHwEncoderCode == 8 || nAvailablenHwEncoderCode == 12 || nAvailablenHwEncoderCode == 24 || nAvailablenHwEncoderCode == 28;
                hes.bIsIntelSupport         = nAvailablenHwEncoderCode == 4 || nAvailablenHwEncoderCode == 12 || nAvailablenHwEncoderCode == 20 || nAvailablenHwEncoderCode == 28;
            }
            catch (Exception) { }

            return hes;
        }

        /// <summary>通过key获取主机信息</summary>
        /// <param name="Key">键</param>
        /// <param name="Value">值(需要哪个属性的值作为值就放进去)</param>
        /// <param name="isOnlyCheckExist">是否只检测存在Key即可返回真，为真时不关心数值</param>
        public static bool GetPCInfo(string Key, ref string Value, bool isOnlyCheckExist)
        {
            // With isOnlyCheckExist false, Value carries the wanted property name in and the
            // property value out. Only the first instance returned is examined, and it decides the
            // result whether it matches or not.
            try
            {
                using ManagementObjectSearcher s  = new ManagementObjectSearcher("select * from " + Key);
                using ManagementObjectCollection oCollection = s.Get();
                // When the query returns no instances the loop body never runs, and false is
                // returned with Value unchanged.
                foreach (ManagementObject m in oCollection)
                {
                    // An instance without properties counts as not found, even in existence mode.
                    if (m.Properties.Count <= 0)
                    {
                        return false;
                    }
                    if (!isOnlyCheckExist)
                    {
                        foreach (PropertyData p in m.Properties)
                        {
                            // This tests whether Value contains the property name, so the first
                            // property, in WMI order, whose name appears inside Value wins;
                            // passing "Name" picks up the property called Name.
                            if (Value.Contains(p.Name))
                            {
                                // A null property value makes ToString throw; the catch below then
                                // sets Value to "" and the method returns false.
                                Value = p.Value.ToString();
                                return true;
                            }
                        }
                        return false;
                    }
                    // Existence mode: the first instance with any properties is enough, and Value
                    // is left unchanged.
                    return true;
                }
            }
            catch { Value = ""; }
            // 判断失败
            return false;
        }

        /// <summary>获取主机显卡信息</summary>
        public static bool GetPCDisplayCardInfo(ref List<DisplayCardInfo> list, bool isOnlyCheckExist)
        {
            // The list is cleared first and entries are added only after all controllers are read,
            // so on any failure the caller gets it empty rather than holding stale entries.
            list.Clear();
            try
            {
                ManagementObjectSearcher s          = new ManagementObjectSearcher("select * from Win32_VideoController");
                List<DisplayCardInfo> oControllerList = new List<DisplayCardInfo>();
                // Every controller is read in full before filtering; a controller with no
                // properties aborts the whole search with false.
                foreach (ManagementObject m in s.Get())
                {
                    if (m.Properties.Count <= 0)
                    {
                        return false;
                    }

                    DisplayCardInfo info = new DisplayCardInfo();
                    foreach (PropertyData p in m.Properties)
                    {
                        // As in GetPCInfo, the literal is tested for containing the property name,
                        // so the properties named Name, AdapterCompatibility and PNPDeviceID are
                        // picked up; a null value in any of them throws, and the catch turns the
                        // whole call into false.
                        if ("Name".Contains(p.Name))
                        {
                            info.strDisplayCardName = p.Value.ToString();
                        }
                        if ("AdapterCompatibility".Contains(p.Name))
                        {
                            info.strCompatibility   = p.Value.ToString();
                        }
                        if ("PNPDeviceID".Contains(p.Name))
                        {
                            info.strPnpid           = p.Value.ToString();
                        }
                    }
                    oControllerList.Add(info);
                }

                // Controllers with a blank name are dropped, so only named cards reach the list
                // and decide the return value.
                foreach (DisplayCardInfo info in oControllerList)
                {
                    // 搜集有效值
                    if (!string.IsNullOrWhiteSpace(info.strDisplayCardName))
                    {
                        list.Add(info);
                    }
                }
                // Found at least one named card: the caller needs no fallback query.
                return list.Count > 0;
            }
            catch (Exception) { }
            // 判断失败
            return false;
        }

        /// <summary>获取操作系统版本</summary>
        /// <returns></returns>
        public static OsInfo GetOsInfo()
        {
            OsInfo osObj        = new OsInfo();
            // Init marks that no version code has been computed yet; the check at the end turns it
            // into Other.
            osObj.eTag          = OS_ENUM.Init;

            try
            {
                using RegistryKey RK  = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");

                // A missing key leaves RK null, so the first GetValue throws into the catch, which
                // records the message in strException.
                string strProductName       = RK.GetValue("ProductName") as string;
                string strCurrentBuild      = RK.GetValue("CurrentBuild") as string;
                string strCurrentVersion    = RK.GetValue("CurrentVersion") as string;
                string strReleaseId         = RK.GetValue("ReleaseId") as string;
                string strCSDVersion        = RK.GetValue("CSDVersion") as string;

                // These values are read as objects and compared later as strings, so 10 and 0
                // become "10" and "0".
                object objMajor             = RK.GetValue("CurrentMajorVersionNumber");
                object objMinor             = RK.GetValue("CurrentMinorVersionNumber");

                string strMajor             = objMajor != null ? objMajor.ToString() : "";
                string strMinor             = objMinor != null ? objMinor.ToString() : "";

                // strOsFormatName starts as the product name and is overwritten by the enum
                // description only when the version parses.
                osObj.strOsFormatName       = strProductName;
                osObj.strOsProductName      = strProductName;

                string strSystemVersion     = Environment.OSVersion.ToString();
                osObj.bIsX64                = Environment.Is64BitOperatingSystem;
                if(!string.IsNullOrEmpty(strReleaseId)) osObj.strReleaseId = strReleaseId;
                if(!string.IsNullOrEmpty(strCurrentBuild)) osObj.strBuild = strCurrentBuild;
                if(!string.IsNullOrEmpty(strCSDVersion)) osObj.strCsdVersion = strCSDVersion;

                // Returning here skips the fallback at the end, so a missing CurrentVersion leaves
                // eTag as Init rather than Other.
                if(string.IsNullOrEmpty(strCurrentVersion)) return osObj;
                double dVersion             = 0;
                // The invariant culture keeps the dot as decimal separator whatever the user's
                // locale; if parsing fails, eTag stays Init and the end check reports Other with
                // the product name.
                if(Double.TryParse(strCurrentVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out dVersion))
                {
                    // Scales the version onto the OS_ENUM grid: "6.1" becomes 61000 and "10.0"
                    // becomes 100000.
                    dVersion = dVersion * 10000;

                    // Below 6 the code also holds edition and service pack: tens for Home (10),
                    // Professional (20) or Enterprise (30), tested against the product name in
                    // that order, and units for the service-pack number.
                    if(dVersion < (6 * 10000))
                    {
                        if (!string.IsNullOrEmpty(strProductName))
                        {
                            if(strProductName.Contains("Home")) {
                                dVersion += 10;
                            }
                            else if(strProductName.Contains("Professional"))
                            {
                                dVersion += 20;
                            }
                            else if(strProductName.Contains("Enterprise"))
                            {
                                dVersion += 30;
                            }
                        }

                        if (!string.IsNullOrEmpty(strCSDVersion))
                        {
                            int nServicePack = 0;
                            // The first run of digits in CSDVersion is taken as the service-pack
                            // number, so "Service Pack 3" adds 3; text with no digits gives an
                            // empty match, the parse fails and nothing is added.
                            if (int.TryParse(Regex.Match(strCSDVersion, @"\d+").Value, out nServicePack))
                            {
                                dVersion += nServicePack;
                            }
                        }

                        // A 64-bit OS adds 100 in both branches, matching the 64-bit OS_ENUM
                        // members.
                        if (osObj.bIsX64)
                        {
                            dVersion += 100;
                        }
                    }
                    else
                    {
                        // A version of 6.3 is promoted to 100000 when the product name contains
                        // "10" or the major/minor values read 10 and 0; otherwise 63000 stays and,
                        // having no member, ends as Other. Example: "6.3" with a product name
                        // containing "Windows 10" on a 64-bit OS gives 100000 + 100 = 100100,
                        // Windows_10_64.
                        if(dVersion == (6.3 * 10000))
                        {
                            if (!string.IsNullOrEmpty(strProductName) && strProductName.Contains("10"))
                            {
                                dVersion = 10 * 10000;
                            } 
                            else if (null != objMajor && null != objMinor && strMajor.Equals("10") && strMinor.Equals("0"))
                            {
                                dVersion = 10 * 10000;
                            }
                        }

                        if (osObj.bIsX64)
                        {
                            dVersion += 100;
                        }
                    }

                    // The cast truncates toward zero and is not checked against defined members,
                    // so an undefined code is stored in eTag and GetDescription returns "" for it.
                    osObj.strOsFormatName       = GetDescription(osObj.eTag = (OS_ENUM)(int)dVersion);
                }
            }
            catch (Exception ex)
            {
                osObj.strException = ex.Message;

            }
            // Handles both an undefined code and a failed parse: eTag becomes Other and the
            // display name falls back to the registry product name, which may itself be null.
            if (osObj.eTag == OS_ENUM.Init || string.IsNullOrWhiteSpace(osObj.strOsFormatName))
            {
                osObj.eTag = OS_ENUM.Other;
                osObj.strOsFormatName = osObj.strOsProductName;
            }

            return osObj;
        }
        /// <summary>获取Description</summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(Enum value)
        {
            try
            {
                // The field is looked up by the member name; for an undefined value ToString gives
                // a number, no field matches, and "" is returned.
                FieldInfo FieldObj  = value.GetType().GetField(value.ToString());
                if (FieldObj == null) return "";

                Attribute[] attribs = (Attribute[])FieldObj.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attribs != null && attribs.Length > 0)
                {
                    return ((DescriptionAttribute)attribs[0]).Description;
                }
                // A member without a Description attribute, such as Init, yields its own name.
                return value.ToString();
            }
            catch (Exception) { }

            return "";
        }
        /// <summary>获取安装内存大小</summary>
        /// <param name="nMemory">byte大小</param>
        public static bool GetInstallTotalMemory(ref Int64 nMemory)
        {
            // Capacity, in bytes, is summed over every Win32_PhysicalMemory instance; a null
            // Capacity converts to 0 and adds nothing, and exceptions are not caught here.
            nMemory = 0;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");
            if (searcher != null)
            {
                foreach (ManagementObject mObj in searcher.Get())
                {
                    nMemory += Convert.ToInt64(mObj.Properties["Capacity"].Value);
                }
            }

            // A sum of zero, including the case where no modules are found, reports failure.
            if(nMemory <= 0)
            {
                return false;
            }

            return true;	
        }

        /// <summary>获取主机架构类型</summary>
        public static ChassisTypes GetCurrentChassisType()
        {
            // Enclosures and their ChassisTypes arrays are scanned in order, and the first value
            // from 1 to 24 is returned; if none qualifies the result is Unknown (2). WMI errors
            // are not caught and reach the caller of IsNoteBook.
            ManagementClass mc = new ManagementClass("Win32_SystemEnclosure");
            foreach (var mo in mc.GetInstances())
            {
                foreach (int nChassisType in (ushort[])mo["ChassisTypes"])
                {
                    if (nChassisType > 0 && nChassisType < 25)
                    {
                        return (ChassisTypes)nChassisType;
                    }
                }
            }
            return ChassisTypes.Unknown;
        }

        /// <summary>测试主机内存读取速率</summary>
        /// <param name="ulongResolutionWithColorSize">分辨率w*h*颜色深度YUV，12,16/8</param>
        /// <param name="ulongFpsWithCopyTimes">FPS*memory_fps*秒</param>
        /// <returns>单位ms</returns>
        public static int MemorySpeedTest(UInt64 ulongResolutionWithColorSize, UInt64 ulongFpsWithCopyTimes)
        {
            double dTime        = 0;
            int iTime           = 0;
            try
            {
                // The native result is multiplied by 1000 and truncated, so 2.5 becomes 2500; if
                // the DLL cannot be loaded or the call throws, 0 is returned.
                dTime           = GetMemcpySpendTime2(ulongResolutionWithColorSize, ulongFpsWithCopyTimes);
                iTime           = (int)(dTime * 1000);
            }
            catch(Exception) { }

            return iTime;
        }

        /// <summary>
        /// Runs the cases in the order Pip4K, Single4K, Pip1080, Single1080, storing them in
        /// Multi4K, Single4K, Multi1080P and Single1080P; each has its own try, so a failing case
        /// leaves only its own field at 0.
        /// </summary>
        public static MemoryCpoySpeedTest MemorySpeedTest(MemoryCpoySpeedTestSetting Pip4K, MemoryCpoySpeedTestSetting Single4K, MemoryCpoySpeedTestSetting Pip1080, MemoryCpoySpeedTestSetting Single1080)
        {
            double dTime            = 0;
            MemoryCpoySpeedTest ret = new MemoryCpoySpeedTest();

            try
            {
                dTime               = GetMemcpySpendTime2(Pip4K.ulongResolutionWithColorSize, Pip4K.ulongFpsWithCopyTimes);
                ret.Multi4K         = (int)(dTime * 1000);
            }
            catch (Exception) { }

            try
            {
                dTime               = GetMemcpySpendTime2(Single4K.ulongResolutionWithColorSize, Single4K.ulongFpsWithCopyTimes);
                ret.Single4K        = (int)(dTime * 1000);
            }
            catch (Exception) { }

            try
            {
                dTime               = GetMemcpySpendTime2(Pip1080.ulongResolutionWithColorSize, Pip1080.ulongFpsWithCopyTimes);
                ret.Multi1080P      = (int)(dTime * 1000);
            }
            catch (Exception) { }

            try
            {
                dTime               = GetMemcpySpendTime2(Single1080.ulongResolutionWithColorSize, Single1080.ulongFpsWithCopyTimes);
                ret.Single1080P     = (int)(dTime * 1000);
            }
            catch (Exception) { }

            return ret;
        }
    }
}
