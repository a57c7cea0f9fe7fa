using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PlatformInfoLibrary.ThunderboltDetect
{
    /// <summary>
    /// The one store of what the service reported: controllers (with their ports and devices)
    /// and the approved-device list. Entries are updated in place, found by their ids.
    /// </summary>
    public class DataStore
    {
        private static readonly DataStore me = new DataStore();
        public static DataStore Me
        {
            get { return me; }
        }

        public ObservableCollection<Controller> Controllers { get; private set; }
        private readonly List<ACLEntry> aclList = new List<ACLEntry>();

        private DataStore()
        {
            Controllers = new ObservableCollection<Controller>();
        }

        /// <summary>
        /// Finds the controller by id or adds a new one with that id, then hands it to the updater
        /// (if any) with the index and the service object.
        /// </summary>
        public Controller UpdateOrCreateController(string controllerId, Action<Controller, int, object> updater, int index, object mo)
        {
            Controller controller = Controllers.FirstOrDefault(x => x.ControllerId == controllerId);
            if (controller == null)
            {
                controller = new Controller() { ControllerId = controllerId };
                Controllers.Add(controller);
            }

            if (updater != null)
            {
                updater(controller, index, mo);
            }
            return controller;
        }

        /// <summary>
        /// Finds the device by uuid on the controller's port, or inserts one at the position, then
        /// hands it to the updater with the service object.
        /// </summary>
        internal Device UpdateOrCreateDevice(object mo, DeviceType deviceType, string controllerId, uint portNum, uint position, string uuid, Action<Device, object> updater)
        {
            Controller controller = UpdateOrCreateController(controllerId, null, Controllers.Count, null);
            Port port = controller.FindOrCreatePort(portNum);

            Device device = port.FindDevice(uuid) ?? port.InsertDevice(deviceType, position);
            if (updater != null)
            {
                updater(device, mo);
            }
            device.DoneUpdating();
            return device;
        }

        /// <summary>
        /// All devices in controller, port and chain order.
        /// </summary>
        public List<Device> GetAllDevices()
        {
            return (from Controller controller in Controllers
                    from Port port in controller.Ports
                    from Device device in port.Devices
                    select device).ToList();
        }

        /// <summary>
        /// Empties every port; controllers and ports stay.
        /// </summary>
        public void ClearAllDevices()
        {
            foreach (Controller controller in Controllers)
            {
                foreach (Port port in controller.Ports)
                {
                    port.Devices.Clear();
                }
            }
        }

        /// <summary>
        /// Null when the service reports no settings.
        /// </summary>
        public List<Settings> GetSettings()
        {
            return ThunderboltLibrary.Instance.GetSettings();
        }

        public void ClearAcl()
        {
            aclList.Clear();
        }

        public void AddAcl(ACLEntry acl)
        {
            aclList.Add(acl);
        }

        /// <summary>
        /// Numbers each controller's ports 1, 2, ... in port order.
        /// </summary>
        public void UpdateDisplayPortNumbers()
        {
            foreach (Controller controller in Controllers)
            {
                for (int i = 0; i < controller.Ports.Count; i++)
                {
                    controller.Ports[i].DisplayPortNumber = i + 1;
                }
            }
        }
    }
}
