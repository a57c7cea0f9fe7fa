/*
 * Holds one check item's data for binding: a title, short and long descriptions, a numeric state,
 * advice strings, an open flag and a background color string. Each setter stores its value and
 * raises a change notification under its property's name. Setting nState also announces
 * strStateImage and bShowCheckBox, the two properties computed from it, so the bound icon and
 * checkbox refresh together. Advice is a plain public list field and raises no notification when
 * it changes.
 */
using System.Collections.Generic;

namespace UiLibrary.VIEWMODEL
{
    public class DeviceResultRecommand : ViewModelBase
    {
        /// <summary>
        /// 检测项的标题
        /// </summary>
        string m_TestTitle = "";
        /// <summary>
        /// 检测项的标题
        /// </summary>
        public string TestTitle
        {
            get { return m_TestTitle; }
            set
            {
                m_TestTitle = value;
                this.OnPropertyChanged("TestTitle");
            }
        }
        /// <summary>
        /// 检测项的描述
        /// </summary>
        string m_TestDes = "";
        /// <summary>
        /// 检测项的描述
        /// </summary>
        public string TestDes
        {
            get { return m_TestDes; }
            set
            {
                m_TestDes = value;
                this.OnPropertyChanged("TestDes");
            }
        }
        /// <summary>
        /// 检测项的详细描述，用于显示失败的原因
        /// </summary>
        string m_TestDesLong = "";
        /// <summary>
        /// 检测项的详细描述，用于显示失败的原因
        /// </summary>
        public string TestDesLong
        {
            get { return m_TestDesLong; }
            set
            {
                m_TestDesLong = value;
                this.OnPropertyChanged("TestDesLong");
            }
        }
        /// <summary>
        /// 检测项的状态，0表示不支持，1表示未安装，2表示已安装，3表示和本机矛盾
        /// </summary>
        int m_nState = -1;
        /// <summary>
        /// 检测项的状态，0表示不支持，1表示未安装，2表示已安装，3表示和本机矛盾
        /// </summary>
        public int nState
        {
            get { return m_nState; }
            set
            {
                m_nState = value;
                this.OnPropertyChanged("nState");
                // Both computed getters read nState and have no setters of their own, so they must
                // be announced here. Without these calls, a bound icon and checkbox would keep
                // showing the previous state.
                this.OnPropertyChanged("strStateImage");
                this.OnPropertyChanged("bShowCheckBox");
            }
        }
        /// <summary>
        /// 对推荐内容的建议
        /// </summary>
        public List<string> Advice = new List<string>();

        /// <summary>
        /// Maps nState to a pack URI for an image resource in the UiLibrary assembly. Any value
        /// outside 0 to 3, including the initial -1, gets the same image as 0. For example, nState
        /// 3 gives the info icon and 2 gives the ok icon.
        /// </summary>
        public string strStateImage
        {
            get
            {
                string URL = "";
                switch (nState)
                {
                    case 0:
                        URL = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_resolution_nosupport.png";
                        break;
                    case 1:
                        URL = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_resolution_warning.png";
                        break;
                    case 2:
                        URL = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_resolution_ok.png";
                        break;
                    case 3:
                        URL = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_resolution_info.png";
                        break;
                    default:
                        URL = @"pack://application:,,,/UiLibrary;component/RESOURCE/component_icon_resolution_nosupport.png";
                        break;
                }
                return URL;
            }
        }

        public bool bShowCheckBox
        {
            get
            {
                // True for every state except 2. For example, the initial -1 and state 3 both show
                // the checkbox, while 2 hides it.
                return nState != 2;
            }
        }

        bool m_bOpen;

        public bool bOpen
        {
            get { return m_bOpen; }
            set
            {
                m_bOpen = value;
                OnPropertyChanged("bOpen");
            }
        }

        /// <summary>
        /// Kept as text rather than a brush, starting at "#505050". The setter stores any string
        /// without checking its format.
        /// </summary>
        string m_pBackgroundColor = "#505050";

        public string pBackgroundColor
        {
            get { return m_pBackgroundColor; }
            set
            {
                m_pBackgroundColor = value;
                OnPropertyChanged("pBackgroundColor");
            }
        }
    }
}
