/*
 * Checks AbilityTool's hardware reads against machine descriptions set up per test through
 * TestHost.Machine, and checks DisplayCardPoint on the card list those reads produce. Each case
 * states instances in the XML form that the GTX and UHD constants show, may name classes to take
 * away, and then compares one read with its expected value. Card lists are compared as the text
 * that Cards builds. Operating-system cases run GetOsInfo inside TestHost.WithOsKey, and
 * hardware-encoder cases set PCCHECK_HWENCODER directly. Dispose clears both environment variables
 * after every test, so no case reads another's machine or code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlatformAbility;
using Xunit;
using static PlatformAbility.DisplayCardPoint;

namespace Tests
{
    /// <summary>
    /// AbilityTool on machine files written here (through PCCHECK_MACHINE, the host stand-in's setting), on
    /// Mono's registry and on the native stand-ins.
    /// </summary>
    public class AbilityToolTests : IDisposable
    {
        /// <summary>
        /// Each constant is one controller instance. GTX_ROW is exactly what Cards prints for GTX:
        /// its name, compatibility and id joined by slashes.
        /// </summary>
        const string GTX = @"<Win32_VideoController><Name>NVIDIA GeForce GTX 1070</Name><AdapterCompatibility>NVIDIA</AdapterCompatibility><PNPDeviceID>PCI\VEN_10DE</PNPDeviceID></Win32_VideoController>";
        const string UHD = @"<Win32_VideoController><Name>Intel(R) UHD Graphics 630</Name><AdapterCompatibility>Intel Corporation</AdapterCompatibility><PNPDeviceID>PCI\VEN_8086</PNPDeviceID></Win32_VideoController>";
        const string GTX_ROW = @"NVIDIA GeForce GTX 1070/NVIDIA/PCI\VEN_10DE";

        /// <summary>
        /// xUnit runs each test on a fresh instance and calls this afterwards, so clearing both
        /// variables keeps a later test from reading an earlier test's machine or encoder code.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PCCHECK_MACHINE", null);
            Environment.SetEnvironmentVariable("PCCHECK_HWENCODER", null);
        }

        /// <summary>
        /// Builds one instance with a single property. For example, Element("Win32_Battery",
        /// "Name", "Internal Battery") gives &lt;Win32_Battery&gt;&lt;Name&gt;Internal
        /// Battery&lt;/Name&gt;&lt;/Win32_Battery&gt;. strValue goes in unescaped.
        /// </summary>
        static string Element(string strClass, string strProperty, string strValue)
        {
            return $"<{strClass}><{strProperty}>{strValue}</{strProperty}></{strClass}>";
        }

        static string Cards(List<DisplayCardInfo> list)
        {
            // Cards are separated by | and fields by /. A null field adds nothing, so a card with
            // only a name prints as "name//", the form the fallback cases expect. An empty list
            // gives "".
            return string.Join("|", list.Select(x => x.strDisplayCardName + "/" + x.strCompatibility + "/" + x.strPnpid));
        }

        [Fact]
        public void SamplePcReadsAsThePartsAskIt()
        {
            // An empty instance string leaves the sample machine as it is, and the values asserted
            // here are the baseline the other tests change.
            TestHost.Machine("");
            Assert.Equal("Intel(R) Core(TM) i7-8700K CPU @ 3.70GHz", AbilityTool.GetCpuName());
            Assert.Equal(16, AbilityTool.GetMemoryGbSize());
            Assert.False(AbilityTool.IsNoteBook());
            Assert.Equal(@"NVIDIA GeForce GTX 1070/NVIDIA/PCI\VEN_10DE&DEV_1B81&SUBSYS_61733842&REV_A1\4&1C3D25BB&0&0019", Cards(AbilityTool.GetDisplayCardNameList()));
        }

        [Theory]
        [InlineData("30,14", "", true)]     // the first code in 1..24 decides: sub-notebook
        [InlineData("3", "", false)]        // desktop, no battery
        [InlineData("3", "Win32_Battery", true)]
        [InlineData("3", "Win32_PortableBattery", true)]
        public void IsNoteBookByChassisThenBattery(string strCodes, string strBatteryClass, bool bExpected)
        {
            // "30,14" becomes <Item>30</Item><Item>14</Item>, which is the uint16[] array the
            // chassis read walks in order.
            string strItems = string.Concat(strCodes.Split(',').Select(x => "<Item>" + x + "</Item>"));
            TestHost.Machine("<Win32_SystemEnclosure><ChassisTypes Type='uint16[]'>" + strItems + "</ChassisTypes></Win32_SystemEnclosure>"
                + (strBatteryClass == "" ? "" : Element(strBatteryClass, "Name", "Internal Battery")));
            Assert.Equal(bExpected, AbilityTool.IsNoteBook());
        }

        [Theory]
        [InlineData("<Win32_Processor><Name Null='true' /></Win32_Processor>", "", "")]   // a failed read gives ""
        [InlineData("", "Win32_Processor", "Name")]                                        // no processor: the wanted name comes back
        public void GetCpuNameEdges(string strInstances, string strDrop, string strExpected)
        {
            TestHost.Machine(strInstances, strDrop);
            Assert.Equal(strExpected, AbilityTool.GetCpuName());
        }

        [Theory]
        [InlineData("8589934592,4831838208", 12)]   // 8 GB + 4.5 GB, whole gigabytes
        [InlineData("", 0)]
        public void GetMemoryGbSizeSumsTheModules(string strCapacities, double dExpected)
        {
            // RemoveEmptyEntries turns "" into no modules at all, and with the sample's memory
            // taken away the sum is 0. The first case adds 8589934592 + 4831838208 = 13421772800
            // bytes. That is 12.5 gigabytes of 1073741824 bytes, and the test expects 12, so the
            // fraction is dropped rather than rounded up.
            TestHost.Machine(string.Concat(strCapacities.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => "<Win32_PhysicalMemory><Capacity Type='uint64'>" + x + "</Capacity></Win32_PhysicalMemory>")), "Win32_PhysicalMemory");
            Assert.Equal(dExpected, AbilityTool.GetMemoryGbSize());
        }

        [Theory]
        [InlineData(GTX + "<Win32_DisplayConfiguration><Description>nvidia geforce gtx 1070</Description></Win32_DisplayConfiguration>", "", GTX_ROW)]
        [InlineData(GTX + "<Win32_DisplayConfiguration><Description>Intel(R) UHD Graphics 630</Description></Win32_DisplayConfiguration>", "", GTX_ROW)]   // the controllers answered: no fallback
        [InlineData("<Win32_DisplayConfiguration><Description>Intel(R) UHD Graphics 630</Description></Win32_DisplayConfiguration>", "Win32_VideoController", "Intel(R) UHD Graphics 630//")]
        [InlineData("<Win32_DisplayControllerConfiguration><Description>Intel(R) UHD Graphics 630</Description></Win32_DisplayControllerConfiguration>", "Win32_VideoController,Win32_DisplayConfiguration", "Intel(R) UHD Graphics 630//")]
        [InlineData(GTX + "<Win32_VideoController><AdapterCompatibility>Intel Corporation</AdapterCompatibility></Win32_VideoController>", "", GTX_ROW)]   // a nameless controller is dropped
        public void GetDisplayCardNameListFallsBackToTheDisplayConfiguration(string strInstances, string strDrop, string strExpected)
        {
            // Split(',') on "" gives one empty name. In the first case the result carries GTX's
            // short id, not the sample's long one, so instances given for a class take the place
            // of the sample's. The lowercase configuration name adds no second card there.
            TestHost.Machine(strInstances, strDrop.Split(','));
            Assert.Equal(strExpected, Cards(AbilityTool.GetDisplayCardNameList()));
        }

        /// <summary>The detailed detection on the raw list, as Library.RefreshCurrentVgaList runs it.</summary>
        [Theory]
        [InlineData(GTX + GTX + UHD, "", GTX_ROW + @"|Intel(R) UHD Graphics 630/Intel Corporation/PCI\VEN_8086", true)]   // the same card twice is kept once
        // A controller without compatibility fails the raw read, so only the display configuration's name comes in: the controller of that name completes it.
        [InlineData("<Win32_VideoController><Name>NVIDIA GeForce GTX 1070</Name><AdapterCompatibility Null='true' /><PNPDeviceID>PCI\\VEN_10DE</PNPDeviceID></Win32_VideoController>" + UHD
            + "<Win32_DisplayConfiguration><Description>Intel(R) UHD Graphics 630</Description></Win32_DisplayConfiguration>", "", @"Intel(R) UHD Graphics 630/Intel Corporation/PCI\VEN_8086", true)]
        [InlineData("", "Win32_VideoController,Win32_DisplayConfiguration", "", false)]
        public void StartGetDisplayCardInfoCompletesTheRawList(string strInstances, string strDrop, string strExpected, bool bExpected)
        {
            TestHost.Machine(strInstances, strDrop.Split(','));
            // The same machine feeds both steps: GetDisplayCardNameList builds the raw list, and
            // StartGetDisplayCardInfo queries the controllers again to fill what that list lacks.
            DisplayCardPoint oDisplayCardPoint = new DisplayCardPoint(AbilityTool.GetDisplayCardNameList());
            Assert.Equal(bExpected, oDisplayCardPoint.StartGetDisplayCardInfo());
            // With both sources taken away the raw list is empty, so the call returns false and
            // Cards gives "".
            Assert.Equal(strExpected, Cards(oDisplayCardPoint.oResultList));
        }

        [Theory]
        [InlineData("CurrentVersion=6.3;ProductName=Windows 10 Pro;ReleaseId=1803;CurrentBuild=17134", OS_ENUM.Windows_10_64, "Windows 10 64bit")]
        [InlineData("CurrentVersion=6.3;CurrentMajorVersionNumber=#10;CurrentMinorVersionNumber=#0", OS_ENUM.Windows_10_64, "Windows 10 64bit")]
        [InlineData("CurrentVersion=6.3;ProductName=Windows 8.1 Pro", OS_ENUM.Other, "Windows 8.1 Pro")]   // 8.1 has no member: its product name
        [InlineData("CurrentVersion=6.1;ProductName=Windows 7 Professional;CSDVersion=Service Pack 1", OS_ENUM.Windows_7_64, "Windows 7 64bit")]
        // Before 6.0, edition and service pack are added to 5.1 * 10000: no member has that number, so the product name stands.
        [InlineData("CurrentVersion=5.1;ProductName=Microsoft Windows XP Professional;CSDVersion=Service Pack 3", OS_ENUM.Other, "Microsoft Windows XP Professional")]
        public void GetOsInfoNamesTheVersion(string strValues, OS_ENUM eExpected, string strExpected)
        {
            // strValues lists the key's values as name=value pairs joined by ';'.
            OsInfo oInfo = TestHost.WithOsKey(strValues, AbilityTool.GetOsInfo);
            Assert.Equal(eExpected, oInfo.eTag);
            Assert.Equal(strExpected, oInfo.strOsFormatName);
            // Each case reads a complete key, so no exception text is expected. bIsX64 is expected
            // true in every case, whatever the key holds.
            Assert.Null(oInfo.strException);
            Assert.True(oInfo.bIsX64);
        }

        [Fact]
        public void GetOsInfoWithoutTheKeyIsOther()
        {
            // With null there is no key to read. The tag falls to Other, no name is formatted, and
            // an exception message is kept instead.
            OsInfo oInfo = TestHost.WithOsKey(null, AbilityTool.GetOsInfo);
            Assert.Equal(OS_ENUM.Other, oInfo.eTag);
            Assert.Null(oInfo.strOsFormatName);
            Assert.NotNull(oInfo.strException);
        }

        [Theory]
        [InlineData("20", true, false, true)]
        [InlineData("24", true, true, false)]
        [InlineData("12", false, true, true)]
        [InlineData(null, false, false, false)]   // unset: the native call fails with -1
        public void IsSupportHwEncodeReadsTheFlagSum(string strCode, bool bNvidia, bool bAmd, bool bIntel)
        {
            // The three cases agree with one bit per flag: 16 for bIsNvidiaSupport, 8 for
            // bIsAmdSupport and 4 for bIsIntelSupport. For example, 20 = 16 + 4 gives the first
            // and third.
            Environment.SetEnvironmentVariable("PCCHECK_HWENCODER", strCode);
            HwEncodeSupport hes = AbilityTool.IsSupportHwEncode();
            Assert.Equal(new[] { bNvidia, bAmd, bIntel }, new[] { hes.bIsNvidiaSupport, hes.bIsAmdSupport, hes.bIsIntelSupport });
        }

        [Fact]
        public void MemorySpeedTestMeasuresTheCopy()
        {
            // 4K in 12-bit YUV, 30 copies
            Assert.True(AbilityTool.MemorySpeedTest(3840 * 2160 * 12 / 8, 30) > 0);
        }
    }
}
