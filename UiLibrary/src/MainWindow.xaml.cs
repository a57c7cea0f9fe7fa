/*
 * The window's code-behind has three jobs: dragging and closing the borderless window, running a
 * diagnosis from the main page, and paging the analyze page's horizontal device list. A diagnosis
 * runs in two background phases, detection and then result fetching. Each phase pairs a worker
 * thread with a timer-driven progress loop. The phases share state through
 * Singleton.mainWindowViewModel (nProgressNumber, bIsBusy, strBusyText, bIsMainPage) and through
 * the progress callbacks on Singleton.DeviceController. Paging moves in fixed 542-unit steps,
 * tracked by dScrollOffset rather than read back from the ScrollViewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Threading;
using Microsoft.Win32;


namespace UiLibrary
{    
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The horizontal offset that the paging handlers apply to the analyze list's ScrollViewer.
        /// The left and right handlers clamp it to the range 0 to ScrollableWidth.
        /// </summary>
        private double dScrollOffset = 0;
        public MainWindow()
        {
            InitializeComponent();        
            // Fills the device selection list before the window is shown.
            Singleton.mainWindowViewModel.UpdateDeviceSelectList();
        }
        #region << Window Control >>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Applies the current culture to the window and to the result list control once the
            // window has loaded.
            CulturesHelper.UpdateCulture(Singleton.mainWindow);
            CulturesHelper.UpdateCulture(Singleton.mainWindowViewModel.oResultListControl);
        }
        
        /// <summary>
        /// 視窗移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowMove(object sender, MouseButtonEventArgs e)
        {
            if (sender == null)
            {
                return; 
            }           
            // Takes focus first, then lets the user drag the whole window by this element.
            this.Focus();
            this.DragMove();
        }

        /// <summary>
        /// 按叉叉
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ends the whole process with exit code 0, rather than closing only this window,
                // so any running diagnosis threads end with it.
                Environment.Exit(0);
            }
            catch
            { 
            }
        }    
        #endregion

        #region << Main Page >>
        /// <summary>
        /// 開始診斷按鈕Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartDiagnosisClick(object sender, RoutedEventArgs e)
        {
            // Both paging buttons start disabled, so they stay off if the ScrollViewer lookup
            // below fails and lands in the catch.
            Left.IsEnabled = false;
            Right.IsEnabled = false;
            try
            {
                //ListBoxChrome曾元素的第一個 ScrollViewer
                ScrollViewer oScrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(uiAnalyzeList, 0), 0) as ScrollViewer;
                dScrollOffset = 0;
                if (oScrollViewer != null)
                { 
                    // The offset is reset to 0, so subtracting 542 gives -542, which the clamp
                    // turns back into 0. The net effect is to scroll the list back to its start.
                    dScrollOffset -= 542;
                    if (dScrollOffset < 0)
                        dScrollOffset = 0;
                    // Right is enabled only while the offset is below ScrollableWidth and at least
                    // 3 devices are selected.
                    Right.IsEnabled = (dScrollOffset < oScrollViewer.ScrollableWidth && Singleton.mainWindowViewModel != null && Singleton.mainWindowViewModel.SelectDeviceItemList != null && Singleton.mainWindowViewModel.SelectDeviceItemList.Count >= 3) ? true : false;
                    Left.IsEnabled = (!(dScrollOffset == 0));
                    oScrollViewer.ScrollToHorizontalOffset(dScrollOffset);
                }
            }
            catch
            { 
            }
            // A confirmation dialog with a cancel button. Its title and text come from localized
            // resources; TryFindResource returns null when a key is missing.
            MessageWindow newMessWindow = new MessageWindow(new UiLibrary.VIEWMODEL.MessageVm() { bIsNeedCancel = true, bIsSettingWindow = false, strTitle = Singleton.mainWindow.TryFindResource("LAB_SUGGESTION_TITLE") as string, strDes = Singleton.mainWindow.TryFindResource("LAB_SUGGESTION_DES") as string });
            newMessWindow.Owner = this;
            newMessWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? bResult = newMessWindow.ShowDialog();
            // Stops only when the dialog returns false; a true result starts the diagnosis.
            if (bResult != null && !(bool)bResult)
                return;

              Thread oStartDetectThread;
              // These flags are captured by the lambdas below and are shared between the worker
              // threads and the progress threads.
              bool bIsFinished = false;
              bool bResultSuccess = false;
              Singleton.mainWindowViewModel.nProgressNumber = 0;
              Singleton.mainWindowViewModel.bIsBusy = true;
              
              // Lets the controller push its own progress during detection; UpdateProcessBarDetect
              // can only raise the value.
              Singleton.DeviceController.CallBackPersent_GetDetect = UpdateProcessBarDetect;
              Singleton.mainWindowViewModel.strBusyText = Singleton.mainWindow.TryFindResource("LAB_CALCULATING") as string;
              oStartDetectThread = new Thread(
              o =>
              {
                  //真實動作
                  bResultSuccess = Singleton.DeviceController.StartDetect();
                  bIsFinished = true;
              }
              );
              // Background threads do not keep the process alive when the window exits.
              oStartDetectThread.IsBackground = true;
              oStartDetectThread.Start();
              // Before detection finishes, this loop adds 1 every 500 ms while the value is at
              // most 95, so it stops at 96 (about 48 s of steps). After the finish flag is set, it
              // adds 1 every 50 ms up to 100.
              Thread oProcessBarThrest = new Thread(
              o2 =>
              {
                  while (100 > Singleton.mainWindowViewModel.nProgressNumber)
                  {
                      if (bIsFinished)
                      {
                          Singleton.mainWindowViewModel.nProgressNumber++;
                          Thread.Sleep(50);
                      }
                      else if (Singleton.mainWindowViewModel.nProgressNumber <= 95)
                      {
                          Singleton.mainWindowViewModel.nProgressNumber++;
                          Thread.Sleep(500);
                      }
                  }
                  // Pauses 1 s at 100, logs the outcome, then waits up to 30 s for the detection
                  // thread. If the thread is still running or StartDetect returned false, the busy
                  // state is cleared and the result phase is skipped.
                  Thread.Sleep(1000);
                  Tool.LogToFileWithTime("[OnStartDiagnosisClick] bResultSuccess = " + bResultSuccess);
                  if (!oStartDetectThread.Join(30 * 1000) || !bResultSuccess)//完成等30秒或者請求有沒有結果
                  {
                      Singleton.mainWindowViewModel.bIsBusy = false;
                      return; 
                  }
                  //去取得結果
                  Singleton.mainWindowViewModel.strBusyText = Singleton.mainWindow.TryFindResource("LAB_ANALYZING") as string;
                  // Detaches the detection callback, so late detection progress cannot move the
                  // result-phase bar.
                  Singleton.DeviceController.CallBackPersent_GetDetect = null;
                 
                  Singleton.mainWindowViewModel.nProgressNumber = 0;
                  Singleton.DeviceController.CallBackPersent_GetResult = UpdateProcessBarDetect;
                  // The same finish flag is reused for the result thread.
                  bIsFinished = false;
                  Thread.Sleep(1000);
                  // Starts as an empty dictionary and is replaced by the value GetAllDeviceResult
                  // returns.
                  Dictionary<string, Dictionary<string, bool>> oResult = new Dictionary<string, Dictionary<string, bool>>();
                  Thread resultThread = new Thread(
                  o3 =>
                  {
                      Tool.LogToFileWithTime("[OnStartDiagnosisClick][GetResultThread] +");
                      oResult = Singleton.DeviceController.GetAllDeviceResult();
                      bIsFinished = true;
                      Tool.LogToFileWithTime("[OnStartDiagnosisClick][GetResultThread] -");
                  }
                  );
                  resultThread.IsBackground = true;
                  resultThread.Start();
                  // The same scheme, but slower: 1 s per step up to 96 before the finish, then 100
                  // ms per step to 100.
                  while (100 > Singleton.mainWindowViewModel.nProgressNumber)
                  {
                      if (bIsFinished)
                      {
                          Singleton.mainWindowViewModel.nProgressNumber++;
                          Thread.Sleep(100);
                      }
                      else if (Singleton.mainWindowViewModel.nProgressNumber <= 95)
                      {
                          Singleton.mainWindowViewModel.nProgressNumber++;
                          Thread.Sleep(1000);
                      }
                  }
                  Thread.Sleep(1000);
                  // Busy is cleared before the result checks, so the overlay closes whether or not
                  // results arrive.
                  Singleton.mainWindowViewModel.bIsBusy = false;

                  // If the thread is not done within 30 s, or the result is null or empty, the
                  // window stays on the main page.
                  if (!resultThread.Join(30 * 1000) || oResult == null || oResult.Count() <= 0)//完成等30秒或者請求有沒有結果
                  {
                      return;
                  }
                  //將結果填到裝置裡面，呈現結果。
                  Singleton.DetectResultList = oResult;
                  foreach (UiLibrary.VIEWMODEL.DeviceItemViewModel device in Singleton.DeviceList)
                  {
                      // Keys are matched exactly to strIdentifyName. When no key matches,
                      // FirstOrDefault returns a default pair whose Value is null, so that device
                      // keeps its previous DetectResult.
                      KeyValuePair<string, Dictionary<string, bool>> oResultDevice = oResult.FirstOrDefault(x => x.Key.Equals(device.strIdentifyName));
                      if (oResultDevice.Value != null)
                      {
                          device.DetectResult = oResultDevice.Value;
                      }
                  }
                  // Records the result grid, rebuilds the analyze list, then switches to the
                  // analyze page.
                  Singleton.MainUiResultGrig = ResultListPosition;
                  Singleton.mainWindowViewModel.UpdateAnalyzeDeviceList();
                  Singleton.mainWindowViewModel.bIsMainPage = false;
              }
              )
              { IsBackground = true};
              oProcessBarThrest.Start();              
        }
        private void UpdateProcessBarDetect(int nProcess)
        {
            // Only raises the value. For example, at 40 a callback of 30 is ignored, while a
            // callback of 70 jumps the bar to 70.
            if(Singleton.mainWindowViewModel.nProgressNumber < nProcess)
                Singleton.mainWindowViewModel.nProgressNumber = nProcess;
        }
        #endregion

        #region << Analyze Page >>
        /// <summary>
        /// 返回主選單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBackClick(object sender, RoutedEventArgs e)
        { 
            // Setting the view model flag returns the window to the main page.
            Singleton.mainWindowViewModel.bIsMainPage = true;
        }
        /// <summary>
        /// 右
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListToRightClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer oScrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(uiAnalyzeList, 0), 0) as ScrollViewer;
            //ListBoxChrome曾元素的第一個 ScrollViewer
            if (oScrollViewer != null)
            {
                    // With a ScrollableWidth of 800, repeated clicks move the offset 0 → 542 →
                    // 800; the offset is clamped at the end.
                    dScrollOffset += 542;
                    if (dScrollOffset >= oScrollViewer.ScrollableWidth)
                        dScrollOffset = oScrollViewer.ScrollableWidth;
                Right.IsEnabled = (dScrollOffset < oScrollViewer.ScrollableWidth && Singleton.mainWindowViewModel != null && Singleton.mainWindowViewModel.SelectDeviceItemList != null && Singleton.mainWindowViewModel.SelectDeviceItemList.Count >= 3) ? true : false;
                Left.IsEnabled = (!(dScrollOffset == 0));
                oScrollViewer.ScrollToHorizontalOffset(dScrollOffset);
            }
        }
        /// <summary>
        /// 左
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListToLeftClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer oScrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(uiAnalyzeList, 0), 0) as ScrollViewer;
            if (oScrollViewer != null)
            {
                    // With a ScrollableWidth of 800, repeated clicks move the offset 800 → 258 →
                    // 0; the offset is clamped at the start.
                    dScrollOffset -= 542;
                    if (dScrollOffset < 0)
                        dScrollOffset = 0;
                Right.IsEnabled = (dScrollOffset < oScrollViewer.ScrollableWidth && Singleton.mainWindowViewModel != null && Singleton.mainWindowViewModel.SelectDeviceItemList != null && Singleton.mainWindowViewModel.SelectDeviceItemList.Count >= 3) ? true : false;
                Left.IsEnabled = (!(dScrollOffset == 0));
                oScrollViewer.ScrollToHorizontalOffset(dScrollOffset);
            }
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSettingClick(object sender, RoutedEventArgs e)
        {
            // Reuses MessageWindow in settings mode. The dialog result is ignored.
            MessageWindow oSettingWindow = new MessageWindow(new UiLibrary.VIEWMODEL.MessageVm() { bIsNeedCancel = true, bIsSettingWindow = true });
            oSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            oSettingWindow.Owner = this;
            oSettingWindow.ShowDialog();
        }

        private void UiAnalyzeList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Refreshes the button states from dScrollOffset, not from the viewer's actual
                // offset. A null viewer throws inside the try and is swallowed.
                ScrollViewer oScrollViewer = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(uiAnalyzeList, 0), 0) as ScrollViewer;
                Right.IsEnabled = (dScrollOffset < oScrollViewer.ScrollableWidth && Singleton.mainWindowViewModel != null && Singleton.mainWindowViewModel.SelectDeviceItemList != null && Singleton.mainWindowViewModel.SelectDeviceItemList.Count >= 3) ? true : false;
                Left.IsEnabled = (!(dScrollOffset == 0));

            }
            catch
            { 
            }
        }

        /// <summary>
        /// 當listview更新的時候會被呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiAnalyzeList_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
