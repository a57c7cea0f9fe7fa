/*
 * A WPF user control that shows one device item. The constructor that takes a DeviceItemViewModel
 * sets it as the DataContext, so the XAML bindings read from that view model. Hyperlink clicks are
 * handed to the operating system as a URI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

namespace UiLibrary
{
    /// <summary>
    /// Interaction logic for AnalzyeDeviceItem.xaml
    /// </summary>
    public partial class AnalzyeDeviceItem : UserControl
    {
        public AnalzyeDeviceItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 包含設備內容的建構子
        /// </summary>
        /// <param name="vm"></param>
        public AnalzyeDeviceItem(UiLibrary.VIEWMODEL.DeviceItemViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// 連接到網址
        /// </summary>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Starting a process from a ProcessStartInfo holding a URI lets the OS default
                // handler open it. If the launch throws, the catch skips setting Handled, and the
                // error is dropped.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch
            { }
        }
    }
}
