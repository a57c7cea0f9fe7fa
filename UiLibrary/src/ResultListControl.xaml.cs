/*
 * Shows the check results of one DeviceItemViewModel as a column of ResultListControlItem rows in
 * DeviceTestResultPanel_A, with a detail area in DeviceTestResultPanel_B for the open row. On
 * load, UpdateList rebuilds the rows and subscribes ResultItemCheckBoxEvent to each one. SendInfo
 * is then filled with a sentence whose bracketed part becomes a hyperlink. Opening a row writes
 * its description and advice into panel B and fades the other rows out. Closing a row fades them
 * back in and fades panel B out, clearing it once that storyboard completes. Clicking the
 * hyperlink runs RequestNavigateEventHandler, which asks for confirmation and then sends a report
 * through Singleton.DeviceController.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using UiLibrary.VIEWMODEL;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Documents;

namespace UiLibrary
{
    /// <summary>
    /// 硬體檢查頁面，用來看用戶的硬體檢查結果
    /// </summary>
    public partial class ResultListControl : UserControl
    {
        /// <summary>
        /// 關聯的DeviceItemViewModel，用來初始化使用
        /// </summary>
        private UiLibrary.VIEWMODEL.DeviceItemViewModel viewmodel;

        /// <summary>
        /// 預設建構子
        /// </summary>
        public ResultListControl()
        {
        }

        /// <summary>
        /// 發送報告連結事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RequestNavigateEventHandler(object sender, RequestNavigateEventArgs e)
        {
            //-------------------------------------------------
            // 一個用來判斷使用者是否上傳報告的視窗
            MessageWindow oMsgWindow = new MessageWindow(new MessageVm()
            {
                bIsNeedCancel = true,
                bIsSettingWindow = false,
                bIsShowCollectLink = true,
                strTitle = Singleton.mainWindow.TryFindResource("LAB_REPORT_TITLE") as string,
                strDes = Singleton.mainWindow.TryFindResource("LAB_REPORT_DES") as string,
            });

            // CenterOwner is honoured because Owner is assigned before ShowDialog; the owner also
            // keeps the dialog above the main window.
            oMsgWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            oMsgWindow.Owner = Singleton.mainWindow;
            // This returns true only when the dialog sets DialogResult to true (its OK button);
            // closing the dialog returns false.
            // Only an explicit true sends the report, so false and null both skip it.
            if (oMsgWindow.ShowDialog() == true)
            {
                //-------------------------------------------------
                // 送出報告
                List<string> DeviceNameList = new List<string>();

                //-------------------------------------------------
                // 目前選擇的設備
                IEnumerable<DeviceItemViewModel> SelectedDeviceResult = Singleton.DeviceList.Where(x => x.bSelectDevice);

                // 是否有選擇設備，如果有的話就需要把設備結果增加到要送出的資訊內
                if (SelectedDeviceResult != null && SelectedDeviceResult.Count() > 0)
                {
                    // Only devices with bSelectDevice set contribute names, and null or empty
                    // names are dropped: selected names "A", "" and null give ["A"]. With nothing
                    // selected the list stays empty and is still passed to SendReport.
                    DeviceNameList = SelectedDeviceResult.ToList().Select(x => x.strDeviceName).ToList();
                    DeviceNameList.RemoveAll(x => string.IsNullOrEmpty(x));
                }

                //-------------------------------------------------
                if (Singleton.DeviceController.SendReport(DeviceNameList) == false)
                {
                    // 送出失敗
                    MessageWindow oMsgWindow1 = new MessageWindow(new MessageVm()
                    {
                        bIsNeedCancel = false,
                        bIsSettingWindow = false,
                        strTitle = Singleton.mainWindow.TryFindResource("LAB_REPORT_TITLE") as string,
                        strDes = Singleton.mainWindow.TryFindResource("LAB_REPORT_FAIL") as string,
                    });

                    // This dialog has no cancel option and its return value is ignored; it only
                    // tells the user that SendReport returned false.
                    oMsgWindow1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    oMsgWindow1.Owner = Singleton.mainWindow;
                    oMsgWindow1.ShowDialog();
                }
                else
                {
                    // 送出成功
                    MessageWindow oMsgWindow1 = new MessageWindow(new MessageVm()
                    {
                        bIsNeedCancel = false,
                        bIsSettingWindow = false,
                        strTitle = Singleton.mainWindow.TryFindResource("LAB_REPORT_TITLE") as string,
                        strDes = Singleton.mainWindow.TryFindResource("LAB_REPORT_OK") as string,
                    });

                    // Same dialog as the failure branch, differing only in the LAB_REPORT_OK text.
                    oMsgWindow1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    oMsgWindow1.Owner = Singleton.mainWindow;
                    oMsgWindow1.ShowDialog();
                }
            }
        }


        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="vm"></param>
        public ResultListControl(UiLibrary.VIEWMODEL.DeviceItemViewModel vm)
        {
            // InitializeComponent runs before DataContext is set, so the named panels exist by the
            // time Loaded calls UpdateList.
            InitializeComponent();
            viewmodel = vm;
            this.DataContext = viewmodel;
        }

        /// <summary>
        /// 頁面初始化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //-------------------------------------------------
            // 更新硬體所有Control option區塊
            UpdateList();

            //-------------------------------------------------
            // 更新發送報告文字
            try
            {
                //-------------------------------------------------
                // 把StackPanel的東西清空
                SendInfo.Children.Clear();

                //-------------------------------------------------
                string OrgMessage = this.TryFindResource("LAB_REPORT_RESULT") as string;
                // The resource must hold one bracketed span: "Send [report] now" splits into "Send
                // ", "report" and " now". A missing '[' or ']' makes an index out of range, and a
                // missing resource leaves OrgMessage null. In either case the catch leaves
                // SendInfo cleared and empty.
                string strTextBeforeLink = OrgMessage.Split('[')[0];
                string strLinkText = OrgMessage.Split('[')[1].Split(']')[0];
                string strTextAfterLink = OrgMessage.Split('[')[1].Split(']')[1];

                //-------------------------------------------------
                // 變成StackPanel裡面有 3個Information
                TextBlock oTextBeforeLink = new TextBlock();
                oTextBeforeLink.Text = strTextBeforeLink;
                oTextBeforeLink.FontSize = 12;
                // This is opaque grey, shared with oTextAfterLink so both plain text parts match.
                oTextBeforeLink.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xB4, 0xB4, 0xB4));

                TextBlock oTextAfterLink = new TextBlock();
                oTextAfterLink.Text = strTextAfterLink;
                oTextAfterLink.FontSize = 12;
                oTextAfterLink.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0xB4, 0xB4, 0xB4));

                // Add Website
                TextBlock oLinkText = new TextBlock();
                oLinkText.FontSize = 12;
                // Clicking the link raises RequestNavigate, which is routed to
                // RequestNavigateEventHandler, so it starts the report flow.
                Hyperlink link = new Hyperlink(new Run(strLinkText)) { NavigateUri = new Uri("https://www.vendor-site.example") };
                link.RequestNavigate += new RequestNavigateEventHandler(RequestNavigateEventHandler);
                oLinkText.Inlines.Add(link);


                // The three parts are added in reading order: text before, link, text after.
                SendInfo.Children.Add(oTextBeforeLink);
                SendInfo.Children.Add(oLinkText);
                SendInfo.Children.Add(oTextAfterLink);
            }
            catch { }
        }

        /// <summary>
        /// 更新列表
        /// </summary>
        public void UpdateList()
        {
            //------------------------------------------------
            // 一開始隱藏這區塊
            DeviceTestResultPanel_B.Opacity = 0;

            //----------------------------
            // 修復List包含錯誤的問題
            if (viewmodel != null && viewmodel.DeviceResultRecomandList != null && viewmodel.DeviceResultRecomandList.Count > 0)
            {
                //-------------------------------------------------
                // 清除舊資料
                if (DeviceTestResultPanel_A.Children != null && DeviceTestResultPanel_A.Children.Count > 0)
                {
                    // This block is reached only with a non-empty recommendation list; a null or
                    // empty list leaves existing rows as they are. Each old row is unsubscribed
                    // before the panel is cleared, so a removed row no longer calls back into this
                    // control.
                    foreach (var oChild in DeviceTestResultPanel_A.Children)
                    {
                        try
                        {
                            if (oChild is ResultListControlItem)
                            {
                                ResultListControlItem oItem = oChild as ResultListControlItem;
                                if (oItem != null)
                                {
                                    oItem.oCallBackCheckEvent -= ResultItemCheckBoxEvent; ;
                                }
                            }
                        }
                        catch { }
                    }
                    DeviceTestResultPanel_A.Children.Clear();
                }

                //-------------------------------------------------
                int k = 0;
                // Each recommendation becomes one row in panel A, subscribed to
                // ResultItemCheckBoxEvent.
                foreach (DeviceResultRecommand ResultData in viewmodel.DeviceResultRecomandList)
                {
                    try
                    {
                        //-------------------------------------------------
                        // 隔行換色
                        if (k % 2 == 1)
                        {
                            // Odd positions get the darker background, which is written into the
                            // model itself: rows 0 to 3 have k 0 to 3, so rows 1 and 3 change and
                            // the rest keep their value. k advances only after a row is added, so
                            // a row that throws does not shift the pattern.
                            ResultData.pBackgroundColor = "#323232";
                        }

                        //-------------------------------------------------
                        //加進去呈現給用戶
                        ResultListControlItem oResultItem = new ResultListControlItem(ResultData);
                        oResultItem.oCallBackCheckEvent += ResultItemCheckBoxEvent;
                        DeviceTestResultPanel_A.Children.Add(oResultItem);
                        k++;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// 當 RsultItem被點開的時候
        /// </summary>
        /// <param name="CurrentItem"></param>
        /// <param name="vm"></param>
        /// <param name="IsCheck"></param>
        private void ResultItemCheckBoxEvent(ResultListControlItem CurrentItem, UiLibrary.VIEWMODEL.DeviceResultRecommand vm, bool IsCheck)
        {
            // Everything runs inside one try, so an exception while building the detail, such as a
            // null Advice, also skips the fades below.
            try
            {
                //------------------------------------------------
                // 增加顯示資訊
                if (IsCheck)
                {
                    // Panel B is cleared first so it holds only the newly opened row's detail: an
                    // icon beside the wrapped TestDesLong text, then one line per advice string.
                    DeviceTestResultPanel_B.Children.Clear();
                    StackPanel Info = new StackPanel();
                    Info.Orientation = Orientation.Horizontal;
                    Info.Margin = new Thickness(10, 10, 12, 12);

                    //------------------------------------------------
                    // 把標題與說明文字包含起來 Control 
                    Grid InfoCell = new Grid();
                    InfoCell.VerticalAlignment = VerticalAlignment.Top;
                    // The 500 cap on the grid makes the wrapping title break into lines instead of
                    // widening the panel.
                    InfoCell.MaxWidth = 500;

                    //------------------------------------------------
                    // 主要概述文字
                    TextBlock title = new TextBlock();
                    title.Text = vm.TestDesLong;
                    title.FontSize = 14;
                    title.TextWrapping = System.Windows.TextWrapping.Wrap;
                    title.VerticalAlignment = VerticalAlignment.Center;
                    title.Foreground = new SolidColorBrush(Colors.White);

                    //------------------------------------------------
                    // 圖案
                    Image icon = new Image();
                    icon.Width = 20;
                    icon.Height = 20;
                    icon.Margin = new Thickness(0, 0, 4, 0);
                    // The pack URI loads the icon from the RESOURCE folder of the UiLibrary
                    // assembly.
                    icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_question.png"));
                    icon.VerticalAlignment = VerticalAlignment.Top;

                    //------------------------------------------------
                    // 增加這些元素
                    InfoCell.Children.Add(title);
                    Info.Children.Add(icon);
                    Info.Children.Add(InfoCell);

                    //------------------------------------------------
                    // 把敘述放上
                    DeviceTestResultPanel_B.Children.Add(Info);

                    //------------------------------------------------
                    // 把敘述放上
                    foreach (string strAdvice in vm.Advice)
                    {
                        //------------------------------------------------
                        // 增加顯示資訊
                        TextBlock oAdviceText = new TextBlock();
                        // Each advice line is prefixed with "。" and two spaces and indented 24
                        // units on both sides.
                        oAdviceText.Text = "。  " + strAdvice;
                        oAdviceText.TextWrapping = System.Windows.TextWrapping.Wrap;
                        oAdviceText.FontSize = 12;
                        oAdviceText.Margin = new Thickness(24, 0, 24, 0);
                        // Alpha 0xC8 is 200 of 255, about 78 % opaque, so advice text is dimmer
                        // than the white title.
                        oAdviceText.Foreground = new SolidColorBrush(Color.FromArgb(0xC8, 0xDC, 0xDC, 0xDC));
                        DeviceTestResultPanel_B.Children.Add(oAdviceText);
                    }
                }

                //------------------------------------------------
                // 其他項目消失
                if (DeviceTestResultPanel_A.Children != null && DeviceTestResultPanel_A.Children.Count > 0)
                {
                    List<Storyboard> AnimationList = new List<Storyboard>();
                    foreach (var oChild in DeviceTestResultPanel_A.Children)
                    {
                        try
                        {
                            if (oChild is ResultListControlItem)
                            {
                                //------------------------------------------------
                                // 把非被按選的項目關起來
                                ResultListControlItem oItem = oChild as ResultListControlItem;

                                //------------------------------------------------
                                if ((oItem != null) && (oItem != CurrentItem))
                                {
                                    //--------------------
                                    // 打開，按下自己時淡出
                                    if (IsCheck)
                                    {
                                        // Opening a row fades every other row out; closing it
                                        // fades them back in.
                                        oItem.FadeOutAnimation();
                                    }
                                    else
                                    {
                                        // 把自己打開時淡入
                                        oItem.FadeInAnimation();
                                    }
                                }
                            }
                        }
                        catch { }
                    }

                    //------------------------------------------------
                    // 關閉，按下自己時的動作
                    if (IsCheck == false)
                    {
                        //------------------------------------------------
                        // 把說明欄的範圍設定為單行
                        DeviceTestResultPanelX.Height = 201;

                        //------------------------------------------------
                        // 顯示淡出
                        DetialFadeOutAnimation();
                    }


                    //-------------------------------------------------
                    // 開始播放Storyboard
                    foreach (Storyboard oStoryboard in AnimationList)
                    {
                        try
                        {
                            oStoryboard.Begin(this);
                        }
                        catch { }
                    }

                    //------------------------------------------------
                    // 打開的時候要有淡入
                    if (IsCheck)
                    {
                        // Only an opening row starts the detail fade-in. That fade-in begins 200
                        // ms late and, on completion, sets DeviceTestResultPanelX to 30, while
                        // closing sets it to 201.
                        DetialFadeInAnimation();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 把Fade out 動畫顯示出來 加上說明
        /// </summary>
        public void DetialFadeOutAnimation()
        {
            try
            {
                // If DetialFadeOut is not a Storyboard resource, s is null and the next line
                // throws. The catch then skips the fade, and panel B is not cleared.
                Storyboard s = this.TryFindResource("DetialFadeOut") as Storyboard;
                s.Completed -= DetialFadeOut_Completed;   // the storyboard is shared: one handler at a time
                s.Completed += DetialFadeOut_Completed;
                // When this storyboard completes, DetialFadeOut_Completed clears panel B, so the
                // detail disappears only after it has faded.
                s.Begin();
            }
            catch { }
        }

        /// <summary>
        /// 動畫結束事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetialFadeOut_Completed(object sender, EventArgs e)
        {
            try
            {
                //------------------------------------------------
                // 把說明欄位清空
                DeviceTestResultPanel_B.Children.Clear();
            }
            catch { }
        }

        /// <summary>
        /// 把Fade in 動畫顯示出來 加上說明
        /// </summary>
        public void DetialFadeInAnimation()
        {
            try
            {
                Storyboard s = this.TryFindResource("DetialFadeIn") as Storyboard;
                // TimeSpan(0, 0, 0, 0, 200) is 0 days, hours, minutes and seconds plus 200 ms, so
                // the fade-in starts 200 ms after Begin.
                s.BeginTime = new TimeSpan(0, 0, 0, 0, 200);
                // Removing the handler before adding it keeps exactly one Completed handler,
                // however many times a row is opened.
                s.Completed -= DetialFadeIn_Completed;
                s.Completed += DetialFadeIn_Completed;
                s.Begin();
            }
            catch { }
        }

        /// <summary>
        /// 動畫結束事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetialFadeIn_Completed(object sender, EventArgs e)
        {
            // Runs when the fade-in finishes, that is after the 200 ms delay plus the storyboard's
            // own duration.
            DeviceTestResultPanelX.Height = 30;
        }
    }
}
