using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceControllerInterface
{
    /// <summary>
    /// The device controller as the UI drives it: plug-in versions and updates, the plug-ins' info,
    /// detection, the per-device results and the report.
    /// </summary>
    public interface IDeviceControllerInterface
    {
        /// <summary>
        /// 取得各個DLL的版本號
        /// </summary>
        Dictionary<string, Version> GetAllDllVersion();

        /// <summary>
        /// 過濾並下載需更新的DLL，回傳已更新的DLL路徑
        /// </summary>
        List<string> GetDeviceNeedUpdateDllPahtList(Dictionary<string, Version> oDllVersion);

        /// <summary>
        /// 取得所有Device的資訊: DeviceImage, DeviceUrl, strDeviceName, strDeviceNameJp, strProductName, strVersion
        /// </summary>
        Dictionary<FileInfo, Dictionary<string, object>> GetAllDeviceInfo();

        /// <summary>
        /// 偵測電腦的資訊
        /// </summary>
        bool StartDetect();

        /// <summary>
        /// 各Device的結果，以strDeviceName為鍵
        /// </summary>
        Dictionary<string, Dictionary<string, bool>> GetAllDeviceResult();

        /// <summary>
        /// 傳送所選Device的報告
        /// </summary>
        bool SendReport(List<string> DeviceNameList);

        /// <summary>
        /// 偵測進度 0-100
        /// </summary>
        Action<int> CallBackPersent_GetDetect { get; set; }

        /// <summary>
        /// 取得結果的進度 0-100
        /// </summary>
        Action<int> CallBackPersent_GetResult { get; set; }
    }
}
