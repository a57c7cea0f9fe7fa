/*
 * Holds the bindable state of the main window: device lists for selection and analysis, the result
 * panel, progress and busy flags, and hardware info strings. Both list-update methods rebuild
 * their collection from Singleton.DeviceList on the UI dispatcher and swap in the whole new
 * instance, so the property setter raises change notification. Choosing an analysis device flows
 * through the AnalyzeDeviceItem setter, which marks the matching device and pushes its result
 * control into Singleton.MainUiResultGrig via oResultListControl. Whether Start is available is
 * worked out from the devices' selection flags each time it is read, not stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace UiLibrary.VIEWMODEL
{
    public class MainWindowViewModel : ViewModelBase
    {


        /// <summary>
        /// Backing store for AnalyzeDeviceItemList; UpdateAnalyzeDeviceList replaces it as a whole
        /// rather than editing it in place.
        /// </summary>
        ObservableCollection<AnalzyeDeviceItem> m_AnalyzeDeviceItemList = new ObservableCollection<AnalzyeDeviceItem>();
        AnalzyeDeviceItem m_AnalyzeDeviceItem = new AnalzyeDeviceItem();
        /// <summary>
        /// Starts as an empty control so oResultListControl is not null before any device is
        /// chosen; only the setter places a control in the result grid.
        /// </summary>
        ResultListControl m_oResultListControl = new ResultListControl();    
        /// <summary>
        /// 更新设备选择List
        /// </summary>
        public void UpdateDeviceSelectList()
        {
            // Invoke runs the rebuild on the UI thread and blocks the caller until it finishes, so
            // the bound collection is only touched on that thread. Any exception is swallowed; one
            // thrown after Clear leaves the bound list empty.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (SelectDeviceItemList == null)
                    {
                        SelectDeviceItemList = new ObservableCollection<SelectDeviceItem>();
                    }
                    // Clearing the old instance empties any view still bound to it before the new
                    // collection replaces it.
                    SelectDeviceItemList.Clear();
                    ObservableCollection<SelectDeviceItem> oNewSelectDeviceItemList = new ObservableCollection<SelectDeviceItem>();
                    foreach (DeviceItemViewModel device in Singleton.DeviceList)
                    {
                        oNewSelectDeviceItemList.Add(new SelectDeviceItem(device));
                    }
                    // Assigning through the property raises notifications for both the list and
                    // bEnableStart.
                    SelectDeviceItemList = oNewSelectDeviceItemList;
                }
                catch
                { }
            }));
        }

        /// <summary>
        /// Rebuilds the analysis list from the devices currently chosen for selection, on the UI
        /// thread in the same way as UpdateDeviceSelectList; errors are swallowed.
        /// </summary>
        public void UpdateAnalyzeDeviceList()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (AnalyzeDeviceItemList == null)
                    {
                        AnalyzeDeviceItemList = new ObservableCollection<AnalzyeDeviceItem>();
                    }
                    AnalyzeDeviceItemList.Clear();
                    ObservableCollection<AnalzyeDeviceItem> oNewAnalyzeDeviceItemList = new ObservableCollection<AnalzyeDeviceItem>();
                    // Only non-null devices with bSelectDevice set become analysis entries; with
                    // three devices of which two are selected, the list gets two items in
                    // DeviceList order.
                    foreach (DeviceItemViewModel device in Singleton.DeviceList)
                    {
                        if (device != null)
                        {
                            if (device.bSelectDevice)
                            {
                                oNewAnalyzeDeviceItemList.Add(new AnalzyeDeviceItem(device));
                            }
                        }
                    }
                    AnalyzeDeviceItemList = oNewAnalyzeDeviceItemList;
                    // Assigning the first entry runs the AnalyzeDeviceItem setter, which updates
                    // the device flags and result panel; with no selected devices the item becomes
                    // null and every flag is cleared.
                    AnalyzeDeviceItem = AnalyzeDeviceItemList.FirstOrDefault();
                }
                catch (Exception)
                {
                }
            }));

        }

        public ObservableCollection<AnalzyeDeviceItem> AnalyzeDeviceItemList
        {
            get
            {
                return m_AnalyzeDeviceItemList;
            }
            set
            {
                m_AnalyzeDeviceItemList = value;
                OnPropertyChanged("AnalyzeDeviceItemList");
            }
        }
        public AnalzyeDeviceItem AnalyzeDeviceItem
        {
            get
            {
                return m_AnalyzeDeviceItem;
            }
            // Walks the selected devices and marks as analysed only the one that is the same
            // object as the new item's DataContext; a null item clears every flag. The matching
            // device's result control becomes the shown one; if nothing matches, the previous
            // control stays in the grid. Notification is raised even when the loop throws.
            set
            {
                m_AnalyzeDeviceItem = value;
                try
                {
                    foreach (DeviceItemViewModel device in Singleton.DeviceList)
                    {
                        if (device != null)
                        {
                            if (device.bSelectDevice)
                            {
                                device.bIsAnalyzeSelect = device == m_AnalyzeDeviceItem?.DataContext;
                                if (device.bIsAnalyzeSelect)
                                {
                                    oResultListControl = device.resultListItem;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                OnPropertyChanged("AnalyzeDeviceItem");
            }
        }

        /// <summary>
        /// Reapplies the current AnalyzeDeviceItem to the device flags and the result panel without
        /// raising a change for the item itself; exceptions are swallowed.
        /// </summary>
        public void UpdateoResultListControl()
        {
            try
            {
                foreach (DeviceItemViewModel device in Singleton.DeviceList)
                {
                    if (device != null)
                    {
                        if (device.bSelectDevice)
                        {
                            device.bIsAnalyzeSelect = device == m_AnalyzeDeviceItem?.DataContext;
                            if (device.bIsAnalyzeSelect)
                            {
                                oResultListControl = device.resultListItem;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        public ResultListControl oResultListControl
        {
            get
            {
                return m_oResultListControl;
            }
            // Clearing the grid first keeps exactly one result control in
            // Singleton.MainUiResultGrig, the one just assigned.
            set
            {
                m_oResultListControl = value;
                Singleton.MainUiResultGrig.Children.Clear();
                Singleton.MainUiResultGrig.Children.Add(m_oResultListControl);

                OnPropertyChanged("oResultListControl");
            }
        }

        ObservableCollection<SelectDeviceItem> m_SelectDeviceItemList = new ObservableCollection<SelectDeviceItem>();
        public ObservableCollection<SelectDeviceItem> SelectDeviceItemList
        {
            get
            {
                return m_SelectDeviceItemList;
            }
            set
            {
                m_SelectDeviceItemList = value;
                OnPropertyChanged("SelectDeviceItemList");
                OnPropertyChanged("bEnableStart");
            }
        }

        bool m_bEnableStart;
        public bool bEnableStart
        {
            // Computed on every read: false when DeviceList is null or empty, otherwise true if
            // any device has bSelectDevice set. Because no value is stored, bindings only refresh
            // when bEnableStart is raised through UpdateStartState or the SelectDeviceItemList
            // setter.
            get
            {
                if (Singleton.DeviceList != null)
                {
                    if (Singleton.DeviceList.Count > 0)
                        return Singleton.DeviceList.ToList().Exists(x => x.bSelectDevice);
                }
                return false;
            }
        }
        /// <summary>
        /// Lets callers refresh the Start binding after changing device selection flags, since the
        /// getter has no setter to notify from.
        /// </summary>
        public void UpdateStartState()
        {
            OnPropertyChanged("bEnableStart");
        }
        int m_nProgressNumber;
        public int nProgressNumber
        {
            get
            {
                return m_nProgressNumber;
            }
            // Values above 100 are clamped, so 130 is stored as 100; negative values pass through
            // unchanged.
            set
            {
                if (value > 100)
                {
                    value = 100;
                }             
                m_nProgressNumber = value;
                OnPropertyChanged("nProgressNumber");
            }
        }

        bool m_bIsBusy;
        public bool bIsBusy
        {
            get
            {
                return m_bIsBusy;
            }
            // bIsNotBusy is derived from this field, so both names are notified to keep the two
            // bindings in step.
            set
            {
                m_bIsBusy = value;
                OnPropertyChanged("bIsBusy");
                OnPropertyChanged("bIsNotBusy");
            }
        }

        public bool bIsNotBusy
        {
            get
            {
                return !m_bIsBusy;
            }           
        }

        /// <summary>
        /// Default text shown while busy until a caller sets another.
        /// </summary>
        string m_strBusyText = "Calculating...";
        public string strBusyText
        {
            get
            {
                return m_strBusyText;
            }
            set
            {
                m_strBusyText = value;
                OnPropertyChanged("strBusyText");
            }
        }

        /// <summary>
        /// Both page flags start true.
        /// </summary>
        private bool m_bIsMainPage = true;
        public bool bIsMainPage
        {
            get
            {
                return m_bIsMainPage;
            }
            set
            {
                m_bIsMainPage = value;
                OnPropertyChanged("bIsMainPage");
            }
        }

        private bool m_bIsDesktop = true;
        public bool bIsDesktop
        {
            get
            {
                return m_bIsDesktop;
            }
            set
            {
                m_bIsDesktop = value;
                OnPropertyChanged("bIsDesktop");
            }
        }

        /// <summary>
        /// The hardware and system strings start as "--" until a caller fills them in.
        /// </summary>
        private string m_strCpuName = "--";
        public string strCpuName
        {
            get
            {
                return m_strCpuName;
            }
            set
            {
                m_strCpuName = value;
                OnPropertyChanged("strCpuName");
            }
        }

        private string m_strGraphicCard = "--";
        public string strGraphicCard
        {
            get
            {
                return m_strGraphicCard;
            }
            set
            {
                m_strGraphicCard = value;
                OnPropertyChanged("strGraphicCard");
            }
        }

        private string m_strMemory = "--";
        public string strMemory
        {
            get
            {
                return m_strMemory;
            }
            set
            {
                m_strMemory = value;
                OnPropertyChanged("strMemory");
            }
        }

        private string m_strSystemName = "--";
        public string strSystemName
        {
            get
            {
                return m_strSystemName;
            }
            set
            {
                m_strSystemName = value;
                OnPropertyChanged("strSystemName");
            }
        }



    }
}
