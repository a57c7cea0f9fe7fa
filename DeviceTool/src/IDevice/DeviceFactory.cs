using System.Collections.Generic;
using DeviceTool;


namespace IDevice
{
    /// <summary>
    /// Values appear to follow major and minor version times ten thousand, with the hundreds digit
    /// for 64-bit and the last digit for the edition and service pack, for example Windows_7_64 as
    /// 61100.
    /// </summary>
    public enum DeviceSupportOs
    {
        /// <summary>
        /// Init is -1 so it stays below every real version.
        /// </summary>
        Init = -1,
        Windows_2000 = 50000,
        Windows_2000_SP1 = 50001,
        Windows_2000_SP2 = 50002,
        Windows_2000_SP3 = 50003,
        Windows_2000_SP4 = 50004,

        Windows_XP_Home = 51010,
        Windows_XP_Home_SP1 = 51011,
        Windows_XP_Home_SP2 = 51012,

        Windows_XP_Professional = 51020,
        Windows_XP_Professional_SP1 = 51021,
        Windows_XP_Professional_SP2 = 51022,
        Windows_XP_Professional_SP3 = 51023,

        Windows_Vista32 = 60000,
        Windows_Vista64 = 60100,

        Windows_7_32 = 61000,
        Windows_7_64 = 61100,

        Windows_8_32 = 62000,
        Windows_8_64 = 62100,

        Windows_10_32 = 100000,
        Windows_10_64 = 100100,
        /// <summary>
        /// Other is one above Windows_10_64, so it sorts after every named version.
        /// </summary>
        Other = 100101
    }




    /// <summary>
    /// Each device module implements this contract to give its names, image, link, countries and
    /// the compatibility checks for one device.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// Get the name of the mounted device.
        /// </summary>
        string strDeviceName { get; }
        /// <summary>
        /// Get the Japanese name of the mounted device.
        /// </summary>
        string strDeviceNameJp { get; }
        /// <summary>
        /// Get the product name.
        /// </summary>
        string strProductName { get; }
        /// <summary>
        /// Get the version information.
        /// </summary>
        string strVersion { get; }
        byte[] DeviceImage { get; }
        string DeviceUrl { get; }
        List<string> NotSupportCountryList { get; }
        /// <summary>
        /// Returns one pass or fail flag per check, worked out from the detected PC values.
        /// </summary>
        Dictionary<string, bool> IsPcSupportDevice(Dictionary<string, object> DetectInfo);
        /// <summary>
        /// Turns the check flags from IsPcSupportDevice into result text lines.
        /// </summary>
        List<string> GetResult(Dictionary<string, bool> TestResult);
        //Input some ini file lost Key word. and output list.
        List<string> GetInputNessaryKeyWord();
    }
}
