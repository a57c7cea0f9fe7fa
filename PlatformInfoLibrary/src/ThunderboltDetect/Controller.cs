/*
 * Models one Thunderbolt controller: its firmware versions, generation, security level, power and
 * safe-mode state, and an ordered set of ports that in turn hold devices. Callers fill the
 * properties, then call FindOrCreatePort for each port number, which keeps Ports sorted by port
 * number and free of duplicates. Approval questions and device lookups ask every port and combine
 * the answers with Any or the first non-null hit. Only PoweredOn and SafeMode raise
 * PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

namespace PlatformInfoLibrary.ThunderboltDetect
{
    public class Controller : INotifyPropertyChanged
    {
        private string generation = "UNKNOWN";
        public byte NvmNumericVersion { get; set; }
        public string NvmNumericVersion_string { get; set; }
        public string PdVersion { get; set; }
        public uint Generation { get; set; }
        /// <summary>
        /// The setter turns "1", "2" and "3" into display names and stores any other value
        /// unchanged, so "4" stays "4". It is independent of the numeric Generation property, and
        /// until assigned the value reads "UNKNOWN".
        /// </summary>
        public string TbtGeneration
        {
            get
            {
                return generation;
            }
            set
            {
                switch (value)
                {
                    case "1":
                        generation = "Thunderbolt";
                        break;
                    case "2":
                        generation = "Thunderbolt 2";
                        break;
                    case "3":
                        generation = "Thunderbolt 3";
                        break;
                    default:
                        generation = value;
                        break;
                }
            }
        }

        /// <summary>
        /// A public field, so changing it raises no PropertyChanged; InApprovalMode and
        /// DisplaySecurityLevel read it on each access.
        /// </summary>
        public ThunderBoltSecurityLevel SecurityLevel = ThunderBoltSecurityLevel.Unknown;

        /// <summary>
        /// Zero-based index exposed one-based by DisplayID: assigning DisplayID = 2 reads back as
        /// 3.
        /// </summary>
        int id;
        public int DisplayID
        {
            get { return id + 1; }
            set { id = value; }
        }

        bool poweredOn;
        public bool PoweredOn
        {
            get { return poweredOn; }
            set {
                poweredOn = value;
                OnPropertyChanged("PoweredOn");
            }
        }

        bool safeMode;
        public bool SafeMode
        {
            get { return safeMode; }
            set {
                safeMode = value;
                OnPropertyChanged("SafeMode");
            }
        }

        public bool SupportsExGpu { get; set; }

        public bool NotSafeMode
        {
            get { return !safeMode; }
        }

        public string SafeModeToString
        {
            get
            {
                return SafeMode ? "Safe Mode" : "Normal Mode";
            }
        }
        /// <summary>
        /// Prefers the numeric byte, formatted as upper-case hex without padding (26 becomes "1A").
        /// A zero byte falls back to the string form, and if that is null or blank the result is
        /// the empty string.
        /// </summary>
        public string NvmVersion
        {
            get
            {
                try
                {
                    if (NvmNumericVersion != 0)
                     {
                         return NvmNumericVersion.ToString("X");
                     }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[NvmVersion][error] + " + ex.Message);
                }

                try
                {
                    if (!String.IsNullOrWhiteSpace(NvmNumericVersion_string))
                     {
                         return NvmNumericVersion_string;
                     }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[NvmVersion][error] + " + ex.Message);
                }

                return "";
            }
        }
        public uint NumOfPorts { get; set; }
        public string ControllerId { get; set; }
        public ObservableCollection<Port> Ports { get; set; }

        public string DisplayName
        {
            get { return "Thunderbolt Controller" + DisplayID; }
        }

        /// <summary>
        /// True when at least one port reports device approval as relevant; false when Ports is
        /// empty.
        /// </summary>
        public bool IsDevicesApprovalRelevant
        {
            get
            {
                return (from Port port in Ports
                        where port.IsDevicesApprovalRelevant
                        select port).Any();
            }
        }

        public bool IsComputersApprovalRelevant
        {
            get
            {
                return (from Port port in Ports
                        where port.IsComputersApprovalRelevant
                        select port).Any();
            }
        }

        /// <summary>
        /// Only SL1 (IDBased) and SL2 (KeyChallengeBased) require per-device approval; SL0, SL3 and
        /// Unknown do not.
        /// </summary>
        public bool InApprovalMode
        {
            get
            {
                return (SecurityLevel == ThunderBoltSecurityLevel.IDBased ||
                        SecurityLevel == ThunderBoltSecurityLevel.KeyChallengeBased);
            }
        }

        public string DisplaySecurityLevel
        {
            get
            {
                switch (SecurityLevel)
                {
                    case ThunderBoltSecurityLevel.Unknown:
                        return String.Empty;
                    case ThunderBoltSecurityLevel.NoSecurity:
                        return "No security (SL0)";
                    case ThunderBoltSecurityLevel.IDBased:
                        return "User Authorization (SL1)";
                    case ThunderBoltSecurityLevel.KeyChallengeBased:
                        return "Secure Connect (SL2)";
                    case ThunderBoltSecurityLevel.DPOnly:
                        return "Display port only (SL3)";
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Ports starts empty, and PdVersion shows "N/A" until a PD version is assigned.
        /// </summary>
        public Controller()
        {
            Ports = new ObservableCollection<Port>();
            PdVersion = "N/A";
        }

        public Port FindPort(uint controllerPortNumber)
        {
            return (from Port port in Ports
                    where port.ControllerPortNumber == controllerPortNumber
                    select port).FirstOrDefault();
        }

        /// <summary>
        /// Inserts before the first port with a larger number, keeping Ports ascending: with ports
        /// 1 and 3, adding 2 lands at index 1, and an equal number goes after the existing one.
        /// </summary>
        private void AddPort(Port port)
        {
            for (int i = 0; i < Ports.Count; i++)
            {
                if (Ports[i].ControllerPortNumber > port.ControllerPortNumber)
                {
                    Ports.Insert(i, port);
                    return;
                }
            }
            Ports.Add(port);
        }

        /// <summary>
        /// Returns the existing port for this number, or creates one owned by this controller and
        /// inserts it in sorted position.
        /// </summary>
        public Port FindOrCreatePort(uint controllerPortNumber)
        {
            Port returned = FindPort(controllerPortNumber);

            if (returned == null)
            {
                returned = new Port(this) { ControllerPortNumber = controllerPortNumber };
                AddPort(returned);
            }

            return returned;
        }

        /// <summary>
        /// Asks each port in order and returns the first device found for the UUID, or null when no
        /// port has it.
        /// </summary>
        public Device FindDevice(string uuid)
        {
            return (from Port port in Ports
                    select port.FindDevice(uuid)).Where(device => device != null).FirstOrDefault();
        }

        public void RemovePort(Port port)
        {
            Ports.Remove(port);
        }

        /// <summary>
        /// Reports NumOfPorts as stored, not the count of Port objects in Ports.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Controller {0}: NVM: {1}, PoweredOn: {2}, Ports: {3}, SecurityLevel: {4}, SafeMode: {5}, PD: {6}, SupportsExGpu: {7}",
                DisplayID, NvmVersion, poweredOn, NumOfPorts, DisplaySecurityLevel, SafeMode, PdVersion, SupportsExGpu);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event arguments carry a null property name, which bindings read as every property
        /// having changed, so derived properties such as NotSafeMode also refresh.
        /// </summary>
        public void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(null));
        }

    }
}
