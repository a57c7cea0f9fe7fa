/*
 * Represents one Thunderbolt device on a port, combining what the service reports (UUID, type,
 * connection mode, tunnel state, error and warning bitmaps, power source, names) with the user's
 * pending decision. Setters record changes: UUID and UserNotified set NeedsReNotification, Type
 * raises TypeUpdater, and DoneUpdating raises DoneUpdater once a batch of updates ends. Approval
 * choices are rebuilt from ConnectionMode, and Decision tracks ConnectionMode until the user picks
 * otherwise. Writes back to the service go through the shared ThunderboltLibrary instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PlatformInfoLibrary.ThunderboltDetect
{
    public class Device : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared library singleton used for every write-back of decisions and notification state.
        /// </summary>
        private ThunderboltLibrary wmi = ThunderboltLibrary.Instance;
        /// <summary>
        /// connection mode
        /// </summary>
        private ThunderBoltConnectionMode connectionMode;
        /// <summary>
        /// has tunneling available
        /// </summary>
        private bool tunneled;
        private string uuid;
        /// <summary>
        /// device must be updated if true
        /// </summary>
        internal bool NeedsReNotification;
        internal bool UpdatedFromService;

        internal ThunderBoltDevicePowerMode DevicePowerType;

        /// <summary>
        /// Any change, including the first assignment over null, marks the device for
        /// re-notification; assigning the same value leaves the flag alone.
        /// </summary>
        internal string UUID
        {
            get { return uuid; }
            set
            {
                string previous = uuid;
                uuid = value;
                if (previous != value)
                {
                    NeedsReNotification = true;
                }
            }
        }

        private DeviceType type;

        /// <summary>
        /// TypeUpdater fires only on a real change and after the new value is stored, so handlers
        /// see the new type.
        /// </summary>
        internal DeviceType Type
        {
            get { return type; }
            set
            {
                DeviceType previous = type;
                type = value;
                if (previous != value && TypeUpdater != null)
                {
                    TypeUpdater(this);
                }
            }
        }

        internal delegate void FieldChangedDelegate(Device d);
        internal event FieldChangedDelegate TypeUpdater;
        internal event FieldChangedDelegate DoneUpdater;
        /// <summary>
        /// user decision
        /// </summary>
        private ThunderBoltConnectionMode decision;
        private string computerName;
        private string vendorName;
        private string modelName;

        /// <summary>
        /// approval modes
        /// </summary>
        private ObservableCollection<string> approvalChoices = new ObservableCollection<string>();
        internal string ControllerId;
        internal byte Warnings;


        private int errors;
        private UserNotified userNotified;
        internal Port Port;
        internal uint PositionInChain;

        /// <summary>
        /// Raises PropertyChanged for the selection and the three radio-style flags. NeedsWarning's
        /// flag is set only when the previous decision was DontConnect, that is, when the user is
        /// re-enabling a rejected device.
        /// </summary>
        internal ThunderBoltConnectionMode Decision
        {
            get { return decision; }
            set
            {
                bool wasntConnected = decision == ThunderBoltConnectionMode.DontConnect;
                decision = value;
                NeedsWarning = wasntConnected;
                OnPropertyChanged("SelectedDecisionItem");
                OnPropertyChanged("IsDoNotConnect");
                OnPropertyChanged("IsConnectOnce");
                OnPropertyChanged("IsAlwaysConnect");
            }
        }

        internal bool InAutoApproveMode { get { return !InApprovalMode; } }
        /// <summary>
        /// Peer-to-peer devices stay in approval mode on an approving port unless the first
        /// settings entry enables P2P auto-approve; other devices follow the port. An exception
        /// from reading settings reaches the caller.
        /// </summary>
        internal bool InApprovalMode
        {
            get
            { // If - device and auto approve is P2P device -> but P2P AutoApprove is false -> enter to InApprovalMode
                if (Type == DeviceType.P2P)
                {
                    try
                    {
                        var settings = DataStore.Me.GetSettings()[0];
                        return Port.InApprovalMode && !settings.P2PAutoApprove;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                    return Port.InApprovalMode;
            }
        }

        #region updating fields
        /// <summary>
        /// The getter returns the choice matching the current decision, or "DECISION_CONNECT_ONCE"
        /// when none matches, for example a DontConnect decision once that option has left the
        /// list. The setter ignores null, maps the string through StringToMode, then tells the port
        /// the decision changed.
        /// </summary>
        internal string SelectedDecisionItem
        {
            get
            {
                foreach (string choice in approvalChoices)
                {
                    if (decision == StringToMode(choice))
                    {
                        return choice;
                    }
                }
                return "DECISION_CONNECT_ONCE";
            }
            set
            {
                if (value != null)
                {
                    Decision = StringToMode(value);
                    Port.DecisionChanged();
                }
            }
        }

        internal bool IsEp { get { return Type == DeviceType.EP; } }
        internal bool IsP2P { get { return Type == DeviceType.P2P; } }

        internal bool ExternalGpu { get; set; }
        /// <summary>
        /// Counts only when the owning controller supports external GPUs; the unsupported case is
        /// reported through the warning properties instead.
        /// </summary>
        internal bool IdentifiedExGpu { get { return ExternalGpu && Port.Controller.SupportsExGpu; } }

        internal virtual string ImagePath
        {
            get
            {
                return IsP2P ?
                    "/Thunderbolt;component/Resources/icon_computer.png" :
                    "/Thunderbolt;component/Resources/Thunderbolt.ico";
            }
        }

        internal ObservableCollection<string> ApprovalChoices { get { return approvalChoices; } }

        internal string VendorName
        {
            get { return vendorName; }
            set
            {
                vendorName = value;
                OnPropertyChanged("VendorName");
            }
        }
        internal string ModelName
        {
            get
            {
                return modelName;
            }
            set
            {
                modelName = value;
                OnPropertyChanged("ModelName");
            }
        }
        internal string ComputerName
        {
            get { return computerName; }
            set
            {
                computerName = value;
                OnPropertyChanged("ComputerName");
            }
        }
        /// <summary>
        /// Only a real change rebuilds the approval choices and raises PropertyChanged with an
        /// empty name, telling listeners every property may have changed.
        /// </summary>
        internal bool Tunneled
        {
            get { return tunneled; }
            set
            {
                if (value != tunneled)
                {
                    tunneled = value;
                    // last step: recreate collection, all dependent fields update
                    CreateApprovalChoices();
                    OnPropertyChanged("");
                }
            }
        }
        /// <summary>
        /// userSelectionFollows is taken before the assignment: if the decision equalled the old
        /// mode, it moves to the new mode too. Example: both DontConnect, then ConnectionMode =
        /// AlwaysConnect removes DECISION_DO_NOT_CONNECT from the choices and sets Decision to
        /// AlwaysConnect. A decision the user had already changed is kept.
        /// </summary>
        internal ThunderBoltConnectionMode ConnectionMode
        {
            get { return connectionMode; }
            set
            {
                // bind user selection to a new collection. make sure the approval mode is current
                bool userSelectionFollows = decision == connectionMode;
                connectionMode = value;
                // last step: recreate collection, all dependent fields update
                CreateApprovalChoices();
                // only if the user wants to be bound to the approval modes
                if (userSelectionFollows) Decision = value;
            }
        }

        /// <summary>
        /// A warning exists when any warning bit is set or when an external GPU sits on a
        /// controller without external GPU support.
        /// </summary>
        internal bool HasWarnings
        {
            get
            {
                return Warnings > 0 || (ExternalGpu && !Port.Controller.SupportsExGpu);
            }
        }
        internal int Errors
        {
            get { return errors; }
            set
            {
                errors = value;
                OnPropertyChanged("Errors");
            }
        }
        internal bool HasErrors { get { return errors > 0; } }
        /// <summary>
        /// Same as HasErrors, except that an Errors value of exactly 32 is not counted.
        /// </summary>
        internal bool HasInherentErrors { get { return errors > 0 && errors != 32; } }
        /// <summary>
        /// Only error-free devices whose service-side mode is DontConnect are candidates for an
        /// approval prompt.
        /// </summary>
        internal bool IsApprovalRelevant { get { return Errors == 0 && ConnectionMode == ThunderBoltConnectionMode.DontConnect; } }

        /// <summary>
        /// Assigning NotNotified always marks the device for re-notification, even when the value
        /// was already NotNotified.
        /// </summary>
        internal UserNotified UserNotified
        {
            get { return userNotified; }
            set
            {
                if (value == UserNotified.NotNotified)
                    NeedsReNotification = true;
                userNotified = value;
            }
        }

        internal bool HasErrorUserNotNotified { get { return Errors > 0 && this.UserNotified == UserNotified.NotNotified; } }
        internal bool IsDoNotConnectAllowed { get { return this.ConnectionMode == ThunderBoltConnectionMode.DontConnect; } }
        internal bool IsApprovalNeeded { get { return IsApprovalRelevant && UserNotified == UserNotified.NotNotified; } }


        /// <summary>
        /// These three setters act only on true, so a radio group clearing its other options does
        /// not overwrite the decision.
        /// </summary>
        internal bool IsDoNotConnect
        {
            get { return Decision == ThunderBoltConnectionMode.DontConnect; }
            set
            {
                if (value) Decision = ThunderBoltConnectionMode.DontConnect;
            }
        }
        internal bool IsConnectOnce
        {
            get { return Decision == ThunderBoltConnectionMode.ConnectOnce; }
            set
            {
                if (value) Decision = ThunderBoltConnectionMode.ConnectOnce;
            }
        }
        internal bool IsAlwaysConnect
        {
            get { return Decision == ThunderBoltConnectionMode.AlwaysConnect; }
            set
            {
                if (value) Decision = ThunderBoltConnectionMode.AlwaysConnect;
            }
        }

        internal bool IsLastApprovableDevice { get { return Port.GetLastApprovableEpDevice() == this; } }
        internal bool IsNotLastApprovableDevice { get { return !IsLastApprovableDevice; } }


        /// <summary>
        /// Picks one tooltip key by priority: incomplete multi-controller device, then the
        /// first-depth, non-certified and non-SL2 chain errors, then unsupported GPU, then the
        /// warning bits; empty when nothing applies.
        /// </summary>
        internal virtual string WarningsToolTip
        {
            get
            {
                if (IncompleteMultiControllerDevice)
                    return "StringTable.WARNING_DEVICE_INCOMPLETE_ICON_STRING";
                else if (FirstDepthError)
                    return "StringTable.ERROR_GPU_DEVICE_NOT_AT_FIRST_POS_ICON_STRING";
                else if (NonCertError)
                    return "StringTable.ERROR_NON_CERTIFIED_DEVICE_ICON_STRING";
                else if (NonSL2DeviceError)
                    return "StringTable.ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL";
                else if (ExternalGpu && !Port.Controller.SupportsExGpu)
                    return "StringTable.WARNING_GPU_NOT_SUPPORTED";
                else if (FirstDepthWarning && ExternalGpu)
                    return "StringTable.WARNING_GPU_NOT_AT_FIRST_POS_ICON_STRING";
                else if (NonCertifiedWarning)
                    return "StringTable.WARNING_NON_CERTIFIED_DEVICE_ICON_STRING";
                else if (FirstDepthWarning)
                    return "StringTable.WARNING_NOT_FIRST_DEPTH_ICON_STRING";
                return string.Empty;
            }
        }
        internal bool CanChangeConnectionMode { get { return Port.CanDeviceChangeConnectionMode(this); } }
        /// <summary>
        /// Each flag is a single bit test on Errors, so several can be true at once.
        /// </summary>
        internal bool NonCertError { get { return (Errors & (byte)ErrorWarningBitmap.NonCertified) != 0; } }
        internal bool FirstDepthError { get { return (Errors & (byte)ErrorWarningBitmap.FirstDepthDevice) != 0; } }
        internal bool BehindSWRejectedError { get { return (Errors & (byte)ErrorWarningBitmap.ChainSWRejected) != 0; } }
        internal bool BehindUserRejectedError { get { return (Errors & (byte)ErrorWarningBitmap.ChainUserRejected) != 0; } }
        internal bool NonSL2DeviceError { get { return (Errors & (byte)ErrorWarningBitmap.ChainDeviceNotSL2) != 0; } }

        internal bool DockNotFirstError { get { return (Errors & (byte)ErrorWarningBitmap.DockNotFirst) != 0; } }
        /// <summary>
        /// Warnings uses the same ErrorWarningBitmap bits as Errors, so one condition can appear as
        /// either an error or a warning.
        /// </summary>
        internal bool FirstDepthWarning { get { return (Warnings & (byte)ErrorWarningBitmap.FirstDepthDevice) != 0; } }
        internal bool NonCertifiedWarning { get { return (Warnings & (byte)ErrorWarningBitmap.NonCertified) != 0; } }
        internal bool IncompleteMultiControllerDevice { get { return (Warnings & (byte)ErrorWarningBitmap.IncompleteMultiControllerDevice) != 0; } }

        /// <summary>
        /// True only after Decision moved away from DontConnect while the service still reports
        /// DontConnect, a warning condition applies, and the decision differs from the reported
        /// mode.
        /// </summary>
        internal bool NeedsWarning
        {
            get
            {
                // if user wants to re-enable, tell him about any problem
                if (_needsWarning && ConnectionMode == ThunderBoltConnectionMode.DontConnect &&
                    (FirstDepthWarning || NonCertifiedWarning || (ExternalGpu && !Port.Controller.SupportsExGpu) || IncompleteMultiControllerDevice))
                    return decision != ConnectionMode;
                return false;
            }
            set
            {
                _needsWarning = value;
            }
        }

        internal bool InfoWarning { get; set; }
        /// <summary>
        /// Reading this also sets InfoWarning: true for incomplete devices and the GPU cases, false
        /// for non-certified and not-first-depth. InfoWarning is therefore only meaningful after
        /// this is read, and when no case applies it keeps its previous value.
        /// </summary>
        internal virtual string DialogWarning
        {
            get
            {
                if (IncompleteMultiControllerDevice)
                {
                    InfoWarning = true;
                    return "StringTable.WARNING_DEVICE_INCOMPLETE";
                }
                else if (ExternalGpu && !Port.Controller.SupportsExGpu)
                {
                    InfoWarning = true;
                    return "StringTable.WARNING_GPU_NOT_SUPPORTED";
                }
                else if (FirstDepthWarning && ExternalGpu)
                {
                    InfoWarning = true;
                    return "StringTable.WARNING_GPU_DEVICE_NOT_AT_FIRST_POS";
                }
                else if (NonCertifiedWarning)
                {
                    InfoWarning = false;
                    return "StringTable.WARNING_NON_CERT_DEVICE_CONNECTION";
                }
                else if (FirstDepthWarning)
                {
                    InfoWarning = false;
                    return "StringTable.WARNING_NOT_FIRST_DEPTH_DEVICE_CONNECTION";
                }
                return string.Empty;
            }
        }
        private bool _needsWarning;
        #endregion

        /// <summary>
        /// Approvable when Errors is zero or when ChainUserRejected is its only bit; any other
        /// combination, including ChainUserRejected plus another bit, is excluded.
        /// </summary>
        internal bool ApprovableDevice
        {
            get
            {
                return
                    ((Errors == 0) // non-error device
                     || (Errors == (int) ErrorWarningBitmap.ChainUserRejected)); // where only error is hidden behind previously rejected device
            }
        }

        /// <summary>
        /// Peer-to-peer devices show the computer name; others show "Vendor, Model", or whichever
        /// part is non-empty, and with both empty the model value is returned as is.
        /// </summary>
        internal string DisplayName
        {
            get
            {
                if (IsP2P)
                    return ComputerName;

                if (string.IsNullOrEmpty(VendorName))
                    return ModelName;
                else if (string.IsNullOrEmpty(ModelName))
                    return VendorName;

                return string.Format("{0}, {1}", VendorName, ModelName);
            }
        }
        internal bool IsDeviceConnected { get { return ConnectionMode != ThunderBoltConnectionMode.DontConnect; } }
        /// <summary>
        /// A tunneled device reports connected regardless of mode; otherwise an authorized mode
        /// means authorized but not connected, and DontConnect means rejected.
        /// </summary>
        internal string DisplayDeviceStatus
        {
            get
            {
                if (Tunneled)
                    return "STATUS_CONNECTED";
                else if (IsDeviceConnected)
                    return "STATUS_AUTHORIZED_NOT_CONNECTED";
                else
                    return "STATUS_REJECTED";
            }
        }
        internal string DisplayPowerMode
        {
            get
            {
                switch (DevicePowerType)
                {
                    case ThunderBoltDevicePowerMode.Self:
                        return "Self Power";
                    case ThunderBoltDevicePowerMode.BusNormal:
                    case ThunderBoltDevicePowerMode.BusHigh:
                        return "Bus Power";
                    default:
                        return "Unknown Power";
                }
            }
        }

        /// <summary>
        /// Choices are built from the initial ConnectionMode; userNotified is set through the
        /// field, so NeedsReNotification stays false.
        /// </summary>
        internal Device(Port p)
        {
            Port = p;
            CreateApprovalChoices();
            userNotified = UserNotified.NotNotified;
        }
        internal static string ModeToString(ThunderBoltConnectionMode mode)
        {
            switch (mode)
            {
                case ThunderBoltConnectionMode.DontConnect: return "DECISION_DO_NOT_CONNECT";
                case ThunderBoltConnectionMode.ConnectOnce: return "DECISION_CONNECT_ONCE";
                case ThunderBoltConnectionMode.AlwaysConnect: return "DECISION_ALWAYS_CONNECT";
                default: return string.Empty;
            }
        }
        /// <summary>
        /// Exact comparison under the current culture; any unrecognised string maps to DontConnect,
        /// and a null argument throws.
        /// </summary>
        internal static ThunderBoltConnectionMode StringToMode(string str)
        {
            if (str.Equals("DECISION_DO_NOT_CONNECT", System.StringComparison.CurrentCulture)) return ThunderBoltConnectionMode.DontConnect;
            if (str.Equals("DECISION_CONNECT_ONCE", System.StringComparison.CurrentCulture)) return ThunderBoltConnectionMode.ConnectOnce;
            if (str.Equals("DECISION_ALWAYS_CONNECT", System.StringComparison.CurrentCulture)) return ThunderBoltConnectionMode.AlwaysConnect;
            return ThunderBoltConnectionMode.DontConnect; // can't
        }
        /// <summary>
        /// With mode DontConnect and DECISION_DO_NOT_CONNECT missing, the list is cleared so that
        /// option goes back in first, keeping the order do not connect, connect once, always
        /// connect. When authorized, that option is removed. The other two are added only if
        /// missing, so repeated calls never duplicate entries.
        /// </summary>
        internal void CreateApprovalChoices()
        {
            // if device isn't connected (dual purpose - not authorized/rejected)
            bool authorized = ConnectionMode != ThunderBoltConnectionMode.DontConnect;

            if (!authorized && !approvalChoices.Contains("DECISION_DO_NOT_CONNECT"))
            {
                if (approvalChoices.Count > 0) approvalChoices.Clear();
                approvalChoices.Add("DECISION_DO_NOT_CONNECT");
            }
            if (authorized && approvalChoices.Contains("DECISION_DO_NOT_CONNECT"))
            {
                approvalChoices.Remove("DECISION_DO_NOT_CONNECT");
            }
            if (!approvalChoices.Contains("DECISION_CONNECT_ONCE"))
                approvalChoices.Add("DECISION_CONNECT_ONCE");
            if (!approvalChoices.Contains("DECISION_ALWAYS_CONNECT"))
                approvalChoices.Add("DECISION_ALWAYS_CONNECT");
        }

        private Device() { }

        /// <summary>
        /// DoneUpdater fires only if a change since the last call set NeedsReNotification; the flag
        /// is then cleared and all bound properties refresh.
        /// </summary>
        internal void DoneUpdating()
        {
            if (DoneUpdater != null && NeedsReNotification)
                DoneUpdater(this);
            NeedsReNotification = false;
            OnPropertyChanged("");
        }
        #region System.ComponentModel.INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        internal void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion

        /// <summary>
        /// The local state is updated first, then the device is passed to the service so it can
        /// store the notification state.
        /// </summary>
        internal void UpdateUserNotified()
        {
            UserNotified = UserNotified.ErrorAndToast;

            // update device user notified status
            wmi.UpdateUserNotified(this);
        }

        /// <summary>
        /// Both overloads hand the device to the shared library; the second also passes the user's
        /// decision explicitly.
        /// </summary>
        internal void UpdateConnectionMode()
        {
            wmi.UpdateConnectionMode(this);
        }
        internal void UpdateConnectionMode(ThunderBoltConnectionMode userDecision)
        {
            wmi.UpdateConnectionMode(this, userDecision);
        }
        public override string ToString()
        {
            return string.Format("{0} : ConnectionMode: {1}, UserNotified: {2}, VendorName: {3}, ModelName: {4}, ExternalGpu{5}",
                DisplayName, ConnectionMode, UserNotified, VendorName, ModelName, ExternalGpu);
        }
    }
}
