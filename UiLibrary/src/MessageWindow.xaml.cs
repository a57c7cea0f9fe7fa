/*
 * Shows a modal message or settings dialog whose DataContext is the MessageVm passed in. When
 * bIsSettingWindow is set, the constructor fills LanguageItemList with three cultures and
 * preselects the entry whose tag matches Singleton.strCulture. OK writes the chosen tag back to
 * Singleton.strCulture. Both OK and close then pass the main window and the result list to
 * CulturesHelper.UpdateCulture and refresh device names. OK makes ShowDialog return true and close
 * makes it return false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Diagnostics;
using UiLibrary.VIEWMODEL;

namespace UiLibrary
{
    /// <summary>
    /// 訊息窗口，用來呈現使用窗戶
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// class MessageVM 用來初始化 Window 內部VIEWMODEL
        /// </summary>
        private MessageVm vm;

        /// <summary>
        /// 建構子
        /// </summary>
        public MessageWindow( MessageVm _vm )
        {
            //--------------------------------------
            // 初始化UI
            InitializeComponent();

            //--------------------------------------
            // 找地方給資料
            vm = _vm;
            this.DataContext = vm;

            //--------------------------------------
            // 因為設定視窗需要設定語言包
            // 有提供語言包的都有選項
            if (vm != null && vm.bIsSettingWindow)
            {
                //--------------------------------------
                // 提供語言包
                CultureInfo zhtw = new CultureInfo("zh-TW");
                CultureInfo ja = new CultureInfo("ja-JP");
                CultureInfo enUS = new CultureInfo("en-US");

                //--------------------------------------
                // 加入語言包
                vm.LanguageItemList.Add(enUS);
                vm.LanguageItemList.Add(zhtw);
                vm.LanguageItemList.Add(ja);

                //--------------------------------------
                // 找出語言包
                CultureInfo info = vm.LanguageItemList.FirstOrDefault(x => (x.IetfLanguageTag.Equals(Singleton.strCulture)));
                if (info != null)
                {
                    //--------------------------------------
                    // 如果有相同語言則直接設定
                    vm.LanguageItem = info;
                }
                else
                {
                    //--------------------------------------
                    // 直接設定為預設語言包
                    vm.LanguageItem = vm.LanguageItemList.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// 移動自身視窗事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowMove(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                this.Focus();
                // DragMove works only while the left mouse button is down, so this handler must
                // stay on a mouse-down event.
                this.DragMove();
            }
        }

        /// <summary>
        /// 關閉按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.bIsSettingWindow)
            {
                // Singleton.strCulture is not changed here, so this refresh reapplies whatever
                // culture was already stored.
                CulturesHelper.UpdateCulture(Singleton.mainWindow);
                CulturesHelper.UpdateCulture(Singleton.mainWindowViewModel.oResultListControl);
                Tool.UpdateAllDeviceName();
            }
            // DialogResult can be set only on a window opened with ShowDialog; false makes that
            // call return false.
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 以瀏覽器開啟連結
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenWebsiteInBrowser(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link's absolute URI to the system to open; if this throws, the empty
                // catch swallows it and e.Handled stays false.
                Process.Start(new ProcessStartInfo((sender as System.Windows.Documents.Hyperlink).NavigateUri.AbsoluteUri));
                e.Handled = true;
            }
            catch { }
        }

        /// <summary>
        /// 確定按鈕事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            //--------------------------------------
            // 因為設定視窗需要設定語言包
            // 有提供語言包的都有選項
            if (vm != null && vm.bIsSettingWindow)
            {
                //--------------------------------------
                // 設定語言包
                Singleton.strCulture = vm.LanguageItem.IetfLanguageTag;
                // The line above throws if LanguageItem is null. The constructor prevents that by
                // preselecting an entry whenever the list is non-empty.
                CulturesHelper.UpdateCulture(Singleton.mainWindow);
                CulturesHelper.UpdateCulture(Singleton.mainWindowViewModel.oResultListControl);
                Tool.UpdateAllDeviceName();
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 視窗初始化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores this window on the view model, then runs CulturesHelper.UpdateCulture on this
            // window, as OK and close do for the main window.
            vm.WindowPointer = this;
            CulturesHelper.UpdateCulture(this);
        }
    }
}
