using System.Windows;
using UiLibrary;
using UiLibrary.VIEWMODEL;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Timers;

namespace UiLibrary
{
    /// <summary>
    /// 左对齐还是右对齐
    /// </summary>
    enum ParameterState
    {
        /// <summary>
        /// 右对齐
        /// </summary>
        REVERSE,
        /// <summary>
        /// 左对齐
        /// </summary>
        FORWARD
    }
}
