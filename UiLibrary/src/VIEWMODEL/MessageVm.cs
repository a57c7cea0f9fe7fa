/*
 * Holds the text and flags for a prompt or settings window, plus a list of selectable cultures and
 * the chosen one. Each setter stores its value and raises a change notification under its
 * property's name. Choosing a LanguageItem while bIsSettingWindow is true also applies that
 * culture's IETF tag to the main window, the result list control and WindowPointer if it is set.
 * It then calls Tool.UpdateAllDeviceName with Singleton.strCulture switched to that tag for the
 * call. bIsSettingWindow must therefore be set before LanguageItem for a selection to take effect
 * on the windows.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Collections.ObjectModel;

namespace UiLibrary.VIEWMODEL
{
    /// <summary>
    /// 提示框的数据类型
    /// </summary>
    public class MessageVm : ViewModelBase
    {
        /// <summary>
        /// 软件主界面的弹出式Message传递参数
        /// </summary>
        bool m_bIsNeedCancel = true;
        /// <summary>
        /// 软件主界面的弹出式Message传递参数
        /// </summary>
        public bool bIsNeedCancel
        {
            get { return m_bIsNeedCancel; }
            set
            {
                m_bIsNeedCancel = value;
                this.OnPropertyChanged("bIsNeedCancel");
            }
        }


        /// <summary>
        /// 设置界面的Message传递参数
        /// </summary>
        string m_strDes = "Des";
        /// <summary>
        /// 软件主界面的弹出式Message传递参数
        /// </summary>
        public string strDes
        {
            get { return m_strDes; }
            set
            {
                m_strDes = value;
                OnPropertyChanged("strDes");
            }
        }

        /// <summary>
        /// 设置界面的Message传递参数
        /// </summary>
        string m_strTitle = "Title";
        /// <summary>
        /// 设置界面的Message传递参数
        /// </summary>
        public string strTitle
        {
            get { return m_strTitle; }
            set
            {
                m_strTitle = value;
                OnPropertyChanged("strTitle");
            }
        }
        /// <summary>
        /// 标记展示的窗口是否是主界面的设置页
        /// </summary>
        bool m_bIsSettingWindow = false;
        /// <summary>
        /// 标记展示的窗口是否是主界面的设置页
        /// </summary>
        public bool bIsSettingWindow
        {
            get { return m_bIsSettingWindow; }
            set
            {
                m_bIsSettingWindow = value;
                OnPropertyChanged("bIsSettingWindow");
            }
        }
        /// <summary>
        /// 标记是否展示下角的收集ntent的Togglebutton，从小网页显示的设置界面进入的settingwindow会显示他
        /// </summary>
        bool m_bIsShowCollectLink = false;
        /// <summary>
        /// 标记是否展示下角的收集ntent的Togglebutton，从小网页显示的设置界面进入的settingwindow会显示他
        /// </summary>
        public bool bIsShowCollectLink
        {
            get { return m_bIsShowCollectLink; }
            set
            {
                m_bIsShowCollectLink = value;
                OnPropertyChanged("bIsShowCollectLink");
            }
        }

        /// <summary>
        /// Starts empty. Replacing the whole collection raises LanguageItemList, while adding or
        /// removing items relies on the collection's own notifications.
        /// </summary>
        ObservableCollection<CultureInfo> m_LanguageItemList = new ObservableCollection<CultureInfo>();

        public ObservableCollection<CultureInfo> LanguageItemList
        {
            get { return m_LanguageItemList; }
            set
            {
                m_LanguageItemList = value;
                OnPropertyChanged("LanguageItemList");
            }
        }

        CultureInfo m_LanguageItem;

        public CultureInfo LanguageItem
        {
            get { return m_LanguageItem; }
            set
            {
                m_LanguageItem = value;
                OnPropertyChanged("LanguageItem");
                // When bIsSettingWindow is false, the selection is only stored and announced, and
                // no window is updated.
                if(bIsSettingWindow)
                {
                    CulturesHelper.UpdateCulture(Singleton.mainWindow, m_LanguageItem.IetfLanguageTag);
                    CulturesHelper.UpdateCulture(Singleton.mainWindowViewModel.oResultListControl, m_LanguageItem.IetfLanguageTag);
                    // WindowPointer is optional. When it is null, only the main window and the
                    // result list control get the new culture.
                    if(WindowPointer!=null)
                    {
                        CulturesHelper.UpdateCulture(WindowPointer, m_LanguageItem.IetfLanguageTag);
                    }
                    // Singleton.strCulture is swapped only around the UpdateAllDeviceName call and
                    // then put back. For example, with strCulture "en-US" and a selection of
                    // "zh-CN", the call runs under "zh-CN" and strCulture reads "en-US" again
                    // afterward.
                    string strCulture = Singleton.strCulture;
                    Singleton.strCulture = m_LanguageItem.IetfLanguageTag;
                    Tool.UpdateAllDeviceName();
                    Singleton.strCulture = strCulture;
                }
            }
        }

        /// <summary>
        /// Extra window that receives the culture change alongside the main window. It may stay
        /// null.
        /// </summary>
        public Window WindowPointer;

        public string strUiVersion
        {
            get
            {
                // Reads the version of the assembly running this code, UiLibrary itself, and
                // formats it as dot-separated numbers such as 1.0.0.0.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
    }
}
