using System;
using System.Collections.Generic;
using System.Management;

namespace PciInfoLibrary
{
    /// <summary>
    /// Motherboard, BIOS and PCI device nodes of this PC, read through WMI: Win32_BaseBoard,
    /// Win32_BIOS and the PCI devices of Win32_PnPEntity with their device properties
    /// (Win32_PnPEntity.GetDeviceProperties).
    /// </summary>
    public class PciLibrary
    {
        public class BaseBoardInfo
        {
            public string strManufacturer = "";
            public string strProductName = "";
            public string strVersion = "";
        }

        /// <summary>
        /// One PCI device node. The payload sizes are the PCIe encodings as text (0 = 128 bytes,
        /// 1 = 256 bytes, …); they stay empty when the device does not report them.
        /// </summary>
        public class DeviceNodeInfo
        {
            public string InstanceId = "";
            public string Parent = "";
            public string PciDevice_CurrentPayloadSize = "";
            public string PciDevice_MaxPayloadSize = "";
        }

        private const string strParentKey = "DEVPKEY_Device_Parent";
        private const string strCurrentPayloadSizeKey = "DEVPKEY_PciDevice_CurrentPayloadSize";
        private const string strMaxPayloadSizeKey = "DEVPKEY_PciDevice_MaxPayloadSize";

        public PciLibrary()
        {
        }

        /// <summary>
        /// 取得主板資訊，取第一個Win32_BaseBoard
        /// </summary>
        public BaseBoardInfo GetBaseBoard()
        {
            BaseBoardInfo oInfo = new BaseBoardInfo();
            try
            {
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                foreach (ManagementObject oBoard in oSearcher.Get())
                {
                    oInfo.strManufacturer = Convert.ToString(oBoard["Manufacturer"]);
                    oInfo.strProductName = Convert.ToString(oBoard["Product"]);
                    oInfo.strVersion = Convert.ToString(oBoard["Version"]);
                    break;
                }
            }
            catch
            {
            }
            return oInfo;
        }

        /// <summary>
        /// 取得BIOS版本，沒有則回傳空字串
        /// </summary>
        public string GetBiosVersion()
        {
            string strVersion = "";
            try
            {
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
                foreach (ManagementObject oBios in oSearcher.Get())
                {
                    strVersion = Convert.ToString(oBios["SMBIOSBIOSVersion"]);
                    break;
                }
            }
            catch
            {
            }
            return strVersion;
        }

        /// <summary>
        /// 取得所有PCI裝置的節點
        /// </summary>
        public List<DeviceNodeInfo> GetAllPciInfo()
        {
            return GetPciInfo(null);
        }

        /// <summary>
        /// 取得指定PnP ID(Instance ID)的PCI裝置節點，找不到則回傳空清單
        /// </summary>
        public List<DeviceNodeInfo> GetPciInfoByPnpId(string strPnpId)
        {
            if (string.IsNullOrWhiteSpace(strPnpId))
            {
                return new List<DeviceNodeInfo>();
            }
            return GetPciInfo(strPnpId);
        }

        /// <summary>
        /// PCI devices are the PnP entities whose instance ID starts with "PCI\"; a null ID keeps all
        /// of them, otherwise only the one with that ID (ignoring case).
        /// </summary>
        private List<DeviceNodeInfo> GetPciInfo(string strPnpId)
        {
            List<DeviceNodeInfo> oNodeList = new List<DeviceNodeInfo>();
            try
            {
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                foreach (ManagementObject oDevice in oSearcher.Get())
                {
                    string strInstanceId = oDevice["DeviceID"] as string;
                    if (string.IsNullOrWhiteSpace(strInstanceId) || !strInstanceId.StartsWith("PCI\\", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (strPnpId != null && !strInstanceId.Equals(strPnpId, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    oNodeList.Add(GetNodeInfo(oDevice, strInstanceId));
                }
            }
            catch
            {
            }
            return oNodeList;
        }

        /// <summary>
        /// Reads the parent and the payload sizes through GetDeviceProperties; a property the device
        /// does not have comes back without Data and leaves its field empty.
        /// </summary>
        private DeviceNodeInfo GetNodeInfo(ManagementObject oDevice, string strInstanceId)
        {
            DeviceNodeInfo oNode = new DeviceNodeInfo();
            oNode.InstanceId = strInstanceId;
            try
            {
                ManagementBaseObject oInParams = oDevice.GetMethodParameters("GetDeviceProperties");
                oInParams["devicePropertyKeys"] = new string[] { strParentKey, strCurrentPayloadSizeKey, strMaxPayloadSizeKey };
                ManagementBaseObject oOutParams = oDevice.InvokeMethod("GetDeviceProperties", oInParams, null);
                ManagementBaseObject[] oProperties = oOutParams["deviceProperties"] as ManagementBaseObject[];
                if (oProperties != null)
                {
                    foreach (ManagementBaseObject oProperty in oProperties)
                    {
                        try
                        {
                            string strKey = oProperty["KeyName"] as string;
                            string strData = Convert.ToString(oProperty["Data"]);
                            if (strParentKey.Equals(strKey))
                            {
                                oNode.Parent = strData;
                            }
                            else if (strCurrentPayloadSizeKey.Equals(strKey))
                            {
                                oNode.PciDevice_CurrentPayloadSize = strData;
                            }
                            else if (strMaxPayloadSizeKey.Equals(strKey))
                            {
                                oNode.PciDevice_MaxPayloadSize = strData;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return oNode;
        }
    }
}
