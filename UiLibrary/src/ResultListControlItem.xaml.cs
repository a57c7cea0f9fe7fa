/*
 * Displays one DeviceResultRecommand row and reports its open and closed changes to a single
 * subscriber held in oCallBackCheckEvent. A left click anywhere on the row is passed on to
 * OpenCloseBtn. That button's Checked and Unchecked handlers call the subscriber with this row,
 * its model and the model's bOpen value. The owner then calls FadeOutAnimation or FadeInAnimation
 * on the other rows, and each starts a storyboard found in this control's resources.
 */
using System.Windows;
using System.Windows.Controls;
using UiLibrary.VIEWMODEL;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace UiLibrary
{
    /// <summary>
    /// 硬體檢查Item
    /// </summary>
    public partial class ResultListControlItem : UserControl
    {
        /// <summary>
        /// 回呼函式原型
        /// </summary>
        /// <param name="item"></param>
        /// <param name="vm"></param>
        /// <param name="IsCheck"></param>
        public delegate void CallBackCheckHandler(ResultListControlItem item, UiLibrary.VIEWMODEL.DeviceResultRecommand vm, bool IsCheck);

        /// <summary>
        /// 回呼函式位置
        /// </summary>
        public CallBackCheckHandler oCallBackCheckEvent;

        /// <summary>
        /// 關聯的DeviceResultRecommend，用來初始化使用
        /// </summary>
        private UiLibrary.VIEWMODEL.DeviceResultRecommand m_DeviceResultRecommand;

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="vm"></param>
        public ResultListControlItem(UiLibrary.VIEWMODEL.DeviceResultRecommand vm)
        {
            InitializeComponent();
            m_DeviceResultRecommand  = vm;
            this.DataContext = m_DeviceResultRecommand;
        }

        /// <summary>
        /// MouseLeftButtonDown事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Re-raises the same mouse-down arguments on OpenCloseBtn so that clicks outside
                // the button reach it too; any exception is swallowed.
                OpenCloseBtn.RaiseEvent(e);
            }
            catch { }
        }

        /// <summary>
        /// CheckedEvent事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenCloseBtn_Checked(object sender, RoutedEventArgs e)
        {
            //--------------------------------------------
            if (oCallBackCheckEvent != null)
            {
                // Passes the model's bOpen instead of a fixed true, so IsCheck is whatever that
                // property holds when Checked fires.
                oCallBackCheckEvent(this , m_DeviceResultRecommand, m_DeviceResultRecommand.bOpen);
            }
        }

        /// <summary>
        /// UncheckedEvent事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenCloseBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            //--------------------------------------------
            if (oCallBackCheckEvent != null)
            {
                // This is identical to the Checked handler, so the receiver tells open from closed
                // only by bOpen.
                oCallBackCheckEvent(this , m_DeviceResultRecommand, m_DeviceResultRecommand.bOpen);
            }
        }

        /// <summary>
        /// 淡出動畫
        /// </summary>
        public void FadeOutAnimation()
        {
            try
            {
                // If FadeOut is not a Storyboard resource, s is null, Begin throws, and the catch
                // skips the animation.
                Storyboard s = this.TryFindResource("FadeOut") as Storyboard;
                s.Begin();
            }
            catch { }
        }

        /// <summary>
        /// 淡入動畫
        /// </summary>
        public void FadeInAnimation()
        {
            try
            {
                Storyboard s = this.TryFindResource("FadeIn") as Storyboard;
                s.Begin();
            }
            catch { }
        }
    }
}
