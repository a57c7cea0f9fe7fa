/*
 * Reads a device-compatibility XML document into nested value structs. For each device ID these
 * structs hold USB, motherboard and graphics-card rules, FAQ links and speed test figures. The
 * file also offers a driver-version range check and a plain HTTP file download.
 * LoadLocalDeviceLimitationDoc walks from the Compatiblity root through each Device element and
 * reads every attribute through GetAttributeValue, which turns missing nodes or attributes into
 * empty strings so that absent data falls back to defaults. IsInList turns dotted version strings
 * into comparable doubles and tests a current driver version against special versions and the
 * ranges bounded by BeforeVersion and AfterVersion. All three public methods catch every exception
 * and report failure only through their return value, and the XmlReaderSettings prepared in the
 * constructor is shared by every load on the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace Device
{
    public partial class Compatiblity
    {
        //性能优化
        //使用XmlReader优化读取compatibility的解析时间
        private XmlReaderSettings settings = new XmlReaderSettings();

        /// <summary>
        /// 构造函数，新建XML读取设置
        /// </summary>
        public Compatiblity()
        {
            // Dropping comments, processing instructions and whitespace leaves only element and
            // text nodes for the XPath queries below; these flags are set once here and reused by
            // every call of LoadLocalDeviceLimitationDoc on this instance.
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
        }

        /// <summary>
        /// Parsed from the Type attribute of each Support element; any other value, including a
        /// missing attribute, becomes Unknown.
        /// </summary>
        public enum SupportEnumType
        {
            FullSupport,
            PartSupportA,
            PartSupportB,
            Unknown
        };

        /// <summary>
        /// Parsed from the Type attribute of each DisplayCard element; an unrecognised or missing
        /// type is mapped to CpuOnly, so the loader never assigns Unknown.
        /// </summary>
        public enum DisplayCardType
        {
            Unknown,
            NVIDIA,
            AMD,
            INTEL,
            CpuOnly
        };

        /// <summary>
        /// Result of LoadLocalDeviceLimitationDoc; oDeviceList stays null if parsing fails before
        /// the Device elements are reached, and ListVersion stays 0 when the attribute is missing
        /// or not a whole number.
        /// </summary>
        public struct CompatiblityList
        {
            public List<DeviceLimitInfo> oDeviceList;
            public long ListVersion;
        }

        /// <summary>
        /// 装置限定信息
        /// </summary>
        public struct DeviceLimitInfo
        {
            /// <summary>
            /// Devices whose ID attribute is missing or blank are discarded at load time, so every
            /// loaded entry has a non-blank ID.
            /// </summary>
            public string strDeviceId;            // 装置ID
            public UsbLimit usbLimit;             // USB规则
            public PciLimit pciLimit;             // PCI规则
            /// <summary>
            /// mainBoardlimit
            /// </summary>
            public MotherBoardLimit motherBoardLimit;    // 主板规则
            /// <summary>
            /// Always given a fresh value during load; its inner list is null when the device has
            /// no PlatformLimitation element.
            /// </summary>
            public PlatformLimitationInfo devicePlatformLimit;    // 环境限制（显卡）
            /// <summary>
            /// Left with null fields when the device has no FaqUrl element; when FaqUrl exists,
            /// each culture whose child element or Url attribute is missing gets an empty string
            /// instead.
            /// </summary>
            public Url urlInfo;                   // 网址信息
            /// <summary>
            /// Null when the device has no SpeedTestInfo element; exact duplicate entries are
            /// skipped while loading.
            /// </summary>
            public List<SpeedTestInfo> speedTestInfo;      //SpeedTest信息
        }

        public struct CurrentDeviceInfo
        {
            public string strCurrentDeviceId;     //当前装置ID
            public string strCurrentUsbDeviceId;     //当前USB ID
            public string strCurrentUsbDriver;     //当前USB驱动程序
        }

        //建议装置变更时使用
        public struct RecommendInfo
        {
            public bool bIsRecommendChange;         //是否建议变更
            public string strRecommendId;            // 建议变更GPU ID	
        }

        
        //速度测试值
        public struct SpeedTestInfo
        {
            public string strName;
            /// <summary>
            /// Product of the numeric parts of ResolutionAndColorSize when it contains a lowercase
            /// x, or its plain numeric value otherwise; stays 0 when nothing parses or the product
            /// is 1 or less.
            /// </summary>
            public long lResolutionAndColorSize;
            public string ResolutionAndColorSize;
            /// <summary>
            /// Derived from FpsAndTimes by the same rule as lResolutionAndColorSize.
            /// </summary>
            public long lFpsAndTimes;
            public string FpsAndTimes;
        }
        

        /// <summary>
        /// PCI限制
        /// </summary>
        public struct PciLimit
        {
        }

        /// <summary>
        /// USB限制
        /// </summary>
        public struct UsbLimit
        {
            /// <summary>
            /// Set only when the IsNeedU3 attribute parses as a Boolean; otherwise it keeps the
            /// default false.
            /// </summary>
            public bool bIsNeedU3;                                        // 是否需要USB3.0
            /// <summary>
            /// Null when the USB element has no BlackList child and empty when that child has no
            /// UsbInfo elements; entries with a blank ID are never added.
            /// </summary>
            public List<UsbInfo> BlackList;                               // 错误USB列表
            /// <summary>
            /// Filled from the WhiteList child by the same rules as BlackList.
            /// </summary>
            public List<UsbInfo> WhiteList;                               // 正确USB列表
        }

        public struct Url
        {
            public string strUrlJaJP;                        // ja-JP 网址
            public string strUrlCnCN;                        // zh-CN 网址
            public string strUrlEnUS;                        // en-US 网址
        }

        /// <summary>
        /// USB设备信息
        /// </summary>
        public struct UsbInfo
        {
            /// <summary>
            /// Entries with a missing or blank ID are dropped during load, but a kept entry's
            /// driverList may be empty.
            /// </summary>
            public string strUsbId;                          // USB ID   
            public List<DriverInfo> driverList;              // 驱动版本     
        }

        public struct DriverInfo
        {
            public string BeforeVersion;                     //变更前      
            public string AfterVersion;                      //变更后     
            /// <summary>
            /// Loaded from the attribute named Version; IsInList treats an exact match with it as a
            /// hit before any range test.
            /// </summary>
            public string SpecialVersion;                    //特殊值
        }

        /// <summary>
        /// 主板相关的结构体
        /// </summary>
        public struct MotherBoardLimit
        {
            /// <summary>
            /// Null when the MotherBoard element has no BlackList child; Info entries are kept only
            /// when their Name attribute is non-blank, and WhiteList follows the same rule.
            /// </summary>
            public List<MotherBoardInfo> BlackList;                               // 错误主板信息列表
            public List<MotherBoardInfo> WhiteList;                               // 被允许的主板列表
        }

        public struct MotherBoardInfo
        {
            public string Name;
            public string KeyWord;
            public string Manufacturer;

            public string PortName;

        }

        public struct PlatformLimitationInfo
        {
            /// <summary>
            /// One entry per DisplayCard element in document order, with no de-duplication.
            /// </summary>
            public List<DisplayCard> oPlatformLimitationInfo;
        }

        public struct DisplayCard
        {
            public List<SupportInfo> oSupportInfo;            //支持信息列表
            public DisplayCardType type;        // 显卡类型  
            public string strCompareString;     // 显卡比较字符串   
            public string strVen;               // 显卡VEN名称 
            /// <summary>
            /// Taken from the MemorySize attribute of the card's Support elements: each Support
            /// element overwrites it, so the last one wins, and a missing or non-numeric value sets
            /// 2; a card with no Support elements keeps 0.
            /// </summary>
            public int nMemorySize;             // 显卡（虚拟机以外）的显存大小
        }

        public struct SupportInfo
        {
            public SupportEnumType SupportType;            //支持类型
            /// <summary>
            /// 0 when the DisplayCardPoint attribute is missing or not an integer; nCpuPoint
            /// follows the same rule.
            /// </summary>
            public int nDisplayCardPoint;                  //支持性分数
            public int nCpuPoint;                          //CPU分数
            /// <summary>
            /// Derived from strMemoryCopySize with the same product-of-parts rule as the speed test
            /// values.
            /// </summary>
            public long lMemoryCopySizePoint;              //主存复制速度分数
            public string strMemoryCopySize;       //复制内存大小 
        }

        /// <summary>
        /// 加载本地装置限制项文档
        /// </summary>
        /// <param name="ioFileStream">DeviceLimitation.xml文件流</param>
        public CompatiblityList LoadLocalDeviceLimitationDoc(Stream ioFileStream)
        {
            // Returned even after a failure: oDeviceList is a reference, so devices added before
            // an exception stay in the result.
            CompatiblityList oCompatibleInfo = new CompatiblityList();

            try
            {
                XmlDocument oXmlDocument = new XmlDocument();

                // The caller keeps ownership of ioFileStream, because these settings leave
                // CloseInput at its default of false and disposing the reader therefore does not
                // close the stream.
                using (XmlReader reader = XmlReader.Create(ioFileStream, settings))//优化解析时间
                {
                    // Skips any XML declaration or other leading non-content nodes so that Load
                    // starts at the root element.
                    reader.MoveToContent();

                    oXmlDocument.Load(reader);

                    // A missing Compatiblity root gives null here; GetAttributeValue tolerates
                    // that, but the SelectNodes call below then throws, which lands in the catch
                    // and leaves oDeviceList null.
                    XmlNode oCompatiblityNode = oXmlDocument.SelectSingleNode("Compatiblity");

                    long lV;
                    if (long.TryParse(GetAttributeValue(oCompatiblityNode, "ListVersion"), out lV))
                        oCompatibleInfo.ListVersion = lV;

                    XmlNodeList oDeviceNodeList = oCompatiblityNode.SelectNodes("Device");

                    if (oDeviceNodeList != null)
                    {
                        oCompatibleInfo.oDeviceList = new List<DeviceLimitInfo>();

                        foreach (var deviceItem in oDeviceNodeList)
                        {
                            XmlNode deviceNode = deviceItem as XmlNode;
                            if (deviceNode != null)
                            {
                                DeviceLimitInfo oDeviceLimitInfo = new DeviceLimitInfo();

                                // The ID is read first, but the device is added only at the end,
                                // after all of its sections have parsed; an exception in any
                                // section drops this device and every later one.
                                oDeviceLimitInfo.strDeviceId = GetAttributeValue(deviceNode, "ID");

                                XmlNode oFaqUrlNode = deviceNode.SelectSingleNode("FaqUrl");

                                // FAQ links are optional; without this node urlInfo keeps null
                                // strings rather than empty ones.
                                if (oFaqUrlNode != null)
                                {
                                    XmlNode oFaqUrlNodeJaJP = oFaqUrlNode.SelectSingleNode("ja-JP");
                                    oDeviceLimitInfo.urlInfo.strUrlJaJP = GetAttributeValue(oFaqUrlNodeJaJP, "Url");

                                    XmlNode oFaqUrlNodeZhCN = oFaqUrlNode.SelectSingleNode("zh-CN");
                                    oDeviceLimitInfo.urlInfo.strUrlCnCN = GetAttributeValue(oFaqUrlNodeZhCN, "Url");

                                    XmlNode oFaqUrlNodeEnUS = oFaqUrlNode.SelectSingleNode("en-US");
                                    oDeviceLimitInfo.urlInfo.strUrlEnUS = GetAttributeValue(oFaqUrlNodeEnUS, "Url");
                                }

                                XmlNode speedTestNode = deviceNode.SelectSingleNode("SpeedTestInfo");

                                if (speedTestNode != null)
                                {
                                    XmlNodeList speedTestNodeList = speedTestNode.SelectNodes("SpeedTest");
                                    // Created only when SpeedTestInfo exists, so speedTestInfo is
                                    // null for devices without one.
                                    oDeviceLimitInfo.speedTestInfo = new List<SpeedTestInfo>();
                                    foreach (var speedTestItem in speedTestNodeList)
                                    {
                                        XmlNode speedTest = speedTestItem as XmlNode;
                                        if (speedTest != null)
                                        {
                                            SpeedTestInfo tmpSpeedTest = new SpeedTestInfo();

                                            tmpSpeedTest.strName = GetAttributeValue(speedTest, "Name");
                                            tmpSpeedTest.ResolutionAndColorSize = GetAttributeValue(speedTest, "ResolutionAndColorSize");
                                            tmpSpeedTest.FpsAndTimes = GetAttributeValue(speedTest, "FpsAndTimes");

                                            long lValue = 0;
                                            if (!string.IsNullOrWhiteSpace(tmpSpeedTest.ResolutionAndColorSize))
                                            {
                                                // Values like 1920x1080x32 are split on a lowercase
                                                // x and multiplied: 1920 * 1080 * 32 gives 66355200.
                                                // A part that is not an integer is skipped rather
                                                // than failing the value, since TryParse sets nPart
                                                // to 0 but the multiplication runs only on success.
                                                if (tmpSpeedTest.ResolutionAndColorSize.Contains("x"))
                                                {
                                                    string[] args = tmpSpeedTest.ResolutionAndColorSize.Split('x');
                                                    if (args != null && args.Count() > 0)
                                                    {
                                                        long lProduct = 1;
                                                        foreach (var item in args)
                                                        {
                                                            int nPart = 1;
                                                            if (int.TryParse(item, out nPart))
                                                                lProduct = lProduct * nPart;
                                                        }

                                                        // A product of 1 or less, for example when no part
                                                        // parsed, leaves the field at 0 instead of storing
                                                        // 1.
                                                        if (lProduct > 1)
                                                            tmpSpeedTest.lResolutionAndColorSize = lProduct;
                                                    }
                                                }
                                                else
                                                {
                                                    // Without an x the whole string must parse as one
                                                    // long, such as 60; anything else, an uppercase X
                                                    // included, leaves the field at 0.
                                                    if (long.TryParse(tmpSpeedTest.ResolutionAndColorSize, out lValue))
                                                        tmpSpeedTest.lResolutionAndColorSize = lValue;
                                                }
                                            }

                                            if (!string.IsNullOrWhiteSpace(tmpSpeedTest.FpsAndTimes))
                                            {
                                                // Same conversion as for the resolution: 60x3
                                                // becomes 180.
                                                if (tmpSpeedTest.FpsAndTimes.Contains("x"))
                                                {
                                                    string[] args = tmpSpeedTest.FpsAndTimes.Split('x');
                                                    if (args != null && args.Count() > 0)
                                                    {
                                                        long lProduct = 1;
                                                        foreach (var item in args)
                                                        {
                                                            int nPart = 1;
                                                            if (int.TryParse(item, out nPart))
                                                                lProduct = lProduct * nPart;
                                                        }

                                                        if (lProduct > 1)
                                                            tmpSpeedTest.lFpsAndTimes = lProduct;
                                                    }
                                                }
                                                else
                                                {
                                                    if (long.TryParse(tmpSpeedTest.FpsAndTimes, out lValue))
                                                        tmpSpeedTest.lFpsAndTimes = lValue;
                                                }
                                            }

                                            // Contains uses the struct's field-by-field equality,
                                            // so an element that repeats every attribute of an
                                            // earlier one, and so every derived number too, is
                                            // skipped.
                                            if (!oDeviceLimitInfo.speedTestInfo.Contains(tmpSpeedTest))
                                                oDeviceLimitInfo.speedTestInfo.Add(tmpSpeedTest);
                                        }

                                    }
                                }

                                XmlNode oUsbNode = deviceNode.SelectSingleNode("USB");

                                if (oUsbNode != null)
                                {
                                    bool bIsNeedU3;
                                    // bool.TryParse accepts true or false in any letter case; any
                                    // other text leaves bIsNeedU3 false.
                                    if (bool.TryParse(GetAttributeValue(oUsbNode, "IsNeedU3"), out bIsNeedU3))
                                        oDeviceLimitInfo.usbLimit.bIsNeedU3 = bIsNeedU3;

                                    XmlNode blackListNode = oUsbNode.SelectSingleNode("BlackList");

                                    if (blackListNode != null)
                                    {
                                        XmlNodeList oUsbNodeList = blackListNode.SelectNodes("UsbInfo");

                                        if (oUsbNodeList != null)
                                        {
                                            oDeviceLimitInfo.usbLimit.BlackList = new List<UsbInfo>();

                                            foreach (var usbItem in oUsbNodeList)
                                            {
                                                XmlNode usbNode = usbItem as XmlNode;

                                                if (usbNode != null)
                                                {
                                                    UsbInfo oUsbInfo = new UsbInfo();

                                                    oUsbInfo.strUsbId = GetAttributeValue(usbNode, "ID");

                                                    XmlNodeList driverNodeList = usbNode.SelectNodes("DriverInfo");

                                                    if (driverNodeList != null)
                                                    {
                                                        oUsbInfo.driverList = new List<DriverInfo>();

                                                        foreach (var driveritem in driverNodeList)
                                                        {
                                                            XmlNode driveriNode = driveritem as XmlNode;

                                                            if (driveriNode != null)
                                                            {
                                                                DriverInfo oDriverInfo = new DriverInfo();

                                                                // Drivers are kept even when all three version
                                                                // attributes are blank, because IsInList drops blank
                                                                // versions itself.
                                                                oDriverInfo.AfterVersion = GetAttributeValue(driveriNode, "AfterVersion");
                                                                oDriverInfo.BeforeVersion = GetAttributeValue(driveriNode, "BeforeVersion");
                                                                oDriverInfo.SpecialVersion = GetAttributeValue(driveriNode, "Version");
                                                                oUsbInfo.driverList.Add(oDriverInfo);
                                                            }
                                                        }


                                                    }

                                                    // Only USB entries that have an ID are kept, so
                                                    // callers can match on strUsbId without checking for
                                                    // blank values.
                                                    if (!string.IsNullOrWhiteSpace(oUsbInfo.strUsbId))
                                                        oDeviceLimitInfo.usbLimit.BlackList.Add(oUsbInfo);
                                                }
                                            }
                                        }
                                    }

                                    // The white list is parsed by the same steps as the black
                                    // list, into its own list.
                                    XmlNode whiteListNode = oUsbNode.SelectSingleNode("WhiteList");

                                    if (whiteListNode != null)
                                    {
                                        XmlNodeList oUsbNodeList = whiteListNode.SelectNodes("UsbInfo");

                                        if (oUsbNodeList != null)
                                        {
                                            oDeviceLimitInfo.usbLimit.WhiteList = new List<UsbInfo>();

                                            foreach (var usbItem in oUsbNodeList)
                                            {
                                                XmlNode usbNode = usbItem as XmlNode;

                                                if (usbNode != null)
                                                {
                                                    UsbInfo oUsbInfo = new UsbInfo();

                                                    oUsbInfo.strUsbId = GetAttributeValue(usbNode, "ID");

                                                    XmlNodeList driverNodeList = usbNode.SelectNodes("DriverInfo");

                                                    if (driverNodeList != null)
                                                    {
                                                        oUsbInfo.driverList = new List<DriverInfo>();

                                                        foreach (var driveritem in driverNodeList)
                                                        {
                                                            XmlNode driveriNode = driveritem as XmlNode;

                                                            if (driveriNode != null)
                                                            {
                                                                DriverInfo oDriverInfo = new DriverInfo();

                                                                oDriverInfo.AfterVersion = GetAttributeValue(driveriNode, "AfterVersion");
                                                                oDriverInfo.BeforeVersion = GetAttributeValue(driveriNode, "BeforeVersion");
                                                                oDriverInfo.SpecialVersion = GetAttributeValue(driveriNode, "Version");
                                                                oUsbInfo.driverList.Add(oDriverInfo);
                                                            }
                                                        }
                                                    }

                                                    if (!string.IsNullOrWhiteSpace(oUsbInfo.strUsbId))
                                                        oDeviceLimitInfo.usbLimit.WhiteList.Add(oUsbInfo);
                                                }
                                            }
                                        }
                                    }
                                   
                                }
                                //主板限制
                                XmlNode oMotherBoardNode = deviceNode.SelectSingleNode("MotherBoard");
                                // Motherboard rules are optional, and each of the two lists is
                                // created only when its element is present.
                                if (oMotherBoardNode != null)
                                {
                                    XmlNode oMotherBoardBlackNode = oMotherBoardNode.SelectSingleNode("BlackList");
                                    if (oMotherBoardBlackNode != null)
                                    {
                                        XmlNodeList oMotherBoardNodeList = oMotherBoardBlackNode.SelectNodes("Info");
                                        if (oMotherBoardNodeList != null)
                                        {
                                            oDeviceLimitInfo.motherBoardLimit.BlackList = new List<MotherBoardInfo>();
                                            foreach (var oMotherBoardInfoItem in oMotherBoardNodeList)
                                            {
                                                XmlNode oMotherBoardInfoNode = oMotherBoardInfoItem as XmlNode;
                                                if (oMotherBoardInfoNode != null)
                                                {
                                                    MotherBoardInfo oMotherBoardInfo = new MotherBoardInfo();
                                                    oMotherBoardInfo.Name = GetAttributeValue(oMotherBoardInfoNode, "Name");
                                                    oMotherBoardInfo.Manufacturer = GetAttributeValue(oMotherBoardInfoNode, "Manufacturer");
                                                    oMotherBoardInfo.KeyWord = GetAttributeValue(oMotherBoardInfoNode, "KeyWord");
                                                    oMotherBoardInfo.PortName = GetAttributeValue(oMotherBoardInfoNode, "PortName");
                                                    // Entries need a Name; Manufacturer, KeyWord and
                                                    // PortName may be empty strings.
                                                    if (!string.IsNullOrWhiteSpace(oMotherBoardInfo.Name))
                                                        oDeviceLimitInfo.motherBoardLimit.BlackList.Add(oMotherBoardInfo);
                                                }
                                            }
                                        }
                                    }

                                    XmlNode oMotherBoardWhiteNode = oMotherBoardNode.SelectSingleNode("WhiteList");
                                    if (oMotherBoardWhiteNode != null)
                                    {
                                        XmlNodeList oMotherBoardNodeList = oMotherBoardWhiteNode.SelectNodes("Info");
                                        if (oMotherBoardNodeList != null)
                                        {
                                            oDeviceLimitInfo.motherBoardLimit.WhiteList = new List<MotherBoardInfo>();
                                            foreach (var oMotherBoardInfoItem in oMotherBoardNodeList)
                                            {
                                                XmlNode oMotherBoardInfoNode = oMotherBoardInfoItem as XmlNode;
                                                if (oMotherBoardInfoNode != null)
                                                {
                                                    MotherBoardInfo oMotherBoardInfo = new MotherBoardInfo();
                                                    oMotherBoardInfo.Name = GetAttributeValue(oMotherBoardInfoNode, "Name");
                                                    oMotherBoardInfo.Manufacturer = GetAttributeValue(oMotherBoardInfoNode, "Manufacturer");
                                                    oMotherBoardInfo.KeyWord = GetAttributeValue(oMotherBoardInfoNode, "KeyWord");
                                                    oMotherBoardInfo.PortName = GetAttributeValue(oMotherBoardInfoNode, "PortName");
                                                    if (!string.IsNullOrWhiteSpace(oMotherBoardInfo.Name))
                                                        oDeviceLimitInfo.motherBoardLimit.WhiteList.Add(oMotherBoardInfo);
                                                }
                                            }
                                        }
                                    }
                                }

                                //显卡限制
                                oDeviceLimitInfo.devicePlatformLimit = new PlatformLimitationInfo();

                                XmlNode oGPUNode = deviceNode.SelectSingleNode("PlatformLimitation");

                                if (oGPUNode != null)
                                {
                                    XmlNodeList oGPUNodeList = oGPUNode.SelectNodes("DisplayCard");

                                    if (oGPUNodeList != null)
                                    {
                                        oDeviceLimitInfo.devicePlatformLimit.oPlatformLimitationInfo = new List<DisplayCard>();

                                        foreach (var type in oGPUNodeList)
                                        {
                                            XmlNode typeNode = type as XmlNode;

                                            if (typeNode != null)
                                            {
                                                DisplayCard oDisplayCard = new DisplayCard();

                                                oDisplayCard.oSupportInfo = new List<SupportInfo>();

                                                oDisplayCard.strVen = GetAttributeValue(typeNode, "ven");

                                                oDisplayCard.strCompareString = GetAttributeValue(typeNode, "CompareString");

                                                // Type matching is exact and case-sensitive, so a
                                                // lowercase nvidia or a missing Type yields CpuOnly.
                                                switch (GetAttributeValue(typeNode, "Type"))
                                                {
                                                    case "NVIDIA": oDisplayCard.type = DisplayCardType.NVIDIA; break;
                                                    case "AMD": oDisplayCard.type = DisplayCardType.AMD; break;
                                                    case "INTEL": oDisplayCard.type = DisplayCardType.INTEL; break;
                                                    default: oDisplayCard.type = DisplayCardType.CpuOnly; break;
                                                }

                                                #region support info

                                                XmlNodeList oSupportNodeList = typeNode.SelectNodes("Support");

                                                if (oSupportNodeList != null)
                                                {
                                                    foreach (var spType in oSupportNodeList)
                                                    {
                                                        XmlNode spNode = spType as XmlNode;

                                                        if (spNode != null)
                                                        {
                                                            var spInfo = new SupportInfo();

                                                            // Exact, case-sensitive match; anything else becomes
                                                            // Unknown.
                                                            switch (GetAttributeValue(spNode, "Type"))
                                                            {
                                                                case "FullSupport": spInfo.SupportType = SupportEnumType.FullSupport; break;
                                                                case "PartSupportA": spInfo.SupportType = SupportEnumType.PartSupportA; break;
                                                                case "PartSupportB": spInfo.SupportType = SupportEnumType.PartSupportB; break;
                                                                default: spInfo.SupportType = SupportEnumType.Unknown; break;
                                                            }

                                                            int memSize;
                                                            // MemorySize sits on each Support element but is
                                                            // stored on the enclosing card, so the last Support
                                                            // element decides the value; 2 is used when it is
                                                            // missing or not an integer.
                                                            if (int.TryParse(GetAttributeValue(spNode, "MemorySize"), out memSize))
                                                                oDisplayCard.nMemorySize = memSize;
                                                            else
                                                                oDisplayCard.nMemorySize = 2;

                                                            int nDPoint = 0;
                                                            if (int.TryParse(GetAttributeValue(spNode, "DisplayCardPoint"), out nDPoint))
                                                                spInfo.nDisplayCardPoint = nDPoint;

                                                            int nCpuPoint = 0;
                                                            if (int.TryParse(GetAttributeValue(spNode, "CpuPoint"), out nCpuPoint))
                                                                spInfo.nCpuPoint = nCpuPoint;

                                                            spInfo.strMemoryCopySize = GetAttributeValue(spNode, "MemoryCopySize");

                                                            long lValue = 0;
                                                            // MemoryCopySize follows the same rule as the speed
                                                            // test sizes: 4x1024 gives 4096, a plain 512 gives
                                                            // 512, and blank or unparsable text leaves 0.
                                                            if (!string.IsNullOrWhiteSpace(spInfo.strMemoryCopySize))
                                                            {
                                                                if (spInfo.strMemoryCopySize.Contains("x"))
                                                                {
                                                                    string[] args = spInfo.strMemoryCopySize.Split('x');
                                                                    if (args != null && args.Count() > 0)
                                                                    {
                                                                        long lProduct = 1;
                                                                        foreach (var item in args)
                                                                        {
                                                                            int nPart = 1;
                                                                            if (int.TryParse(item, out nPart))
                                                                                lProduct = lProduct * nPart;
                                                                        }

                                                                        if (lProduct > 1)
                                                                            spInfo.lMemoryCopySizePoint = lProduct;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (long.TryParse(spInfo.strMemoryCopySize, out lValue))
                                                                        spInfo.lMemoryCopySizePoint = lValue;
                                                                }
                                                            }

                                                            // Every Support element is added whatever its parsed
                                                            // values are, Unknown types included.
                                                            oDisplayCard.oSupportInfo.Add(spInfo);
                                                        }
                                                    }
                                                }
                                                #endregion

                                                // Cards are added with no check on Type, ven or
                                                // CompareString, so those strings may be empty.
                                                oDeviceLimitInfo.devicePlatformLimit.oPlatformLimitationInfo.Add(oDisplayCard);
                                            }
                                        }
                                    }
                                }

                                // Devices with a blank ID are parsed in full but discarded here.
                                if (!string.IsNullOrWhiteSpace(oDeviceLimitInfo.strDeviceId))
                                    oCompatibleInfo.oDeviceList.Add(oDeviceLimitInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // A caller can tell a failed parse only by oDeviceList being null or holding fewer
            // devices than the document has.
            return oCompatibleInfo;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="ElementNode">节点</param>
        /// <param name="strAttributeName">属性名</param>
        /// <returns>属性的值</returns>
        private string GetAttributeValue(XmlNode ElementNode, string strAttributeName)
        {
            // Returns an empty string, not null, when the node is null, when it has no attribute
            // collection (as with non-element nodes) or when the named attribute is absent; every
            // parse in the loader relies on this to read optional attributes without null checks.
            string strValue = "";

            if (ElementNode == null || ElementNode.Attributes == null)
                return strValue;

            // The name lookup is exact, so attribute names in the document must match in letter
            // case.
            XmlAttribute oAttribute = ElementNode.Attributes[strAttributeName];

            if (oAttribute != null)
            {
                strValue = oAttribute.Value;
            }

            return strValue;
        }


        /// <summary>
        /// 比较usb版本
        /// </summary>
        /// <param name="oList">版本</param>
        /// <param name="strCurrentUsbDriver">当前usb版本</param>
        /// <returns></returns>
        public static bool IsInList(List<DriverInfo> oList, string strCurrentUsbDriver, bool bIsBlackList = true)
        {
            // Any exception, such as a null list, a null current version, a non-numeric version
            // part or a version too short for the decimal point position, is caught below and
            // yields false.
            bool bResult = false;

            try
            {
                // Blank versions of each kind are dropped before splitting, so one driver entry
                // may contribute only some of its three versions.
                List<string[]> strAfterVersionSplitList = oList.Where(x => !string.IsNullOrWhiteSpace(x.AfterVersion)).ToList().Select(x => x.AfterVersion.Split('.')).ToList();
                List<string[]> strBeforeVersionSplitList = oList.Where(x => !string.IsNullOrWhiteSpace(x.BeforeVersion)).ToList().Select(x => x.BeforeVersion.Split('.')).ToList();
                List<string[]> strSpecialVersionSplitList = oList.Where(x => !string.IsNullOrWhiteSpace(x.SpecialVersion)).ToList().Select(x => x.SpecialVersion.Split('.')).ToList();

                // int.Parse throws on a non-numeric or empty part, as in 1..2, which ends the
                // whole check with false.
                List<int[]> intAfterVersionSplitList = strAfterVersionSplitList.Select(x => x.ToList().Select(y => int.Parse(y)).ToArray()).ToList();
                List<int[]> intBeforeVersionSplitList = strBeforeVersionSplitList.Select(x => x.ToList().Select(y => int.Parse(y)).ToArray()).ToList();
                List<int[]> intSpecialVersionSplitList = strSpecialVersionSplitList.Select(x => x.ToList().Select(y => int.Parse(y)).ToArray()).ToList();

                IEnumerable<int> afterversion_maxparts = intAfterVersionSplitList.Select(x => x.Max());
                int afterversion_max = afterversion_maxparts.Count() > 0 ? afterversion_maxparts.Max() : 0;
                IEnumerable<int> beforeversion_maxparts = intBeforeVersionSplitList.Select(x => x.Max());
                int beforeversion_max = beforeversion_maxparts.Count() > 0 ? beforeversion_maxparts.Max() : 0;
                IEnumerable<int> specialversion_maxparts = intSpecialVersionSplitList.Select(x => x.Max());
                int specialversion_max = specialversion_maxparts.Count() > 0 ? specialversion_maxparts.Max() : 0;
                // The largest single part across all listed versions fixes the pad width; the
                // current version's own parts do not count toward it.
                int nMaxPart = Math.Max(Math.Max(afterversion_max, beforeversion_max), specialversion_max);
                // Digit count of that largest part: 30 gives a width of 2, and 1234 gives 4.
                int nMaxLength = nMaxPart.ToString().Length;
                int nHalf = strCurrentUsbDriver.Split('.').Length * nMaxLength / 2;

                // Each part is left-padded with zeros to the common width so that the joined
                // strings line up digit by digit.
                List<string[]> strSpecialVersionSplitFormatList = intSpecialVersionSplitList.Select(x => x.ToList().Select(y => y.ToString("D" + nMaxLength.ToString())).ToArray()).ToList();
                List<string[]> strBeforeVersionSplitFormatList = intBeforeVersionSplitList.Select(x => x.ToList().Select(y => y.ToString("D" + nMaxLength.ToString())).ToArray()).ToList();
                List<string[]> strAfterVersionSplitFormatList = intAfterVersionSplitList.Select(x => x.ToList().Select(y => y.ToString("D" + nMaxLength.ToString())).ToArray()).ToList();

                List<double> doubleSpecialVersionSplitList = strSpecialVersionSplitFormatList.Select(x => double.Parse(string.Join("", x.Select(p => p.ToString()).ToArray()).Insert(nHalf, "."))).ToList();
                List<double> doubleBeforeVersionSplitList = strBeforeVersionSplitFormatList.Select(x => double.Parse(string.Join("", x.Select(p => p.ToString()).ToArray()).Insert(nHalf, "."))).ToList();
                List<double> doubleAfterVersionSplitList = strAfterVersionSplitFormatList.Select(x => double.Parse(string.Join("", x.Select(p => p.ToString()).ToArray()).Insert(nHalf, "."))).ToList();

                double doubleCurrentDrvVersion_Max = double.Parse(string.Join("", strCurrentUsbDriver.Split('.').ToList().Select(x => int.Parse(x).ToString("D" + nMaxLength.ToString())).ToArray()).Insert(nHalf, "."));
                // An exact match with any special version returns true before any range test.
                if (doubleSpecialVersionSplitList.Contains(doubleCurrentDrvVersion_Max))
                {
                    bResult = true;
                }
                else
                {
                    // Ascending order lets the loops below find the nearest bound on each side of
                    // a range.
                    doubleAfterVersionSplitList.Sort();
                    doubleBeforeVersionSplitList.Sort();

                    // LastOrDefault gives the largest value, or 0 when there are no versions of
                    // that kind.
                    double before_max = doubleBeforeVersionSplitList.LastOrDefault();
                    double after_max = doubleAfterVersionSplitList.LastOrDefault();

                    // Before-range test: the current version matches when it is at or below some
                    // BeforeVersion and not below the largest AfterVersion under that bound. With
                    // Before 2.0 and After 3.0, 1.5 has no lower after bound, so data is 0 and it
                    // matches, while 2.5 is above before_max and skips this branch.
                    if (!bResult && (doubleCurrentDrvVersion_Max <= before_max))
                    {
                        foreach (var before in doubleBeforeVersionSplitList)
                        {
                            // Largest AfterVersion strictly below this bound, or 0 if there is
                            // none; 0 is read as no lower limit.
                            double data = doubleAfterVersionSplitList.FindAll(x => x < before).LastOrDefault();
                            if (data == 0 || doubleCurrentDrvVersion_Max >= data)
                            {
                                if (doubleCurrentDrvVersion_Max <= before)
                                {
                                    bResult = true;
                                    break;
                                }
                            }
                        }
                    }

                    // After-range test: only current versions at or above the largest AfterVersion
                    // can match. With After 3.0 and no BeforeVersion above it, 3.1 matches while
                    // 2.5 is rejected.
                    if (!bResult && doubleCurrentDrvVersion_Max >= after_max)
                    {
                        foreach (var after in doubleAfterVersionSplitList)
                        {
                            // Smallest BeforeVersion strictly above this AfterVersion, or 0 if
                            // there is none, which is read as no upper limit.
                            double data = doubleBeforeVersionSplitList.FindAll(x => x > after).FirstOrDefault();
                            if (data == 0 || doubleCurrentDrvVersion_Max <= data)
                            {
                                if (doubleCurrentDrvVersion_Max >= after)
                                {
                                    bResult = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // True for a special-version match or a range hit; false otherwise and after any
            // exception.
            return bResult;
        }


        //将远程文件下载到本地
        public bool DownLoadFile(string url, string FullFileName)
        {
            // Returns true only after the response body has been copied to its end; any exception,
            // including an error status that makes GetResponse throw, returns false.
            try
            {
                // HttpWebRequest.Create returns a WebRequest subtype chosen by the URL scheme, so
                // the cast throws for schemes other than HTTP or HTTPS, and that also ends in
                // false.
                HttpWebRequest Myrq = (HttpWebRequest)HttpWebRequest.Create(url);
                using (HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse())
                {
                    long totalBytes = myrp.ContentLength;
                    Stream st = myrp.GetResponseStream();
                    // The body is copied in 8192-byte chunks, and Read returning 0 marks the end
                    // of the stream.
                    byte[] by = new byte[8192];
                    // FileMode.Create replaces any existing file at FullFileName, so a failure
                    // after this point leaves a partial file in place of the old one.
                    using (FileStream so = new FileStream(FullFileName, FileMode.Create, FileAccess.ReadWrite))
                    {
                        int osize = 0;
                        do
                        {
                            osize = st.Read(by, 0, by.Length);
                            if (osize > 0)
                            {
                                so.Write(by, 0, osize);
                            }
                        }
                        while (osize > 0);
                        so.Close();
                        myrp.Close();
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

    }
}
