using System;

namespace PlatformInfoLibrary.ThunderboltDetect
{
    /// <summary>
    /// The service's SecurityLevel numbers: SL0 is 0 up to SL3 is 3. Unknown lies outside them,
    /// so a controller not yet read shows no level.
    /// </summary>
    public enum ThunderBoltSecurityLevel
    {
        Unknown = -1,
        NoSecurity = 0,
        IDBased = 1,
        KeyChallengeBased = 2,
        DPOnly = 3,
    }

    /// <summary>
    /// Read from the device's DeviceState and sent back as the UserDecision number, so the
    /// values are the service's. The default, 0, is a device not connected.
    /// </summary>
    public enum ThunderBoltConnectionMode : uint
    {
        DontConnect = 0,
        ConnectOnce = 1,
        AlwaysConnect = 2,
    }

    /// <summary>
    /// DevicePower is a uint32 property and is unboxed straight to this type, so the underlying
    /// type must stay uint.
    /// </summary>
    public enum ThunderBoltDevicePowerMode : uint
    {
        Self = 0,
        BusNormal = 1,
        BusHigh = 2,
    }

    /// <summary>
    /// The device's DeviceType number: an endpoint device or another computer (P2P).
    /// </summary>
    public enum DeviceType : uint
    {
        EP = 0,
        P2P = 1,
    }

    /// <summary>
    /// The UserNotified bitmap. A device starts not notified.
    /// </summary>
    [Flags]
    public enum UserNotified : byte
    {
        NotNotified = 0,
        ErrorAndToast = 1,
    }

    /// <summary>
    /// Bits of the device's Errors and Warnings bytes; both fields use the same bits.
    /// </summary>
    [Flags]
    public enum ErrorWarningBitmap : byte
    {
        NonCertified = 0x01,
        FirstDepthDevice = 0x02,
        ChainSWRejected = 0x04,
        ChainUserRejected = 0x08,
        ChainDeviceNotSL2 = 0x10,
        DockNotFirst = 0x20,
        IncompleteMultiControllerDevice = 0x40,
    }
}
