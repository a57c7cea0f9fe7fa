/*
 * Shows one DeviceItemViewModel purely through bindings: the constructor builds the visual tree
 * and sets the model as DataContext, and nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using UiLibrary.VIEWMODEL;

namespace UiLibrary
{
    /// <summary>
    /// 設備項目設定器
    /// </summary>
    public partial class SelectDeviceItem : UserControl
    {   
        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="vm"></param>
        public SelectDeviceItem(UiLibrary.VIEWMODEL.DeviceItemViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
