/*
 * Reads the USB host controllers of the PC through three WMI queries that build one list.
 * Win32_USBController gives the controllers, Win32_PnPEntity adds each one's compatible IDs, and
 * Win32_PnPSignedDriver adds its driver version and date. Each step is joined to a controller by
 * matching the device ID to the controller's PnP ID. Refresh must run before
 * GetCurrentUsbController or IsControllerSupportUsb30Upper can see any controller, because the
 * stored list starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace UsbInfoDll
{
    /// <summary>
    /// One USB host controller with its driver.
    /// </summary>
    public class UsbController
    {
        public string Name = "";
        public string DeviceDescription = "";
        public string DriverVersion = "";
        public string DriverDate = "";
        /// <summary>
        /// Key that joins the three queries in Refresh, compared without regard to case.
        /// </summary>
        internal string strPnpId = "";
        /// <summary>
        /// Starts empty, so the check in IsControllerSupportUsb30Upper gives false, not an
        /// exception, for a controller with no matching PnP entity.
        /// </summary>
        internal string[] strCompatibleIds = new string[0];
    }

    /// <summary>
    /// The USB host controllers of this PC, read through WMI: Win32_USBController, their PnP
    /// entities (compatible IDs) and signed drivers (Win32_PnPSignedDriver).
    /// </summary>
    public class UsbInfoLibrary
    {
        /// <summary>
        /// PCI class 0C03 with programming interface 30 is an xHCI controller, i.e. USB 3.0 or later.
        /// </summary>
        private const string strXhciClassCode = "CC_0C0330";

        /// <summary>
        /// Replaced as a whole by each Refresh.
        /// </summary>
        private List<UsbController> m_oControllerList = new List<UsbController>();

        public UsbInfoLibrary()
        {
        }

        /// <summary>
        /// 重新讀取USB控制器；讀取失敗時清單為空
        /// </summary>
        public void Refresh()
        {
            // Filled locally and stored only at the end. If any query throws, the catch swallows
            // the error and the controllers gathered up to that point are still stored.
            List<UsbController> oList = new List<UsbController>();
            try
            {
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBController");
                foreach (ManagementObject oUsb in oSearcher.Get())
                {
                    UsbController oController = new UsbController();
                    oController.strPnpId = Convert.ToString(oUsb["PNPDeviceID"]);
                    oController.Name = Convert.ToString(oUsb["Name"]);
                    oController.DeviceDescription = Convert.ToString(oUsb["Description"]);
                    oList.Add(oController);
                }

                foreach (ManagementObject oEntity in new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get())
                {
                    // Linear search over the controllers for each PnP entity. Entities that are
                    // not USB controllers find no match and are skipped.
                    UsbController oController = oList.FirstOrDefault(x => x.strPnpId.Equals(Convert.ToString(oEntity["DeviceID"]), StringComparison.OrdinalIgnoreCase));
                    if (oController != null)
                    {
                        try
                        {
                            // If CompatibleID is not a string array, "as" gives null and this
                            // falls back to an empty array. The try guards against the indexer
                            // throwing for a property the entity lacks.
                            oController.strCompatibleIds = (oEntity["CompatibleID"] as string[]) ?? new string[0];
                        }
                        catch
                        {
                        }
                    }
                }

                foreach (ManagementObject oDriver in new ManagementObjectSearcher("SELECT * FROM Win32_PnPSignedDriver").Get())
                {
                    UsbController oController = oList.FirstOrDefault(x => x.strPnpId.Equals(Convert.ToString(oDriver["DeviceID"]), StringComparison.OrdinalIgnoreCase));
                    if (oController != null)
                    {
                        oController.DriverVersion = Convert.ToString(oDriver["DriverVersion"]);
                        oController.DriverDate = Convert.ToString(oDriver["DriverDate"]);
                        // The driver's description is used only when Win32_USBController gave
                        // none.
                        if (string.IsNullOrWhiteSpace(oController.DeviceDescription))
                        {
                            oController.DeviceDescription = Convert.ToString(oDriver["Description"]);
                        }
                    }
                }
            }
            catch
            {
            }
            m_oControllerList = oList;
        }

        /// <summary>
        /// 取得目前的USB控制器(上次Refresh的結果)
        /// </summary>
        public List<UsbController> GetCurrentUsbController()
        {
            // Returns the stored list itself, not a copy, so it stays the same until the next
            // Refresh replaces it.
            return m_oControllerList;
        }

        /// <summary>
        /// 取得控制器的PnP ID
        /// </summary>
        public string GetID(UsbController oController)
        {
            return oController.strPnpId;
        }

        /// <summary>
        /// 是否為USB3.0以上的控制器(xHCI)
        /// </summary>
        public bool IsControllerSupportUsb30Upper(UsbController oController)
        {
            // A compatible ID such as "PCI\CC_0C0330" contains the xHCI code and gives true.
            // "PCI\CC_0C0320" (EHCI) gives false, and so does a controller with no IDs.
            return oController.strCompatibleIds.Any(x => x != null && x.ToUpper().Contains(strXhciClassCode));
        }
    }
}
