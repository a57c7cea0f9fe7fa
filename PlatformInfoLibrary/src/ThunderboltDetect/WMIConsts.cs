/*
 * Holds the names the Thunderbolt detection code uses with WMI: the namespace, the classes for
 * controllers, software details, settings, access-list entries and devices, their property names,
 * the event classes to watch, and the device methods with their parameter names. Most nested
 * classes pair a Path, the WMI class name, with a Fields class of property names, so a reader
 * queries Path and looks up values by Fields entries. The only computed member is the event query
 * array.
 */
namespace PlatformInfoLibrary.ThunderboltDetect
{
    public static class WMIConsts
    {
        /// <summary>
        /// WMI namespace holding the Thunderbolt classes; the doubled backslashes are C# escapes
        /// for single backslashes.
        /// </summary>
        internal static string TBTPath = "root\\Intel\\Thunderbolt";
        /// <summary>
        /// Display name and short identifier of the Thunderbolt networking driver.
        /// </summary>
        internal static string NetworkingDriverName = "Thunderbolt(TM) Networking";
        internal static string NetworkingDriverUniqueIdentifier = "TbtMpDrv";

        internal static class WmiClasses
        {
            /// <summary>
            /// Standard WMI class listing installed system drivers.
            /// </summary>
            internal static string SystemDrivers = "Win32_SystemDriver";
        }

        internal static class ControllerDetails
        {
            internal static string Path = "TbtControllerDetails";
            internal static class Fields
            {
                internal static string InstanceName = "InstanceName";
                internal static string SecurityLevel = "SecurityLevel";
                internal static string IsPoweredOn = "IsPoweredOn";
                internal static string NumOfPorts = "NumOfPorts";
                /// <summary>
                /// ControllerId and InstanceName name the same WMI property, so either alias reads
                /// the instance name.
                /// </summary>
                internal static string ControllerId = "InstanceName";
                internal static string IsInSafeMode = "IsInSafeMode";
                internal static string NvmVersion = "NVMVersion";
                internal static string PdVersion = "PDVersion";
                /// <summary>
                /// Declared const, unlike its neighbours, so it can appear where a compile-time
                /// constant is required, such as a switch case label.
                /// </summary>
                internal const string SupportsExternalGpu = "SupportsExternalGpu";
                internal static string Generation = "Generation";
            }
        }

        internal static class SwDetails
        {
            internal static string Path = "TbtSWDetails";
            internal static class Fields
            {
                internal static string DriverVersion = "DriverVersion";
                internal static string ServiceVersion = "ServiceVersion";
            }
        } 

        internal static class Events
        {
            internal static string RefreshEvent = "TbtTopologyChange";
            internal static string ServiceDownEvent = "TbtServiceDown";
            internal static string InstabilityEvent = "TbtInstableTopology";
            internal static string NotifyShellEvent = "TbtNotifyShell";
            internal static string TbtNotSupportedProtocol = "TbtNotSupportedProtocol";

            /// <summary>
            /// Equals the number of queries in QueryString; keep the two in step when adding an
            /// event.
            /// </summary>
            internal const int MAX_EVENT_WATCHERS = 5;

            /// <summary>
            /// One WQL query per event class, in the same order as the names above, such as "SELECT
            /// * FROM TbtTopologyChange".
            /// </summary>
            internal static readonly string[] QueryString = new string[]
            { 
                "SELECT * FROM " + RefreshEvent,
                "SELECT * FROM " + ServiceDownEvent,
                "SELECT * FROM " + InstabilityEvent,
                "SELECT * FROM " + NotifyShellEvent, 
                "SELECT * FROM " + TbtNotSupportedProtocol
            };

            /// <summary>
            /// Implicit values start at 0, so SX is 0 and POWER_CYCLE is 1; reordering changes
            /// those numbers.
            /// </summary>
            internal enum InstabilityReasons
            {
                SX,
                POWER_CYCLE,
            };
        }
        /// <summary>
        /// Class and property names for the unsupported-protocol payload, keyed by a controller id
        /// with a ports bitmap.
        /// </summary>
        internal static class NotSupportedNetworkProtocol_wmi
        {
            internal static string Path = "NotSupportedNetworkProtocol";

            internal static class Fields
            {
                internal static string ContollderId = "ContollderId";
                internal static string PortsBitmap = "PortsBitmap";
            }
        }

        internal static class Settings
        {
            internal static string Path = "TbtSettings";
            internal static class Fields
            {
                internal static string CertifiedOnly = "CertifiedOnly";
                internal static string OverrideFirstDepth = "OverrideFirstDepth";
                /// <summary>
                /// As in ControllerDetails, the controller id is read from the InstanceName
                /// property.
                /// </summary>
                internal static string ControllerId = "InstanceName";
            }
        }

        internal static class NetworkingSettings
        {
            internal static string Path = "TbtNetworkingSettings";
            internal static class Fields
            {
                internal static string AutoApprove = "AutoApprove";
                internal static string CreateDesktopIcon = "CreateDesktopIcon";
                internal static string InstanceName = "InstanceName";
            }
        }

        /// <summary>
        /// Access-list entries identify a device by UUID and hold its vendor, model, computer name
        /// and notification state.
        /// </summary>
        internal static class ACLEntry
        {
            internal static string Path = "AclEntry";
            internal static class Fields
            {
                internal static string UUID = "UUID";
                internal static string Vendor = "Vendor";
                internal static string Model = "Model";
                internal static string ComputerName = "ComputerName";
                internal static string UserNotified = "UserNotified";
            }
        }

        internal static class Device
        {
            internal static string Path = "Device";
            internal static class Fields
            {
                /// <summary>
                /// Also const, like SupportsExternalGpu.
                /// </summary>
                internal const string IsExternalGpu = "IsExternalGpu";
                internal static string UUID = "UUID";
                internal static string ControllerId = "ControllerId";
                internal static string PortNum = "PortNum";
                internal static string PositionInChain = "PositionInChain";
                internal static string Warnings = "Warnings";
                internal static string Errors = "Errors";
                internal static string DeviceState = "DeviceState";
                internal static string DevicePower = "DevicePower";
                internal static string IsTunneled = "IsTunneled";
                internal static string Vendor = "Vendor";
                internal static string Model = "Model";
                internal static string ComputerName = "ComputerName";
                internal static string DeviceType = "DeviceType";
                internal static string UserNotified = "UserNotified";
            }

            /// <summary>
            /// Names of WMI methods invoked on a Device instance; each nested Fields class gives
            /// the parameter name its method expects.
            /// </summary>
            internal static class Funcs
            {
                internal static string UserDecision = "UserDecision";
                internal static string SetUserNotified = "SetUserNotified";

                internal static class UserDecisionFields
                {
                    internal static string UserDecision = "UserDecision";
                }
                internal static class SetUserNotifiedFields
                {
                    internal static string UserNotifiedBitmap = "UserNotifiedBitmap";
                }
            }
        }
    }
}
