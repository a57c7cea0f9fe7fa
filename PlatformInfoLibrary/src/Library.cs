/*
 * Collects hardware and OS facts about the local Windows machine and scores CPUs and graphics
 * cards against reference tables. The three Refresh*InfoFromEmbededResource methods parse embedded
 * JSON tables and, when a connectivity probe passes, merge in newer entries from a remote server.
 * They store the results in static fields that the CPU, VGA and HDR lookups read, so they have to
 * run before those lookups return matches. The OS, graphics-card, USB and motherboard refresh
 * methods cache probe results in static fields that their getters return. Name matching relies on
 * token scoring in the two CompareName overloads. Most methods swallow exceptions and fall back to
 * an empty, false or previous value.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management;
using System.Linq;
using System.Management.Automation;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using UsbInfoDll;
using PciInfoLibrary;
using PlatformAbility;
using Parameter;
using PlatformInfoLibrary.ThunderboltDetect;

namespace PlatformInfoLibrary
{
    public class Library
    {
        #region 核心功能
        /// <summary>
        /// Shared tables read by the CPU, VGA and HDR lookups. Each Refresh*InfoFromEmbededResource
        /// method replaces its object whole. Until then, lookups see only the object built here.
        /// Any lookup that finds its table null or empty returns an empty list, false or -1.
        /// </summary>
        private static Cpu oCpu = new Cpu("0.0.0.0");
        private static Vga oVga = new Vga("0.0.0.0");
        private static Hdr oHdr = new Hdr("0.0.0.0");
        /// <summary>
        /// 取得內建的CPU規格表
        /// </summary>
        /// <returns></returns>
        public static bool RefreshCpuInfoFromEmbededResource()
        {
            // Builds the CPU table in two stages. First the embedded resource is parsed, and
            // entries that are null, unnamed or have a non-positive nCpuPoint are dropped. Then,
            // only if the connectivity check passes, the server list is fetched, filtered the same
            // way and merged in. Returns true once oCpu is assigned, even when the server step was
            // skipped or failed. Returns false only when an exception escapes the outer block.
            bool bRet = false;
            try
            {
                string strCpuStringFormEmbeded = "";
                Parameter.Cpu oLocalCpuFromEmb = new Cpu();
                // If Tool.GetEmbeddedResourceString yields blank text, no parsing happens and the
                // local object stays the Cpu constructed above.
                Tool.GetEmbeddedResourceString(ref strCpuStringFormEmbeded, "PlatformInfoLibrary.e_c.avm",true);
                if (!string.IsNullOrWhiteSpace(strCpuStringFormEmbeded))
                {
                    oLocalCpuFromEmb = JasonLibrary.JsonControl.GetJsonObj<Cpu>(strCpuStringFormEmbeded);
                    if (oLocalCpuFromEmb != null && oLocalCpuFromEmb.CpuList != null)
                    {
                        oLocalCpuFromEmb.CpuList = oLocalCpuFromEmb.CpuList.Where(x => !(x == null|| string.IsNullOrWhiteSpace(x.strCpuName)||x.nCpuPoint<=0)).ToList();
                    }
                }

                // The server fetch is tried only after a reachability probe against a fixed
                // external address succeeds. When offline, oCpu becomes the embedded table alone.
                if (Tool.CheckInternetConnection("http://www.microsoft.com"))
                {
                    Cpu oServerCpu = new Cpu();
                    string strErrorMessage;
                    // The response is read into the same string that held the embedded text. That
                    // text has already been parsed, so nothing is lost by overwriting it. When Get
                    // fails, the server list is not set here.
                    if (Tool.Get(strServer + strCpuListUrl, out strCpuStringFormEmbeded, out strErrorMessage))
                    {
                        CpuServer oServer = JasonLibrary.JsonControl.GetJsonObj<CpuServer>(strCpuStringFormEmbeded);
                        // The ?. gives null when the response does not parse into a CpuServer. The
                        // null checks that follow treat that as "no server data", so the merge is
                        // skipped.
                        oServerCpu.CpuList = oServer?.Data;
                        if (oServerCpu != null && oServerCpu.CpuList != null)
                        {
                            oServerCpu.CpuList = oServerCpu.CpuList.Where(x => !(x == null|| string.IsNullOrWhiteSpace(x.strCpuName)||x.nCpuPoint<=0)).ToList();
                        }
                    }

                    if (oServerCpu != null && oServerCpu.CpuList != null && oServerCpu.CpuList.Count > 0)
                    {
                        try
                        {
                            // Union keeps every embedded entry in order and appends the server
                            // entries that CpuInfoComparer treats as new. Intersect yields the
                            // embedded entries that also appear on the server. For example,
                            // embedded {A, B} and server {B, C} give AllName {A, B, C} and
                            // OverlapsName {B}, where B is still the embedded copy.
                            List<CpuInfo> AllName = oLocalCpuFromEmb.CpuList.Union(oServerCpu.CpuList, new CpuInfoComparer()).ToList();
                            List<CpuInfo> OverlapsName = oLocalCpuFromEmb.CpuList.Intersect(oServerCpu.CpuList, new CpuInfoComparer()).ToList();
                            if (OverlapsName != null && OverlapsName.Count > 0)
                            {
                                // For each overlapping entry, the server copy replaces the
                                // embedded one only when its dateCreateTime is later, so a tie
                                // keeps the embedded data. In the example, AllName[1] becomes a
                                // clone of server B only if server B is newer. The name lookups
                                // here use exact, case-sensitive equality on strCpuName.
                                for (int i = 0; i < AllName.Count(); i++)
                                {
                                    if (OverlapsName.Exists(x => x.strCpuName.Equals(AllName[i].strCpuName)))
                                    {
                                        CpuInfo oServerCpuInfo = oServerCpu.CpuList.FirstOrDefault(x => x.strCpuName.Equals(AllName[i].strCpuName));
                                        if (oServerCpuInfo != null && oServerCpuInfo.dateCreateTime > AllName[i].dateCreateTime)
                                        {
                                            AllName[i] = oServerCpuInfo.CloneItem();
                                        }
                                    }
                                }
                            }
                            // An exception anywhere in the union, intersect or replacement steps
                            // skips this assignment, so the embedded list is kept unmerged.
                            oLocalCpuFromEmb.CpuList = AllName;
                        }
                        catch
                        {
                        }
                    }
                }
                // The finished local object becomes the shared table in a single assignment. The
                // previous table therefore stays in use until the new one is complete.
                oCpu = oLocalCpuFromEmb;
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// 取得內建的Vga規格表
        /// </summary>
        /// <returns></returns>
        public static bool RefreshVgaInfoFromEmbededResource()
        {
            // Follows the same two-stage load as the CPU table, but for oVga. The embedded list is
            // used exactly as parsed. Only the server list is filtered, dropping null, unnamed
            // (strVgaName) or non-positive-point (nVgaPoint) entries before the merge.
            bool bRet = false;
            try
            {
                string strVgaStringFormEmbeded = "";
                Parameter.Vga oLocalVgaFromEmb = new Vga();
                Tool.GetEmbeddedResourceString(ref strVgaStringFormEmbeded, "PlatformInfoLibrary.e_v.avm",true);
                if (!string.IsNullOrWhiteSpace(strVgaStringFormEmbeded))
                {
                    oLocalVgaFromEmb = JasonLibrary.JsonControl.GetJsonObj<Vga>(strVgaStringFormEmbeded);
                }

                if (Tool.CheckInternetConnection("http://www.microsoft.com"))
                {
                    Vga oServerVga = new Vga();
                    string strErrorMessage;
                    if (Tool.Get(strServer + strVgaListUrl, out strVgaStringFormEmbeded, out strErrorMessage))
                    {
                        VgaServer oServer = JasonLibrary.JsonControl.GetJsonObj<VgaServer>(strVgaStringFormEmbeded);
                        oServerVga.VgaList = oServer?.Data;
                        if (oServerVga != null && oServerVga.VgaList != null)
                        {
                            oServerVga.VgaList = oServerVga.VgaList.Where(x => !(x == null|| string.IsNullOrWhiteSpace(x.strVgaName)||x.nVgaPoint<=0)).ToList();
                        }
                    }

                    if (oServerVga != null && oServerVga.VgaList != null && oServerVga.VgaList.Count > 0)
                    {
                        try
                        {
                            // Merges as for CPUs: embedded entries come first and new server
                            // entries are appended. An overlapping strVgaName takes the server
                            // copy only when its dateCreateTime is later. A failure here keeps the
                            // embedded list.
                            List<VgaInfo> AllName = oLocalVgaFromEmb.VgaList.Union(oServerVga.VgaList, new VgaInfoComparer()).ToList();
                            List<VgaInfo> OverlapsName = oLocalVgaFromEmb.VgaList.Intersect(oServerVga.VgaList, new VgaInfoComparer()).ToList();
                            if (OverlapsName != null && OverlapsName.Count > 0)
                            {
                                for (int i = 0; i < AllName.Count(); i++)
                                {
                                    if (OverlapsName.Exists(x => x.strVgaName.Equals(AllName[i].strVgaName)))
                                    {
                                        VgaInfo oServerVgaInfo = oServerVga.VgaList.FirstOrDefault(x => x.strVgaName.Equals(AllName[i].strVgaName));
                                        if (oServerVgaInfo != null && oServerVgaInfo.dateCreateTime > AllName[i].dateCreateTime)
                                        {
                                            AllName[i] = oServerVgaInfo.CloneItem();
                                        }
                                    }
                                }
                            }
                            oLocalVgaFromEmb.VgaList = AllName;
                        }
                        catch
                        {
                        }
                    }
                }
                oVga = oLocalVgaFromEmb;
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }
        /// <summary>
        /// 取得內建Hdr的清單
        /// </summary>
        /// <returns></returns>
        public static bool RefreshHdrInfoFromEmbededResource()
        {
            // Follows the same load-and-merge flow for oHdr. Entries are keyed by strVgaName, and
            // server entries with nHdr of 0 or less are dropped before merging.
            bool bRet = false;
            try
            {
                string strHdrStringFormEmbeded = "";
                Parameter.Hdr oLocalHdrFromEmb = new Hdr();
                Tool.GetEmbeddedResourceString(ref strHdrStringFormEmbeded, "PlatformInfoLibrary.e_h.avm",true);
                if (!string.IsNullOrWhiteSpace(strHdrStringFormEmbeded))
                {
                    oLocalHdrFromEmb = JasonLibrary.JsonControl.GetJsonObj<Hdr>(strHdrStringFormEmbeded);
                }

                if (Tool.CheckInternetConnection("http://www.microsoft.com"))
                {
                    Hdr oServerHdr = new Hdr();
                    string strErrorMessage;
                    if (Tool.Get(strServer + strHdrListUrl, out strHdrStringFormEmbeded, out strErrorMessage))
                    {
                        HdrServer oServer = JasonLibrary.JsonControl.GetJsonObj<HdrServer>(strHdrStringFormEmbeded);
                        oServerHdr.HdrList = oServer?.Data;

                        if (oServerHdr != null && oServerHdr.HdrList != null)
                        {
                            oServerHdr.HdrList = oServerHdr.HdrList.Where(x => !(x == null || string.IsNullOrWhiteSpace(x.strVgaName)||x.nHdr<=0)).ToList();
                        }
                    }

                    if (oServerHdr != null && oServerHdr.HdrList != null && oServerHdr.HdrList.Count > 0)
                    {
                        try
                        {
                            // Overlapping graphics names take the server copy only when its
                            // dateCreateTime is later. Any exception leaves the embedded HDR list
                            // unmerged.
                            List<HdrInfo> AllName = oLocalHdrFromEmb.HdrList.Union(oServerHdr.HdrList, new HdrInfoComparer()).ToList();
                            List<HdrInfo> OverlapsName = oLocalHdrFromEmb.HdrList.Intersect(oServerHdr.HdrList, new HdrInfoComparer()).ToList();
                            if (OverlapsName != null && OverlapsName.Count > 0)
                            {
                                for (int i = 0; i < AllName.Count(); i++)
                                {
                                    if (OverlapsName.Exists(x => x.strVgaName.Equals(AllName[i].strVgaName)))
                                    {
                                        HdrInfo oServerHdrInfo = oServerHdr.HdrList.FirstOrDefault(x => x.strVgaName.Equals(AllName[i].strVgaName));
                                        if (oServerHdrInfo != null && oServerHdrInfo.dateCreateTime > AllName[i].dateCreateTime)
                                        {
                                            AllName[i] = oServerHdrInfo.CloneItem();
                                        }
                                    }
                                }
                            }
                            oLocalHdrFromEmb.HdrList = AllName;
                        }
                        catch
                        {
                        }
                    }
                }
                oHdr = oLocalHdrFromEmb;
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// 指定CPU物理核心數,查詢CPU清單
        /// </summary>
        /// <param name="CoreNumber"></param>
        /// <param name="nType">0=Core20Three  1=Core20Up  -1Core20Low</param>
        /// <returns></returns>
        public static List<CpuInfo> GetCpuListFromCoreNumber(int CoreNumber, int nType = 0)
        {
            // nType selects the core-count filter. 0 keeps exact matches, 1 keeps nNumberOfCores
            // >= CoreNumber, and -1 keeps nNumberOfCores < CoreNumber. Any other nType slips past
            // every skip check but fails the guard before Add, so the result is empty. With
            // CoreNumber 8: type 0 keeps 8-core entries, type 1 keeps 8, 12, 16 and so on, and
            // type -1 keeps 4 and 6. The results are clones, sorted by nCpuPoint with the highest
            // first.
            List<CpuInfo> oCpuNumberList = new List<CpuInfo>();
            try
            {
                if (oCpu!=null&&oCpu.CpuList != null && oCpu.CpuList.Count > 0)
                {
                    foreach (CpuInfo oCpuInfo in oCpu.CpuList)
                    {
                        if (nType == 0 && oCpuInfo.nNumberOfCores != CoreNumber)
                        {
                            continue;
                        }
                        else if (nType == 1 && oCpuInfo.nNumberOfCores < CoreNumber)
                        {
                            continue;
                        }
                        else if (nType == -1 && oCpuInfo.nNumberOfCores >= CoreNumber)
                        {
                            continue;
                        }
                        if (nType == -1 || nType == 0 || nType == 1)
                        {
                            oCpuNumberList.Add(oCpuInfo.CloneItem());
                        }
                    }
                    oCpuNumberList = oCpuNumberList.OrderByDescending(x => x.nCpuPoint).ToList();
                }
            }
            catch
            {
            }
            return oCpuNumberList;
        }

        /// <summary>
        /// 取得相似度點數最高的CPU清單
        /// </summary>
        /// <param name="strCpuName"></param>
        /// <returns></returns>
        public static List<CpuInfo> GetSimilaryCpuList(string strCpuName)
        {
            // Scores every table entry against the normalized user name. A full match under the
            // ref overload of CompareName discards everything collected so far and returns only
            // that entry. Otherwise, each entry is cloned with its partial score in
            // nCpuSimilarPoint and the list is sorted by score, highest first. The first full
            // match in table order wins, and later entries are not examined.
            List<CpuInfo> oCpuNumberList = new List<CpuInfo>();
            try
            {
                string cUserCpuCompare = Tool.UpdateNameToCompareName(strCpuName);

                if (oCpu!=null&&oCpu.CpuList != null && oCpu.CpuList.Count > 0)
                {
                    foreach (CpuInfo oCpuInfo in oCpu.CpuList)
                    {
                        double dSimilarPoint = 0;
                        if (CompareName(cUserCpuCompare, oCpuInfo.strCpuCompareName, ref dSimilarPoint) == true)
                        {
                            oCpuNumberList.Clear();
                            oCpuNumberList.Add(oCpuInfo.CloneItem());
                            break;
                        }
                        else
                        {
                            CpuInfo oNextCpuInfo = oCpuInfo.CloneItem();
                            oNextCpuInfo.nCpuSimilarPoint = dSimilarPoint;
                            oCpuNumberList.Add(oNextCpuInfo);
                        }
                    }
                    oCpuNumberList = oCpuNumberList.OrderByDescending(x => x.nCpuSimilarPoint).ToList();
                }
            }
            catch
            {
            }
            return oCpuNumberList;
        }

        /// <summary>
        /// 取得Hdr支援與否
        /// </summary>
        /// <param name="strVgaName">顯卡名稱</param>
        /// <returns>是或否</returns>
        public static bool GetIsExistSupportHdrDisplayCard(string strVgaName)
        {
            // Uses the looser CompareName overload, which accepts a total of 90% of A's piece
            // count. Returns true at the first HDR entry whose strVgaCompareName matches. An
            // unloaded or empty HDR table, or any exception, gives false.
            bool Ret = false;
            try
            {
                string cUserVgaCompare = Tool.UpdateNameToCompareName(strVgaName);
                if (oHdr!=null&&oHdr.HdrList != null && oHdr.HdrList.Count > 0)
                {
                    foreach (HdrInfo oHdrInfo in oHdr.HdrList)
                    {
                        if (CompareName(cUserVgaCompare, oHdrInfo.strVgaCompareName) == true)
                        {
                            Ret = true;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            return Ret;
        }

        /// <summary>
        /// 指定完整STRING,取得CPU分數,回傳他的CPU的CPU分數如果沒找到.則回-1
        /// </summary>
        /// <param name="strCpuName">CPU的名稱</param>
        /// <returns>不存在則-1</returns>
        public static int GetCpuPoint(string strCpuName)
        {
            // Takes the top entry of GetSimilaryCpuList: the full match if one exists, otherwise
            // the entry with the highest partial score, however low. So -1 comes back only when
            // that list is empty, meaning the CPU table is missing or empty or the lookup threw.
            CpuInfo oCpuInfo = GetSimilaryCpuList(strCpuName).FirstOrDefault();
            if (oCpuInfo == null)
            {
                return -1;
            }
            return oCpuInfo.nCpuPoint;
        }

        /// <summary>
        /// 指定顯示卡名稱，搜尋是否可以支援HDR
        /// </summary>
        /// <param name="strHdrName"></param>
        /// <returns></returns>
        public static bool GetHdr(string strHdrName)
        {
            return GetIsExistSupportHdrDisplayCard(strHdrName);
        }
        /// <summary>
        /// 取得相似度點數最高的CPU清單
        /// </summary>
        /// <param name="strCpuName"></param>
        /// <param name="cpuList">比較的本地端開發清單</param>
        /// <returns></returns>
        public static List<CpuInfo> GetSimilaryCpuList(string strCpuName, List<CpuInfo> cpuList)
        {
            // Uses the same scoring as the overload above, but against a list the caller supplies
            // instead of the shared oCpu table. It therefore works before any refresh and leaves
            // shared state untouched. A null or empty list gives an empty result.
            List<CpuInfo> oCpuNumberList = new List<CpuInfo>();
            try
            {
                string cUserCpuCompare = Tool.UpdateNameToCompareName(strCpuName);

                if (cpuList != null && cpuList.Count > 0)
                {
                    foreach (CpuInfo oCpuInfo in cpuList)
                    {
                        double dSimilarPoint = 0;
                        if (CompareName(cUserCpuCompare, oCpuInfo.strCpuCompareName, ref dSimilarPoint) == true)
                        {
                            oCpuNumberList.Clear();
                            oCpuNumberList.Add(oCpuInfo.CloneItem());
                            break;
                        }
                        else
                        {
                            CpuInfo oNextCpuInfo = oCpuInfo.CloneItem();
                            oNextCpuInfo.nCpuSimilarPoint = dSimilarPoint;
                            oCpuNumberList.Add(oNextCpuInfo);
                        }
                    }
                    oCpuNumberList = oCpuNumberList.OrderByDescending(x => x.nCpuSimilarPoint).ToList();
                }
            }
            catch
            {
            }
            return oCpuNumberList;
        }

        /// <summary>
        /// 模糊比對CPU名稱
        /// </summary>
        /// <param name="KeyWordList">常見關鍵字</param>
        /// <param name="HeadWordList">常見開頭字</param>
        /// <returns></returns>
        public static List<CpuInfo> GetSimilaryFuzzyCpuList(List<string> KeyWordList, List<string> HeadWordList)
        {
            // Keeps every table entry whose strCpuCompareName passes CompareFuzzyName for both
            // word lists, then clones the entries and orders them by nCpuPoint, highest first.
            // Unlike the similarity lookups, this method does no scoring and has no early exit on
            // a match.
            List<CpuInfo> oCpuInfolist = new List<CpuInfo>();
            try
            {

                if (oCpu!=null&&oCpu.CpuList != null && oCpu.CpuList.Count > 0)
                {
                    foreach (CpuInfo oCpuInfo in oCpu.CpuList)
                    {
                        if (CompareFuzzyName(KeyWordList, HeadWordList, oCpuInfo.strCpuCompareName) == true)
                        {
                            oCpuInfolist.Add(oCpuInfo.CloneItem());
                        }
                    }
                    oCpuInfolist = oCpuInfolist.OrderByDescending(x => x.nCpuPoint).ToList();
                }
            }
            catch
            {
            }
            return oCpuInfolist;
        }
        /// <summary>
        /// Scores exactly as the ref overload below but accepts a total of at least 90% of the
        /// number of pieces A splits into. Example, assuming cleaning leaves the tokens as written:
        /// A "core i7 4770" against B "intel core i7 4770k". "core" and "i7" each score 1, and
        /// "4770" inside "4770k" scores 0.8. The total of 2.8 passes the threshold of 0.9 × 3 =
        /// 2.7.
        /// </summary>
        private static bool CompareName(string _strNameA, string _strNameB)
        {
            string[] strNameA = _strNameA.Split(' ');
            string[] strNameB = _strNameB.Split(' ');
            double dGetPoint = 0;
            // Splitting is on single spaces only. Tokens that are blank, or that
            // Tool.CleanNonWordInput reduces to blank, add no points but still count in
            // strNameA.Length, so doubled spaces in A raise the bar.
            foreach (string strA in strNameA)
            {
                if (string.IsNullOrWhiteSpace(strA))
                    continue;
                string strNewA = Tool.CleanNonWordInput(strA);
                if (string.IsNullOrWhiteSpace(strNewA))
                    continue;
                foreach (string strB in strNameB)
                {
                    if (string.IsNullOrWhiteSpace(strB))
                        continue;
                    string strNewB = Tool.CleanNonWordInput(strB);
                    if (string.IsNullOrWhiteSpace(strNewB))
                        continue;

                    // Exact token equality ignores case under the invariant culture. The partial
                    // test below lowercases both sides using the current culture.
                    if (strNewB.Equals(strNewA, StringComparison.InvariantCultureIgnoreCase))
                    {
                        dGetPoint = dGetPoint + 1;
                        break;
                    }
                    else
                    {
                        if (strNewB.ToLower().Contains(strNewA.ToLower()))
                        {
                            if (strNewB.Length != 0)
                            {
                                // A partial hit scores the share of B's token that A's token
                                // covers. For A "4770" inside B "4770k", that is 4 × 10 / 5 = 8,
                                // divided by 10 = 0.8. There is no break after a partial hit, so
                                // one A token can collect credit from several B tokens.
                                double cmpPoint = (strNewA.Length * 10.0 / strNewB.Length);
                                dGetPoint = dGetPoint + cmpPoint / 10.0;
                            }
                        }
                    }
                }
            }

            if (dGetPoint == strNameA.Length || dGetPoint >= strNameA.Length * 0.9)
            {
                return true;
            }
            else
            {

                return false;
            }
            //A的動態數組中是不是有B的資料，沒有則回傳False
        }
        /// <summary>
        /// Scores how well name A matches name B, token by token. A token of A that equals a token
        /// of B, ignoring case, adds 1 and stops scanning B. A token of A contained in a longer
        /// token of B adds len(A)/len(B) for every such B token. The result is true only when the
        /// total reaches the number of pieces A splits into. On false the total goes out through
        /// dCompareNumber; on true, dCompareNumber is left as the caller set it.
        /// </summary>
        private static bool CompareName(string _strNameA, string _strNameB,ref double dCompareNumber)
        {
            string[] strNameA = _strNameA.Split(' ');
            string[] strNameB = _strNameB.Split(' ');
            double dGetPoint = 0;
            foreach (string strA in strNameA)
            {
                if (string.IsNullOrWhiteSpace(strA))
                    continue;
                string strNewA = Tool.CleanNonWordInput(strA);
                if (string.IsNullOrWhiteSpace(strNewA))
                    continue;
                foreach (string strB in strNameB)
                {
                    if (string.IsNullOrWhiteSpace(strB))
                        continue;
                    string strNewB = Tool.CleanNonWordInput(strB);
                    if (string.IsNullOrWhiteSpace(strNewB))
                        continue;

                    if (strNewB.Equals(strNewA, StringComparison.InvariantCultureIgnoreCase))
                    {
                        dGetPoint = dGetPoint + 1;
                        break;
                    }
                    else
                    {
                        if (strNewB.ToLower().Contains(strNewA.ToLower()))
                        {
                            if (strNewB.Length != 0)
                            {
                                double cmpPoint = (strNewA.Length * 10.0 / strNewB.Length);
                                dGetPoint = dGetPoint + cmpPoint / 10.0;
                            }
                        }
                    }
                }
            }

            // With the example above, 2.8 is below 3. This overload therefore reports false and
            // hands back 2.8 as the similarity, while the 90% overload would accept the same pair.
            if (dGetPoint < strNameA.Length)
            {
                dCompareNumber = dGetPoint;
                return false;
            }
            else
            {
                return true;
            }
            //A的動態數組中是不是有B的資料，沒有則回傳False
        }
        /// <summary>
        /// 從A字串陣列中匹配亂序字，不在比對索引相同的(減輕處理負擔)
        /// </summary>
        /// <param name="KeyWordList">關鍵字清單</param>
        /// <param name="HeadWordList">開頭字清單</param>
        /// <param name="strCompareTarget">比對的目標字串</param>
        /// <returns></returns>
        private static bool CompareFuzzyName(List<string> KeyWordList, List<string> HeadWordList, string strCompareTarget)
        {
            // Walks the target's space-separated, cleaned tokens once. It counts tokens that
            // contain any non-blank keyword and tokens that start with any non-blank head word,
            // and both tests are case-sensitive. Each counter stops growing once it equals the
            // size of its list. The result is true when every supplied list's count is met. It is
            // false when both lists are null or empty.
            string[] strNameB = strCompareTarget.Split(' ');
            bool bHaveKeyWord = false;
            bool bHaveHeadWord = false;
            int nKeyCheckCount = 0;
            int nHeadCheckCount = 0;
            if (KeyWordList!=null&&KeyWordList.Count>0)
            {
                bHaveKeyWord = true;
            }
            if (HeadWordList != null && HeadWordList.Count > 0)
            {
                bHaveHeadWord = true;
            }

            foreach (string strB in strNameB)
            {
                if (string.IsNullOrWhiteSpace(strB))
                    continue;

                string strCB = Tool.CleanNonWordInput(strB);
                if (string.IsNullOrWhiteSpace(strCB))
                    continue;

                // Example, assuming cleaning leaves the tokens as written: keywords {"ryzen"} and
                // head words {"5"} against "amd ryzen 5 3600". "ryzen" contains "ryzen", so the
                // key count becomes 1. "5" starts with "5", so the head count becomes 1. "3600"
                // adds nothing. Both counts reach their list sizes, so the entry matches.
                // IndexOf(x) == 0 acts as a starts-with test under the current culture.
                if (bHaveKeyWord&&bHaveHeadWord)
                {
                    if (KeyWordList!=null&&nKeyCheckCount < KeyWordList.Count())
                    {
                        nKeyCheckCount = KeyWordList.Any(x=> !string.IsNullOrWhiteSpace(x)&&strCB.Contains(x)) == true?nKeyCheckCount+ 1: nKeyCheckCount;
                    }
                    if (HeadWordList != null && nHeadCheckCount < HeadWordList.Count())
                    {

                        nHeadCheckCount = HeadWordList.Any(x => !string.IsNullOrWhiteSpace(x) && strCB.IndexOf(x)==0) == true ? nHeadCheckCount + 1 : nHeadCheckCount;
                    }
                }

                else if (bHaveKeyWord)
                {
                    if (KeyWordList != null && nKeyCheckCount < KeyWordList.Count())
                    {
                        nKeyCheckCount = KeyWordList.Any(x => !string.IsNullOrWhiteSpace(x) && strCB.Contains(x)) == true ? nKeyCheckCount + 1 : nKeyCheckCount;
                    }
                }

                else if (bHaveHeadWord)
                {

                    if (HeadWordList != null && nHeadCheckCount < HeadWordList.Count())
                    {
                        nHeadCheckCount = HeadWordList.Any(x => !string.IsNullOrWhiteSpace(x) && strCB.IndexOf(x) == 0) == true ? nHeadCheckCount + 1 : nHeadCheckCount;
                    }
                }
            }

            // Only the lists that were supplied are checked. A null or empty list is ignored
            // rather than failing the match, unless both are missing.
            if (bHaveKeyWord && bHaveHeadWord)
            {
                if (nKeyCheckCount >= KeyWordList.Count() && nHeadCheckCount >= HeadWordList.Count())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (bHaveKeyWord)
            {
                if (nKeyCheckCount >= KeyWordList.Count())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (bHaveHeadWord)
            {
                if (nHeadCheckCount >= HeadWordList.Count())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }
        /// <summary>
        /// 內存讀寫測試
        /// </summary>
        /// <param name="nResolution">解析度 1080p=1920*1080=2073600 2k=2560*1440 4K=3840*2160</param>
        /// <param name="nFps">幀速 24/25/30/60</param>
        /// <param name="nColorSize">幾爲元ARGB顏色BIT 32 or 24</param>
        /// <param name="nCopyTimes">拷貝次數 LV/LQ 1  LH/LHQ 1.5 SQ 2 HQ 3</param>
        /// <returns></returns>
        public static int MemoryCopyTest(int nResolution, int nFps, int nColorSize, int nCopyTimes)
        {
            // Passes the frame size as nResolution × nColorSize and the repeat count as nFps ×
            // nCopyTimes to AbilityTool.MemorySpeedTest. For 1080p at 32 bits, 60 fps and 3
            // copies, that is 2073600 × 32 = 66355200 and 60 × 3 = 180. The result is floored at
            // 0, so a negative or failed test returns 0.
            int nRetSpeed = 0;
            try
            {
                int nTestSpeed = AbilityTool.MemorySpeedTest((UInt64)(nResolution * nColorSize), (UInt64)(nFps * nCopyTimes));
                if (nTestSpeed > nRetSpeed)
                {
                    nRetSpeed = nTestSpeed;
                }
            }
            catch (Exception)
            {
            }
            return nRetSpeed;
        }
        /// <summary>
        /// 取得PC類型
        /// </summary>
        /// <returns></returns>
        private static PcType eCurrentPcType = PcType.Unknown;
        /// <summary>
        /// Detects notebook versus desktop on the first successful call and caches the answer in
        /// eCurrentPcType. If detection throws, the field stays Unknown, Unknown is returned, and
        /// the next call tries again.
        /// </summary>
        public static PcType GetPcType()
        {

            try
            {
                if (eCurrentPcType == PcType.Unknown)
                {
                    eCurrentPcType = AbilityTool.IsNoteBook() ? PcType.NoteBook : PcType.DeskTop;
                }
                return eCurrentPcType;
            }
            catch
            {

            }
            return PcType.Unknown;
        }
        /// <summary>
        /// 取得CPU名稱
        /// </summary>
        /// <returns></returns>
        private static string strCurrentCpuName = "";
        private static string strCurrentHdrName = "";
        /// <summary>
        /// Caches the first non-blank CPU name from AbilityTool. A blank result is not cached, so
        /// each later call retries until a name is found.
        /// </summary>
        public static string GetCpuName()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strCurrentCpuName))
                {
                    strCurrentCpuName = AbilityTool.GetCpuName();
                }
                return strCurrentCpuName;
            }
            catch
            {

            }
            return "";
        }
        /// <summary>
        /// 是否為INTEL CPU較舊世代
        /// </summary>
        /// <param name="strCpuName"></param>
        /// <returns></returns>
        public static bool IsIntelCpuLower(string strCpuName, int nCpuGenerate, int nVersion)
        {
            // Runs two independent tests on the normalized, lowercased name. First it looks for
            // "i" followed by each number from nCpuGenerate − 1 down to 0; with nCpuGenerate 5 it
            // checks "i4", "i3", "i2", "i1" and "i0" as substrings. If none hits, it takes the
            // first run of digits in each space-separated token. It reports true for the first
            // value above 100 and below nVersion; with nVersion 8000, the token "4790k" yields
            // 4790 and passes.
            bool bRet = false;
            try
            {
                string strCompare = Tool.UpdateNameToCompareName(strCpuName);
                if (!string.IsNullOrWhiteSpace(strCompare))
                {
                    // The decrement sits inside the Contains call, so each pass tests i − 1, and
                    // the loop ends after testing "i0". An nCpuGenerate of 0 or less skips this
                    // test.
                    for (int i = nCpuGenerate; i > 0;)
                    {
                        if (strCompare.ToLower().Contains("i" + (--i)))
                        {
                            bRet = true;
                            break;
                        }
                    }

                    if (!bRet)
                    {
                        foreach (string strToken in strCompare.Split(' '))
                        {
                            // A token with no digits gives an empty match, which TryParse rejects,
                            // so the token is skipped. A digit run too long for int also fails
                            // TryParse.
                            string strDigits = Regex.Match(strToken, @"\d+").Value;
                            int nValue = 0;
                            if (int.TryParse(strDigits, out nValue))
                            {
                                if (nValue > 100 && nValue < nVersion)
                                {
                                    bRet = true;
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch
            {
            }
            return bRet;
        }
        /// <summary>
        /// 取得VGA名稱清單(如不存在DISPLAY名稱，會取得VGA名稱)
        /// </summary>
        public static List<string> GetDisplayCardNameList()
        {
            // Reads the card list cached by RefreshCurrentVgaList, so the result is empty until
            // that has run. Blank names are dropped, and duplicates are removed by exact,
            // case-sensitive comparison, keeping first-seen order.
            List<string> strVgaNameList = new List<string>();
            try
            {
                if (CurrentVgaList != null)
                {
                    CurrentVgaList.ForEach(x =>
                    {
                        if (!string.IsNullOrWhiteSpace(x.strDisplayCardName) && !strVgaNameList.Contains(x.strDisplayCardName))
                        {
                            strVgaNameList.Add(x.strDisplayCardName);
                        }
                    });
                }
            }
            catch
            {
            }
            return strVgaNameList;
        }
        /// <summary>
        /// 取得現在電腦的OS資訊
        /// </summary>
        private static OsInfo oCurrentOsInfo = new OsInfo();

        public static void RefreshOsInfo()
        {
            try
            {
                // The OS getters below all read this cached object. Before the first refresh they
                // return the fields of a freshly constructed OsInfo. A failed refresh keeps the
                // previous object.
                oCurrentOsInfo = AbilityTool.GetOsInfo();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 取得作業系統的類型
        /// </summary>
        /// <returns></returns>
        public static int GetOsType()
        {
            // Returns the numeric value of the cached eTag, so callers depend on the enum's
            // underlying numbering. GetOsTypeName returns the member name of the same value.
            return (int)oCurrentOsInfo.eTag;
        }

        /// <summary>
        /// 取得系統類型名稱
        /// </summary>
        /// <returns></returns>
        public static string GetOsTypeName()
        {
            return oCurrentOsInfo.eTag.ToString();
        }

        /// <summary>
        /// 是否為64位元
        /// </summary>
        /// <returns></returns>
        public static bool GetOsIsX64()
        {
            return oCurrentOsInfo.bIsX64;
        }

        /// <summary>
        /// 取得完整的系統名稱
        /// </summary>
        /// <returns></returns>
        public static string GetOsProductName()
        {
            return oCurrentOsInfo.strOsProductName;
        }

        /// <summary>
        /// 取得OS的友善名稱
        /// </summary>
        /// <returns></returns>
        public static string GetOSFriendlyName()
        {
            // Unlike the cached getters, this queries WMI on every call and returns the Caption of
            // the first Win32_OperatingSystem instance, or empty if none is returned. There is no
            // try block, so a WMI failure reaches the caller.
            string name = string.Empty;

            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
            using ManagementObjectCollection oCollection = searcher.Get();

            foreach (var os in oCollection)
            {
                name = os["Caption"].ToString();
                break;
            }
            return name;
        }

        /// <summary>
        /// 取得作業系統的釋出資訊
        /// </summary>
        /// <returns></returns>
        public static string GetOsReleaseId()
        {
            return oCurrentOsInfo.strReleaseId;
        }

        /// <summary>
        /// Cache of the detected graphics cards. RefreshCurrentVgaList fills it and
        /// GetDisplayCardNameList reads it. VgaInfoList holds the table entries matched to these
        /// cards.
        /// </summary>
        private static List<DisplayCardPoint.DisplayCardInfo> CurrentVgaList = new List<DisplayCardPoint.DisplayCardInfo>();

        /// <summary>
        /// 更新顯示卡清單
        /// </summary>
        public static void RefreshCurrentVgaList()
        {
            try
            {
                // Detection runs only while the cached list is empty. Once the list is populated,
                // later calls leave both it and VgaInfoList unchanged.
                if (CurrentVgaList == null)
                {
                    CurrentVgaList = new List<DisplayCardPoint.DisplayCardInfo>();
                }
                if (CurrentVgaList.Count <= 0)
                {
                    // Works in two passes: AbilityTool supplies the raw card list, then
                    // DisplayCardPoint builds the detailed one. If StartGetDisplayCardInfo returns
                    // false, the raw list stays cached and VgaInfoList is not updated. Scoring
                    // against oVga happens here, so RefreshVgaInfoFromEmbededResource must run
                    // first for VgaInfoList to hold matches.
                    CurrentVgaList = AbilityTool.GetDisplayCardNameList();
                    DisplayCardPoint oDisplayCardPoint = new DisplayCardPoint(CurrentVgaList);
                    if (oDisplayCardPoint.StartGetDisplayCardInfo())
                    {
                        CurrentVgaList = oDisplayCardPoint.oResultList;
                        List<VgaInfo> VgaPoint = GetDisplayCardPoint(CurrentVgaList);
                        if (VgaPoint != null)
                        {
                            VgaInfoList = VgaPoint;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 顯示卡清單
        /// </summary>
        public static List<VgaInfo> VgaInfoList = new List<VgaInfo>();
        /// <summary>
        /// Produces one VgaInfo per card that has a non-blank name, provided the VGA table is
        /// loaded and non-empty. Each result is the first full CompareName match in table order, or
        /// else the entry with the highest nVgaSimilarPoint. Cards with blank names add nothing, so
        /// positions in the result can differ from those in the input list. An exception stops the
        /// scan and returns the entries found so far.
        /// </summary>
        private static List<VgaInfo> GetDisplayCardPoint(List<DisplayCardPoint.DisplayCardInfo> _oUserDisplayCardList)
        {
            List<VgaInfo> oVgaNumberList = new List<VgaInfo>();
            try
            {
                foreach (DisplayCardPoint.DisplayCardInfo oUserDisplayCardInfo in _oUserDisplayCardList)
                {
                    List<VgaInfo> oGetVgaList = new List<VgaInfo>();
                    if (!string.IsNullOrWhiteSpace(oUserDisplayCardInfo.strDisplayCardName))
                    {
                        string cUserVgaCompare = Tool.UpdateNameToCompareName(oUserDisplayCardInfo.strDisplayCardName);
                        if (oVga!=null&&oVga.VgaList != null && oVga.VgaList.Count > 0)
                        {
                            foreach (VgaInfo oVgaInfo in oVga.VgaList)
                            {
                                double dSimilarPoint = 0;
                                if (CompareName(cUserVgaCompare, oVgaInfo.strVgaCompareName, ref dSimilarPoint) == true)
                                {
                                    oGetVgaList.Clear();
                                    oGetVgaList.Add(oVgaInfo.CloneItem());
                                    break;
                                }
                                else
                                {
                                    VgaInfo oNextVgaInfo = oVgaInfo.CloneItem();
                                    oNextVgaInfo.nVgaSimilarPoint = dSimilarPoint;
                                    oGetVgaList.Add(oNextVgaInfo);
                                }
                            }
                            // A non-empty table always yields at least one candidate for the card,
                            // so the FirstOrDefault result added here is a real entry.
                            VgaInfo oVgaRet = oGetVgaList.OrderByDescending(x => x.nVgaSimilarPoint).FirstOrDefault();
                            oVgaNumberList.Add(oVgaRet);
                        }
                    }
                }
            }
            catch
            {
            }
            return oVgaNumberList;
        }

        /// <summary>
        /// 取得現在的記憶體大小(GB)
        /// </summary>
        /// <returns></returns>
        private static double dCurrentMemorySize = 0;
        public static double GetMemoryGbSize()
        {
            try
            {
                // Re-reads the memory size on every call. On failure it returns the last
                // successful value, which starts at 0.
                dCurrentMemorySize = AbilityTool.GetMemoryGbSize();
            }
            catch
            {
            }
            return dCurrentMemorySize;
        }

        /// <summary>
        /// 取得硬體編碼支援狀態
        /// </summary>
        public static HwEncodeSupport GetSupportEncoder()
        {
            try
            {
                // Queries AbilityTool on every call and caches the result. A failure returns the
                // previous result, or the default HwEncodeSupport if no query has succeeded yet.
                oCurrentHwEncodeSupport = AbilityTool.IsSupportHwEncode();
            }
            catch
            {
            }
            return oCurrentHwEncodeSupport;
        }

        /// <summary>
        /// 取得現有的顯示卡編解碼支援狀態
        /// </summary>
        private static HwEncodeSupport oCurrentHwEncodeSupport = new HwEncodeSupport();

        /// <summary>
        /// 取得USB的Controller資訊
        /// </summary>
        /// <returns></returns>
        private static UsbInfoLibrary oUsbLibrary = null;
        /// <summary>
        /// Filled by RefreshUsbHostControllerList and returned as-is by GetUsbControllerInfo. Each
        /// refresh builds a new list, so a caller holding an earlier returned list keeps the old
        /// contents.
        /// </summary>
        private static List<USB_INFO> CurrentUsbControllerInfolist = new List<USB_INFO>();
        public static List<USB_INFO> GetUsbControllerInfo()
        {
       
            return CurrentUsbControllerInfolist;
        }

        /// <summary>
        /// 取得USB控制器的廠商
        /// </summary>
        /// <param name="strUsbId"></param>
        /// <returns></returns>
        public static HOST_CTRL_MFG GetUsbManufacturer(string strUsbId)
        {
            // Vendor tests run in order and the first match wins; the ID is lower-cased, so
            // matching ignores case. Unmatched IDs give Unknown, and a null ID throws
            // NullReferenceException.
            HOST_CTRL_MFG mfg = HOST_CTRL_MFG.Unknown;
            string strNewUsbId = strUsbId.ToLower();
            if (strNewUsbId.Contains("ven_8086"))
            {
                mfg = HOST_CTRL_MFG.Intel;
            }
            else if (strNewUsbId.Contains("ven_1b21"))
            {
                mfg = HOST_CTRL_MFG.ASMedia;
            }
            else if (strNewUsbId.Contains("ven_1022"))
            {
                mfg = HOST_CTRL_MFG.AMD;
            }
            else if (strNewUsbId.Contains("ven_1106"))
            {
                mfg = HOST_CTRL_MFG.VIA;
            }
            else if (strNewUsbId.Contains("ven_1912") || strNewUsbId.Contains("ven_1033"))
            {
                mfg = HOST_CTRL_MFG.Renesas;
            }
            else if (strNewUsbId.Contains("ven_1b73"))
            {
                mfg = HOST_CTRL_MFG.Fresco;
            }

            return mfg;
        }

        /// <summary>
        /// 重新整理現在的Usb控制器
        /// </summary>
        /// <returns></returns>
        public static bool RefreshUsbHostControllerList()
        {
            bool bRet = false;

            try
            {
                // A new list is created before probing, so if enumeration fails part way the cache
                // holds only the controllers read so far. The UsbInfoLibrary instance is created
                // once and reused, and Refresh runs on every call in both branches.
                CurrentUsbControllerInfolist = new List<USB_INFO>();
                if (oUsbLibrary==null)
                {
                    oUsbLibrary = new UsbInfoLibrary();
                    oUsbLibrary.Refresh();
                }
                else
                {
                    oUsbLibrary.Refresh();
                }
                foreach (UsbController controller in oUsbLibrary.GetCurrentUsbController())
                {
                    USB_INFO oUsbInfo = new USB_INFO();
                    oUsbInfo.strDriverVersion = controller.DriverVersion;
                    oUsbInfo.strDevicePnpid = oUsbLibrary.GetID(controller);
                    oUsbInfo.strCurrentVersionDate = controller.DriverDate;
                    // The caption falls back from Name to DeviceDescription, then to the literal
                    // "Unknown" when both are blank.
                    oUsbInfo.strCaption = string.IsNullOrWhiteSpace(controller.Name) ? (string.IsNullOrWhiteSpace(controller.DeviceDescription) ? "Unknown" : controller.DeviceDescription) : controller.Name;
                    // The vendor comes from the PnP ID string returned by GetID. An exception from
                    // this step ends the whole enumeration through the catch below.
                    oUsbInfo.eManufacturer = GetUsbManufacturer(oUsbInfo.strDevicePnpid);
                    oUsbInfo.bSupportUsb30 = oUsbLibrary.IsControllerSupportUsb30Upper(controller);
                    CurrentUsbControllerInfolist.Add(oUsbInfo);
                }
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        /// <summary>
        /// 取得現在電腦的主版資訊
        /// </summary>
        private static MOTHERBOARD_INFO MotherBoardInfo = new MOTHERBOARD_INFO();
        public static bool RefreshMotherBoardInfo()
        {
            bool bRet = false;
            try
            {
                // The cached board info is reset before probing. A failure in PciLibrary therefore
                // leaves default fields rather than the previous values. GetMotherBoardProductName
                // reads this cache.
                MotherBoardInfo = new MOTHERBOARD_INFO();
                PciLibrary oPciLibrary = new PciLibrary();
                PciLibrary.BaseBoardInfo BorardInfo = oPciLibrary.GetBaseBoard();
                MotherBoardInfo.strManufacturer = BorardInfo.strManufacturer;
                MotherBoardInfo.strProductName = BorardInfo.strProductName;
                MotherBoardInfo.strVersion = BorardInfo.strVersion;
                MotherBoardInfo.strBIOSVersion = oPciLibrary.GetBiosVersion();
                oPciLibrary.GetAllPciInfo();
            }
            catch (Exception)
            {
            }
            return bRet;
        }

        /// <summary>
        /// 取得現在電腦的主版名稱
        /// </summary>
        /// <returns></returns>
        public static string GetMotherBoardProductName()
        {
            try
            {
                return MotherBoardInfo.strProductName;
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// 檢查是否支援Amd Pcie 4K60Hdr
        /// </summary>
        /// <returns></returns>
        public static SupportState CheckAmdPcieIsSupport4k60Hdr()
        {
            return SupportState.Support;
        }

        /// <summary>
        /// 取得PCI的插槽數量
        /// </summary>
        /// <returns></returns>
        public static int GetPciSlotCount()
        {
            // Counts Win32_SystemSlot entries whose SlotDesignation contains "pci" but not
            // "pciex", ignoring case and whether the slot is in use: "PCI1" counts, "PCIEX16_1"
            // does not. Any exception inside the loop ends the scan and returns the count so far.
            // For example, a missing CurrentUsage value fails the ushort cast.
            int nPciSlotCount = 0;

            try
            {
                using ManagementObjectSearcher objcSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SystemSlot");
                try
                {
                    using ManagementObjectCollection oCollection = objcSearcher.Get();
                    foreach (ManagementObject oSlot in oCollection)
                    {

                        if (oSlot.GetPropertyValue("SlotDesignation") != null)
                        {
                            string strSlotDesignation = oSlot.GetPropertyValue("SlotDesignation") as string;
                            ushort usCurrentUsage = (ushort)oSlot.GetPropertyValue("CurrentUsage");
                            if (strSlotDesignation.ToLower().Contains("pci") && !strSlotDesignation.ToLower().Contains("pciex"))
                            {
                                nPciSlotCount = nPciSlotCount + 1;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return nPciSlotCount;
        }

        /// <summary>
        /// 取得使用中的PCIe x4~x16插槽數量
        /// </summary>
        /// <returns></returns>
        public static int GetPcie4To16SlotCount()
        {
            // Counts slots whose lowercased designation contains "pciex16", "pciex4" or "pciex8"
            // and whose CurrentUsage is 3. An in-use "PCIEX16_1" counts. "PCIEX1_1" never matches.
            // An x16 slot reporting usage 2 is skipped. Errors end the scan and return the count
            // so far.
            int nPciSlotCount = 0;
            try
            {
                using ManagementObjectSearcher objcSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SystemSlot");
                try
                {
                    using ManagementObjectCollection oCollection = objcSearcher.Get();
                    foreach (ManagementObject oSlot in oCollection)
                    {

                        if (oSlot.GetPropertyValue("SlotDesignation") != null)
                        {
                            string strSlotDesignation = oSlot.GetPropertyValue("SlotDesignation") as string;
                            ushort usCurrentUsage = (ushort)oSlot.GetPropertyValue("CurrentUsage");
                            if (strSlotDesignation.ToLower().Contains("pciex16") || strSlotDesignation.ToLower().Contains("pciex4") || strSlotDesignation.ToLower().Contains("pciex8"))
                            {
                                if (usCurrentUsage == 3)//Default:0 (Unknown),1 (Other),2 (Available),3 (In Use)
                                {
                                    nPciSlotCount = nPciSlotCount + 1;
                                }
                              
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return nPciSlotCount;
        }

        /// <summary>
        /// 驗證目前的PCIE的TLP Payload Size是否皆不為0
        /// </summary>
        /// <returns></returns>
        public static bool IsPciePayloadSizePass()
        {
            // Starts as passing, and only the AMD branch can turn it false. On other CPUs the
            // check is skipped entirely. bIsAmd receives a fresh name from AbilityTool rather than
            // the cached GetCpuName value.
            bool bRes = true;

            try
            {
                //AMD的平台PcieTLP的PayloadSize有BUG，但可以透過Register得到一樣的資訊，建構PcieTree，取得父節點是否為PcieRoot(第一層)，其TLP是否設定為0。
                if (!bIsAmd(AbilityTool.GetCpuName()))
                {
                    return true;
                }
                else
                {
                    // Gathers device info for every PnP entity with a PCI hardware ID. The nodes
                    // returned for each PnP ID are flattened into one list for the tree builder.
                    List<string> DevicePath = GetDevicePath();

                    List<PciLibrary.DeviceNodeInfo> Node_List = new List<PciLibrary.DeviceNodeInfo>();

                    PciLibrary pciLibrary = new PciLibrary();

                    foreach (string each_one in DevicePath)
                    {
                        List<PciLibrary.DeviceNodeInfo> oDeviceNodeList = pciLibrary.GetPciInfoByPnpId(each_one);

                        foreach (PciLibrary.DeviceNodeInfo one in oDeviceNodeList)
                        {
                            Node_List.Add(one);
                        }

                    }

                    // 建構Pcie樹

                    List<TreeNode> Node_List_Tree = BuildPcieTree(Node_List);

                    foreach (TreeNode each_one in Node_List_Tree)
                    {
                        if (!string.IsNullOrEmpty(each_one.info.PciDevice_CurrentPayloadSize))
                        {
                            // A node fails only when both its current and max payload size parse
                            // to 0 and it sits at least two father links below the synthetic root.
                            // Max size is parsed only when current size is 0. A value that
                            // int.Parse rejects throws, which ends the loop and returns whatever
                            // bRes held at that point.
                            if (int.Parse(each_one.info.PciDevice_CurrentPayloadSize) == 0 && int.Parse(each_one.info.PciDevice_MaxPayloadSize) == 0)
                            {
                                // 取得Node的層級
                                int node_level_count = 0;
                                TreeNode get_level_node = each_one;
                                // Depth is counted by following father links up to the synthetic
                                // root. A node with an ACPI parent has depth 1, and its children
                                // have depth 2. A node whose parent was not found in the list has
                                // depth 0 and cannot fail.
                                while (get_level_node.father != null)
                                {
                                    node_level_count++;
                                    get_level_node = get_level_node.father;
                                }
                                // 在層級中   Root-->BridgeDevice->Device
                                if (node_level_count >= 2)
                                {
                                    bRes = false;
                                }
                            }
                        }
                        else
                        {
                            //無
                        }
                    }//foreach
                }
            }
            catch
            {
            }

            return bRes;
        }

        /// <summary>
        /// 取得PNPDeviceID字串
        /// </summary>
        /// <returns></returns>
        private static List<string> GetDevicePath()
        {
            // Returns the DeviceID of every Win32_PnPEntity whose HardwareID array has any entry
            // containing "PCI" in any case. Entities without hardware IDs are skipped. An error
            // part way returns the IDs collected so far.
            List<string> PnpID = new List<string>();

            try
            {
                using ManagementObjectSearcher objcSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");//ManagementObjectSearcher来检索 WMI object
                try
                {

                    using ManagementObjectCollection oCollection = objcSearcher.Get();
                    foreach (ManagementObject oEntity in oCollection)
                    {

                        if (oEntity.GetPropertyValue("HardwareID") != null)
                        {
                            string[] strHardwareIds = oEntity.GetPropertyValue("HardwareID") as string[];
                            if (strHardwareIds != null && strHardwareIds.Count() > 0)
                            {
                                if (strHardwareIds.ToList().Exists(x => x.ToUpper().Contains("PCI")))
                                {
                                    string strDeviceId = oEntity.GetPropertyValue("DeviceID") as string;
                                    PnpID.Add(strDeviceId);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return PnpID;
        }
        /// <summary>
        /// 建構PCiE樹
        /// </summary>
        /// <param name="deviceNodeInfos"></param>
        /// <returns></returns>

        private static List<TreeNode> BuildPcieTree(List<PciLibrary.DeviceNodeInfo> deviceNodeInfos)
        {
            // Links the nodes by their Parent string. A node whose Parent contains "ACPI"
            // (case-sensitive) hangs off a synthetic root that is not in the returned list. Any
            // other node gets as father the first node whose InstanceId appears inside its Parent.
            // The result is flat and in input order, with father and childrens links set. A null
            // Parent or InstanceId throws to the caller.
            List<TreeNode> nodes = new List<TreeNode>();
            // 创建树的根节点
            TreeNode root_node = new TreeNode()
            {
                father = null
            };

            // 为每个设备节点创建一个树节点
            foreach (var deviceNodeInfo in deviceNodeInfos)
            {
                TreeNode node = new TreeNode()
                {
                    info = deviceNodeInfo
                };
                nodes.Add(node);
            }

            // 遍历树节点集合，根据父节点的属性值将树节点添加到相应的父节点下
            foreach (var node in nodes)
            {
                if (node.info.Parent.Contains("ACPI"))
                {
                    node.father = root_node;
                    root_node.childrens.Add(node);
                }
                else
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Matching is by substring, ignoring case, so the first node in list order
                        // whose InstanceId occurs anywhere in Parent is taken. Nodes with no match
                        // get no father. The scan is quadratic in the node count.
                        if (node.info.Parent.ToLower().Contains(nodes[i].info.InstanceId.ToLower()))
                        {
                            nodes[i].childrens.Add(node);
                            node.father = nodes[i];
                            break;
                        }
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// 是不是NVIDIA
        /// </summary>          
        /// <param name="strVgaName"></param>
        /// <returns></returns>
        public static bool bIsNvidia(string strVgaName)
        {
            // Runs a case-insensitive substring test against fixed brand and series words. A null
            // name throws inside the try and gives false.
            try
            {
                if (strVgaName.ToLower().Contains("geforce") || strVgaName.ToLower().Contains("gtx") || strVgaName.ToLower().Contains("quadro") || strVgaName.ToLower().Contains("rtx") || strVgaName.ToLower().Contains("nvidia"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// 是不是NVIDIA並且支援硬件編碼
        /// </summary>          
        /// <param name="strVgaName"></param>
        /// <returns></returns>
        public static bool bIsNvidiaIsSupportHardwareEnecode(string strVgaName)
        {
            // Only names that pass the same brand test reach the native isNvEncSupport call, which
            // receives an empty name. Every other name returns false without calling into the
            // native library.
            bool bHardwareEnecodeIsSupport = false;
            bool bVgaIsSupportHardwareEnecode = true;

            try
            {
                if (strVgaName.ToLower().Contains("geforce") || strVgaName.ToLower().Contains("gtx") || strVgaName.ToLower().Contains("quadro") || strVgaName.ToLower().Contains("rtx") || strVgaName.ToLower().Contains("nvidia"))
                {
                    try
                    {
                        if (isNvEncSupport("") == true)
                        {
                            bVgaIsSupportHardwareEnecode = true;
                        }
                        else
                        {
                            bVgaIsSupportHardwareEnecode = false;
                        }
                    }
                    catch
                    {
                    }
                    bHardwareEnecodeIsSupport = bVgaIsSupportHardwareEnecode;
                }

            }
            catch
            {
            }
            return bHardwareEnecodeIsSupport;
        }

        /// <summary>
        /// Native check in LibNvEncCheck.dll, called with the cdecl convention. The string is
        /// passed as an ANSI C string, and the one-byte return value is marshaled to bool. If the
        /// DLL cannot be found, the call throws at run time.
        /// </summary>
        [DllImport("LibNvEncCheck.dll", EntryPoint = "isNvEncSupport", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool isNvEncSupport([MarshalAs(UnmanagedType.LPStr)] String name);


        /// <summary>
        /// 是不是AMD
        /// </summary>          
        /// <param name="strCpuName"></param>
        /// <returns></returns>
        public static bool bIsAmd(string strCpuName)
        {
            // Runs a case-insensitive substring test against AMD CPU and graphics brand words, so
            // it also returns true for graphics card names containing "radeon". A null name gives
            // false through the catch.
            try
            {
                if (strCpuName.ToLower().Contains("amd") || strCpuName.ToLower().Contains("radeon") || strCpuName.ToLower().Contains("athlon") || strCpuName.ToLower().Contains("phenom") ||
                    strCpuName.ToLower().Contains("opteron") || strCpuName.ToLower().Contains("turion") || strCpuName.ToLower().Contains("zacate") ||
                    strCpuName.ToLower().Contains("ryzen") || strCpuName.ToLower().Contains("sempron") || strCpuName.ToLower().Contains("duron"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// 取得Thunderbolt控制器資訊
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<Controller> GetThunderboltInfoList()
        {
            // Returns an empty collection when the Thunderbolt singleton throws, so callers only
            // need a count check.
            ObservableCollection<Controller> ThunderboltInfolist = new ObservableCollection<Controller>();
            try
            {
                ThunderboltInfolist = ThunderboltLibrary.Instance.GetControllerDetails();
            }
            catch
            {

            }
            return ThunderboltInfolist;
        }
        /// <summary>
        /// Builds a list of controller IDs according to the mode. The first three modes keep
        /// Generation 3 controllers from the Thunderbolt library that also have ports above 0, are
        /// powered on, or both, and they skip blank ControllerIds. PnpIdList instead scans all PCI
        /// nodes for InstanceIds containing any IntelThunderbolt3SupportList entry, a
        /// case-sensitive substring test. Any other mode returns an empty list.
        /// </summary>
        public static List<string> GetThunderboltConditionsMatchList(ThunderboltCheckMode eThunderboltCheckMode)
        {
            List<string> strControllerList = new List<string>();
            switch (eThunderboltCheckMode)
            {
                case ThunderboltCheckMode.PortNumber:
                    try
                    {
                        ObservableCollection<Controller> ThunderboltInfolist = GetThunderboltInfoList();
                        if (ThunderboltInfolist != null && ThunderboltInfolist.Count > 0)
                        {
                            foreach (Controller x in ThunderboltInfolist.ToList().Where(x => x.NumOfPorts > 0 && x.Generation == 3))
                            {
                                if (x != null && !string.IsNullOrWhiteSpace(x.ControllerId))
                                {
                                    strControllerList.Add(x.ControllerId);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                case ThunderboltCheckMode.Power:
                    try
                    {
                        ObservableCollection<Controller> ThunderboltInfolist = GetThunderboltInfoList();
                        if (ThunderboltInfolist != null && ThunderboltInfolist.Count > 0)
                        {
                            foreach (Controller x in ThunderboltInfolist.ToList().Where(x => x.PoweredOn && x.Generation == 3))
                            {
                                if (x != null && !string.IsNullOrWhiteSpace(x.ControllerId))
                                {
                                    strControllerList.Add(x.ControllerId);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                case ThunderboltCheckMode.Power_PortNumber:
                    try
                    {
                        ObservableCollection<Controller> ThunderboltInfolist = GetThunderboltInfoList();
                        if (ThunderboltInfolist != null && ThunderboltInfolist.Count > 0)
                        {
                            foreach (Controller x in ThunderboltInfolist.ToList().Where(x => x.PoweredOn && x.NumOfPorts > 0 && x.Generation == 3))
                            {
                                if (x != null && !string.IsNullOrWhiteSpace(x.ControllerId))
                                {
                                    strControllerList.Add(x.ControllerId);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                case ThunderboltCheckMode.PnpIdList:
                    try
                    {
                        PciLibrary pciLibrary = new PciLibrary();
                        List<PciLibrary.DeviceNodeInfo> oDeviceNodeList = pciLibrary.GetAllPciInfo();
                        try
                        {
                            foreach (PciLibrary.DeviceNodeInfo x in oDeviceNodeList.Where(x => !string.IsNullOrWhiteSpace(x.InstanceId) && IntelThunderbolt3SupportList.Any(y => x.InstanceId.Contains(y))))
                            {
                                if (!string.IsNullOrWhiteSpace(x.InstanceId))
                                {
                                    strControllerList.Add(x.InstanceId);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    break;
            }
            return strControllerList;
        }
        /// <summary>
        /// 取得隱藏的Thunderbolt的配對ID
        /// </summary>
        /// <returns></returns>
        public static List<string> GetHiddenThunderboltList()
        {
            List<string> strInstanceIdList = new List<string>();
            try
            {
                using PowerShell pwShell = PowerShell.Create();
                // Runs Get-PnpDevice in an in-process PowerShell runspace, which without filters
                // lists absent devices as well as present ones. For each device, the first
                // HardwareID containing any IntelThunderbolt3SupportList entry is collected. The
                // result therefore holds one ID per matching device and can repeat an ID shared by
                // several devices.
                string exeCommand = "$t = Get-PnpDevice; $t;";
                pwShell.AddScript(exeCommand);
                Collection<PSObject> pSObjects = pwShell.Invoke();
                bool bGetValue = false;
                foreach (PSObject pSObject in pSObjects)
                {
                    if (pSObject != null)
                    {
                        try
                        {
                            // A device whose HardwareID property is missing or is not a string
                            // array is skipped, through the inner catch or the null check, without
                            // ending the scan.
                            string[] strHardwareIds = pSObject.Properties["HardwareID"].Value as string[];
                            if (strHardwareIds != null && strHardwareIds.Count() > 0)
                            {
                                IEnumerable<String> Supports = strHardwareIds.ToList().Where(x => !string.IsNullOrWhiteSpace(x) && IntelThunderbolt3SupportList.Any(y => x.Contains(y)));
                                if (Supports != null && Supports.Count() > 0)
                                {
                                    strInstanceIdList.Add(Supports.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x) && IntelThunderbolt3SupportList.Any(y => x.Contains(y))));
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (bGetValue)
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
            return strInstanceIdList;
        }
        /// <summary>
        /// 查詢服務是否存在
        /// </summary>
        /// <param name="strServiceName"></param>
        /// <returns></returns>
        public static bool IsServiceExist(string strServiceName)
        {
            bool bExist = false;
            try
            {
                // Matches the service key name (ServiceName), ignoring case under the invariant
                // culture, so a display name matches only if it equals the key name. Enumeration
                // failure gives false.
                bExist = ServiceController.GetServices().ToList().Exists(x => x != null && x.ServiceName.Equals(strServiceName, StringComparison.InvariantCultureIgnoreCase));
            }
            catch
            {
            }
            return bExist;
        }

        public static bool IsProcessExist(string strProcessName)
        {
            bool bExist = false;
            try
            {
                // Compares against Process.ProcessName, which has no ".exe" extension, so "worker"
                // matches and "worker.exe" does not. Case is ignored, and enumeration failure
                // gives false.
                bExist = Process.GetProcesses().ToList().Exists(x => x != null && x.ProcessName.Equals(strProcessName, StringComparison.InvariantCultureIgnoreCase));
            }
            catch
            {
            }
            return bExist;
        }

        /// <summary>
        /// 傳送裝置服務器
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <returns></returns>
        public static bool SendDetectInfo<T>(T info)
        {
            bool bRet = false;

            try
            {
                // Serializes any object to JSON and posts it to the feedback endpoint. The result
                // is Tool.Post's success flag, or false if serialization or posting throws. The
                // response body and the error text are discarded.
                string strFeedBackString = JasonLibrary.JsonControl.CreateJason(info);

                string strOutputConentResult;
                string strOutputErrorMessage;

                bRet = Tool.Post(strServer + strFeedBackUrl, strFeedBackString, out strOutputConentResult, out strOutputErrorMessage);

            }
            catch
            {
            }

            return bRet;

        }
        #endregion
        #region 初始化變數

        /// <summary>
        /// The endpoint paths below are appended to this base to form the CPU, VGA and HDR list
        /// requests and the feedback post. IntelThunderbolt3SupportList is public and mutable. Its
        /// entries are matched as case-sensitive substrings of instance and hardware IDs, so any
        /// added entry needs the same upper-case form.
        /// </summary>
        private static string strServer = "http://update.vendor.example";
        /// <summary>
        /// 取得CPU清單的URL
        /// </summary>
        private static string strCpuListUrl = "/detection_api/getcpuparameter.php";
        /// <summary>
        /// 取得VGA清單的URL
        /// </summary>
        private static string strVgaListUrl = "/detection_api/getvgaparameter.php";
        /// <summary>
        /// 取得HDR清單的URL
        /// </summary>
        private static string strHdrListUrl = "/detection_api/gethdrparameter.php";
        /// <summary>
        /// 回報訊息的URL
        /// </summary>
        private static string strFeedBackUrl = "/detection_api/feedback.php";

        /// <summary>
        /// Intel Thunderbolt 3以上控制器的硬體ID清單
        /// </summary>
        public static List<string> IntelThunderbolt3SupportList = new List<string>()
        {
            "VEN_8086&DEV_1137", "VEN_8086&DEV_1575", "VEN_8086&DEV_1577", "VEN_8086&DEV_15BF", "VEN_8086&DEV_15D2", "VEN_8086&DEV_15D9", "VEN_8086&DEV_15E8", "VEN_8086&DEV_15EB", "VEN_8086&DEV_15DC", "VEN_8086&DEV_15DD", "VEN_8086&DEV_15DE",
            "VEN_8086&DEV_8A17",
            "VEN_8086&DEV_8A0D",
            "VEN_8086&DEV_8AA3",
            "VEN_8086&DEV_8AA0",
            "VEN_8086&DEV_8AB3",
            "VEN_8086&DEV_8AB0",
            "VEN_8086&DEV_9A1B", "VEN_8086&DEV_9A1D", "VEN_8086&DEV_9A1F", "VEN_8086&DEV_9A21",
            "VEN_8086&DEV_463E", "VEN_8086&DEV_466D", "VEN_8086&DEV_464E", "VEN_8086&DEV_467D", "VEN_8086&DEV_465E", "VEN_8086&DEV_468D",
        };
        #endregion
    }
}
