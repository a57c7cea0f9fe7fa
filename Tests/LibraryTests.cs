/*
 * Tests the static Library against machine descriptions and a local update server, both set up
 * through TestHost. TestHost.Machine or MachineIn writes a machine description file, which
 * PciePayloadSizeOnAmd finds through PCCHECK_MACHINE, and TestHost.Server or Offline decides
 * whether spec lists and posts reach a server. Library keeps its state in statics, so each test
 * starts from TestHost.ResetLibrary and Dispose clears the environment variables the tests set.
 * Order matters: the Refresh methods must run after the machine or server is chosen and before the
 * getters that read what they loaded. JsonControl and a download helper reached by reflection are
 * tested over the same server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JasonLibrary;
using Parameter;
using PlatformAbility;
using PlatformInfoLibrary;
using VersionCheckerDll;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PlatformInfoLibrary on machine files (the host stand-in), Mono's registry and the spec lists of
    /// the update-server stand-in.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// I7 is both a name the server's CPU list matches exactly and the processor name of the
        /// default machine sample.
        /// </summary>
        const string I7 = "Intel(R) Core(TM) i7-8700K CPU @ 3.70GHz";
        /// <summary>
        /// A machine fragment whose processor name bIsAmd accepts, which switches the PCIe payload
        /// check on.
        /// </summary>
        const string RYZEN = "<Win32_Processor><Name>AMD Ryzen 7 2700X Eight-Core Processor</Name></Win32_Processor>";
        /// <summary>
        /// The controller PnP ID used by the controller tests below; its instance name appends _0
        /// to it.
        /// </summary>
        const string TBT = @"PCI\VEN_8086&DEV_15EB&SUBSYS_00008086&REV_06\6&1D6C0B2B&0&002000E4";

        /// <summary>
        /// xUnit creates a new instance for each test, so Library's static state is reset before
        /// every test.
        /// </summary>
        public LibraryTests()
        {
            TestHost.ResetLibrary();
        }

        public void Dispose()
        {
            // Clearing both variables keeps one test's machine file or encoder setting from
            // leaking into the next.
            Environment.SetEnvironmentVariable("PCCHECK_MACHINE", null);
            Environment.SetEnvironmentVariable("PCCHECK_NVENC", null);
        }

        /// <summary>
        /// Reloads all three spec lists; as the tests show, their content follows whichever of
        /// TestHost.Server or Offline was set last.
        /// </summary>
        static void RefreshSpecLists()
        {
            Library.RefreshCpuInfoFromEmbededResource();
            Library.RefreshVgaInfoFromEmbededResource();
            Library.RefreshHdrInfoFromEmbededResource();
        }

        [Fact]
        public void SpecListsComeFromTheServer()
        {
            TestHost.Offline();
            RefreshSpecLists();
            // the embedded lists stay absent: offline there is nothing to score against
            Assert.Equal(-1, Library.GetCpuPoint(I7));
            Assert.False(Library.GetHdr("NVIDIA GeForce GTX 1070"));

            TestHost.Server();
            RefreshSpecLists();
            // Once the server is up, the same name resolves to its point 15966, and the HDR list
            // marks the card.
            Assert.Equal(15966, Library.GetCpuPoint(I7));
            Assert.True(Library.GetHdr("NVIDIA GeForce GTX 1070"));

            // An empty fragment keeps the default machine sample, whose single display card is
            // scored from the VGA list.
            TestHost.Machine("");
            Library.RefreshCurrentVgaList();
            Assert.Equal(new[] { "NVIDIA GeForce GTX 1070" }, Library.GetDisplayCardNameList());
            Assert.Equal(11000, Library.VgaInfoList.Single().nVgaPoint);
        }

        [Fact]
        public void UnreadableServerListsLeaveTheEmbeddedOnes()
        {
            TestHost.Server();
            RefreshSpecLists();
            Assert.Equal(15966, Library.GetCpuPoint(I7));

            // an answer that is no spec list: the (absent) embedded lists are published, not the last server's
            string strServer = Path.Combine(Path.GetTempPath(), "pccheck-test-badlists");
            // Each list file answers with HTML, which does not parse as a spec list.
            Directory.CreateDirectory(Path.Combine(strServer, "data"));
            foreach (string strName in new[] { "cpu.json", "vga.json", "hdr.json" })
                File.WriteAllText(Path.Combine(strServer, "data", strName), "<html>busy</html>");
            // The returned server is stopped in finally, so its port is released even when an
            // assert fails.
            UpdateServer.Server oServer = TestHost.Server(strServer);
            try
            {
                RefreshSpecLists();
                // The good lists loaded earlier are not kept, so the CPU is unscored again (-1)
                // and the card loses HDR.
                Assert.Equal(-1, Library.GetCpuPoint(I7));
                Assert.False(Library.GetHdr("NVIDIA GeForce GTX 1070"));
                TestHost.Machine("");
                Library.RefreshCurrentVgaList();
                // With no VGA list loaded, the machine's card matches nothing and VgaInfoList
                // stays empty.
                Assert.Empty(Library.VgaInfoList);
            }
            finally
            {
                oServer.Stop();
            }
        }

        [Fact]
        public void CpuListsScoreAndFilterTheSpecList()
        {
            TestHost.Server();
            RefreshSpecLists();
            // an exact pass returns that entry alone; otherwise every entry comes back scored, closest first
            Assert.Equal(new[] { I7 }, Library.GetSimilaryCpuList(I7).Select(x => x.strCpuName));
            // A near-miss name (no K, another clock speed) fails the exact pass. All nine list
            // entries come back scored, with I7 first at similarity 4.8, compared to three
            // decimals. GetCpuPoint then takes that closest entry's 15966.
            List<CpuInfo> oScored = Library.GetSimilaryCpuList("Intel(R) Core(TM) i7-8700 CPU @ 3.20GHz");
            Assert.Equal(9, oScored.Count);
            Assert.Equal(I7, oScored[0].strCpuName);
            Assert.Equal(4.8, oScored[0].nCpuSimilarPoint, 3);
            Assert.Equal(15966, Library.GetCpuPoint("Intel(R) Core(TM) i7-8700 CPU @ 3.20GHz"));

            // Both name lists filter the spec list, and the matches come back ordered by point,
            // highest first.
            Assert.Equal(new[] { 15966, 6900, 6200 }, Library.GetSimilaryFuzzyCpuList(new List<string> { "i7" }, new List<string> { "Core" }).Select(x => x.nCpuPoint));
            // In every row the points run from highest to lowest. The second argument changes
            // which entries with the given core count are returned, and for 4 cores, 2 returns
            // none.
            Assert.Equal(new[] { 6900, 6200, 6100, 5500, 4300 }, Library.GetCpuListFromCoreNumber(4, 0).Select(x => x.nCpuPoint));
            Assert.Equal(new[] { 16983, 15966 }, Library.GetCpuListFromCoreNumber(6, 1).Select(x => x.nCpuPoint));
            Assert.Equal(new[] { 4600, 3500 }, Library.GetCpuListFromCoreNumber(4, -1).Select(x => x.nCpuPoint));
            Assert.Empty(Library.GetCpuListFromCoreNumber(4, 2));
        }

        [Theory]
        [InlineData("Intel(R) Core(TM) i3-8100 CPU @ 3.60GHz", true)]    // an "i" generation below 5
        [InlineData("Intel(R) Core(TM) i5-3330 CPU @ 3.00GHz", true)]    // a model number below 8000
        [InlineData(I7, false)]
        public void IsIntelCpuLowerByGenerationThenModel(string strCpuName, bool bExpected)
        {
            // Trace for I7: generation 7 is not below 5 and model 8700 is not below 8000, so it is
            // not lower.
            Assert.Equal(bExpected, Library.IsIntelCpuLower(strCpuName, 5, 8000));
        }

        [Theory]
        [InlineData("NVIDIA GeForce GTX 1070", true)]
        [InlineData("NVIDIA GeForce GT 1030", false)]
        public void HdrSupportFromTheHdrList(string strVgaName, bool bExpected)
        {
            TestHost.Server();
            // Only the HDR list is loaded, from the server, before the card is looked up.
            Library.RefreshHdrInfoFromEmbededResource();
            Assert.Equal(bExpected, Library.GetIsExistSupportHdrDisplayCard(strVgaName));
        }

        [Fact]
        public void SamplePcReadsThroughTheLibrary()
        {
            TestHost.Machine("");
            // RefreshOsInfo runs inside WithOsKey so that it reads the WIN10 values; the OS
            // getters below return what that refresh stored.
            TestHost.WithOsKey(TestHost.WIN10, () => { Library.RefreshOsInfo(); return 0; });
            Assert.Equal((int)OS_ENUM.Windows_10_64, Library.GetOsType());
            Assert.Equal("Windows_10_64", Library.GetOsTypeName());
            Assert.True(Library.GetOsIsX64());
            Assert.Equal("Windows 10 Pro", Library.GetOsProductName());
            Assert.Equal("1809", Library.GetOsReleaseId());
            Assert.Equal("Microsoft Windows 10 Pro", Library.GetOSFriendlyName());
            Assert.Equal(16, Library.GetMemoryGbSize());
            // The default sample gives a desktop; NotebookChassisGivesNoteBook changes only the
            // chassis.
            Assert.Equal(PcType.DeskTop, Library.GetPcType());
            Assert.Equal(I7, Library.GetCpuName());

            // The board product name is only available after RefreshMotherBoardInfo.
            Library.RefreshMotherBoardInfo();
            Assert.Equal("PRIME Z370-A", Library.GetMotherBoardProductName());
            Assert.True(Library.IsServiceExist("thunderboltservice"));
            Assert.False(Library.IsServiceExist("NoSuchService"));
            // Only a positive result is required, because the measured value depends on the
            // machine running the test.
            Assert.True(Library.MemoryCopyTest(1920 * 1080, 30, 32, 1) > 0);
        }

        [Fact]
        public void NotebookChassisGivesNoteBook()
        {
            TestHost.Machine("<Win32_SystemEnclosure><ChassisTypes Type='uint16[]'><Item>10</Item></ChassisTypes></Win32_SystemEnclosure>");
            Assert.Equal(PcType.NoteBook, Library.GetPcType());
        }

        [Fact]
        public void UsbHostControllersWithVendorDriverAndUsb3()
        {
            TestHost.Machine("");
            // GetUsbControllerInfo returns what the last refresh collected, which is why the
            // refresh is repeated after the machine changes below.
            Library.RefreshUsbHostControllerList();
            USB_INFO oUsb = Library.GetUsbControllerInfo().Single();
            Assert.Equal(@"PCI\VEN_8086&DEV_A2AF&SUBSYS_86941043&REV_00\3&11583659&0&A0", oUsb.strDevicePnpid);
            Assert.Equal("Intel(R) USB 3.0 eXtensible Host Controller - 1.0 (Microsoft)", oUsb.strCaption);
            Assert.Equal("10.0.17134.1", oUsb.strDriverVersion);
            Assert.Equal(HOST_CTRL_MFG.Intel, oUsb.eManufacturer);
            Assert.True(oUsb.bSupportUsb30);

            // an EHCI (USB 2) controller without a name or driver
            TestHost.Machine(@"<Win32_USBController><Name Null='true' /><Description>Standard Enhanced PCI to USB Host Controller</Description><PNPDeviceID>PCI\VEN_1B21&amp;DEV_1042\X</PNPDeviceID></Win32_USBController>
                <Win32_PnPEntity><DeviceID>PCI\VEN_1B21&amp;DEV_1042\X</DeviceID><CompatibleID Type='string[]'><Item>PCI\CC_0C0320</Item></CompatibleID></Win32_PnPEntity>");
            Library.RefreshUsbHostControllerList();
            oUsb = Library.GetUsbControllerInfo().Single();
            // With Name null, the caption falls back to Description. The manufacturer comes from
            // the VEN_1B21 vendor ID, and the missing driver gives an empty version string rather
            // than null.
            Assert.Equal("Standard Enhanced PCI to USB Host Controller", oUsb.strCaption);
            Assert.Equal(HOST_CTRL_MFG.ASMedia, oUsb.eManufacturer);
            Assert.False(oUsb.bSupportUsb30);
            Assert.Equal("", oUsb.strDriverVersion);
        }

        /// <summary>
        /// The lower-case row shows that the vendor ID match ignores case. Two vendor IDs map to
        /// Renesas, and an unlisted one gives Unknown.
        /// </summary>
        [Theory]
        [InlineData(@"PCI\VEN_8086&DEV_A2AF", HOST_CTRL_MFG.Intel)]
        [InlineData(@"PCI\VEN_1B21&DEV_2142", HOST_CTRL_MFG.ASMedia)]
        [InlineData(@"pci\ven_1022&dev_149c", HOST_CTRL_MFG.AMD)]
        [InlineData(@"PCI\VEN_1106&DEV_3483", HOST_CTRL_MFG.VIA)]
        [InlineData(@"PCI\VEN_1912&DEV_0015", HOST_CTRL_MFG.Renesas)]
        [InlineData(@"PCI\VEN_1033&DEV_0194", HOST_CTRL_MFG.Renesas)]
        [InlineData(@"PCI\VEN_1B73&DEV_1100", HOST_CTRL_MFG.Fresco)]
        [InlineData(@"PCI\VEN_1B6F&DEV_7023", HOST_CTRL_MFG.Unknown)]
        public void UsbManufacturerFromTheVendorId(string strPnpId, HOST_CTRL_MFG eExpected)
        {
            Assert.Equal(eExpected, Library.GetUsbManufacturer(strPnpId));
        }

        [Fact]
        public void SlotCountsByDesignationAndUsage()
        {
            TestHost.Machine("");
            // The default sample has two PCI slots and two PCIe slots in the x4 to x16 range.
            Assert.Equal(2, Library.GetPciSlotCount());
            Assert.Equal(2, Library.GetPcie4To16SlotCount());
            // PCIEX4 in use counts, PCIEX16 available does not; a slot without usage ends the count
            TestHost.Machine("<Win32_SystemSlot><SlotDesignation>PCI1</SlotDesignation><CurrentUsage Type='uint16'>2</CurrentUsage></Win32_SystemSlot>"
                + "<Win32_SystemSlot><SlotDesignation>PCIEX4</SlotDesignation><CurrentUsage Type='uint16'>3</CurrentUsage></Win32_SystemSlot>"
                + "<Win32_SystemSlot><SlotDesignation>PCIEX16_2</SlotDesignation><CurrentUsage Type='uint16'>2</CurrentUsage></Win32_SystemSlot>"
                + "<Win32_SystemSlot><SlotDesignation>PCI2</SlotDesignation><CurrentUsage Null='true' /></Win32_SystemSlot>"
                + "<Win32_SystemSlot><SlotDesignation>PCIEX16_1</SlotDesignation><CurrentUsage Type='uint16'>3</CurrentUsage></Win32_SystemSlot>");
            // Trace for the PCIe count: PCIEX4 is in use and counts 1, PCIEX16_2 is available and
            // skipped, and PCI2 has no usage and stops the scan. PCIEX16_1 is therefore never
            // reached, giving 1. The PCI count likewise ends at 1.
            Assert.Equal(1, Library.GetPciSlotCount());
            Assert.Equal(1, Library.GetPcie4To16SlotCount());
        }

        /// <summary>
        /// Sample PCI tree: root complex → x16 controller (first PCI device) → GTX 1070; root complex →
        /// USB 3 controller (payload 0); root complex → root port → Thunderbolt controller.
        /// </summary>
        [Theory]
        [InlineData(false, "", true)]                              // Intel CPU: no check
        [InlineData(true, "", true)]                               // the zero payload sits one level under the root
        [InlineData(true, "Thunderbolt(TM) Controller - 15EB", false)]
        [InlineData(true, "NVIDIA GeForce GTX 1070", false)]       // under the first PCI device of the list
        public void PciePayloadSizeOnAmd(bool bAmd, string strZeroDevice, bool bExpected)
        {
            // RYZEN selects a processor that gets the payload check; the empty fragment keeps the
            // default processor, which the first row shows passing.
            TestHost.Machine(bAmd ? RYZEN : "");
            if (strZeroDevice != "")
            {
                // Edits the machine file in place. Every child element of the named device whose
                // name contains PayloadSize is set to 0, and the file is saved for Library to
                // read.
                string strFile = Environment.GetEnvironmentVariable("PCCHECK_MACHINE");
                XDocument oDoc = XDocument.Load(strFile);
                foreach (var oSize in oDoc.Descendants("Win32_PnPEntity").Where(x => (string)x.Element("Name") == strZeroDevice).Elements().Where(x => x.Name.LocalName.Contains("PayloadSize")))
                    oSize.Value = "0";
                oDoc.Save(strFile);
            }
            Assert.Equal(bExpected, Library.IsPciePayloadSizePass());
        }

        [Theory]
        [InlineData("true", "3", TBT + "_0", TBT + "_0", TBT + "_0")]
        [InlineData("false", "3", TBT + "_0", "", "")]
        [InlineData("true", "2", "", "", "")]
        public void ThunderboltControllersMatchEachMode(string strPoweredOn, string strGeneration, string strPorts, string strPower, string strPowerPorts)
        {
            // The ID is escaped because & must be written as &amp; in XML. Each row sets the power
            // state and generation, while NumOfPorts stays 2.
            TestHost.MachineIn(@"root\Intel\Thunderbolt", "<TbtControllerDetails><InstanceName>" + TBT.Replace("&", "&amp;") + "_0</InstanceName><IsPoweredOn Type='boolean'>" + strPoweredOn
                + "</IsPoweredOn><NumOfPorts Type='uint32'>2</NumOfPorts><Generation Type='uint32'>" + strGeneration + "</Generation></TbtControllerDetails>");
            // ControllerId keeps the _0 instance suffix, while PnpIdList mode returns the bare PnP
            // ID.
            Assert.Equal(TBT + "_0", Library.GetThunderboltInfoList().Single().ControllerId);
            // When powered off, the two power-based modes come back empty but PortNumber still
            // matches. With generation 2, all three modes come back empty.
            Assert.Equal(strPorts, string.Join(",", Library.GetThunderboltConditionsMatchList(ThunderboltCheckMode.PortNumber)));
            Assert.Equal(strPower, string.Join(",", Library.GetThunderboltConditionsMatchList(ThunderboltCheckMode.Power)));
            Assert.Equal(strPowerPorts, string.Join(",", Library.GetThunderboltConditionsMatchList(ThunderboltCheckMode.Power_PortNumber)));
            Assert.Equal(TBT, string.Join(",", Library.GetThunderboltConditionsMatchList(ThunderboltCheckMode.PnpIdList)));
        }

        [Fact]
        public void HiddenThunderboltFromGetPnpDevice()
        {
            // a Thunderbolt controller that is not present: WMI leaves it out, Get-PnpDevice lists it
            TestHost.Machine(@"<Win32_PnPEntity><DeviceID>PCI\VEN_8086&amp;DEV_15D2\X</DeviceID><Present Type='boolean'>false</Present>
                <HardwareID Type='string[]'><Item>PCI\VEN_8086&amp;DEV_15D2&amp;REV_02</Item><Item>PCI\VEN_8086&amp;DEV_15D2</Item></HardwareID></Win32_PnPEntity>");
            // Of the device's hardware IDs, only the first one, with the revision, is returned. A
            // device that is not present gives no PnpIdList match.
            Assert.Equal(new[] { @"PCI\VEN_8086&DEV_15D2&REV_02" }, Library.GetHiddenThunderboltList());
            Assert.Empty(Library.GetThunderboltConditionsMatchList(ThunderboltCheckMode.PnpIdList));
        }

        [Theory]
        [InlineData("NVIDIA GeForce GTX 1070", "1", true, true)]
        [InlineData("NVIDIA GeForce GTX 1070", null, true, false)]
        [InlineData("Intel(R) UHD Graphics 630", "1", false, false)]
        public void NvidiaAndItsHardwareEncoder(string strVgaName, string strNvenc, bool bNvidia, bool bEncode)
        {
            // PCCHECK_NVENC set to 1 reports encoder support. Left null, the same card name is
            // recognized but has no encoder, and a non-matching name gets false for both.
            Environment.SetEnvironmentVariable("PCCHECK_NVENC", strNvenc);
            Assert.Equal(bNvidia, Library.bIsNvidia(strVgaName));
            Assert.Equal(bEncode, Library.bIsNvidiaIsSupportHardwareEnecode(strVgaName));
        }

        [Theory]
        [InlineData("AMD Ryzen 7 2700X Eight-Core Processor", true)]
        [InlineData(I7, false)]
        [InlineData(null, false)]
        public void AmdByName(string strCpuName, bool bExpected)
        {
            // A null name returns false instead of throwing.
            Assert.Equal(bExpected, Library.bIsAmd(strCpuName));
        }

        [Fact]
        public void DetectInfoIsPostedAsJson()
        {
            TestHost.Server();
            Assert.True(Library.SendDetectInfo(new Controll.ReportJson { CpuName = I7, DetectReport = "line 1\nline 2" }));
            // The last line of the server's record file holds the JSON just posted; while offline,
            // the post returns false.
            Assert.Contains("\"CpuName\":\"" + I7 + "\"", File.ReadLines(TestHost.RecordFile).Last());
            TestHost.Offline();
            Assert.False(Library.SendDetectInfo(new Controll.ReportJson()));
        }

        [Fact]
        public void PackageDownloadFetchesAgainOverAnEmptyLeftover()
        {
            // an interrupted download left an empty file: it is not taken as the complete package
            UpdateServer.Server oServer = TestHost.Server();
            string strFile = Path.Combine(Path.GetTempPath(), "pccheck-test-package.zip");
            // A zero-byte file at the target path must not count as finished, so the helper
            // downloads again and the file ends up holding the server's OK.
            File.WriteAllBytes(strFile, new byte[0]);
            // The arguments are the URL, the target path and two doubles; the helper is found by
            // reflection through its type name.
            object[] oArgs = { "http://127.0.0.1:" + oServer.nPort + "/", strFile, 0.0, 0.0 };
            Assert.True((bool)typeof(DllList).Assembly.GetType("VersionCheckerDll.Tools").GetMethod("DownLoadBinFile").Invoke(null, oArgs));
            Assert.Equal("OK", File.ReadAllText(strFile));
        }

        [Fact]
        public void JsonControlReadsTheServerLists()
        {
            // unquoted names as in VersionChecker's sample; DllInfo.version is a property setter
            DllList oList = JsonControl.GetJsonObj<DllList>("{ category: \"Dll List\", data: [ { filename: \"UiDll_1.0.2.1.zip\", version: \"1.0.2.1\", category: \"UiDll\", path: \"/uploads/UiDll_1.0.2.1.zip\", size: \"764601\" } ] }");
            // The version string is parsed into oVersion as a System.Version.
            Assert.Equal(new Version(1, 0, 2, 1), oList.data.Single().oVersion);
            Assert.Equal("/uploads/UiDll_1.0.2.1.zip", oList.data.Single().path);
            // Truncated JSON gives null instead of an exception.
            Assert.Null(JsonControl.GetJsonObj<DllList>("{ data: [ "));

            TestHost.Server();
            string strJson, strMessage;
            // With the server running, Get returns 0 along with the body. The CPU list's first
            // entry carries the I7 name and a parsed creation time.
            Assert.Equal(0, JsonControl.Get("http://update.vendor.example/detection_api/getcpuparameter.php", out strJson, out strMessage));
            CpuInfo oCpu = JsonControl.GetJsonObj<CpuServer>(strJson).Data.First();
            Assert.Equal(I7, oCpu.strCpuName);
            Assert.Equal(new DateTime(2019, 10, 1, 12, 0, 0), oCpu.dateCreateTime);
            TestHost.Offline();
            // While offline, the call returns -1 and fills strMessage.
            Assert.Equal(-1, JsonControl.Get("http://update.dortero.example/detection_api/getmodule.php", out strJson, out strMessage));
            Assert.NotEmpty(strMessage);
        }
    }
}
