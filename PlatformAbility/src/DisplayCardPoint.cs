using System;
using System.Collections.Generic;
using System.Management;
namespace PlatformAbility
{
    /// <summary>
    /// Detailed detection of the display cards that AbilityTool.GetDisplayCardNameList found.
    /// </summary>
    public class DisplayCardPoint
    {
        public struct DisplayCardInfo
        {
            public string strDisplayCardName;
            public string strCompatibility;
            public string strPnpid;
        }

        private List<DisplayCardInfo> m_oDisplayCardList;

        /// <summary>
        /// The cards StartGetDisplayCardInfo kept, in the order of the raw list.
        /// </summary>
        public List<DisplayCardInfo> oResultList = new List<DisplayCardInfo>();

        public DisplayCardPoint(List<DisplayCardInfo> _oDisplayCardList)
        {
            m_oDisplayCardList = _oDisplayCardList;
        }

        /// <summary>开始检测显卡信息</summary>
        /// <returns>true when at least one named card is in oResultList</returns>
        public bool StartGetDisplayCardInfo()
        {
            oResultList = new List<DisplayCardInfo>();
            if (m_oDisplayCardList == null)
            {
                return false;
            }

            // The video controllers give what a card from the display configuration lacks. A failed
            // query leaves the cards as they are.
            List<DisplayCardInfo> oControllerList = new List<DisplayCardInfo>();
            try
            {
                ManagementObjectSearcher s = new ManagementObjectSearcher("select * from Win32_VideoController");
                foreach (ManagementObject m in s.Get())
                {
                    oControllerList.Add(new DisplayCardInfo { strDisplayCardName = m["Name"] as string, strCompatibility = m["AdapterCompatibility"] as string, strPnpid = m["PNPDeviceID"] as string });
                }
            }
            catch (Exception) { }

            foreach (DisplayCardInfo info in m_oDisplayCardList)
            {
                // 无名称的忽略，同名(不分大小写)的只留第一张
                if (string.IsNullOrWhiteSpace(info.strDisplayCardName) || -1 != oResultList.FindIndex(x => x.strDisplayCardName.Equals(info.strDisplayCardName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    continue;
                }

                DisplayCardInfo oCard = info;
                DisplayCardInfo oController = oControllerList.Find(x => info.strDisplayCardName.Equals(x.strDisplayCardName, StringComparison.InvariantCultureIgnoreCase));
                if (string.IsNullOrWhiteSpace(oCard.strCompatibility))
                {
                    oCard.strCompatibility = oController.strCompatibility;
                }
                if (string.IsNullOrWhiteSpace(oCard.strPnpid))
                {
                    oCard.strPnpid = oController.strPnpid;
                }
                oResultList.Add(oCard);
            }

            return oResultList.Count > 0;
        }
    }
}
