/*
 * Holds the display state for one device in a check list: its names, product details, icon,
 * selection flags and the outcome of a hardware and operating system check. Callers assign a
 * dictionary of named boolean check outcomes to DetectResult, whose setter runs UpdateResultState.
 * That method reads fixed keys and sets an exist/pass flag pair for each check, plus a result type
 * for some checks. It builds a list of DeviceResultRecommand rows, folds all pairs into
 * nDeviceResult and then creates a ResultListControl for this item on the WPF dispatcher thread.
 * Setters raise OnPropertyChanged so bound views pick up every change.
 */
using DeviceControllerInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace UiLibrary.VIEWMODEL
{
    /// <summary>
    /// View model for one device row. Each public setter stores its value and raises
    /// OnPropertyChanged with the property's own name, even when the value is unchanged. Some
    /// setters also notify a derived property or call into Singleton.mainWindowViewModel.
    /// </summary>
    public class DeviceItemViewModel : ViewModelBase
    {
        #region Private Variables
        /**是否选中 此设备的检查*/
        private bool m_bSelectDevice = false;
        
        /// <summary>
        /// 设备是否已选中
        /// </summary>
        private bool m_bIsAnalyzeSelect = false;

        /// <summary>
        /// CPU点数相关测试是否通过
        /// </summary>
        private bool m_bCpuPointTestPass = false;

        /// <summary>
        /// Each Exist flag below is paired with the Pass flag above it. UpdateResultState sets
        /// Exist when at least one of that check's dictionary keys is present. A check whose Exist
        /// is false is skipped both in the result rows and in the final verdict.
        /// </summary>
        private bool m_bCpuTestExist = false;

        /// <summary>
        /// 显卡点数相关测试是否通过
        /// </summary>
        private bool m_bVgaPointTestPass = false;
        /// <summary>
        /// True when either DisplayPoint_4K or DisplayPoint_1080 is in DetectResult.
        /// </summary>
        private bool m_bVgaTestExist = false;

        /// <summary>
        /// 内存大小相关测试是否通过
        /// </summary>
        private bool m_bMemorySizeTestPass = false;
        /// <summary>
        /// True only when the RamSize key is present.
        /// </summary>
        private bool m_bMemorySizeTestExist = false;

        /// <summary>
        /// 内存单双通道速度相关测试是否通过
        /// </summary>
        private bool m_bMemoryCopyTestPass = false;
        /// <summary>
        /// True when any of the four MemoryCopySpeed keys is present.
        /// </summary>
        private bool m_bMemoryCopyTestExist = false;
        
        /// <summary>
        /// USB3.0兼容性测试是否通过
        /// </summary>
        private bool m_bUsb30CompatibilityTestPass = false;
        /// <summary>
        /// True when any of the Compatible, DriverNeedUpdate, BlackList or WhiteList USB keys is
        /// present.
        /// </summary>
        private bool m_bUsb30CompatibilityTestExist = false;

        /// <summary>
        /// 主板兼容性测试通过否
        /// </summary>
        private bool m_bMotherBoardCompatibilityTestPass = false;
        /// <summary>
        /// True when any of the two AMD keys or the motherboard blacklist or whitelist key is
        /// present. The Intel key alone does not set it, so a dictionary with only that key
        /// produces no motherboard row.
        /// </summary>
        private bool m_bMotherBoardCompatibilityTestExist = false;

        /// <summary>
        /// 操作系统检查是否通过
        /// </summary>
        private bool m_bOsInfoTestPass = false;
        /// <summary>
        /// True when either oOsInfo_ENUM or bIsX64 is present.
        /// </summary>
        private bool m_bOsInfoTestExist = false;

        /// <summary>
        /// PCType检查是否通过
        /// </summary>
        private bool m_bPcTypeTestPass = false;
        /// <summary>
        /// True only when the PcType key is present.
        /// </summary>
        private bool m_bPcTypeTestExist = false;

        /// <summary>
        /// 设备名称（通用）
        /// </summary>
        private string m_strDeviceNameGlobal = "";

        /// <summary>
        /// 设备名称（日文）
        /// </summary>
        private string m_strDeviceNameJp = "";

        /// <summary>
        /// CPU测试结果
        /// </summary>
        private int m_nCpuTestResultType = -1;

        /// <summary>
        /// Vga性能对比检测结果
        /// </summary>
        private int m_nVgaTestResultType = -1;

        /// <summary>
        /// USB3.0兼容性结果
        /// </summary>
        private int m_nUsb30CompatibilityTestResultType = -1;

        /// <summary>
        /// 主板兼容性测试结果
        /// </summary>
        private int m_nMotherBoardCompatibilityTestResultType = -1;

        /// <summary>
        /// 操作系统测试结果
        /// </summary>
        private int m_nOsInfoTestResultType = -1;

        /// <summary>
        /// 结果显示列表
        /// </summary>
        private ObservableCollection<DeviceResultRecommand> m_DeviceResultRecomandList = new ObservableCollection<DeviceResultRecommand>();
        #endregion // end region[private variables]

        #region ctor[构造函数]
        /// <summary>
        /// ctor[构造函数]
        /// </summary>
        /// <param name="globalName">产品名称</param>
        /// <param name="JpName">日文产品名称</param>
        public DeviceItemViewModel(string globalName, string JpName)
        {
            // A null, empty or whitespace name leaves the field at its empty-string default, so
            // strDeviceName and strIdentifyName never return null.
            if (!string.IsNullOrWhiteSpace(globalName))
            {
                m_strDeviceNameGlobal = globalName;
            }

            if (!string.IsNullOrWhiteSpace(JpName))
            {
                m_strDeviceNameJp = JpName;
            }
        }
        #endregion

        #region Device相关绑定

        /// <summary>
        /// Always returns the global name, whatever the culture, so its value does not change when
        /// the UI language changes.
        /// </summary>
        public string strIdentifyName
        {
            get
            {
                return m_strDeviceNameGlobal;
            }
        }

        /// <summary>
        /// Raises a change only for strDeviceName. Call it after Singleton.strCulture changes: that
        /// getter reads the culture on every call and has no setter of its own to announce the new
        /// value.
        /// </summary>
        public void UpdateDeviceName()
        {
            OnPropertyChanged("strDeviceName");
        }

        /// <summary>
        /// 系机名称
        /// </summary>
        /** @{Device名字*/
        public string strDeviceName
        {
            get
            {
                // The comparison with ja-JP ignores case, so ja-jp also selects the Japanese name.
                // A null culture or any other value falls through to the global name. If the
                // Japanese name was blank at construction, this returns an empty string rather
                // than the global name.
                if (Singleton.strCulture != null
                    && Singleton.strCulture.Equals("ja-JP", StringComparison.InvariantCultureIgnoreCase))
                {
                    return m_strDeviceNameJp;
                }

                return m_strDeviceNameGlobal;
            }
        }

        /// <summary>
        /// 仕様:国が指定しているHDCP機器の名称
        /// </summary>
        /** @{Device的名称*/
        private string m_strDeviceProductName = "";
        public string strDeviceProductName
        {
            get
            {
                return m_strDeviceProductName;
            }

            set
            {
                m_strDeviceProductName = value;
                OnPropertyChanged("strDeviceProductName");
            }
        }

        /// <summary>
        /// 仕様:捜しているHDCP機器の製品ページのURL
        /// </summary>
        /** @{Device产品地址*/
        private string m_strDeviceProductUrl = "";
        public string strDeviceProductUrl
        {
            get
            {
                return m_strDeviceProductUrl;
            }

            set
            {
                m_strDeviceProductUrl = value;
                OnPropertyChanged("strDeviceProductUrl");
            }
        }
        /** @}*/

        /// <summary>
        /// Device劢态库版本
        /// </summary>
        /** @{Device动态库版本号*/
        private Version m_DeviceDllVersion = new Version();
        /// <summary>
        /// Starts as a default Version, which is 0.0 until a caller assigns one.
        /// </summary>
        public Version DeviceDllVersion
        {
            get
            {
                return m_DeviceDllVersion;
            }

            set
            {
                m_DeviceDllVersion = value;
                OnPropertyChanged("DeviceDllVersion");
            }
        }
        /** @}*/

        /// <summary>
        /// 设备是否已选中
        /// </summary>
        public bool bSelectDevice
        {
            get
            {
                return m_bSelectDevice;
            }

            set
            {
                m_bSelectDevice = value;
                this.OnPropertyChanged("bSelectDevice");

                // After notifying, the setter asks the main window view model to re-evaluate its
                // start state, so every toggle of a device's selection reaches it. The null check
                // lets selection change before that view model exists.
                if (Singleton.mainWindowViewModel != null)
                {
                    Singleton.mainWindowViewModel.UpdateStartState();
                }
            }
        }

        /// <summary>
        /// 设备图标
        /// </summary>
        /** @{设备图标*/
        private BitmapImage m_oDeviceImage = new BitmapImage();
        /// <summary>
        /// Starts as an empty BitmapImage with no source until a caller assigns one.
        /// </summary>
        public BitmapImage oDeviceImage
        {
            get
            {
                return m_oDeviceImage;
            }
            set
            {
                m_oDeviceImage = value;
                this.OnPropertyChanged("oDeviceImage");
            }
        }
        /** @}*/

        /// <summary>
        /// 设备校验结果
        /// </summary>
        /** @{设备检查结果*/
        private int m_nDeviceResult = -1;
        /// <summary>
        /// Overall verdict written at the end of UpdateResultState: 0 when every present check
        /// passed, 2 when every present check failed, 3 for the moderate motherboard case and 1 for
        /// any other mix. It is -1 until the first run.
        /// </summary>
        public int nDeviceResult
        {
            get
            {
                return m_nDeviceResult;
            }
            set
            {
                m_nDeviceResult = value;
                this.OnPropertyChanged("nDeviceResult");
                // strDeviceStateImage is computed from this value and has no setter, so its change
                // must be raised here or the bound icon would keep showing the old state.
                this.OnPropertyChanged("strDeviceStateImage");
            }
        }

        /// <summary>
        /// 获取设备的图标
        /// </summary>
        public string strDeviceStateImage
        {
            get
            {
                string resultImg = "";
                // Maps the verdict to a pack URI inside this assembly: 0 gives the done icon, 1
                // the warning icon, 2 the error icon and 3 the info icon. The initial -1 and any
                // other value fall to the same warning icon as 1, so the binding always gets a
                // valid path.
                switch (nDeviceResult)
                {
                    case 0:
                        resultImg = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_done.png";
                        break;
                    case 1:
                        resultImg = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_warning2.png";
                        break;
                    case 2:
                        resultImg = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_error.png";
                        break;
                    case 3:
                        resultImg = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_info.png";
                        break;
                    default:
                        resultImg = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_warning2.png";
                        break;
                }

                return resultImg;
            }
        }
        /** @}*/

        /// <summary>
        /// 设备是否已选中
        /// </summary>
        public bool bIsAnalyzeSelect
        {
            get
            {
                return m_bIsAnalyzeSelect;
            }

            set
            {
                m_bIsAnalyzeSelect = value;
                this.OnPropertyChanged("bIsAnalyzeSelect");
            }
        }
        #endregion

        #region Device 校验结果相关的变量

        /// <summary>
        /// 全部校验结果
        /// </summary>
        private Dictionary<string, bool> m_DetectResult = new Dictionary<string, bool>();
        /// <summary>
        /// Maps check names to boolean outcomes and drives every result flag. UpdateResultState
        /// only looks up fixed key names, so unknown keys are ignored. A missing key means that
        /// sub-check is absent, not failed.
        /// </summary>
        public Dictionary<string, bool> DetectResult
        {
            get
            {
                return m_DetectResult;
            }

            set
            {
                // Recomputation happens only on assignment: editing the returned dictionary in
                // place does not rerun UpdateResultState, so callers must assign a dictionary (or
                // call UpdateResultState) afterwards. The value must not be null, since
                // UpdateResultState calls TryGetValue on it directly.
                m_DetectResult = value;
                // The flags and rows are rebuilt before DetectResult's own change is raised, so
                // listeners of that change already see the new results.
                UpdateResultState();
                this.OnPropertyChanged("DetectResult");
            }
        }

        /// <summary>
        /// CPU点数关联测试是否通过
        /// </summary>
        public bool bCpuPointTestPass
        {
            get
            {
                return m_bCpuPointTestPass;
            }

            set
            {
                m_bCpuPointTestPass = value;
                this.OnPropertyChanged("bCpuPointTestPass");
            }
        }

        /// <summary>
        /// CPU点数关联测试是否存在
        /// </summary>
        public bool bCpuTestExist
        {
            get
            {
                return m_bCpuTestExist;
            }

            set
            {
                m_bCpuTestExist = value;
                this.OnPropertyChanged("bCpuTestExist");
            }
        }

        /// <summary>
        /// CPU测试的结果类型
        /// </summary>
        public int nCpuTestResultType
        {
            get
            {
                return m_nCpuTestResultType;
            }

            set
            {
                m_nCpuTestResultType = value;
                this.OnPropertyChanged("nCpuTestResultType");
            }
        }

        /// <summary>
        /// 显卡点数关联测试是否通过
        /// </summary>
        public bool bVgaPointTestPass
        {
            get
            {
                return m_bVgaPointTestPass;
            }

            set
            {
                m_bVgaPointTestPass = value;
                this.OnPropertyChanged("bVgaPointTestPass");
            }
        }

        /// <summary>
        /// 显卡点数关联测试是否存在
        /// </summary>
        public bool bVgaTestExist
        {
            get
            {
                return m_bVgaTestExist;
            }

            set
            {
                m_bVgaTestExist = value;
                this.OnPropertyChanged("bVgaTestExist");
            }
        }

        /// <summary>
        /// 显卡板测试的结果类型
        /// </summary>
        public int nVgaTestResultType
        {
            get
            {
                return m_nVgaTestResultType;
            }

            set
            {
                m_nVgaTestResultType = value;
                this.OnPropertyChanged("nVgaTestResultType");
            }
        }

        /// <summary>
        /// 内存大小相关测试是否通过
        /// </summary>
        public bool bMemorySizeTestPass
        {
            get
            {
                return m_bMemorySizeTestPass;
            }

            set
            {
                m_bMemorySizeTestPass = value;
                this.OnPropertyChanged("bMemorySizeTestPass");
            }
        }

        /// <summary>
        /// 内存大小相关测试存在
        /// </summary>
        public bool bMemorySizeTestExist
        {
            get
            {
                return m_bMemorySizeTestExist;
            }

            set
            {
                m_bMemorySizeTestExist = value;
                this.OnPropertyChanged("bMemorySizeTestExist");
            }
        }

        /// <summary>
        /// 内存单双通道速度相关测试是否通过
        /// </summary>
        public bool bMemoryCopyTestPass
        {
            get
            {
                return m_bMemoryCopyTestPass;
            }

            set
            {
                m_bMemoryCopyTestPass = value;
                this.OnPropertyChanged("bMemoryCopyTestPass");
            }
        }


        /// <summary>
        /// 内存单双通道速度相关测试是否存在
        /// </summary>
        public bool bMemoryCopyTestExist
        {
            get
            {
                return m_bMemoryCopyTestExist;
            }

            set
            {
                m_bMemoryCopyTestExist = value;
                this.OnPropertyChanged("bMemoryCopyTestExist");
            }
        }

        /// <summary>
        /// USB3.0兼容性是否通过
        /// </summary>
        public bool bUsb30CompatibilityTestPass
        {
            get
            {
                return m_bUsb30CompatibilityTestPass;
            }

            set
            {
                m_bUsb30CompatibilityTestPass = value;
                this.OnPropertyChanged("bUsb30CompatibilityTestPass");
            }
        }
        /// <summary>
        /// USB3.0兼容性是否存存在
        /// </summary>
        public bool bUsb30CompatibilityTestExist
        {
            get
            {
                return m_bUsb30CompatibilityTestExist;
            }

            set
            {
                m_bUsb30CompatibilityTestExist = value;
                this.OnPropertyChanged("bUsb30CompatibilityTestExist");
            }
        }

        /// <summary>
        /// Usb3.0兼容性测试结果
        /// </summary>
        public int nUsb30CompatibilityTestResultType
        {
            get
            {
                return m_nUsb30CompatibilityTestResultType;
            }

            set
            {
                m_nUsb30CompatibilityTestResultType = value;
                this.OnPropertyChanged("nUsb30CompatibilityTestResultType");
            }
        }

        /// <summary>
        /// 主板兼容性测试是否通过
        /// </summary>
        public bool bMotherBoardCompatibilityTestPass
        {
            get
            {
                return m_bMotherBoardCompatibilityTestPass;
            }

            set
            {
                m_bMotherBoardCompatibilityTestPass = value;
                this.OnPropertyChanged("bMotherBoardCompatibilityTestPass");
            }
        }

        /// <summary>
        /// 主板兼容性测试是否存在
        /// </summary>
        public bool bMotherBoardCompatibilityTestExist
        {
            get
            {
                return m_bMotherBoardCompatibilityTestExist;
            }

            set
            {
                m_bMotherBoardCompatibilityTestExist = value;
                this.OnPropertyChanged("bMotherBoardCompatibilityTestExist");
            }
        }

        /// <summary>
        /// 主板兼容性测试结果类型
        /// </summary>
        public int nMotherBoardCompatibilityTestResultType
        {
            get
            {
                return m_nMotherBoardCompatibilityTestResultType;
            }

            set
            {
                m_nMotherBoardCompatibilityTestResultType = value;
                this.OnPropertyChanged("nMotherBoardCompatibilityTestResultType");
            }
        }

        /// <summary>
        /// 操作系统检查是否通过
        /// </summary>
        public bool bOsInfoTestPass
        {
            get { return m_bOsInfoTestPass; }
            set
            {
                m_bOsInfoTestPass = value;
                this.OnPropertyChanged("bOsInfoTestPass");
            }
        }

        /// <summary>
        /// 操作系统检查是否存在
        /// </summary>
        public bool bOsInfoTestExist
        {
            get { return m_bOsInfoTestExist; }
            set
            {
                m_bOsInfoTestExist = value;
                this.OnPropertyChanged("bOsInfoTestExist");
            }
        }

        /// <summary>
        /// 操作系统检查类型
        /// </summary>
        public int nOsInfoTestResultType
        {
            get { return m_nOsInfoTestResultType; }
            set
            {
                m_nOsInfoTestResultType = value;
                this.OnPropertyChanged("nOsInfoTestResultType");
            }
        }

        /// <summary>
        /// PcType检查是否通过
        /// </summary>
        public bool bPcTypeTestPass
        {
            get { return m_bPcTypeTestPass; }
            set
            {
                m_bPcTypeTestPass = value;
                this.OnPropertyChanged("bPcTypeTestPass");
            }
        }

        /// <summary>
        /// PCType检查是否存在
        /// </summary>
        public bool bPcTypeTestExist
        {
            get { return m_bPcTypeTestExist; }
            set
            {
                m_bPcTypeTestExist = value;
                this.OnPropertyChanged("bPcTypeTestExist");
            }
        }

        #endregion

        #region Device 结果相关处理

        /// <summary>
        /// Device的检查结果列表
        /// </summary>
        public ObservableCollection<DeviceResultRecommand> DeviceResultRecomandList
        {
            get
            {
                return m_DeviceResultRecomandList;
            }

            // Each assignment also asks the main window view model to refresh its result list
            // control, with no null check. Singleton.mainWindowViewModel must therefore exist
            // before DetectResult is assigned.
            set
            {
                m_DeviceResultRecomandList = value;
                this.OnPropertyChanged("DeviceResultRecomandList");
                Singleton.mainWindowViewModel.UpdateoResultListControl();
            }
        }

        /// <summary>
        /// 显示结果
        /// </summary>
        public void UpdateResultState()
        {
            // Rows are collected in a local collection and published in one assignment at the end,
            // so bindings never see a half-built list. The order is CPU, VGA, memory copy, memory
            // size, USB, motherboard, OS, and each row appears only if its check exists.
            ObservableCollection<DeviceResultRecommand> _DeviceResultRecomandList = new ObservableCollection<DeviceResultRecommand>();
            // Clears the bound list first. The setter raises the change and refreshes the main
            // window's result list once here and again when the finished list is assigned.
            DeviceResultRecomandList = null;
            
            #region CPU点数关联测试

            //Cpu相关测试有：猫户对比-高分辨率、猫户对比-低分辨率、猫户对比-显卡厂商-低分辨率

            bool bCpuLevel60 = false;
            // TryGetValue returns whether the key exists and writes the stored outcome to the out
            // variable, or false when the key is absent. Each check therefore keeps a separate
            // exists flag and value, and every lookup below follows this pattern.
            bool bCpuLevel60Exist = DetectResult.TryGetValue("CpuPoint_4K", out bCpuLevel60);
            bool bCpuLevel30 = false;
            bool bCpuLevel30Exist = DetectResult.TryGetValue("CpuPoint_1080", out bCpuLevel30);
            bool bCpuLevel30ForDisplaycardManufacturer = false;
            bool bCpuLevel30ForDisplaycardManufacturerExist = DetectResult.TryGetValue("CpuPoint_DisplaycardManufacturer_1080", out bCpuLevel30ForDisplaycardManufacturer);


            /*测试存在条件：1.   高分辨率对比结果存在
                            2.  低分辨率对比-Displaycard厂商对比结果存在
                            3.  低分辨率对比结果存在
             */

            bCpuTestExist = bCpuLevel60Exist || bCpuLevel30Exist || bCpuLevel30ForDisplaycardManufacturerExist;

            /*测试结果：如果高分辨率结果存在，取该结果为准
                      如果高分辨率结果不存在，低分辨率结果存在，取低分辨率结果为准
                      如果高分辨率结果不存在，低分辨率结果不存在，低分辨率-Displaycard厂商结果存在，取该结果为准
             */
            bCpuPointTestPass = (bCpuLevel60 && bCpuLevel60Exist) || (!bCpuLevel60Exist && bCpuLevel30Exist && bCpuLevel30) || (!bCpuLevel60Exist && !bCpuLevel30Exist && bCpuLevel30ForDisplaycardManufacturerExist && bCpuLevel30ForDisplaycardManufacturer);


            /*显示信息*/
            if (this.bCpuTestExist)
            {
                // Worked case: CpuPoint_4K absent, CpuPoint_1080 false and the manufacturer key
                // true give a fail, because the 1080 result outranks the manufacturer one. With
                // CpuPoint_4K true, the other two keys are ignored and the check passes.
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                // TryFindResource searches the main window's resources. A missing key, or a
                // resource that is not a string, yields null through the as cast, so row texts and
                // advice entries can be null.
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_CPU") as string;

                // Row state uses 2 for pass and 0 for fail. The USB row adds 1 and the motherboard
                // row adds 3 for intermediate outcomes.
                newItem.nState = bCpuPointTestPass ? 2 : 0;
                // Messages follow 4K, 1080, then manufacturer order. With the precedence above, a passing
                // entry can still carry a failure message and advice.
                if (bCpuLevel60Exist && !bCpuLevel60)
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_CPU_1080") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_CPU") as string);
                }
                else if (bCpuLevel30Exist && !bCpuLevel30)
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_CPU_720") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_CPU") as string);
                }
                else if (bCpuLevel30ForDisplaycardManufacturerExist && !bCpuLevel30ForDisplaycardManufacturer)
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_CPU_720") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_CPU") as string);
                }
                
                _DeviceResultRecomandList.Add(newItem);
            }


            #endregion

            /*显卡点数关联测试*/
            #region Vga点数测试
            //Vga相关的测试有：高分辨率对比、低分辨率
            bool bVgaLevel60 = false;
            // Same precedence as the CPU check, with two keys: DisplayPoint_4K decides whenever it
            // is present, otherwise DisplayPoint_1080 decides.
            bool bVgaLevel60Exist = DetectResult.TryGetValue("DisplayPoint_4K", out bVgaLevel60);
            bool bVgaLevel30 = false;
            bool bVgaLevel30Exist = DetectResult.TryGetValue("DisplayPoint_1080", out bVgaLevel30);
            
            
            bVgaTestExist = bVgaLevel60Exist || bVgaLevel30Exist;
            bVgaPointTestPass = (bVgaLevel60 && bVgaLevel60Exist) || (!bVgaLevel60Exist && bVgaLevel30Exist && bVgaLevel30);
            
            //如果不通过，获取是哪个测试不通过
            if (!bVgaPointTestPass)
            {
                // Records which resolution decided the failure: 2 when the 4K key exists, 1 when
                // only the 1080 key does. When the check passes, or neither key exists, the field
                // is not written and keeps its previous value, which is -1 on a fresh instance.
                if (bVgaLevel60Exist)
                {
                    nVgaTestResultType = 2;
                }
                else if(bVgaLevel30Exist)
                {
                    nVgaTestResultType = 1;
                }
            }

            /*显示信息*/
            if (bVgaTestExist)
            {
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_VGA") as string;
                newItem.nState = bVgaPointTestPass ? 2 : 0;
                // The failure text depends on whether any present key is false, not on the
                // precedence rule. For example, 4K true with 1080 false gives a passing row (state
                // 2) that still carries the failure text and the upgrade advice.
                if ((bVgaLevel60Exist && !bVgaLevel60) || (bVgaLevel30Exist && !bVgaLevel30))
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_VGA_FAIL") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_VGA") as string);
                }

                _DeviceResultRecomandList.Add(newItem);
            }

            #endregion

            /*内存大小关联测试*/
            #region Memory相关测试
            //内存测试有：内存复制速度测试、内存大小测试
            //内存复制速度测试 项目有：4k60、4k30、1080p60、1080p30    
            bool bMemorySpeed4K60 = false;
            // Four copy-speed keys are checked from 4K60 down to 1080P30, and the first one
            // present decides the result.
            bool bMemorySpeed4K60Exist = DetectResult.TryGetValue("MemoryCopySpeed_4K60", out bMemorySpeed4K60);
            bool bMemorySpeed4K30 = false;
            bool bMemorySpeed4K30Exist = DetectResult.TryGetValue("MemoryCopySpeed_4K30", out bMemorySpeed4K30);
            bool bMemorySpeed1080P60 = false;
            bool bMemorySpeed1080P60Exist = DetectResult.TryGetValue("MemoryCopySpeed_1080P60", out bMemorySpeed1080P60);
            bool bMemorySpeed1080P30 = false;
            bool bMemorySpeed1080P30Exist = DetectResult.TryGetValue("MemoryCopySpeed_1080P30", out bMemorySpeed1080P30);

            //内存大小测试
            bool bMemorySizePass = false;
            // RamSize alone decides the memory size check: passing requires the key to be present
            // and true.
            bool bMemorySizeExist = DetectResult.TryGetValue("RamSize", out bMemorySizePass);

            /*测试是否通过*/
            bMemorySizeTestPass = bMemorySizeExist && bMemorySizePass;
            bMemorySizeTestExist = bMemorySizeExist;

            bMemoryCopyTestExist = bMemorySpeed4K60Exist || bMemorySpeed4K30Exist || bMemorySpeed1080P60Exist || bMemorySpeed1080P30Exist;
            // Example: 4K60 absent, 4K30 present and false, and 1080P60 present and true give a
            // fail, because 4K30 is the highest present key. A lower key counts only when every
            // higher key is absent.
            bMemoryCopyTestPass = (bMemorySpeed4K60Exist && bMemorySpeed4K60) || (!bMemorySpeed4K60Exist && bMemorySpeed4K30Exist && bMemorySpeed4K30)
                                    || (!(bMemorySpeed4K60Exist || bMemorySpeed4K30Exist) && bMemorySpeed1080P60Exist && bMemorySpeed1080P60)
                                    || (!(bMemorySpeed4K60Exist || bMemorySpeed4K30Exist || bMemorySpeed1080P60Exist) && bMemorySpeed1080P30Exist && bMemorySpeed1080P30);


            /*UI显示*/

            /*内存速度显示*/
            if (bMemoryCopyTestExist)
            {
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_MEMORY_COPY") as string;

                newItem.nState = bMemoryCopyTestPass ? 2 : 0;
                // Unlike the CPU and VGA rows, failure text is added exactly when the computed
                // pass flag is false, so memory rows never show failure text on a passing state.
                if (!bMemoryCopyTestPass)
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_SIZE_SPEED_ERROR") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_MEMORY_COPY_FAIL") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_MEMORY_TWOCHANNEL") as string);
                }

                _DeviceResultRecomandList.Add(newItem);
            }

            /*内存大小UI显示*/
            if (bMemorySizeTestExist)
            {
                // Memory size gets its own row, placed after the copy-speed row and sharing its
                // short failure description.
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_MEMORY_SIZE") as string;

                newItem.nState = bMemorySizeTestPass ? 2 : 0;
                if (!bMemorySizeTestPass)
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_SIZE_SPEED_ERROR") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_MEMORY_SIZE_FAIL") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_MEMORY_SIZE") as string);
                }

                _DeviceResultRecomandList.Add(newItem);
            }
            #endregion 

            #region USb相关测试

            //UsbTest测试包括(usb2.0兼容性测试-ok，usb兼容性测试等，usb兼容性测试-黑名单)
            bool bUsb20Compatibility = false;
            // Usb30Info_Compatible present and true is one of the two ways the USB check passes;
            // the whitelist key is the other. The blacklist and driver keys never make it pass;
            // they only pick the failure type below.
            bool bUsb20CompatibilityExist = DetectResult.TryGetValue("Usb30Info_Compatible", out bUsb20Compatibility);

            bool bUsbDriverNeedUpdate = false;
            bool bUsbDriverNeedUpdateExist = DetectResult.TryGetValue("Usb30Info_DriverNeedUpdate", out bUsbDriverNeedUpdate);

            bool bUsbBlack = false;
            bool bUsbBlackExist = DetectResult.TryGetValue("Usb30Info_BlackList", out bUsbBlack);

            bool bUsbWhite = false;
            bool bUsbWhiteExist = DetectResult.TryGetValue("Usb30Info_WhiteList", out bUsbWhite);
            
            /*测试是否通过*/
            bUsb30CompatibilityTestPass = (bUsb20CompatibilityExist && bUsb20Compatibility)
                                         || (bUsbWhiteExist && bUsbWhite);

            /*测试是否存在*/
            bUsb30CompatibilityTestExist = bUsbWhiteExist || bUsbBlackExist || bUsbDriverNeedUpdateExist || bUsb20CompatibilityExist;


            /*测试结果分类，1表示驱动需要更新，0表示兼容性问题，-1表示兼容性（未知原因）*/
            nUsb30CompatibilityTestResultType = -1;
            // The result type starts at -1 on each run. The driver key counts only when
            // Usb30Info_Compatible is also present: driver true gives 1, false gives 0.
            if (bUsb20CompatibilityExist)
            {
                if (bUsbDriverNeedUpdateExist)
                {
                    nUsb30CompatibilityTestResultType = bUsbDriverNeedUpdate ? 1:0;
                }
            }

            // The blacklist key is applied last and overrides the driver result: true gives 0,
            // false resets the type to -1. Example: Compatible false, DriverNeedUpdate true and
            // BlackList false give 1 and then -1, so the row shows the unknown-cause text instead
            // of the driver advice.
            if (bUsbBlackExist)
            {
                nUsb30CompatibilityTestResultType = bUsbBlack ? 0 : -1;
            }
            
            /*显示信息*/
            if (bUsb30CompatibilityTestExist)
            {
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_USB30") as string;
                // A failing row gets state 1 only for the driver-update type; blacklist and
                // unknown causes get 0. The type is computed even when the check passes, but it is
                // read only for failing rows.
                newItem.nState = bUsb30CompatibilityTestPass ? 2 : ((nUsb30CompatibilityTestResultType == 1) ? 1 : 0);
                
                // Each failure type selects its own description and advice. Since the type is
                // always -1, 0 or 1 here, every failing USB row receives one of these three sets
                // of texts.
                if (!bUsb30CompatibilityTestPass)
                {
                    if (nUsb30CompatibilityTestResultType == 1)
                    {
                        newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_USBDRIVER_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPDATE_USB_DRIVER_TITLE") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPDATE_USB_DRIVER_1") as string);
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPDATE_USB_DRIVER_2") as string);
                    }
                    else if (nUsb30CompatibilityTestResultType == 0)
                    {
                        newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_COMPATIBILITY_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_USB30_FAIL") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_CHANGE_PC") as string);
                    }
                    else if (nUsb30CompatibilityTestResultType == -1)
                    {
                        newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_UNKNOWN") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_UNKNOWN") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_CHANGE_PC") as string);
                    }
                }
                _DeviceResultRecomandList.Add(newItem);
            }
 
            #endregion

            #region 主板兼容性相关测试
            /*主板兼容性相关测试包括：
             AMD+DG-AMD-黑名单
             AMD+DG-AMD-白名单
             第一个数字小于3+U600-Intel
             常规-AMD
             常规-Intel
            */
            bool bAmdDg = false;
            // The motherboard check reads CheckAmdPcieIsSupport4k60Hdr, bIsAmdMotherBoard and the
            // motherboard blacklist and whitelist. All four count toward whether the check exists.
            bool bAmdDgExist = DetectResult.TryGetValue("CheckAmdPcieIsSupport4k60Hdr", out bAmdDg);

            bool bAmd = false;
            bool bAmdExist = DetectResult.TryGetValue("bIsAmdMotherBoard", out bAmd);

            bool bAmdBlack = false;
            bool bAmdBlackExist = DetectResult.TryGetValue("MotherBoardInfo_BlackList", out bAmdBlack);

            bool bAmdWhite = false;
            bool bAmdWhiteExist = DetectResult.TryGetValue("MotherBoardInfo_WhiteList", out bAmdWhite);

            //如果是Intel平台，获取是否低于3.6G
            bool bIntelI36G = false;
            // IsIntelCpuLowerThanI3_6000_1080 is not part of the exists test. It only affects the
            // result type, and only when one of the four keys above is also present.
            bool bIntelI36GExist = DetectResult.TryGetValue("IsIntelCpuLowerThanI3_6000_1080", out bIntelI36G);
            
            /*是否存在测试
             存在条件：1.AmdDg存在   2.Amd存在   3.AmdBlack存在  4.AmdWhite存在
            */
            bMotherBoardCompatibilityTestExist = bAmdBlackExist || bAmdWhiteExist || bAmdExist || bAmdDgExist;

            /*是否通过测试
              Amd情况，如果amd dg是黑名单，返回有木板兼容性问题；如果amdDg不存在，但是amd是黑名单，返回有主板兼容性问题；如果都不存在，返回没有主板兼容性问题。-歧视对待
              Intel情况，如果一代数小于3+U600系列，返回没有兼容性问题；否则为常规Intel，返回没有兼容性问题
            */
            bMotherBoardCompatibilityTestPass = bAmdWhite && bAmdWhiteExist;

            //PS：为了方便进行测试结果的处理，新定义一个变量来表示过问题不同等级问题定义如下：0表示有兼容性问题，1表示适度有兼容性问题和2表示没有兼容性问题
            if (bMotherBoardCompatibilityTestPass)
            {
                // At first, only a true whitelist entry passes the check. A passing board that is
                // also blacklisted is typed 1, otherwise 2. The type does not change the row here,
                // since a passing row shows state 2 with no text.
                if (bAmdBlack && bAmdBlackExist)
                {
                    nMotherBoardCompatibilityTestResultType = 1;
                }
                else
                {
                    nMotherBoardCompatibilityTestResultType = 2;
                }
            }
            else
            {
                // Failing boards are typed in priority order. Blacklisted gives 0. An AMD board
                // with CheckAmdPcieIsSupport4k60Hdr true gives 1, the moderate case. An Intel
                // result of false gives 2 and turns the check into a pass. Anything else,
                // including no matching keys, gives 0.
                if (bAmdBlack && bAmdBlackExist)
                {
                    nMotherBoardCompatibilityTestResultType = 0;
                }
                else if (bAmd && bAmdExist && bAmdDg && bAmdDgExist)
                {
                    nMotherBoardCompatibilityTestResultType = 1;
                }
                else if (bIntelI36GExist && !bIntelI36G)
                {
                    // Example: bIsAmdMotherBoard false, no whitelist or blacklist entry and
                    // IsIntelCpuLowerThanI3_6000_1080 false. The whitelist test fails, this branch
                    // sets type 2 and flips the check to pass, so the row shows state 2 and the
                    // final verdict counts the check as passed.
                    nMotherBoardCompatibilityTestResultType = 2;
                    //inte平台特殊处理，如果大于3.6g主频适度通过
                    bMotherBoardCompatibilityTestPass = true;
                }
                else
                {
                    nMotherBoardCompatibilityTestResultType = 0;
                }
            }

            //显示界面处理
            if (bMotherBoardCompatibilityTestExist)
            {
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_MOTHERBOARD") as string;

                //不通过情况下，类型为1属于适度问题
                newItem.nState = bMotherBoardCompatibilityTestPass ? 2 : ((nMotherBoardCompatibilityTestResultType == 1) ? 3 : 0);
                // Moderate case: a failure with type 1 shows state 3 and the moderate texts. Only
                // this case can make bModerate true and give nDeviceResult 3.
                if (!bMotherBoardCompatibilityTestPass && nMotherBoardCompatibilityTestResultType == 1)
                {
                    //适度问题：AMD平台支持4k60Hdr的PCIE
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_BOARD_OK") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_BOARD_OK") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_BOARD_SOSO") as string);
                }
                else if (!bMotherBoardCompatibilityTestPass && nMotherBoardCompatibilityTestResultType == 2)
                {
                    newItem.nState = 2;
                }
                else if (!bMotherBoardCompatibilityTestPass)
                {
                    // Remaining failures (type 0: blacklisted, or no qualifying key) show state 0
                    // with the compatibility failure texts.
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_COMPATIBILITY_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_COMPATIBILITY_FAIL") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_INTEL") as string);
                }

                _DeviceResultRecomandList.Add(newItem);
            }
            #endregion

            /*
             操作系统检查测试包括：
             StandAloneModeAllow
             PcType
             OsInfoCheck
             */

            #region 操作系统相关测试

            bool bOsInfoCheck = false;
            // oOsInfo_ENUM and bIsX64 decide the OS check, and PcType decides its own check.
            // StandAloneModeAllow and UvcDevice only choose which advice a failing OS row gets.
            bool bOsInfoCheckExist = DetectResult.TryGetValue("oOsInfo_ENUM", out bOsInfoCheck);

            bool bStandAloneMode = false;
            bool bStandAloneModeExist = DetectResult.TryGetValue("StandAloneModeAllow", out bStandAloneMode);

            bool PcType = false;
            bool PcTypeExist = DetectResult.TryGetValue("PcType", out PcType);

            bool bUvcDevice = false;
            bool bUvcDeviceExist = DetectResult.TryGetValue("UvcDevice", out bUvcDevice);

            bool bIsX64Check = false;
            bool bIsX64CheckExist = DetectResult.TryGetValue("bIsX64", out bIsX64Check);

            /*是否存在测试判断*/
            bPcTypeTestExist = PcTypeExist;
            // The PC type and OS checks share one row but keep separate flags, so each counts on
            // its own in the final verdict. An absent PcType key counts as passing.
            bOsInfoTestExist = bOsInfoCheckExist || bIsX64CheckExist;

            /*是否通过测试判断*/
            bPcTypeTestPass = bPcTypeTestExist ? PcType == true : true;
            // Passing needs oOsInfo_ENUM present and true, and bIsX64 either absent or true. If
            // only bIsX64 is present, the check exists but fails, because the missing oOsInfo_ENUM
            // reads as false.
            bOsInfoTestPass = bOsInfoCheck && ((bIsX64Check && bIsX64Check) || !bIsX64CheckExist);
            // Advice selector: 1 when StandAloneModeAllow or UvcDevice is present and true,
            // otherwise 0. It is computed on every run but used only for a failing OS check.
            nOsInfoTestResultType = (bStandAloneMode && bStandAloneModeExist) || (bUvcDevice && bUvcDeviceExist) ? 1 : 0;
            /*显示信息*/
            if (bOsInfoTestExist || bPcTypeTestExist)
            {
                DeviceResultRecommand newItem = new DeviceResultRecommand();
                newItem.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_OS") as string;
                // The shared row shows state 2 only when both checks pass. A PC type failure takes
                // precedence for the texts, so an OS failure in the same run shows no OS text or
                // advice.
                newItem.nState = bOsInfoTestPass && bPcTypeTestPass ? 2 : 0;
                
                if (!bPcTypeTestPass)
                {
                    newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_PCTYPE_FAIL") as string;
                    newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_PCTYPE_FAIL") as string;
                    newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_PCTYPE_FAIL") as string);
                }
                else if (!bOsInfoTestPass )
                {
                    //特殊的处理，先检查位数，再检查兼容性
                    if (bIsX64CheckExist && !bIsX64Check)
                    {
                        newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_OS") as string;
                        newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_BIT_FAIL") as string;
                    }
                    else if(!bOsInfoCheck)
                    {
                        newItem.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_OS") as string;
                        newItem.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_FAIL") as string;
                    }


                    // Advice is added for every OS failure, whichever description was chosen
                    // above. The bit-width text takes precedence over the general OS text when
                    // both would apply.
                    if (nOsInfoTestResultType == 0)
                    {
                        //Wpf新增逻辑，以后方便配置
                        newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_DIFF_FAIL") as string);
                    }
                    else if(nOsInfoTestResultType == 1)
                    {
                        //Wpf新增逻辑，以后方便配置
                        newItem.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_DIFF_WITH_UVC") as string);
                    }

                }

                _DeviceResultRecomandList.Add(newItem);
            }
            #endregion

            #region 最终结果判定

            //通过条件，系机类型，显卡兼容性，内存兼容性，USB连通性均存在情况的时候，测试通过
            //系统类型测试存在且通过
            //OS测试存在且通过
            //主板兼容性存在且通过
            //USB35Gbps测速通道存在且通过
            //内存兼容性存在且通过
            //内存大小存在且通过
            //Vga兼容性存在且通过
            //Cpu兼容性存在且通过

            bool bSuccess = (!bPcTypeTestExist || (bPcTypeTestExist && bPcTypeTestPass))
                         && (!bOsInfoTestExist || (bOsInfoTestExist && bOsInfoTestPass))
                         && (!bMotherBoardCompatibilityTestExist || (bMotherBoardCompatibilityTestExist && bMotherBoardCompatibilityTestPass))
                         && (!bUsb30CompatibilityTestExist || (bUsb30CompatibilityTestExist && bUsb30CompatibilityTestPass))
                         && (!bMemoryCopyTestExist || (bMemoryCopyTestExist && bMemoryCopyTestPass))
                         && (!bMemorySizeTestExist || (bMemorySizeTestExist && bMemorySizeTestPass))
                         && (!bVgaTestExist || (bVgaTestExist && bVgaPointTestPass))
                         && (!bCpuTestExist || (bCpuTestExist && bCpuPointTestPass));
            //失败条件，存在的测试全部失败。
            bool bFail = (!bPcTypeTestExist || (bPcTypeTestExist && !bPcTypeTestPass))
                        && (!bOsInfoTestExist || (bOsInfoTestExist && !bOsInfoTestPass))
                        && (!bMotherBoardCompatibilityTestExist || (bMotherBoardCompatibilityTestExist && !bMotherBoardCompatibilityTestPass))
                        && (!bUsb30CompatibilityTestExist || (bUsb30CompatibilityTestExist && !bUsb30CompatibilityTestPass))
                        && (!bMemoryCopyTestExist || (bMemoryCopyTestExist && !bMemoryCopyTestPass))
                        && (!bMemorySizeTestExist || (bMemorySizeTestExist && !bMemorySizeTestPass))
                        && (!bVgaTestExist || (bVgaTestExist && !bVgaPointTestPass))
                        && (!bCpuTestExist || (bCpuTestExist && !bCpuPointTestPass));
            //适度通过的条件（需要确认项目），1.系改适合，
            bool bModerate = (!bPcTypeTestExist || (bPcTypeTestExist && bPcTypeTestPass))
                        && (!bOsInfoTestExist || (bOsInfoTestExist && bOsInfoTestPass))
                        && (bMotherBoardCompatibilityTestExist && !bMotherBoardCompatibilityTestPass && nMotherBoardCompatibilityTestResultType == 1)
                        && (!bUsb30CompatibilityTestExist || (bUsb30CompatibilityTestExist && bUsb30CompatibilityTestPass))
                        && (!bMemoryCopyTestExist || (bMemoryCopyTestExist && bMemoryCopyTestPass))
                        && (!bMemorySizeTestExist || (bMemorySizeTestExist && bMemorySizeTestPass))
                        && (!bVgaTestExist || (bVgaTestExist && bVgaPointTestPass))
                        && (!bCpuTestExist || (bCpuTestExist && bCpuPointTestPass));
            // The final verdict is built from the exist/pass pairs, ignoring checks that do not
            // exist. Success is tested first, so a dictionary with none of the known keys yields 0
            // even though bFail is also true; a single existing check that fails yields 2.
            // Example: CPU passes and VGA fails, no motherboard key: neither all-pass nor
            // all-fail, and bModerate needs the motherboard case, so the result is 1.
            nDeviceResult = bSuccess ? 0 : (bFail ? 2 : (bModerate ? 3 : 1));

            // Publishes the finished rows. The setter raises the change and refreshes the main
            // window's result list again, this time with the full list.
            DeviceResultRecomandList = _DeviceResultRecomandList;
            #endregion
            // Dispatcher.Invoke runs the lambda synchronously on the UI thread, which WPF needs
            // for creating controls. The control is therefore built on that thread whichever
            // thread calls UpdateResultState; when already on the UI thread, the lambda runs
            // inline.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Any exception from the constructor is caught and discarded, leaving
                // resultListItem at its previous value, which is null on the first run.
                try
                {
                    // Built after nDeviceResult and DeviceResultRecomandList hold their new
                    // values, so the control is constructed from this view model's final state for
                    // this run.
                    resultListItem = new ResultListControl(this);
                }
                catch 
                {
                    
                }
            });
        }
        #endregion
        /// <summary>
        /// Replaced with a new ResultListControl on each UpdateResultState run whose construction
        /// succeeds. It is a public field, so reading or replacing it raises no change
        /// notification.
        /// </summary>
        public ResultListControl resultListItem=null;
    }
}
