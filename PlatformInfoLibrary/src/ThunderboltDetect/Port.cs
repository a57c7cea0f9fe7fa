using System.Collections.ObjectModel;
using System.Linq;

namespace PlatformInfoLibrary.ThunderboltDetect
{
    /// <summary>
    /// One port of a controller and the chain of devices behind it. Devices are kept in chain
    /// order, the one nearest the computer first.
    /// </summary>
    public class Port
    {
        public Controller Controller { get; private set; }
        public uint ControllerPortNumber { get; set; }
        /// <summary>
        /// One-based number shown to the user; DataStore.UpdateDisplayPortNumbers sets it.
        /// </summary>
        public int DisplayPortNumber { get; set; }
        public ObservableCollection<Device> Devices { get; private set; }

        public Port(Controller controller)
        {
            Controller = controller;
            Devices = new ObservableCollection<Device>();
        }

        /// <summary>
        /// Follows the controller's security level.
        /// </summary>
        public bool InApprovalMode
        {
            get { return Controller.InApprovalMode; }
        }

        public bool IsDevicesApprovalRelevant
        {
            get { return Devices.Any(device => device.IsEp && device.IsApprovalRelevant); }
        }

        public bool IsComputersApprovalRelevant
        {
            get { return Devices.Any(device => device.IsP2P && device.IsApprovalRelevant); }
        }

        /// <summary>
        /// Returns null when no device on this port has the uuid.
        /// </summary>
        public Device FindDevice(string uuid)
        {
            return Devices.FirstOrDefault(device => device.UUID == uuid);
        }

        /// <summary>
        /// The new device goes before the first device at the same or a later position. Devices
        /// behind it that would then share or precede a position move one further down the chain,
        /// e.g. inserting at 1 into 0, 1 gives 0, 1 (new), 2.
        /// </summary>
        public Device InsertDevice(DeviceType type, uint position)
        {
            Device device = new Device(this) { Type = type, PositionInChain = position };

            int index = 0;
            while (index < Devices.Count && Devices[index].PositionInChain < position)
            {
                index++;
            }
            Devices.Insert(index, device);

            for (int i = index + 1; i < Devices.Count; i++)
            {
                if (Devices[i].PositionInChain <= Devices[i - 1].PositionInChain)
                {
                    Devices[i].PositionInChain = Devices[i - 1].PositionInChain + 1;
                }
            }
            return device;
        }

        public void RemoveDevice(Device device)
        {
            Devices.Remove(device);
        }

        /// <summary>
        /// The last endpoint in the chain that the user may approve, or null.
        /// </summary>
        public Device GetLastApprovableEpDevice()
        {
            return Devices.LastOrDefault(device => device.IsEp && device.ApprovableDevice);
        }

        /// <summary>
        /// Only in approval mode, only an approvable device, and not behind a device the user
        /// chose not to connect.
        /// </summary>
        public bool CanDeviceChangeConnectionMode(Device device)
        {
            if (!device.InApprovalMode || !device.ApprovableDevice)
            {
                return false;
            }

            foreach (Device chainDevice in Devices)
            {
                if (chainDevice == device)
                {
                    return true;
                }
                if (chainDevice.IsDoNotConnect)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// A decision changes what the devices behind it may do, so every device on the port
        /// refreshes its bindings.
        /// </summary>
        public void DecisionChanged()
        {
            foreach (Device device in Devices)
            {
                device.OnPropertyChanged("");
            }
        }
    }
}
