/*
 * Holds the display state of one device in a hardware check list: its names, icon, selection
 * flags, per-category test flags and an overall result code. The caller fills DetectResult, a map
 * from test key to boolean outcome. Assigning it runs UpdateResultState, which reads each key with
 * TryGetValue. From those keys it derives exist, pass and result-type flags per category, builds a
 * new list of DeviceResultRecommand entries with text looked up in the main window's resources,
 * and picks nDeviceResult. Culture, the main window and the main window view model are shared
 * through Singleton. After each recompute a ResultListControl is rebuilt on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace UiLibrary.VIEWMODEL
{
    /// <summary>
    /// Every setter raises OnPropertyChanged with a literal property name. Renaming a property
    /// therefore also means changing its string, or bindings stop updating. UpdateResultState
    /// assigns the flags through these properties rather than the fields, so every recompute raises
    /// a notification for each flag it touches.
    /// </summary>
    public class DeviceItemViewModel : ViewModelBase
    {
        #region Private Variables
        /// <summary>
        /// 设备名称（通用）
        /// </summary>
        private string m_strDeviceNameGlobal = "";          
        /// <summary>
        /// 设备名称（日文）
        /// </summary>
        private string m_strDeviceNameJp = "";
        /// <summary>
        /// Written only through strDeviceProductName. Nothing in this class reads it, so it has no
        /// part in the result calculation.
        /// </summary>
        private string m_strDeviceProductName = "";
        /// <summary>
        /// Written only through strDeviceProductUrl. It is kept apart from the detection results
        /// and starts as an empty string.
        /// </summary>
        private string m_strDeviceProductUrl = "";
        /// <summary>
        /// A parameterless Version is 0.0, which stands until DeviceDllVersion is assigned.
        /// </summary>
        private Version m_DeviceDllVersion = new Version();
        /// <summary>
        /// Starts as a BitmapImage with no source, so a bound image shows nothing until
        /// oDeviceImage is set.
        /// </summary>
        private BitmapImage m_oDeviceImage = new BitmapImage();
        /// <summary>
        /// -1 means no recompute has run yet. UpdateResultState only ever assigns 0, 1, 2 or 3
        /// here.
        /// </summary>
        private int m_nDeviceResult = -1;
        /**是否选中 此设备的检查*/
        private bool m_bSelectDevice = false;
        /// <summary>
        /// 设备是否已选中
        /// </summary>
        private bool m_bIsAnalyzeSelect = false;
        /// <summary>
        /// An absent key means that test did not run, and a present key holds its outcome or flag
        /// value. Replacing the whole dictionary through DetectResult triggers a recompute, but
        /// adding or changing entries in the existing instance does not.
        /// </summary>
        private Dictionary<string, Boolean> m_DetectResult = new Dictionary<string, bool>();
        /// <summary>
        /// CPU点数相关测试是否通过
        /// </summary>
        private bool m_bCpuPointTestPass = false;
        /// <summary>
        /// The Exist fields are written by UpdateResultState and are true when at least one key of
        /// that category is present. The final result treats a category whose Exist is false as
        /// neither passing nor failing.
        /// </summary>
        private bool m_bCpuTestExist = false;
        /// <summary>
        /// CPU测试结果
        /// </summary>
        private int m_nCpuTestResultType = -1;

        /// <summary>
        /// 显卡点数相关测试是否通过
        /// </summary>
        private bool m_bVgaPointTestPass = false;
        /// <summary>
        /// True when any of the six graphics keys is present, including the vendor and encoder keys
        /// alone without a point result.
        /// </summary>
        private bool m_bVgaTestExist = false;
        /// <summary>
        /// Vga性能对比检测结果
        /// </summary>
        private int m_nVgaTestResultType = -1;
        /// <summary>
        /// 内存大小相关测试是否通过
        /// </summary>
        private bool m_bMemorySizeTestPass = false;
        /// <summary>
        /// Mirrors the presence of the RamSize key only.
        /// </summary>
        private bool m_bMemorySizeTestExist = false;

        /// <summary>
        /// 内存单双通道速度相关测试是否通过
        /// </summary>
        private bool m_bMemoryCopyTestPass = false;
        /// <summary>
        /// True when any of the four memory copy speed keys is present.
        /// </summary>
        private bool m_bMemoryCopyTestExist = false;
        /// <summary>
        /// USB3.0兼容性测试是否通过
        /// </summary>
        private bool m_bUsb30CompatibilityTestPass = false;
        /// <summary>
        /// Any of the four Usb30Info keys makes this true, even one that cannot affect the pass
        /// result.
        /// </summary>
        private bool m_bUsb30CompatibilityTestExist = false;
        /// <summary>
        /// USB3.0兼容性结果
        /// </summary>
        private int m_nUsb30CompatibilityTestResultType = -1;

        /// <summary>
        /// 主板兼容性测试通过否
        /// </summary>
        private bool m_bMotherBoardCompatibilityTestPass = false;
        /// <summary>
        /// Computed from the two list keys and the two AMD keys; the Intel CPU key does not make
        /// this true.
        /// </summary>
        private bool m_bMotherBoardCompatibilityTestExist = false;
        /// <summary>
        /// 主板兼容性测试结果
        /// </summary>
        private int m_nMotherBoardCompatibilityTestResultType = -1;

        /// <summary>
        /// 操作系统检查是否通过
        /// </summary>
        private bool m_bOsInfoTestPass = false;
        /// <summary>
        /// True when oOsInfo_ENUM or bIsX64 is present. The StandAloneModeAllow and UvcDevice keys
        /// do not count toward it.
        /// </summary>
        private bool m_bOsInfoTestExist = false;
        /// <summary>
        /// 操作系统测试结果
        /// </summary>
        private int m_nOsInfoTestResultType = -1;
        /// <summary>
        /// PCType检查是否通过
        /// </summary>
        private bool m_bPcTypeTestPass = false;
        /// <summary>
        /// Mirrors the presence of the PcType key. It is kept apart from the OS flag but shown in
        /// the same OS entry.
        /// </summary>
        private bool m_bPcTypeTestExist = false;
        /// <summary>
        /// 结果显示列表
        /// </summary>
        private ObservableCollection<DeviceResultRecommand> m_DeviceResultRecomandList = new ObservableCollection<DeviceResultRecommand>();
        #endregion // end region[private variables]

        /// <summary>
        /// Replaced at the end of every UpdateResultState call with a control built from this view
        /// model. It stays null until the first recompute. If the ResultListControl constructor
        /// throws, the field keeps its previous value.
        /// </summary>
        public ResultListControl resultListItem=null;

        #region ctor[构造函数]
        /// <summary>
        /// ctor[构造函数]
        /// Blank or whitespace names keep the empty default.
        /// </summary>
        /// <param name="globalName">产品名称</param>
        /// <param name="JpName">日文产品名称</param>
        public DeviceItemViewModel(string globalName, string JpName)
        {
            // IsNullOrWhiteSpace catches null, "" and strings of only spaces, so none of these
            // overwrite the empty default.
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
        /// Returns the global name whatever the culture, unlike strDeviceName, so its value does
        /// not change when the language switches.
        /// </summary>
        public string strIdentifyName
        {
            get { return m_strDeviceNameGlobal; }
        }

        /// <summary>
        /// strDeviceName has no setter and no field of its own; it is computed from
        /// Singleton.strCulture on each read. After the culture changes, this must be called so
        /// bindings read the name again.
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
                // The comparison ignores case, so "JA-JP" also selects the Japanese name, and a
                // null culture falls to the global name. If the Japanese name was blank at
                // construction, ja-JP shows "" rather than the global name.
                if(Singleton.strCulture!=null && Singleton.strCulture.Equals("ja-JP", StringComparison.InvariantCultureIgnoreCase))
                {
                    return m_strDeviceNameJp;
                }
                else
                {
                    return m_strDeviceNameGlobal;
                }
            }
        }

        /// <summary>
        /// 仕様:国が指定しているHDCP機器の名称
        /// </summary>
        /** @{Device的名称*/
        public string strDeviceProductName
        {
            get
            {
                return m_strDeviceProductName;
            }
            set
            {
                // The change is raised even when the new value equals the old one; there is no
                // equality check.
                m_strDeviceProductName = value;
                OnPropertyChanged("strDeviceProductName");
            }
        }

        /// <summary>
        /// 仕様:捜しているHDCP機器の製品ページのURL
        /// </summary>
        /** @{Device产品地址*/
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
        public Version DeviceDllVersion
        {
            get
            {
                return m_DeviceDllVersion;
            }
            set
            {
                // The same reference is stored. Because Version is immutable, a new instance must
                // be assigned to show a different version.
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
                // The field and its notification are updated before the main view model is asked
                // to recompute its start state, so that recompute sees the new selection.
                m_bSelectDevice = value;
                OnPropertyChanged("bSelectDevice");
                // When the main view model is not yet set, selection still changes and notifies,
                // but no start-state update happens.
                if(Singleton.mainWindowViewModel!=null)
                {
                    Singleton.mainWindowViewModel.UpdateStartState();
                }
            }
        }

        /// <summary>
        /// 设备图标
        /// </summary>
        /** @{设备图标*/
        public BitmapImage oDeviceImage
        {
            get
            {
                return m_oDeviceImage;
            }
            set
            {
                // The assigned image is stored as given. Assigning null leaves a bound image
                // empty.
                m_oDeviceImage = value;
                OnPropertyChanged("oDeviceImage");
            }
        }
        /** @}*/

        /// <summary>
        /// 设备校验结果
        /// </summary>
        /** @{设备检查结果*/
        public int nDeviceResult
        {
            get
            {
                return m_nDeviceResult;
            }
            set
            {
                // strDeviceStateImage is derived from this value and has no setter. Both
                // notifications are raised so the status icon follows every change of the result
                // code.
                m_nDeviceResult = value;
                OnPropertyChanged("nDeviceResult");
                OnPropertyChanged("strDeviceStateImage");
            }
        }

        /// <summary>
        /// 获取设备的图标
        /// 0 is done, 1 is warning, 2 is error and 3 is info. Any other value, including the
        /// initial -1 before detection, shows the warning icon.
        /// </summary>
        public string strDeviceStateImage
        {
            get
            {
                string strDeviceStateImage = "";
                // Each case returns a WPF pack URI to an image resource in the UiLibrary assembly.
                // Case 1 and the default branch share the same image, so an unknown code cannot be
                // told apart from a warning by its icon.
                switch(nDeviceResult)
                {
                    case 0:
                        strDeviceStateImage = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_done.png";
                        break;
                    case 1:
                        strDeviceStateImage = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_warning2.png";
                        break;
                    case 2:
                        strDeviceStateImage = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_error.png";
                        break;
                    case 3:
                        strDeviceStateImage = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_info.png";
                        break;
                    default:
                        strDeviceStateImage = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_warning2.png";
                        break;
                }

                return strDeviceStateImage;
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
                // A plain flag with notification. Unlike bSelectDevice, it does not ask the main
                // view model to update anything.
                m_bIsAnalyzeSelect = value;
                OnPropertyChanged("bIsAnalyzeSelect");
            }
        }
        #endregion

        #region Device 校验结果相关的变量

        /// <summary>
        /// 全部校验结果
        /// </summary>
        public Dictionary<string,Boolean> DetectResult
        {
            get
            {
                return m_DetectResult;
            }
            set
            {
                // The field is set before UpdateResultState runs, so the recompute reads the new
                // dictionary through this.DetectResult. A null dictionary makes the first
                // TryGetValue in UpdateResultState throw. The DetectResult notification is raised
                // only after the list and result are rebuilt.
                m_DetectResult = value;
                UpdateResultState();
                OnPropertyChanged("DetectResult");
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
                // Written by UpdateResultState from the three CPU point keys; it holds its value
                // until the next recompute.
                m_bCpuPointTestPass = value;
                OnPropertyChanged("bCpuPointTestPass");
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
                // True when any of CpuPoint_4K, CpuPoint_1080 or
                // CpuPoint_DisplaycardManufacturer_1080 is present.
                m_bCpuTestExist = value;
                OnPropertyChanged("bCpuTestExist");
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
                OnPropertyChanged("nCpuTestResultType");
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
                // Computed in UpdateResultState from the point keys together with the vendor and
                // encoder keys; see the combinations described there.
                m_bVgaPointTestPass = value;
                OnPropertyChanged("bVgaPointTestPass");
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
                OnPropertyChanged("bVgaTestExist");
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
                // Only written on a graphics failure, so a later passing recompute leaves the
                // earlier 1 or 2 in place.
                m_nVgaTestResultType = value;
                OnPropertyChanged("nVgaTestResultType");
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
                // True only when RamSize is present and true.
                m_bMemorySizeTestPass = value;
                OnPropertyChanged("bMemorySizeTestPass");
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
                OnPropertyChanged("bMemorySizeTestExist");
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
                // Decided by the memory copy key of highest rank that is present, in the order
                // 4K60, 4K30, 1080P60, 1080P30.
                m_bMemoryCopyTestPass = value;
                OnPropertyChanged("bMemoryCopyTestPass");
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
                OnPropertyChanged("bMemoryCopyTestExist");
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
                // Computed from the compatible and whitelist keys only; the blacklist and driver
                // keys affect the result type, not this flag.
                m_bUsb30CompatibilityTestPass = value;
                OnPropertyChanged("bUsb30CompatibilityTestPass");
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
                OnPropertyChanged("bUsb30CompatibilityTestExist");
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
                // One of -1, 0 or 1 after each recompute, because UpdateResultState resets it to
                // -1 before deciding.
                m_nUsb30CompatibilityTestResultType = value;
                OnPropertyChanged("nUsb30CompatibilityTestResultType");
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
                // Can be set, cleared and set again within one recompute. The whitelist sets it, a
                // blacklist match clears it, and the Intel or AMD rule can set it once more.
                m_bMotherBoardCompatibilityTestPass = value;
                OnPropertyChanged("bMotherBoardCompatibilityTestPass");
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
                OnPropertyChanged("bMotherBoardCompatibilityTestExist");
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
                // UpdateResultState sets 0, 1 or 2 on every recompute: 2 means no problem, 1 a
                // moderate problem and 0 a compatibility problem.
                m_nMotherBoardCompatibilityTestResultType = value;
                OnPropertyChanged("nMotherBoardCompatibilityTestResultType");
            }
        }

        /// <summary>
        /// 操作系统检查是否通过
        /// </summary>
        public bool bOsInfoTestPass
        {
            get
            {
                return m_bOsInfoTestPass;
            }
            set
            {
                // Requires oOsInfo_ENUM to be present and true, and bIsX64 to be either missing or
                // true.
                m_bOsInfoTestPass = value;
                OnPropertyChanged("bOsInfoTestPass");
            }
        }

        /// <summary>
        /// 操作系统检查是否存在
        /// </summary>
        public bool bOsInfoTestExist
        {
            get
            {
                return m_bOsInfoTestExist;
            }
            set
            {
                m_bOsInfoTestExist = value;
                OnPropertyChanged("bOsInfoTestExist");
            }
        }

        /// <summary>
        /// 操作系统检查类型
        /// </summary>
        public int nOsInfoTestResultType
        {
            get
            {
                return m_nOsInfoTestResultType;
            }
            set
            {
                // Holds nUvcType from UpdateResultState: 1 when StandAloneModeAllow or UvcDevice
                // is present and true, else 0.
                m_nOsInfoTestResultType = value;
                OnPropertyChanged("nOsInfoTestResultType");
            }
        }

        /// <summary>
        /// PcType检查是否通过
        /// </summary>
        public bool bPcTypeTestPass
        {
            get
            {
                return m_bPcTypeTestPass;
            }
            set
            {
                // True when the PcType key is missing, or when it is present and true.
                m_bPcTypeTestPass = value;
                OnPropertyChanged("bPcTypeTestPass");
            }
        }

        /// <summary>
        /// PCType检查是否存在
        /// </summary>
        public bool bPcTypeTestExist
        {
            get
            {
                return m_bPcTypeTestExist;
            }
            set
            {
                m_bPcTypeTestExist = value;
                OnPropertyChanged("bPcTypeTestExist");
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
                // UpdateResultState replaces this collection instead of editing it, so bindings
                // see a new instance on each recompute.
                return m_DeviceResultRecomandList;
            }
            set
            {
                m_DeviceResultRecomandList = value;
                OnPropertyChanged("DeviceResultRecomandList");
                // Runs on every assignment, including the null one UpdateResultState makes first.
                // Each recompute therefore calls the main view model twice, and
                // Singleton.mainWindowViewModel must be set before any recompute.
                Singleton.mainWindowViewModel.UpdateoResultListControl();
            }
        }

        /// <summary>
        /// 显示结果
        /// Rebuilds the advice list from DetectResult in the fixed order CPU, graphics, memory
        /// copy, memory size, USB 3.0, motherboard, OS and Thunderbolt, and sets the per-category
        /// flags and nDeviceResult. In an entry, nState 2 means pass and 0 means fail, which is the
        /// reverse of nDeviceResult, where 0 is the done icon and 2 is the error icon.
        /// </summary>
        public void UpdateResultState()
        {
            // The local list has the same name as the property; the code uses this. to reach the
            // property. Entries are added to this local list and published only after the overall
            // result is chosen.
            ObservableCollection<DeviceResultRecommand> DeviceResultRecomandList = new ObservableCollection<DeviceResultRecommand>();
            // Clearing first raises a change with null, so bound views drop the old entries before
            // the new list is published at the end.
            this.DeviceResultRecomandList = null;

            #region CPU点数关联测试
            //Cpu相关测试有：猫户对比-高分辨率、猫户对比-低分辨率、猫户对比-显卡厂商-低分辨率
            //CPU性能检测 CPU时是否存在CPU性能测试
            bool b4KPointTestPass = false;
            bool b4KPointTestExist = false;
            // TryGetValue returns whether the key is present and writes the stored value to the
            // out variable, or false when the key is missing. Each Exist/Pass pair below therefore
            // tells "missing" apart from "present but false".
            b4KPointTestExist = this.DetectResult.TryGetValue("CpuPoint_4K", out b4KPointTestPass);
            bool b1080PointTestPass = false;
            bool b1080PointTestExist = false;
            b1080PointTestExist = this.DetectResult.TryGetValue("CpuPoint_1080", out b1080PointTestPass);
            bool bCompatibilityPointTestPass = false;
            bool bCompatibilityPointTestExist = false;
            bCompatibilityPointTestExist = this.DetectResult.TryGetValue("CpuPoint_DisplaycardManufacturer_1080", out bCompatibilityPointTestPass);
            /*测试存在条件：1.   高分辨率对比结果存在
                            2.  低分辨率对比-Displaycard厂商对比结果存在
                            3.  低分辨率对比结果存在
             */
            bCpuTestExist = b4KPointTestExist || b1080PointTestExist || bCompatibilityPointTestExist;
            /*测试结果：如果高分辨率结果存在，取该结果为准
                      如果高分辨率结果不存在，低分辨率结果存在，取低分辨率结果为准
                      如果高分辨率结果不存在，低分辨率结果不存在，低分辨率-Displaycard厂商结果存在，取该结果为准
             */
            // The 4K result decides when its key is present; the 1080 result counts only when
            // there is no 4K key, and the compatibility point only when neither key is present.
            bCpuPointTestPass = (b4KPointTestPass && b4KPointTestExist) || (!b4KPointTestExist && b1080PointTestExist && b1080PointTestPass) || (!b4KPointTestExist && !b1080PointTestExist && bCompatibilityPointTestExist && bCompatibilityPointTestPass);
            /*显示信息*/
            if (bCpuTestExist)
            {
                // Example: with CpuPoint_4K = false and CpuPoint_1080 = true, the CPU category
                // exists. The 4K key decides, so the CPU fails, and the first branch below sets
                // the performance failure text.
                DeviceResultRecommand oDeviceResultRecommand_Cpu = new DeviceResultRecommand();
                // TryFindResource returns null for a missing key, and as string yields null for a
                // non-string resource. A missing resource leaves the title null instead of
                // throwing.
                oDeviceResultRecommand_Cpu.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_CPU") as string;
                oDeviceResultRecommand_Cpu.nState = bCpuPointTestPass ? 2 : 0;
                // The description branches test the keys in the same order of priority as the pass
                // formula: 4K, then 1080, then the display card manufacturer point.
                if (b4KPointTestExist && !b4KPointTestPass)
                {

                    oDeviceResultRecommand_Cpu.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    // A 4K failure shows the LAB_TEST_DETIAL_CPU_1080 text, while the 1080 and
                    // manufacturer failures both show LAB_TEST_DETIAL_CPU_720. All three add the
                    // same CPU upgrade advice.
                    oDeviceResultRecommand_Cpu.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_CPU_1080") as string;
                    oDeviceResultRecommand_Cpu.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_CPU") as string);
                }
                else if (b1080PointTestExist && !b1080PointTestPass)
                {
                    oDeviceResultRecommand_Cpu.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    oDeviceResultRecommand_Cpu.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_CPU_720") as string;
                    oDeviceResultRecommand_Cpu.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_CPU") as string); 
                }
                else if (bCompatibilityPointTestExist && !bCompatibilityPointTestPass)
                {
                    oDeviceResultRecommand_Cpu.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    oDeviceResultRecommand_Cpu.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_CPU_720") as string;
                    oDeviceResultRecommand_Cpu.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_CPU") as string);
                }
                DeviceResultRecomandList.Add(oDeviceResultRecommand_Cpu);
            }
            //CPU性能检测 CPU时否存在 CPU性能测试 End
            #endregion

            /*显卡点数关联测试*/
            #region Vga点数测试
            //显卡性能检测 显卡是否存在显卡性能测试
            //Vga相关的测试有：高分辨率对比、低分辨率
            bool bVgaPointTestPass4K = false;
            bool bVgaPointTestExist4K = false;
            // The six graphics keys below are read independently. The two point keys give
            // performance, and the two vendor pairs each hold a vendor flag and its hardware
            // encoder flag.
            bVgaPointTestExist4K = this.DetectResult.TryGetValue("DisplayPoint_4K", out bVgaPointTestPass4K);
            bool bVgaPointTestPass1080 = false;
            bool bVgaPointTestExist1080 = false;
            bVgaPointTestExist1080 = this.DetectResult.TryGetValue("DisplayPoint_1080", out bVgaPointTestPass1080);
            bool bVgaIsNvidiaPointTestPass = false;
            bool bVgaIsNvidiaPointTestExist = false;
            bVgaIsNvidiaPointTestExist = this.DetectResult.TryGetValue("ResultbIsNvidia", out bVgaIsNvidiaPointTestPass);
            bool bVgaIsNvidiaPointTestPassCanDecode = false;
            bool bVgaIsNvidiaPointTestExistCanDecode = false;
            bVgaIsNvidiaPointTestExistCanDecode = this.DetectResult.TryGetValue("ResultbIsNvidiaIsSupportHardwareEnecode", out bVgaIsNvidiaPointTestPassCanDecode);
            bool bVgaIsNvidia1030PointTestPass = false;
            bool bVgaIsNvidia1030PointTestExist = false;
            bVgaIsNvidia1030PointTestExist = this.DetectResult.TryGetValue("ResultGT1030bIsNvidia", out bVgaIsNvidia1030PointTestPass);
            bool bVgaIsNvidia1030PointTestPassCanDecode = false;
            bool bVgaIsNvidia1030PointTestExistCanDecode = false;
            bVgaIsNvidia1030PointTestExistCanDecode = this.DetectResult.TryGetValue("ResultGT1030bIsNvidiaIsSupportHardwareEnecode", out bVgaIsNvidia1030PointTestPassCanDecode);
            // Any one of the six keys makes the category exist. A dictionary with only
            // ResultbIsNvidia present still produces a graphics entry.
            bVgaTestExist = (bVgaPointTestExist4K || bVgaPointTestExist1080 || bVgaIsNvidiaPointTestExist || bVgaIsNvidiaPointTestExistCanDecode || bVgaIsNvidia1030PointTestExist || bVgaIsNvidia1030PointTestExistCanDecode);
            // A pass needs a passing point result: 4K present and true, or no 4K key and 1080
            // present and true. All four vendor and encoder keys must also be present, with the
            // pairs (ResultbIsNvidia, its encoder key, ResultGT1030bIsNvidia, its encoder key)
            // equal to (true, true, false, false), (false, false, false, false) or (false, false,
            // true, true). So DisplayPoint_4K = true alone does not pass.
            bVgaPointTestPass = (bVgaPointTestPass4K && bVgaPointTestExist4K && bVgaIsNvidiaPointTestExist && bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && bVgaIsNvidiaPointTestPassCanDecode && bVgaIsNvidia1030PointTestExist && !bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && !bVgaIsNvidia1030PointTestPassCanDecode)
                || (!bVgaPointTestExist4K && bVgaPointTestExist1080 && bVgaPointTestPass1080 && bVgaIsNvidiaPointTestExist && bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && bVgaIsNvidiaPointTestPassCanDecode && bVgaIsNvidia1030PointTestExist && !bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && !bVgaIsNvidia1030PointTestPassCanDecode)
                || (bVgaPointTestPass4K && bVgaPointTestExist4K && bVgaIsNvidiaPointTestExist && !bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && !bVgaIsNvidiaPointTestPassCanDecode && bVgaIsNvidia1030PointTestExist && !bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && !bVgaIsNvidia1030PointTestPassCanDecode)
                || (!bVgaPointTestExist4K && bVgaPointTestExist1080 && bVgaPointTestPass1080 && bVgaIsNvidiaPointTestExist && !bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && !bVgaIsNvidiaPointTestPassCanDecode && bVgaIsNvidia1030PointTestExist && !bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && !bVgaIsNvidia1030PointTestPassCanDecode)
                || (bVgaPointTestPass4K && bVgaPointTestExist4K && bVgaIsNvidiaPointTestExist && !bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && !bVgaIsNvidiaPointTestPassCanDecode && bVgaIsNvidia1030PointTestExist && bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && bVgaIsNvidia1030PointTestPassCanDecode)
                || (!bVgaPointTestExist4K && bVgaPointTestExist1080 && bVgaPointTestPass1080 && bVgaIsNvidiaPointTestExist && !bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && !bVgaIsNvidiaPointTestPassCanDecode && bVgaIsNvidia1030PointTestExist && bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && bVgaIsNvidia1030PointTestPassCanDecode);
            // Set only on a failure: 2 when a 4K key exists, 1 when only a 1080 key exists. Unlike
            // the USB type, it is not reset here, so otherwise it keeps its earlier value.
            //如果不通过，获取是哪个测试不通过
            if (!bVgaPointTestPass)
            {
                // The 4K key is checked before the 1080 key, matching the point priority in the
                // pass formula. When neither point key is present the type is left untouched.
                if (bVgaPointTestExist4K)
                {
                    nVgaTestResultType = 2;
                }
                else if (bVgaPointTestExist1080)
                {
                    nVgaTestResultType = 1;
                }
            }
            /*显示信息*/
            if (bVgaTestExist)
            {
                // This branch is taken when a vendor flag is true but its encoder flag is present
                // and false. None of the pass combinations allows that pairing, so the entry added
                // here always has nState 0.
                if((bVgaIsNvidiaPointTestExist && bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && !bVgaIsNvidiaPointTestPassCanDecode)
                    || (bVgaIsNvidia1030PointTestExist && bVgaIsNvidia1030PointTestPass && bVgaIsNvidia1030PointTestExistCanDecode && !bVgaIsNvidia1030PointTestPassCanDecode)) //这代显卡不支持硬件编码
                {
                    //多出不支持硬件加速的测试项
                    DeviceResultRecommand oDeviceResultRecommand_Vga = new DeviceResultRecommand();
                    oDeviceResultRecommand_Vga.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_VGA") as string;
                    oDeviceResultRecommand_Vga.nState = bVgaPointTestPass ? 2 : 0;
                    oDeviceResultRecommand_Vga.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                    oDeviceResultRecommand_Vga.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_HARDWARE_ENECODE_FAIL") as string;
                    oDeviceResultRecommand_Vga.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_VGA") as string);
                    DeviceResultRecomandList.Add(oDeviceResultRecommand_Vga);
                }
                // Without the vendor keys the entry still shows the point results.
                else if ((bVgaIsNvidiaPointTestExist && !bVgaIsNvidiaPointTestPass)
                    || (bVgaIsNvidiaPointTestExist && bVgaIsNvidiaPointTestPass && bVgaIsNvidiaPointTestExistCanDecode && bVgaIsNvidiaPointTestPassCanDecode)
                    || !bVgaIsNvidiaPointTestExist)
                {
                    DeviceResultRecommand oDeviceResultRecommand_Vga = new DeviceResultRecommand();
                    oDeviceResultRecommand_Vga.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_VGA") as string;
                    oDeviceResultRecommand_Vga.nState = bVgaPointTestPass ? 2 : 0;
                    // The 4K point failure is checked before the 1080 one. Both add the same
                    // failure text and the graphics upgrade advice.
                    if (bVgaPointTestExist4K && !bVgaPointTestPass4K) 
                    {
                        oDeviceResultRecommand_Vga.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                        oDeviceResultRecommand_Vga.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_VGA_FAIL") as string;
                        oDeviceResultRecommand_Vga.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_VGA") as string);
                    }
                    else if (bVgaPointTestExist1080 && !bVgaPointTestPass1080) 
                    {
                        oDeviceResultRecommand_Vga.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_PERFORMANCE_FAIL") as string;
                        oDeviceResultRecommand_Vga.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_VGA_FAIL") as string;
                        oDeviceResultRecommand_Vga.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_VGA") as string);
                    }
                    DeviceResultRecomandList.Add(oDeviceResultRecommand_Vga);
                }
            }
            //显卡性能检测 显卡是否存在显卡性能测试 End        
            #endregion

            /*内存大小关联测试*/
            #region Memory相关测试
            //内存性能检测 内存时是否存在内存性能测试
            //内存测试有：内存复制速度测试、内存大小测试
            //内存复制速度测试 项目有：4k60、4k30、1080p60、1080p30
            bool bMemoryCopySpeedTestPass4K60Hz = false;
            bool bMemoryCopySpeedTestPass4K60HzExist = false;
            // The four copy speed keys are read separately so the pass rule can let the highest
            // present resolution decide.
            bMemoryCopySpeedTestPass4K60HzExist = this.DetectResult.TryGetValue("MemoryCopySpeed_4K60", out bMemoryCopySpeedTestPass4K60Hz);
            bool bMemoryCopySpeedTestPass4K30Hz = false;
            bool bMemoryCopySpeedTestPass4K30HzExist = false;
            bMemoryCopySpeedTestPass4K30HzExist = this.DetectResult.TryGetValue("MemoryCopySpeed_4K30", out bMemoryCopySpeedTestPass4K30Hz);
            bool bMemoryCopySpeedTestPass1080P60 = false;
            bool bMemoryCopySpeedTestExist60 = false;
            bMemoryCopySpeedTestExist60 = this.DetectResult.TryGetValue("MemoryCopySpeed_1080P60", out bMemoryCopySpeedTestPass1080P60);
            bool bMemoryCopySpeedTestPass1080P30 = false;
            bool bMemoryCopySpeedTestExist30  = false;
            bMemoryCopySpeedTestExist30 = this.DetectResult.TryGetValue("MemoryCopySpeed_1080P30", out bMemoryCopySpeedTestPass1080P30);
            //内存大小测试
            bool bRamSizeTestPass = false;
            bool bRamSizeTestExist = false;
            // The memory size check depends on this one key; its value is the pass result.
            bRamSizeTestExist = this.DetectResult.TryGetValue("RamSize", out bRamSizeTestPass);
            /*测试是否通过*/
            bMemorySizeTestPass = bRamSizeTestPass && bRamSizeTestExist;
            // The memory size and memory copy categories are tracked separately and produce two
            // separate entries.
            bMemorySizeTestExist = bRamSizeTestExist;
            // Any of the four copy speed keys makes the memory copy category exist.
            bMemoryCopyTestExist = (bMemoryCopySpeedTestPass4K60HzExist || bMemoryCopySpeedTestPass4K30HzExist || bMemoryCopySpeedTestExist60 || bMemoryCopySpeedTestExist30);
            // The first present key in the order 4K60, 4K30, 1080P60, 1080P30 decides. Example:
            // with no 4K60 key, 4K30 = false and 1080P60 = true, the second term fails on 4K30.
            // The third term needs the 4K30 key to be absent, so the passing 1080P60 result does
            // not count and the copy test fails.
            bMemoryCopyTestPass = ((bMemoryCopySpeedTestPass4K60Hz && bMemoryCopySpeedTestPass4K60HzExist) ||
                (!bMemoryCopySpeedTestPass4K60HzExist && bMemoryCopySpeedTestPass4K30Hz 
                    && bMemoryCopySpeedTestPass4K30HzExist) ||
                    (!bMemoryCopySpeedTestPass4K30HzExist && !bMemoryCopySpeedTestPass4K60HzExist 
                    && bMemoryCopySpeedTestPass1080P60 && bMemoryCopySpeedTestExist60) ||
                    (!bMemoryCopySpeedTestPass4K60HzExist && !bMemoryCopySpeedTestPass4K30HzExist 
                    && !bMemoryCopySpeedTestExist60 && bMemoryCopySpeedTestPass1080P30 && bMemoryCopySpeedTestExist30));
            /*UI显示*/

            /*内存速度显示*/
            if (bMemoryCopyTestExist)
            {
                //添加是否 双通道测试结果
                DeviceResultRecommand oDeviceResultRecommand_MemoryCopy = new DeviceResultRecommand();
                oDeviceResultRecommand_MemoryCopy.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_MEMORY_COPY") as string;
                // When the test fails, the entry gets the speed error text and the dual channel
                // advice. When it passes, it has only a title and nState 2.
                oDeviceResultRecommand_MemoryCopy.nState = bMemoryCopyTestPass ? 2 : 0;
                if(!bMemoryCopyTestPass)
                {
                    oDeviceResultRecommand_MemoryCopy.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_SIZE_SPEED_ERROR") as string;
                    oDeviceResultRecommand_MemoryCopy.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_MEMORY_COPY_FAIL") as string;
                    oDeviceResultRecommand_MemoryCopy.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_MEMORY_TWOCHANNEL") as string);
                }
                DeviceResultRecomandList.Add(oDeviceResultRecommand_MemoryCopy);
            }
            /*内存大小UI显示*/
            if (bMemorySizeTestExist)
            {
                //添加是否8G内存测试结果
                DeviceResultRecommand oDeviceResultRecommand_MemorySize = new DeviceResultRecommand();
                oDeviceResultRecommand_MemorySize.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_MEMORY_SIZE") as string;
                // Passes only when RamSize is present and true. A failure adds the memory size
                // upgrade advice.
                oDeviceResultRecommand_MemorySize.nState = bMemorySizeTestPass ? 2 : 0;
                if (!bMemorySizeTestPass) 
                {
                    oDeviceResultRecommand_MemorySize.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_SIZE_SPEED_ERROR") as string;
                    oDeviceResultRecommand_MemorySize.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_MEMORY_SIZE_FAIL") as string;
                    oDeviceResultRecommand_MemorySize.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPGRADE_MEMORY_SIZE") as string);
                }
                DeviceResultRecomandList.Add(oDeviceResultRecommand_MemorySize);
            }

            //内存性能检测 内存时是否存在内存性能测试 End
            #endregion

            #region USb相关测试
            //USB3.0兼容性检测 USB3.0兼容性是否存在USB3.0兼容性测试
            //UsbTest测试包括(usb2.0兼容性测试-ok，usb兼容性测试等，usb兼容性测试-黑名单)
            bool bIsUsb30Compatible = false;
            bool bIsUsb30CompatibleExist = false;
            // Four independent USB keys: compatible, driver needs update, blacklist and whitelist.
            // Each is used differently in the pass, exist and type rules below.
            bIsUsb30CompatibleExist = this.DetectResult.TryGetValue("Usb30Info_Compatible", out bIsUsb30Compatible);
            bool bIsUsb30DriverNeedUpdate = false;
            bool bIsUsb30DriverNeedUpdateExist = false;
            bIsUsb30DriverNeedUpdateExist = this.DetectResult.TryGetValue("Usb30Info_DriverNeedUpdate", out bIsUsb30DriverNeedUpdate);
            bool bIsUsb30BlackList = false;
            bool bIsUsb30BlackListExist = false;
            bIsUsb30BlackListExist = this.DetectResult.TryGetValue("Usb30Info_BlackList", out bIsUsb30BlackList);
            bool bIsUsb30WhiteList = false;
            bool bIsUsb30WhiteListExist = false;
            bIsUsb30WhiteListExist = this.DetectResult.TryGetValue("Usb30Info_WhiteList", out bIsUsb30WhiteList);
            /*测试是否通过*/
            // A true compatible flag or a true whitelist flag passes; the blacklist never vetoes a
            // pass.
            bUsb30CompatibilityTestPass = (bIsUsb30Compatible && bIsUsb30CompatibleExist) 
                || (bIsUsb30WhiteListExist && bIsUsb30WhiteList);                                               //TRUE 通过 FALSE 未通过
            /*测试是否存在*/
            // Any of the four USB keys makes the category exist, even when none of them can make
            // it pass.
            bUsb30CompatibilityTestExist = (bIsUsb30WhiteListExist || bIsUsb30BlackListExist 
                || bIsUsb30DriverNeedUpdateExist || bIsUsb30CompatibleExist);                                   //TRUE 存在 FALSE 不存在
            /*测试结果分类，1表示驱动需要更新，0表示兼容性问题，-1表示兼容性（未知原因）*/
            // Reset on every run. It becomes 1 when the USB 3.0 controller is compatible and a
            // driver update is needed, and 0 when no update is needed. The blacklist check runs
            // afterwards and overrides it: true forces 0, and false sets -1 even if a driver
            // result was found.
            nUsb30CompatibilityTestResultType = -1;
            if (bIsUsb30CompatibleExist)
            {
                if (bIsUsb30DriverNeedUpdateExist)
                {
                    nUsb30CompatibilityTestResultType = bIsUsb30DriverNeedUpdate ? 1 : 0;
                }
            }
            if (bIsUsb30BlackListExist)
            {
                nUsb30CompatibilityTestResultType = bIsUsb30BlackList ? 0 : -1;
            }
            /*显示信息*/
            if (bUsb30CompatibilityTestExist)
            {
                DeviceResultRecommand oDeviceResultRecommand_Usb30 = new DeviceResultRecommand();
                oDeviceResultRecommand_Usb30.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_USB30") as string;
                // On failure, a result type of 1 becomes nState 1 and any other type becomes 0.
                // Example: Usb30Info_Compatible = false and Usb30Info_DriverNeedUpdate = true,
                // with no list keys, gives type 1. That means nState 1, the driver failure text
                // and two driver update advice lines.
                oDeviceResultRecommand_Usb30.nState = bUsb30CompatibilityTestPass ? 2 : (nUsb30CompatibilityTestResultType == 1 ? 1 : 0);
                // The result type is only -1, 0 or 1 at this point, so on a failure exactly one of
                // these three branches runs. On a pass none does, and the entry has no
                // description.
                if (!bUsb30CompatibilityTestPass && nUsb30CompatibilityTestResultType == 1)
                {
                    oDeviceResultRecommand_Usb30.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_USBDRIVER_FAIL") as string;
                    oDeviceResultRecommand_Usb30.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPDATE_USB_DRIVER_TITLE") as string;
                    oDeviceResultRecommand_Usb30.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPDATE_USB_DRIVER_1") as string);
                    oDeviceResultRecommand_Usb30.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_UPDATE_USB_DRIVER_2") as string);
                }
                else if (!bUsb30CompatibilityTestPass && nUsb30CompatibilityTestResultType == 0)
                {
                    oDeviceResultRecommand_Usb30.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_COMPATIBILITY_FAIL") as string;
                    oDeviceResultRecommand_Usb30.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_USB30_FAIL") as string;
                    oDeviceResultRecommand_Usb30.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_CHANGE_PC") as string);
                }
                else if (!bUsb30CompatibilityTestPass && nUsb30CompatibilityTestResultType == -1)
                {
                    // The unknown case uses LAB_UNKNOWN for both the short and the long text, but
                    // gives the same change-PC advice as the compatibility failure.
                    oDeviceResultRecommand_Usb30.TestDes = Singleton.mainWindow.TryFindResource("LAB_UNKNOWN") as string;
                    oDeviceResultRecommand_Usb30.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_UNKNOWN") as string;
                    oDeviceResultRecommand_Usb30.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_CHANGE_PC") as string);
                }
                DeviceResultRecomandList.Add(oDeviceResultRecommand_Usb30);
            }
            //USB3.0兼容性检测 USB3.0兼容性是否存在USB3.0兼容性测试 End
            #endregion

            #region 主板兼容性相关测试
            /*主板兼容性相关测试包括：
             AMD+DG-AMD-黑名单
             AMD+DG-AMD-白名单
             第一个数字小于3+U600-Intel
             常规-AMD
             常规-Intel
            */
            //AMD主板兼容性检测 AMD主板兼容性是否存在AMD主板兼容性测试
            bool bIsAmdMoherBoardType = false;
            bool bIsAmdMoherBoardTypeExist = false;
            // The two AMD keys only count together: both must be present and true for the AMD rule
            // in the non-list branch to pass.
            bIsAmdMoherBoardTypeExist = this.DetectResult.TryGetValue("CheckAmdPcieIsSupport4k60Hdr", out bIsAmdMoherBoardType);
            bool bIsAmdMoherBoardPointTestPass = false;
            bool bIsAmdMoherBoardPointTestExist = false;
            bIsAmdMoherBoardPointTestExist = this.DetectResult.TryGetValue("bIsAmdMotherBoard", out bIsAmdMoherBoardPointTestPass);
            //增加对是否【主板黑名单】项的测试，并结合【主板白名单】项和【Intel是否5代以下】项的测试，给出综合评估
            bool bIsMoherBoardPointBlackList = false;
            bool bIsMoherBoardPointBlackListExist = false;
            // The blacklist and whitelist keys are looked up here; the whitelist decides first,
            // and the blacklist can downgrade or fail the result below.
            bIsMoherBoardPointBlackListExist = this.DetectResult.TryGetValue("MotherBoardInfo_BlackList", out bIsMoherBoardPointBlackList);
            bool bIsMoherBoardPointWhiteList = false;
            bool bIsMoherBoardPointWhiteListExist = false;
            bIsMoherBoardPointWhiteListExist = this.DetectResult.TryGetValue("MotherBoardInfo_WhiteList", out bIsMoherBoardPointWhiteList);
            //如果是Intel平台，获取是否低于3.6G
            bool bIsIntelCpuLowerThanI3_6000Exist = false;
            bool bIsIntelCpuLowerThanI3_6000 = false;
            // The Intel key takes part in the pass rule but not in
            // bMotherBoardCompatibilityTestExist. A dictionary holding only this key yields no
            // motherboard entry and does not affect the overall result.
            bIsIntelCpuLowerThanI3_6000Exist = this.DetectResult.TryGetValue("IsIntelCpuLowerThanI3_6000_1080", out bIsIntelCpuLowerThanI3_6000);
            /*是否存在测试
             存在条件：1.AmdDg存在   2.Amd存在   3.AmdBlack存在  4.AmdWhite存在
            */
            //AMD兼容性是否存在“AMD主板兼容性测试”为TRUE
            bMotherBoardCompatibilityTestExist = (bIsMoherBoardPointBlackListExist || bIsMoherBoardPointWhiteListExist 
                    || bIsAmdMoherBoardPointTestExist || bIsAmdMoherBoardTypeExist);
            /*是否通过测试
              Amd情况，如果amd dg是黑名单，返回有木板兼容性问题；如果amdDg不存在，但是amd是黑名单，返回有主板兼容性问题；如果都不存在，返回没有主板兼容性问题。-歧视对待
              Intel情况，如果一代数小于3+U600系列，返回没有兼容性问题；否则为常规Intel，返回没有兼容性问题
            */
            //AMD兼容性是否通过的标志位 “AMD主板兼容性测试”为TRUE
            bMotherBoardCompatibilityTestPass = (bIsMoherBoardPointWhiteList && bIsMoherBoardPointWhiteListExist ); //白名单优先级最高
            //PS：为了方便进行测试结果的处理，新定义一个变量来表示过问题不同等级问题定义如下：0表示有兼容性问题，1表示适度有兼容性问题和2表示没有兼容性问题
            if (bMotherBoardCompatibilityTestPass)
            {
                // Reached only when the whitelist key is present and true.
                if (bIsMoherBoardPointBlackListExist && bIsMoherBoardPointBlackList)
                {
                    // On both lists: a moderate problem, shown as a warning rather than a pass.
                    nMotherBoardCompatibilityTestResultType = 1;
                    bMotherBoardCompatibilityTestPass = false;
                }
                else
                {
                    // Whitelisted and not blacklisted: no problem, and the pass flag stays true.
                    nMotherBoardCompatibilityTestResultType = 2;
                }
            }
            else if (bIsMoherBoardPointBlackListExist && bIsMoherBoardPointBlackList)
            {
                // Blacklisted without a whitelist match: a compatibility problem, and the pass
                // flag stays false.
                nMotherBoardCompatibilityTestResultType = 0;
            }
            else
            {
                // Neither list matched. Example: IsIntelCpuLowerThanI3_6000_1080 = false passes
                // with type 2. With the Intel key true and no matching AMD pair, the result is
                // type 0.
                if ((bIsIntelCpuLowerThanI3_6000Exist && !bIsIntelCpuLowerThanI3_6000)
                    || (bIsAmdMoherBoardPointTestExist && bIsAmdMoherBoardPointTestPass && bIsAmdMoherBoardTypeExist && bIsAmdMoherBoardType))
                {
                    nMotherBoardCompatibilityTestResultType = 2;
                    //inte平台特殊处理，如果大于3.6g主频适度通过
                    bMotherBoardCompatibilityTestPass = true;
                }
                else
                {
                    // This also covers the case where none of the Intel or AMD keys are present.
                    // The category can still exist through a list key that is present but false.
                    nMotherBoardCompatibilityTestResultType = 0;
                }
            }
            //显示界面处理
            if (bMotherBoardCompatibilityTestExist)
            {
                DeviceResultRecommand oDeviceResultRecommand_AmdMotherBoard = new DeviceResultRecommand();
                oDeviceResultRecommand_AmdMotherBoard.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_MOTHERBOARD") as string;
                //不通过情况下，类型为1属于适度问题
                oDeviceResultRecommand_AmdMotherBoard.nState = bMotherBoardCompatibilityTestPass ? 2 : nMotherBoardCompatibilityTestResultType == 1 ? 3 : 0;
                if (!bMotherBoardCompatibilityTestPass && nMotherBoardCompatibilityTestResultType == 1)
                {
                    oDeviceResultRecommand_AmdMotherBoard.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_BOARD_OK") as string;
                    oDeviceResultRecommand_AmdMotherBoard.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_BOARD_OK") as string;
                    oDeviceResultRecommand_AmdMotherBoard.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_BOARD_SOSO") as string);
                }
                else if (!bMotherBoardCompatibilityTestPass && nMotherBoardCompatibilityTestResultType == 2)
                {
                    oDeviceResultRecommand_AmdMotherBoard.nState = 2;
                }
                else if (!bMotherBoardCompatibilityTestPass)
                {
                    // Reached on a failure of type 0. It adds the compatibility failure text and
                    // the Intel advice.
                    oDeviceResultRecommand_AmdMotherBoard.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_COMPATIBILITY_FAIL") as string;
                    oDeviceResultRecommand_AmdMotherBoard.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_COMPATIBILITY_FAIL") as string;
                    oDeviceResultRecommand_AmdMotherBoard.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_ADJ_INTEL") as string);
                }
                DeviceResultRecomandList.Add(oDeviceResultRecommand_AmdMotherBoard);
            }
            //AMD主板兼容性检测 AMD主板兼容性是否存在AMD主板兼容性测试 End
            #endregion

            /*
             操作系统检查测试包括：
             StandAloneModeAllow
             PcType
             OsInfoCheck
             */

            #region 操作系统相关测试
            //操作系统检测 操作系统兼容性是否存在操作系统兼容性测试
            bool bOsInfoEnumTestPass = false;
            bool bOsInfoEnumTestExist = false;
            // Of the five OS-related keys read below, oOsInfo_ENUM and bIsX64 decide pass and
            // exist. StandAloneModeAllow and UvcDevice only choose the advice, and PcType is
            // handled as its own flag.
            bOsInfoEnumTestExist = this.DetectResult.TryGetValue("oOsInfo_ENUM", out bOsInfoEnumTestPass);
            bool bStandAloneModeAllow = false;
            bool bStandAloneModeAllowExist = false;
            bStandAloneModeAllowExist = this.DetectResult.TryGetValue("StandAloneModeAllow", out bStandAloneModeAllow);
            bool bIsUVCOperaSysAllow = false;
            bool bIsUVCOperaSysAllowExist = false;
            bIsUVCOperaSysAllowExist = this.DetectResult.TryGetValue("UvcDevice", out bIsUVCOperaSysAllow);

            bool bBit64ExcuTestExist = false;
            bool bBit64ExcuTestPass = false;
            bBit64ExcuTestExist = this.DetectResult.TryGetValue("bIsX64", out bBit64ExcuTestPass);

            bool bPcTypeIpcTestPass = false;
            bool bPcTypeIpcTestExist = false;
            bPcTypeIpcTestExist = this.DetectResult.TryGetValue("PcType", out bPcTypeIpcTestPass);
            /*是否存在测试判断*/
            bPcTypeTestExist = bPcTypeIpcTestExist;
            /*是否通过测试判断*/
            // A missing PcType key counts as a pass.
            bPcTypeTestPass = !bPcTypeIpcTestExist || (bPcTypeIpcTestExist && bPcTypeIpcTestPass);
            // Example: with only bIsX64 = true, the OS category exists but fails, because the pass
            // rule below needs oOsInfo_ENUM to be present and true.
            bOsInfoTestExist = (bOsInfoEnumTestExist || bBit64ExcuTestExist);
            bOsInfoTestPass  = (bOsInfoEnumTestExist && bOsInfoEnumTestPass && ((bBit64ExcuTestExist && bBit64ExcuTestPass) || !bBit64ExcuTestExist));

            // Both allow keys must be missing or false to give 0. One present and true key is
            // enough for 1.
            int nUvcType = (!(bStandAloneModeAllowExist && bStandAloneModeAllow) && !(bIsUVCOperaSysAllowExist && bIsUVCOperaSysAllow)) ? 0 : 1;//USB COM连接时 该OS不支持时 通过但是附加一个提示信息
            nOsInfoTestResultType = nUvcType;
            //增加PcType的兼容性测试，结合“操作系统是否64位的测试”给出最终的结果
            /*显示信息*/
            if (bOsInfoTestExist || bPcTypeTestExist)
            {
                DeviceResultRecommand oDeviceResultRecommand_OSInfo = new DeviceResultRecommand();
                oDeviceResultRecommand_OSInfo.TestTitle = Singleton.mainWindow.TryFindResource("LAB_TEST_OS") as string;
                // A single OS entry covers both the OS check and the PcType check. It shows 2 only
                // when both pass, and a missing category counts as passed here through its pass
                // flag.
                oDeviceResultRecommand_OSInfo.nState = (bOsInfoTestPass && bPcTypeTestPass) ? 2 : 0;
                // A PcType failure takes priority over OS failure text. In that case no UVC advice
                // is added, even if the OS check also failed.
                if (!bPcTypeTestPass)
                {
                    oDeviceResultRecommand_OSInfo.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_PCTYPE_FAIL") as string;
                    oDeviceResultRecommand_OSInfo.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_PCTYPE_FAIL") as string;
                    oDeviceResultRecommand_OSInfo.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_PCTYPE_FAIL") as string);
                }
                else if (!bOsInfoTestPass)
                {
                    // One of these two always applies when the OS check failed: either bIsX64 is
                    // false, or oOsInfo_ENUM is missing or false.
                    //特殊的处理，先检查位数，再检查兼容性
                    if (bBit64ExcuTestExist && !bBit64ExcuTestPass)             //操作系统不是64位操作系统
                    {
                        oDeviceResultRecommand_OSInfo.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_OS") as string;
                        oDeviceResultRecommand_OSInfo.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_BIT_FAIL") as string;
                    }
                    else if (!bOsInfoEnumTestPass)                          //操作系统报错，无法检查所用操作系统
                    {
                        oDeviceResultRecommand_OSInfo.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_OS") as string;
                        oDeviceResultRecommand_OSInfo.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_FAIL") as string;
                    }
                    // The advice text depends on nUvcType: 0 selects the general OS advice and 1
                    // the UVC variant. This advice is added only when the OS check itself failed.
                    if (nOsInfoTestResultType == 0)
                    {
                        //Wpf新增逻辑，以后方便配置
                        oDeviceResultRecommand_OSInfo.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_DIFF_FAIL") as string);
                    }
                    else if (nOsInfoTestResultType == 1)
                    {
                        //Wpf新增逻辑，以后方便配置
                        oDeviceResultRecommand_OSInfo.Advice.Add(Singleton.mainWindow.TryFindResource("LAB_TEST_DETIAL_OS_DIFF_WITH_UVC") as string);
                    }
                }
                DeviceResultRecomandList.Add(oDeviceResultRecommand_OSInfo);
            }
            //操作系统检测 操作系统兼容性是否存在操作系统兼容性测试 End
            #endregion

            //Thunderbolt兼容性检测 Thunderbolt兼容性是否存在Thunderbolt兼容性测试
            bool bIsBestThunderboltDock = false;
            bool bIsRightThunderboltDock = false;
            bool bIsErrorThunderboltDock = false;
            bool bIsNoSupportThunderboltDock = false;
            bool bIsNoOnePCInfo = false;
            bool bIsThunderboltTestExist = false;

            // The Thunderbolt keys are tried in the order A to E, and only the first one present
            // and true adds an entry. Later out variables are never filled because of the else-if
            // chain, so at most one of the five flags read by the final checks can be true.
            if (this.DetectResult.TryGetValue("ThunderboltResultTypeA", out bIsBestThunderboltDock) && bIsBestThunderboltDock)
            {
                // If every Thunderbolt key is missing or false, this stays false and Thunderbolt
                // does not affect the overall result.
                bIsThunderboltTestExist = true;
                DeviceResultRecommand oDeviceResultRecommand = new DeviceResultRecommand();
                // The Thunderbolt title is a fixed string, not a resource lookup, so it does not
                // change with the language.
                oDeviceResultRecommand.TestTitle = "Thunderbolt 3";
                // Type A passes with nState 2 and no description or advice.
                oDeviceResultRecommand.nState = 2;
                DeviceResultRecomandList.Add(oDeviceResultRecommand);
            }
            else if (this.DetectResult.TryGetValue("ThunderboltResultTypeB", out bIsRightThunderboltDock) && bIsRightThunderboltDock)
            {
                bIsThunderboltTestExist = true;
                DeviceResultRecommand oDeviceResultRecommand = new DeviceResultRecommand();
                oDeviceResultRecommand.TestTitle = "Thunderbolt 3";
                // Types B and C use nState 3 and count toward the moderate result in the final
                // decision.
                oDeviceResultRecommand.nState = 3;
                oDeviceResultRecommand.TestDes = Singleton.mainWindow.TryFindResource("LAB_TEST_RESULT_COMPATIBILITY_FAIL") as string;
                oDeviceResultRecommand.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_THB_CHECK_DRIVER") as string;
                DeviceResultRecomandList.Add(oDeviceResultRecommand);
            }
            else if (this.DetectResult.TryGetValue("ThunderboltResultTypeC", out bIsErrorThunderboltDock) && bIsErrorThunderboltDock)
            {
                //检查不出Thunderbolt桥接设备版本，详细请查看相机文件夹内的log文件
                bIsThunderboltTestExist = true;
                DeviceResultRecommand oDeviceResultRecommand = new DeviceResultRecommand();
                oDeviceResultRecommand.TestTitle = "Thunderbolt 3";
                oDeviceResultRecommand.nState = 3;
                oDeviceResultRecommand.TestDes = Singleton.mainWindow.TryFindResource("LAB_UNKNOWN") as string;
                oDeviceResultRecommand.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_THB_UNKNOW") as string;
                DeviceResultRecomandList.Add(oDeviceResultRecommand);
            }
            else if (this.DetectResult.TryGetValue("ThunderboltResultTypeD", out bIsNoSupportThunderboltDock) && bIsNoSupportThunderboltDock)
            {
                bIsThunderboltTestExist = true;
                DeviceResultRecommand oDeviceResultRecommand = new DeviceResultRecommand();
                oDeviceResultRecommand.TestTitle = "Thunderbolt 3";
                // Types D and E use nState 0 and count toward the all-failed result in the final
                // decision.
                oDeviceResultRecommand.nState = 0;
                oDeviceResultRecommand.TestDes = Singleton.mainWindow.TryFindResource("LAB_PROBLEM_DESCRIPTION") as string;
                oDeviceResultRecommand.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_FAIL_TRY_OTHER_PLATFORM") as string;
                DeviceResultRecomandList.Add(oDeviceResultRecommand);
            }
            else if (this.DetectResult.TryGetValue("ThunderboltResultTypeE", out bIsNoOnePCInfo) && bIsNoOnePCInfo)
            {
                bIsThunderboltTestExist = true;
                DeviceResultRecommand oDeviceResultRecommand = new DeviceResultRecommand();
                oDeviceResultRecommand.TestTitle = "Thunderbolt 3";
                oDeviceResultRecommand.nState = 0;
                oDeviceResultRecommand.TestDes = Singleton.mainWindow.TryFindResource("LAB_PROBLEM_DESCRIPTION") as string;
                oDeviceResultRecommand.TestDesLong = Singleton.mainWindow.TryFindResource("LAB_THB_NOT_FOUND") as string;
                DeviceResultRecomandList.Add(oDeviceResultRecommand);
            }
            //Thunderbolt兼容性检测 Thunderbolt兼容性是否存在Thunderbolt兼容性测试 End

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
            int nNewDeviceResult = -1;
            // Green needs every present category to pass, and Thunderbolt to be type A or absent.
            // With an empty dictionary no category exists, so the result is 0 and the list is
            // empty.
            if (((!bPcTypeTestExist || (bPcTypeTestExist&&bPcTypeTestPass)) && (!bOsInfoTestExist || (bOsInfoTestExist && bOsInfoTestPass)) &&
                (!bMotherBoardCompatibilityTestExist || (bMotherBoardCompatibilityTestExist && bMotherBoardCompatibilityTestPass )) &&
                (!bUsb30CompatibilityTestExist || (bUsb30CompatibilityTestExist && bUsb30CompatibilityTestPass)) && 
                (!bMemoryCopyTestExist || (bMemoryCopyTestExist && bMemoryCopyTestPass)) &&
                (!bMemorySizeTestExist || (bMemorySizeTestExist && bMemorySizeTestPass)) && (!bVgaTestExist || (bVgaTestExist && bVgaPointTestPass)) &&
                (!bCpuTestExist || (bCpuTestExist && bCpuPointTestPass)) && 
                (bIsThunderboltTestExist ? (bIsThunderboltTestExist && bIsBestThunderboltDock) : true)))
            {
                //全部通过 显示绿色
                nNewDeviceResult = 0;
            }
            else if (((!bPcTypeTestExist || (bPcTypeTestExist && !bPcTypeTestPass)) && (!bOsInfoTestExist || (bOsInfoTestExist && !bOsInfoTestPass)) &&
                (!bMotherBoardCompatibilityTestExist || (bMotherBoardCompatibilityTestExist && !bMotherBoardCompatibilityTestPass )) &&
                (!bUsb30CompatibilityTestExist || (bUsb30CompatibilityTestExist && !bUsb30CompatibilityTestPass)) &&
                (!bMemoryCopyTestExist || (bMemoryCopyTestExist && !bMemoryCopyTestPass)) &&
                (!bMemorySizeTestExist || (bMemorySizeTestExist && !bMemorySizeTestPass)) && (!bVgaTestExist || (bVgaTestExist && !bVgaPointTestPass)) &&
                (!bCpuTestExist || (bCpuTestExist && !bCpuPointTestPass)) &&
                (bIsThunderboltTestExist ? (bIsNoSupportThunderboltDock || bIsNoOnePCInfo) : true)))
            {
                //失败条件，存在的测试全部失败。
                //整体均未通过 全部显示红色
                nNewDeviceResult = 2;
            }
            else if (((!bPcTypeTestExist || (bPcTypeTestExist && bPcTypeTestPass)) && (!bOsInfoTestExist || (bOsInfoTestExist && bOsInfoTestPass)) &&
                (!bMotherBoardCompatibilityTestExist || (bMotherBoardCompatibilityTestExist && !bMotherBoardCompatibilityTestPass && nMotherBoardCompatibilityTestResultType == 1)) &&
                (!bUsb30CompatibilityTestExist || (bUsb30CompatibilityTestExist && bUsb30CompatibilityTestPass)) &&
                (!bMemoryCopyTestExist || (bMemoryCopyTestExist && bMemoryCopyTestPass)) &&
                (!bMemorySizeTestExist || (bMemorySizeTestExist && bMemorySizeTestPass)) && (!bVgaTestExist || (bVgaTestExist && bVgaPointTestPass)) &&
                (!bCpuTestExist || (bCpuTestExist && bCpuPointTestPass)) &&
                (bIsThunderboltTestExist ? (bIsRightThunderboltDock || bIsErrorThunderboltDock) : true)))
            {
                //适度通过的条件（需要确认项目），1.系改适合，
                //整体未通过 全部显示橙色
                nNewDeviceResult = 3;
            }
            else
            {
                // Any other mix, such as one category passing while another fails, gives the
                // warning code. Red is tested before orange, so a device whose only category is a
                // motherboard on both lists gets 2, not 3.
                nNewDeviceResult = 1;
            }
            // The result code is set, and its icon notification raised, before the new list is
            // published.
            nDeviceResult = nNewDeviceResult;
            // Publishing goes through the property setter, which raises the change and calls the
            // main view model again with the finished list.
            this.DeviceResultRecomandList = DeviceResultRecomandList;
            #endregion

            // Dispatcher.Invoke runs the delegate on the UI thread and waits for it to finish, so
            // the control exists when UpdateResultState returns. Application.Current must be
            // non-null here.
            System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(delegate {
                    try
                    {
                        // The new control is built from this view model after the list and the
                        // result code are set, so it sees the finished state. An exception from
                        // its constructor is caught and ignored.
                        resultListItem = new ResultListControl(this);
                    }
                    catch(Exception)
                    {
                    }
                }
                ));
        }
        #endregion
    }
}
