/*
 * Runs the device controller end to end the way the app loads it. Each test lays out a temporary
 * app folder holding DeviceController.dll and, under DeviceDll, Device.dll plus this test assembly
 * renamed so that ThrowingDevice is found as a second plug-in. LoadController loads the controller
 * from that folder by reflection, and Detect runs detection under the TestHost.WIN10 key. The
 * tests then check plug-in info, progress, per-flag results, the JSON records written for feedback
 * and reports, and the fetching of a newer plug-in from an update server. Machine data, the
 * encoder code and the server are set per test, and Dispose clears them and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using DeviceControllerInterface;
using IDevice;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A device plug-in whose rules always fail, to be laid out beside BU113 (this test assembly
    /// copied into DeviceDll).
    /// </summary>
    public class ThrowingDevice : IDeviceInfo
    {
        public string strDeviceName { get { return "Throwing"; } }
        public string strDeviceNameJp { get { return "Throwing"; } }
        public string strProductName { get { return "Throwing"; } }
        public string strVersion { get { return "1.0.0.0"; } }
        public byte[] DeviceImage { get { return new byte[1]; } }
        public string DeviceUrl { get { return ""; } }
        public List<string> NotSupportCountryList { get { return new List<string>(); } }
        /// <summary>
        /// Every call throws, so this plug-in's rules never produce a result. The detection test
        /// expects no result entry for it while DeviceNameList still names it.
        /// </summary>
        public Dictionary<string, bool> IsPcSupportDevice(Dictionary<string, object> DetectInfo) { throw new Exception("[IsPcSupportDevice]"); }
        public List<string> GetResult(Dictionary<string, bool> TestResult) { return new List<string>(); }
        /// <summary>
        /// Asks for one key, one that the report log also shows detection filling in for the sample
        /// PC.
        /// </summary>
        public List<string> GetInputNessaryKeyWord() { return new List<string> { "CpuPoint" }; }
    }

    /// <summary>
    /// The device controller loaded from a laid-out app folder as MainUi loads it, on machine files,
    /// Mono's registry and the update-server stand-in.
    /// </summary>
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. Each test instance gets its own
        /// folder, so tests never share a layout.
        /// </summary>
        readonly string m_strApp = Path.Combine(Path.GetTempPath(), "pccheck-app-" + Guid.NewGuid().ToString("N"));

        public ControllerTests()
        {
            string strBin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(m_strApp, "DeviceController", "DeviceDll"));
            File.Copy(Path.Combine(strBin, "DeviceController.dll"), Path.Combine(m_strApp, "DeviceController", "DeviceController.dll"));
            File.Copy(Path.Combine(strBin, "Device.dll"), Path.Combine(m_strApp, "DeviceController", "DeviceDll", "Device.dll"));
            // Copying Tests.dll under a new name into DeviceDll puts ThrowingDevice beside
            // Device.dll, and both are then found as plug-ins.
            File.Copy(Path.Combine(strBin, "Tests.dll"), Path.Combine(m_strApp, "DeviceController", "DeviceDll", "ThrowingDevice.dll"));
            TestHost.ResetLibrary();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PCCHECK_MACHINE", null);
            Environment.SetEnvironmentVariable("PCCHECK_NVENC", null);
            // The catch keeps a failed delete from failing the test. Files loaded with
            // Assembly.LoadFile can stay locked while the process runs.
            try { Directory.Delete(m_strApp, true); } catch { }
        }

        /// <summary>
        /// As MainUi.GetDeviceController does it.
        /// </summary>
        IDeviceControllerInterface LoadController()
        {
            // LoadFile needs an absolute path, and m_strApp starts at the temp folder, so it is
            // one.
            Assembly oAssembly = Assembly.LoadFile(m_strApp + "\\DeviceController\\DeviceController.dll");
            return (IDeviceControllerInterface)oAssembly.CreateInstance("Controll.DeviceController");
        }

        Dictionary<string, Dictionary<string, bool>> Detect(IDeviceControllerInterface oController)
        {
            // StartDetect runs inside the WIN10 key and must report success before results are
            // read. Results map device name to flag name to outcome.
            Assert.True(TestHost.WithOsKey(TestHost.WIN10, oController.StartDetect));
            return oController.GetAllDeviceResult();
        }

        [Fact]
        public void DetectsJudgesAndReportsTheSamplePc()
        {
            TestHost.Machine("");
            Environment.SetEnvironmentVariable("PCCHECK_NVENC", "1");
            TestHost.Server();
            IDeviceControllerInterface oController = LoadController();

            // Single asserts that exactly one info entry comes from Device.dll, and that entry
            // gives BU113's name, product, link and image.
            Dictionary<string, object> oInfo = oController.GetAllDeviceInfo().Single(x => x.Key.Name == "Device.dll").Value;
            Assert.Equal("BU113", oInfo["strDeviceName"]);
            Assert.Equal("Live Gamer ULTRA", oInfo["strProductName"]);
            Assert.Equal("https://www.vendor.example/product-detail/BU113", oInfo["DeviceUrl"]);
            Assert.NotEmpty((byte[])oInfo["DeviceImage"]);

            List<int> oDetectPersent = new List<int>();
            List<int> oResultPersent = new List<int>();
            // The handlers are attached before Detect, because the percentages arrive while
            // StartDetect runs.
            oController.CallBackPersent_GetDetect += oDetectPersent.Add;
            oController.CallBackPersent_GetResult += oResultPersent.Add;
            Dictionary<string, Dictionary<string, bool>> oResult = Detect(oController);
            Assert.Equal(100, oDetectPersent.Last());
            // Comparing the list with its sorted copy asserts that the detection percentages never
            // go down.
            Assert.Equal(oDetectPersent.OrderBy(x => x), oDetectPersent);
            Assert.Equal(100, oResultPersent.Last());

            // the plug-in that throws gets no entry; BU113 passes every check on this PC
            Assert.Equal(new[] { "BU113" }, oResult.Keys);
            Assert.Equal(new[] { "ResultGT1030bIsNvidia", "ResultGT1030bIsNvidiaIsSupportHardwareEnecode", "Usb30Info_BlackList" }, oResult["BU113"].Where(x => !x.Value).Select(x => x.Key).OrderBy(x => x));

            // Records are written one JSON object per line, and the last line after detection is
            // the feedback this run produced.
            JObject oFeedBack = JObject.Parse(File.ReadLines(TestHost.RecordFile).Last());
            Assert.Equal(16, (double)oFeedBack["MemorySize"]);
            Assert.Equal("Intel(R) Core(TM) i7-8700K CPU @ 3.70GHz", (string)oFeedBack["CpuName"]);
            Assert.Equal("PRIME Z370-A", (string)oFeedBack["OsMotherBoardName"]);
            Assert.Equal("DeskTop", (string)oFeedBack["PcType"]);
            Assert.Equal("Windows_10_64 1809", (string)oFeedBack["OsVersion"]);
            Assert.Equal("NVIDIA GeForce GTX 1070", (string)oFeedBack["VgaList"]);
            Assert.Equal("BU113,Throwing", (string)oFeedBack["DeviceNameList"]);
            Assert.True((int)oFeedBack["MemoryCopy4K30"] > 0);

            // SendReport appends another record, so the last line is now the report. Its
            // DeviceNameList holds only the names passed in, so Throwing is no longer there.
            Assert.True(oController.SendReport(new List<string> { "BU113" }));
            JObject oReport = JObject.Parse(File.ReadLines(TestHost.RecordFile).Last());
            Assert.Equal("BU113", (string)oReport["DeviceNameList"]);
            Assert.Equal("NVIDIA GeForce GTX 1070", (string)oReport["HdrList"]);
            string strLog = (string)oReport["DetectReport"];
            // Each controller value appears in the log as [DeviceController][name][value].
            foreach (string strLine in new[] { "[PcType][2]", "[IsSupportHdr][True]", "[RamSize][16]", "[CpuPoint][15966]", "[DisplayPoint][11000]", "[OsInfo_ENUM][100100]", "[bIsX64][True]",
                @"[Usb30Info_PnpIdList][PCI\VEN_8086&DEV_A2AF&SUBSYS_86941043&REV_00\3&11583659&0&A0=10.0.17134.1]", "[bIsNvidia][True]", "[GT1030bIsNvidia][False]" })
            {
                Assert.Contains("[DeviceController]" + strLine, strLog);
            }
            // Plug-in lines also show the comparison: 16 against 8 gives True, while a single 4 GB
            // module makes RamSize false in MachineChangesTheFlags.
            Assert.Contains("[BU113][RamSize][ 16>=8 ][True]", strLog);
        }

        /// <summary>
        /// These two flags are false in every case but the last, where the card from that case's
        /// instances turns them true and turns the bIsNvidia pair false instead.
        /// </summary>
        const string GT1030_FALSE = "ResultGT1030bIsNvidia,ResultGT1030bIsNvidiaIsSupportHardwareEnecode";

        /// <summary>
        /// The flags that come out false; on the sample PC these are the GT 1030 pair and the black
        /// list (true flags a problem).
        /// </summary>
        [Theory]
        [InlineData("<Win32_SystemEnclosure><ChassisTypes Type='uint16[]'><Item>10</Item></ChassisTypes></Win32_SystemEnclosure><Win32_Processor><Name>Intel(R) Core(TM) i5-6400 CPU @ 2.70GHz</Name></Win32_Processor>",
            "CpuPoint_1080,CpuPoint_4K," + GT1030_FALSE + ",Usb30Info_BlackList")]
        [InlineData("<Win32_PhysicalMemory><Capacity Type='uint64'>4294967296</Capacity></Win32_PhysicalMemory>", "RamSize," + GT1030_FALSE + ",Usb30Info_BlackList")]
        [InlineData(@"<Win32_USBController><Name>ASMedia USB 3.0 eXtensible Host Controller</Name><Description /><PNPDeviceID>PCI\VEN_1B21&amp;DEV_1042\4</PNPDeviceID></Win32_USBController>
            <Win32_PnPEntity><DeviceID>PCI\VEN_1B21&amp;DEV_1042\4</DeviceID><CompatibleID Type='string[]'><Item>PCI\CC_0C0330</Item></CompatibleID></Win32_PnPEntity>", GT1030_FALSE + ",Usb30Info_WhiteList")]
        [InlineData("<Win32_VideoController><Name>NVIDIA GeForce GT 1030</Name><AdapterCompatibility>NVIDIA</AdapterCompatibility><PNPDeviceID>PCI\\VEN_10DE</PNPDeviceID></Win32_VideoController>"
            + "<Win32_DisplayConfiguration><Description>NVIDIA GeForce GT 1030</Description></Win32_DisplayConfiguration>", "DisplayPoint_4K,ResultbIsNvidia,ResultbIsNvidiaIsSupportHardwareEnecode,Usb30Info_BlackList")]
        public void MachineChangesTheFlags(string strInstances, string strFalse)
        {
            // Each case changes one class and shows how the flags move. A single 4 GB module fails
            // RamSize. The added USB controller, with &amp; as the XML escape of & in its id and
            // PCI\CC_0C0330 as its compatible id, turns Usb30Info_BlackList true and
            // Usb30Info_WhiteList false.
            TestHost.Machine(strInstances);
            Environment.SetEnvironmentVariable("PCCHECK_NVENC", "1");
            TestHost.Server();
            Dictionary<string, bool> oResult = Detect(LoadController())["BU113"];
            // Ordinal sorting compares character codes, so CpuPoint_1080 comes before CpuPoint_4K,
            // and the expected strings are written in that order.
            Assert.Equal(strFalse, string.Join(",", oResult.Where(x => !x.Value).Select(x => x.Key).OrderBy(x => x, StringComparer.Ordinal)));
        }

        [Fact]
        public void NewerPlugInOnTheServerIsFetched()
        {
            string strServer = Path.Combine(m_strApp, "server");
            Directory.CreateDirectory(Path.Combine(strServer, "uploads"));
            // Builds one archive older and one newer than the installed 1.0.0.0. Each holds a
            // Device.dll whose text names its version, so the test can tell which one landed.
            foreach (string strVersion in new[] { "0.5.0.0", "9.0.0.0" })
            {
                using (ZipArchive oZip = ZipFile.Open(Path.Combine(strServer, "uploads", "Device_" + strVersion + ".zip"), ZipArchiveMode.Create))
                using (StreamWriter oWriter = new StreamWriter(oZip.CreateEntry("Device.dll").Open()))
                    oWriter.Write("Device " + strVersion);
            }
            TestHost.Server(strServer).Stop();   // a stopped server: nothing is fetched
            IDeviceControllerInterface oController = LoadController();
            Dictionary<string, Version> oVersion = oController.GetAllDllVersion();
            Assert.Equal(new Version(1, 0, 0, 0), oVersion["Device"]);
            Assert.Empty(oController.GetDeviceNeedUpdateDllPahtList(oVersion));

            UpdateServer.Server oServer = TestHost.Server(strServer);
            try
            {
                string strDll = Path.Combine(m_strApp, "DeviceController", "DeviceDll", "Device.dll");
                Assert.Equal(new[] { Path.GetFullPath(strDll) }, oController.GetDeviceNeedUpdateDllPahtList(oVersion));
                Assert.Equal("Device 9.0.0.0", File.ReadAllText(strDll));
                Assert.False(File.Exists(Path.Combine(m_strApp, "DeviceController", "DeviceDll", "Device.zip")));
            }
            finally
            {
                // finally stops the server even when an assertion fails, so it does not outlive
                // the test.
                oServer.Stop();
            }
        }
    }
}
