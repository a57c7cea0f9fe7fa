using PlatformAbility;

namespace PlatformInfoLibrary
{
    /// <summary>
    /// PC類型; the device plug-ins read it as an int and treat 0 and 2 alike (desktop limits).
    /// </summary>
    public enum PcType
    {
        Unknown = 0,
        NoteBook = 1,
        DeskTop = 2,
    }

    /// <summary>
    /// 支援狀態
    /// </summary>
    public enum SupportState
    {
        Support,
    }

    /// <summary>
    /// Thunderbolt控制器的比對方式
    /// </summary>
    public enum ThunderboltCheckMode
    {
        PortNumber,
        Power,
        Power_PortNumber,
        PnpIdList,
    }

    /// <summary>
    /// USB控制器資訊
    /// </summary>
    public struct USB_INFO
    {
        public string strDriverVersion;
        public string strDevicePnpid;
        public string strCurrentVersionDate;
        public string strCaption;
        public HOST_CTRL_MFG eManufacturer;
        public bool bSupportUsb30;
    }

    /// <summary>
    /// 主板資訊
    /// </summary>
    public struct MOTHERBOARD_INFO
    {
        public string strManufacturer;
        public string strProductName;
        public string strVersion;
        public string strBIOSVersion;
    }
}
