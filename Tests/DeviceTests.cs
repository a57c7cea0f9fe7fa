/*
 * Checks the device plug-in from outside. CreatePlugIn loads Device.dll by reflection and creates
 * its IDeviceInfo type. Each test then passes IsPcSupportDevice a fresh FullInput dictionary in
 * which only the keys under test are changed. The result is a name-to-flag dictionary whose keys
 * do not mirror the input keys. The later tests call the Compatiblity parser directly, feeding
 * LoadLocalDeviceLimitationDoc an XML string as a stream, and the static IsInList driver-version
 * check. Every test builds its own plug-in and input, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Device;
using IDevice;
using Xunit;
using static Device.Compatiblity;

namespace Tests
{
    /// <summary>
    /// The BU113 plug-in, created from the built Device.dll the way the controller creates it.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// The plug-in type is the first non-interface type in Device.dll assignable to
        /// IDeviceInfo, so with more than one such type the pick would follow GetTypes order.
        /// Activator.CreateInstance needs it to have a public parameterless constructor.
        /// </summary>
        static IDeviceInfo CreatePlugIn()
        {
            // The path is built from the test base directory, so Device.dll must sit next to the
            // test assembly.
            Assembly oAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.dll"));
            Type oType = oAssembly.GetTypes().First(x => typeof(IDeviceInfo).IsAssignableFrom(x) && !x.IsInterface);
            return (IDeviceInfo)Activator.CreateInstance(oType);
        }

        /// <summary>
        /// A new dictionary is built on each call, so tests can overwrite or remove keys without
        /// touching each other. The values carry the runtime types the plug-in checks: int for
        /// points and PcType, double for RamSize, bool for the flags. The USB value maps an index
        /// to a PnP-ID-to-driver-version map, and index 1 is empty.
        /// </summary>
        static Dictionary<string, object> FullInput()
        {
            return new Dictionary<string, object>
            {
                { "PcType", 2 }, { "IsSupportHdr", true },
                { "MemoryCopySpeed_4K30", 1100 }, { "MemoryCopySpeed_1080P60", 1101 },
                { "RamSize", 8.0 }, { "CpuPoint", 5500 }, { "DisplayPoint", 8900 }, { "OsInfo_ENUM", 100100 },
                { "Usb30Info_PnpIdList", new Dictionary<int, Dictionary<string, string>> {
                    { 0, new Dictionary<string, string> { { @"PCI\VEN_8086&DEV_A2AF&SUBSYS_86941043&REV_00\3&11583659&0&A0", "10.0.17134.1" } } },
                    { 1, new Dictionary<string, string>() } } },
                { "bIsX64", true }, { "bIsNvidia", true }, { "bIsNvidiaIsSupportHardwareEnecode", true },
                { "GT1030bIsNvidia", false }, { "GT1030bIsNvidiaIsSupportHardwareEnecode", false },
            };
        }

        [Fact]
        public void PlugInGivesItsInfo()
        {
            IDeviceInfo oDevice = CreatePlugIn();
            Assert.Equal("BU113", oDevice.strDeviceName);
            Assert.Equal("BU113", oDevice.strDeviceNameJp);
            Assert.Equal("Live Gamer ULTRA", oDevice.strProductName);
            Assert.Equal("https://www.vendor.example/product-detail/BU113", oDevice.DeviceUrl);
            // Only the first four bytes of DeviceImage are checked, which is the PNG signature, so
            // any PNG resource passes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, oDevice.DeviceImage.Take(4).ToArray());
            // strVersion must follow the plug-in assembly's own version, so a version bump needs
            // no edit here.
            Assert.Equal(oDevice.GetType().Assembly.GetName().Version.ToString(), oDevice.strVersion);
            // Only one required key is checked here; TheKeysThePlugInAsksForAreEnough checks that
            // the list as a whole is sufficient.
            Assert.Contains("Usb30Info_PnpIdList", oDevice.GetInputNessaryKeyWord());
        }

        [Fact]
        public void FullInputGivesEveryFlag()
        {
            Dictionary<string, bool> oResult = CreatePlugIn().IsPcSupportDevice(FullInput());
            // The expected keys differ from the input ones. CPU points split into _4K and _1080
            // flags, the USB list yields a black flag and a white flag, GPU flags gain a Result
            // prefix, the OS key becomes oOsInfo_ENUM, and UvcDevice has no input key at all.
            var oExpected = new Dictionary<string, bool>
            {
                { "MemoryCopySpeed_4K30", true }, { "MemoryCopySpeed_1080P60", false }, { "RamSize", true },
                { "CpuPoint_4K", true }, { "CpuPoint_1080", true }, { "DisplayPoint_4K", true }, { "oOsInfo_ENUM", true },
                { "Usb30Info_BlackList", false }, { "Usb30Info_WhiteList", true }, { "bIsX64", true },
                { "ResultbIsNvidia", true }, { "ResultbIsNvidiaIsSupportHardwareEnecode", true },
                { "ResultGT1030bIsNvidia", false }, { "ResultGT1030bIsNvidiaIsSupportHardwareEnecode", false },
                { "UvcDevice", true },
            };
            // Both sides are sorted by key because Assert.Equal compares sequences element by
            // element in order, and Dictionary enumeration order is not guaranteed.
            Assert.Equal(oExpected.OrderBy(x => x.Key), oResult.OrderBy(x => x.Key));
        }

        [Fact]
        public void TheKeysThePlugInAsksForAreEnough()
        {
            IDeviceInfo oDevice = CreatePlugIn();
            List<string> strNeedKeyList = oDevice.GetInputNessaryKeyWord();
            // The input is cut down to the keys GetInputNessaryKeyWord returns. If that list left
            // out a key that IsPcSupportDevice reads, this call would throw the missing-key
            // exception seen in MissingOrWronglyTypedValueThrows.
            Dictionary<string, bool> oResult = oDevice.IsPcSupportDevice(FullInput().Where(x => strNeedKeyList.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value));
            Assert.True(oResult["ResultbIsNvidia"]);
            Assert.False(oResult["ResultGT1030bIsNvidiaIsSupportHardwareEnecode"]);
        }

        /// <summary>
        /// Read the rows as boundary pairs. With PcType 2, display 8900 passes (FullInput) and 8899
        /// fails. With PcType 1, display 6000 passes and 5999 fails, while CPU 6500 passes both CPU
        /// flags and 5500 passes neither. With HDR off, even display 20000 fails DisplayPoint_4K.
        /// </summary>
        [Theory]
        [InlineData(0, true, 5500, 8900, true, true, true)]
        [InlineData(2, true, 4000, 8899, false, true, false)]
        [InlineData(1, true, 5500, 6000, false, false, true)]
        [InlineData(1, true, 6500, 5999, true, true, false)]
        [InlineData(2, false, 9000, 20000, true, true, false)]
        public void PcTypeSetsTheThresholds(int nPcType, bool bHdr, int nCpuPoint, int nDisplayPoint, bool bCpu4K, bool bCpu1080, bool bDisplay4K)
        {
            var oInput = FullInput();
            // Indexer assignment replaces only these values, so every other key FullInput supplies
            // stays in place and the call does not fail on a missing key.
            oInput["PcType"] = nPcType;
            oInput["IsSupportHdr"] = bHdr;
            oInput["CpuPoint"] = nCpuPoint;
            oInput["DisplayPoint"] = nDisplayPoint;
            Dictionary<string, bool> oResult = CreatePlugIn().IsPcSupportDevice(oInput);
            Assert.Equal(bCpu4K, oResult["CpuPoint_4K"]);
            Assert.Equal(bCpu1080, oResult["CpuPoint_1080"]);
            Assert.Equal(bDisplay4K, oResult["DisplayPoint_4K"]);
        }

        [Fact]
        public void EmbeddedUsbListsMatchThePnpIds()
        {
            var oInput = FullInput();
            // The single PnP ID here is one the plug-in's embedded lists place on the black list,
            // so both USB flags flip from their FullInput values.
            oInput["Usb30Info_PnpIdList"] = new Dictionary<int, Dictionary<string, string>> {
                { 0, new Dictionary<string, string> { { @"PCI\VEN_1B21&DEV_1042&SUBSYS_10421849&REV_00\4&2F8B2E5&0&00E5", "1.16.2.0" } } } };
            Dictionary<string, bool> oResult = CreatePlugIn().IsPcSupportDevice(oInput);
            Assert.True(oResult["Usb30Info_BlackList"]);
            Assert.False(oResult["Usb30Info_WhiteList"]);
        }

        /// <summary>
        /// A null value means the key is deleted; any other value replaces it with a string of the
        /// wrong runtime type. Messages are matched by prefix only, and for the PnP list only the
        /// common [IsPcSupportDevice] prefix is fixed.
        /// </summary>
        [Theory]
        [InlineData("CpuPoint", null, "[IsPcSupportDevice]Cannot found CpuPoint")]
        [InlineData("RamSize", "eight", "[IsPcSupportDevice][RamSize] type is not correct")]
        [InlineData("GT1030bIsNvidia", "yes", "[IsPcSupportDevice][GT1030bIsNvidia] type is not correct")]
        [InlineData("Usb30Info_PnpIdList", "PCI\\VEN_8086", "[IsPcSupportDevice]")]
        public void MissingOrWronglyTypedValueThrows(string strKey, object oValue, string strMessage)
        {
            var oInput = FullInput();
            if (oValue == null)
                oInput.Remove(strKey);
            else
                oInput[strKey] = oValue;
            // Assert.Throws demands the exact type Exception, so a derived exception type would
            // fail this test.
            Exception ex = Assert.Throws<Exception>(() => CreatePlugIn().IsPcSupportDevice(oInput));
            Assert.StartsWith(strMessage, ex.Message);
        }

        static CompatiblityList Load(string strXml)
        {
            // The text is encoded as UTF-8 into a MemoryStream because
            // LoadLocalDeviceLimitationDoc reads a stream, not a string.
            return new Compatiblity().LoadLocalDeviceLimitationDoc(new MemoryStream(Encoding.UTF8.GetBytes(strXml)));
        }

        [Fact]
        public void LimitationDocIsParsed()
        {
            // The document mixes valid entries with degenerate ones checked below: an unparsable
            // speed test, a UsbInfo with an empty ID, a board Info without a Name, an unknown
            // support type, and a second Device without an ID.
            CompatiblityList oList = Load(@"<Compatiblity ListVersion='42'>
  <Device ID='D1'>
    <SpeedTestInfo><SpeedTest Name='4K' ResolutionAndColorSize='3840x2160x12' FpsAndTimes='30x2' /><SpeedTest Name='Raw' ResolutionAndColorSize='1000' FpsAndTimes='axb' /></SpeedTestInfo>
    <USB IsNeedU3='true'>
      <BlackList><UsbInfo ID='VEN_1B6F'><DriverInfo BeforeVersion='1.0' AfterVersion='0.5' Version='0.7' /></UsbInfo><UsbInfo ID='' /></BlackList>
      <WhiteList><UsbInfo ID='VEN_8086' /></WhiteList>
    </USB>
    <MotherBoard><BlackList><Info Name='B1' Manufacturer='M' KeyWord='K' PortName='P' /><Info Manufacturer='NoName' /></BlackList><WhiteList><Info Name='W1' /></WhiteList></MotherBoard>
    <PlatformLimitation>
      <DisplayCard Type='NVIDIA' ven='10DE' CompareString='GTX'><Support Type='FullSupport' MemorySize='4' DisplayCardPoint='9000' CpuPoint='5000' MemoryCopySize='1920x1080' /></DisplayCard>
      <DisplayCard Type='Other'><Support Type='PartSupportB' /><Support Type='Odd' MemoryCopySize='77' /></DisplayCard>
    </PlatformLimitation>
  </Device>
  <Device><USB IsNeedU3='true' /></Device>
</Compatiblity>");
            Assert.Equal(42, oList.ListVersion);
            // Assert.Single shows that the second Device, which has no ID, is left out of
            // oDeviceList.
            DeviceLimitInfo oDevice = Assert.Single(oList.oDeviceList);
            Assert.Equal("D1", oDevice.strDeviceId);

            // '3840x2160x12' is read as the product of its parts: 3840 × 2160 × 12 = 99,532,800.
            // '30x2' is read as 30 × 2 = 60.
            Assert.Equal(3840L * 2160 * 12, oDevice.speedTestInfo[0].lResolutionAndColorSize);
            Assert.Equal(60, oDevice.speedTestInfo[0].lFpsAndTimes);
            // A single number is taken as it is, while 'axb' cannot be parsed and yields 0 instead
            // of failing the load.
            Assert.Equal(1000, oDevice.speedTestInfo[1].lResolutionAndColorSize);
            Assert.Equal(0, oDevice.speedTestInfo[1].lFpsAndTimes);

            Assert.True(oDevice.usbLimit.bIsNeedU3);
            // The UsbInfo with an empty ID is dropped, leaving one black-list entry.
            UsbInfo oBlack = Assert.Single(oDevice.usbLimit.BlackList);
            Assert.Equal("VEN_1B6F", oBlack.strUsbId);
            // The Version attribute lands in SpecialVersion, while After and Before keep their
            // text exactly as written.
            Assert.Equal(new[] { "0.5", "1.0", "0.7" }, new[] { oBlack.driverList[0].AfterVersion, oBlack.driverList[0].BeforeVersion, oBlack.driverList[0].SpecialVersion });
            Assert.Equal("VEN_8086", Assert.Single(oDevice.usbLimit.WhiteList).strUsbId);

            // The Info element without a Name is dropped, so only B1 remains on the black list.
            MotherBoardInfo oBoard = Assert.Single(oDevice.motherBoardLimit.BlackList);
            Assert.Equal(new[] { "B1", "M", "K", "P" }, new[] { oBoard.Name, oBoard.Manufacturer, oBoard.KeyWord, oBoard.PortName });
            Assert.Equal("W1", Assert.Single(oDevice.motherBoardLimit.WhiteList).Name);

            List<DisplayCard> oCards = oDevice.devicePlatformLimit.oPlatformLimitationInfo;
            Assert.Equal(DisplayCardType.NVIDIA, oCards[0].type);
            Assert.Equal("10DE", oCards[0].strVen);
            Assert.Equal("GTX", oCards[0].strCompareString);
            Assert.Equal(4, oCards[0].nMemorySize);
            SupportInfo oSupport = Assert.Single(oCards[0].oSupportInfo);
            Assert.Equal(SupportEnumType.FullSupport, oSupport.SupportType);
            Assert.Equal(9000, oSupport.nDisplayCardPoint);
            Assert.Equal(5000, oSupport.nCpuPoint);
            // '1920x1080' becomes the product 2,073,600.
            Assert.Equal(1920L * 1080, oSupport.lMemoryCopySizePoint);
            // Type 'Other' maps to CpuOnly. A card whose Support carries no MemorySize gets
            // nMemorySize 2, whereas the first card takes 4 from its Support element.
            Assert.Equal(DisplayCardType.CpuOnly, oCards[1].type);
            Assert.Equal(2, oCards[1].nMemorySize);
            // An unknown support Type string yields Unknown rather than an exception.
            Assert.Equal(new[] { SupportEnumType.PartSupportB, SupportEnumType.Unknown }, oCards[1].oSupportInfo.Select(x => x.SupportType).ToArray());
            // A MemoryCopySize without an 'x' is taken as the plain number 77.
            Assert.Equal(77, oCards[1].oSupportInfo[1].lMemoryCopySizePoint);
        }

        [Fact]
        public void BrokenLimitationDocGivesAnEmptyList()
        {
            // The document breaks off mid-element. The loader returns an empty CompatiblityList
            // instead of throwing: oDeviceList is null and ListVersion is 0, even though the root
            // carried 3.
            CompatiblityList oList = Load("<Compatiblity ListVersion='3'><Device ID='D1'>");
            Assert.Null(oList.oDeviceList);
            Assert.Equal(0, oList.ListVersion);
        }

        [Theory]
        [InlineData("1.0.0.150", true)]
        [InlineData("1.0.0.250", false)]
        [InlineData("1.0.0.50", false)]
        [InlineData("3.0.0.1", true)]
        [InlineData("2.0.0.7", true)]
        [InlineData("2.0.0.8", false)]
        [InlineData("1.0.x.150", false)]
        public void IsInListComparesDriverVersions(string strDriver, bool bExpected)
        {
            var oList = new List<DriverInfo>
            {
                new DriverInfo { AfterVersion = "1.0.0.100", BeforeVersion = "1.0.0.200" },
                new DriverInfo { AfterVersion = "3.0.0.0" },
                new DriverInfo { SpecialVersion = "2.0.0.7" },
            };
            Assert.Equal(bExpected, Compatiblity.IsInList(oList, strDriver));
        }
    }
}
