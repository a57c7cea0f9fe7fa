/*
 * Wraps the Thunderbolt WMI provider behind one lazily created, lock-guarded instance. Event
 * watchers built from WMIConsts.Events.QueryString pass each arriving event to OnEventArrived,
 * which picks a registered callback by the event's class name. Query methods read controllers,
 * devices, ACL entries, settings and versions into DataStore.Me or into return values, and update
 * methods write them back through Put or InvokeMethod. The internal testMode fields drive a
 * simulated layout of controllers, ports and devices held in DataStore. Most calls catch their own
 * exceptions and return null, false or "UNKNOWN" instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
namespace PlatformInfoLibrary.ThunderboltDetect
{
    public class ThunderboltLibrary
    {
        /// <summary>
        /// When true, GetAllACLEntries builds the ACL from the devices already in DataStore instead
        /// of querying WMI.
        /// </summary>
        internal bool isTestMode;
        internal int testModeControllerCount = 1;
        internal int testModePortsPerController = 2;
        internal int testModeMaxPortChainSize = 2;
        /// <summary>
        /// Limits how many EP slots GetAllDevicesTest counts. A negative value means no limit. If
        /// this and testModeMaxP2pCount are both zero or below, GetAllDevicesTest creates nothing.
        /// </summary>
        internal int testModeMaxDeviceCount = 6;
        /// <summary>
        /// Limits how many P2P slots GetAllDevicesTest counts, using the same rules as
        /// testModeMaxDeviceCount: negative means no limit.
        /// </summary>
        internal int testModeMaxP2pCount = 6;
        /// <summary>
        /// Makes the last chain position of every port a P2P slot in GetAllDevicesTest.
        /// </summary>
        internal bool testModeP2pOnEveryPort;
        internal bool testModeIsP2POnly;
        /// <summary>
        /// Makes UpdateTestDevice add a long fixed suffix to the vendor name of EP devices and to
        /// the computer name of P2P devices.
        /// </summary>
        internal bool testModeLongDeviceNames;
        /// <summary>
        /// Each Test* method that changes the layout sets this flag. Nothing in this class clears
        /// it.
        /// </summary>
        internal bool TestChanged;
        /// <summary>
        /// StartWMIEventsWatchers fills one slot per query in WMIConsts.Events.QueryString.
        /// QueryString must therefore have no more entries than MAX_EVENT_WATCHERS, or the indexing
        /// throws. Slots past the query count stay null.
        /// </summary>
        private ManagementEventWatcher[] watcher = new ManagementEventWatcher[WMIConsts.Events.MAX_EVENT_WATCHERS];
        internal delegate void IncomingEventHandler();

        internal delegate void ServiceInstableHandler(WMIConsts.Events.InstabilityReasons e);

        /// <summary>
        /// Created on first access through Instance, under instanceLock.
        /// </summary>
        private static ThunderboltLibrary ThunderboltLibraryInstance;

        [System.Runtime.InteropServices.DllImport("Shell32.dll")]
        static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);


        /// <summary>
        /// The three handlers are static. Each is stored only while its slot is empty, so the first
        /// non-null handler registered stays in place until StopWMIEventsWatchers clears it.
        /// </summary>
        private static IncomingEventHandler refreshLogicHandler = null;
        private static IncomingEventHandler goDownLogicHandler = null;

        private static ServiceInstableHandler serviceInstableHandler = null;


        private ThunderboltLibrary()
        {
        }


        private static readonly object instanceLock = new object();

        /// <summary>
        /// Every read takes the lock, so two threads racing on the first access still get the same
        /// instance.
        /// </summary>
        public static ThunderboltLibrary Instance
        {
            get
            {
                lock (instanceLock)
                {
                    return ThunderboltLibraryInstance ?? (ThunderboltLibraryInstance = new ThunderboltLibrary());
                }
            }
        }

        /// <summary>
        /// Records only handlers whose slot is empty, then builds a new watcher on
        /// WMIConsts.TBTPath for each query and hooks OnEventArrived to it. It then starts every
        /// watcher in the array. Only a ManagementException raised while starting is caught; it is
        /// written to the console and false is returned, and any watchers started before the
        /// failure keep running.
        /// </summary>
        internal bool StartWMIEventsWatchers(IncomingEventHandler refreshHandler, IncomingEventHandler driversDownHandler, ServiceInstableHandler instabilityHandler)
        {
            if (refreshLogicHandler == null && refreshHandler != null)
            {
                refreshLogicHandler = refreshHandler;
            }

            if (goDownLogicHandler == null && driversDownHandler != null)
            {
                goDownLogicHandler = driversDownHandler;
            }

            if (serviceInstableHandler == null && instabilityHandler != null)
            {
                serviceInstableHandler = instabilityHandler;
            }

            string wmiScope = WMIConsts.TBTPath;

            // initialize event instances
            int cnt = 0;
            // Slots are filled in query order, so watcher[n] serves QueryString[n].
            foreach (string query in WMIConsts.Events.QueryString)
            {
                // A watcher of an earlier start is stopped before its slot is reused.
                watcher[cnt]?.Stop();
                watcher[cnt] = new ManagementEventWatcher(wmiScope, query);
                watcher[cnt].EventArrived += OnEventArrived;
                cnt++;
            }

            try
            {
                // The whole array is walked, including slots that no query filled, so null entries
                // are skipped.
                foreach (ManagementEventWatcher instance in watcher)
                {
                    instance?.Start();
                }

                return true;
            }
            catch (ManagementException err)
            {
                Console.WriteLine("An error occurred: " + err.Message);
                return false;
            }
        }

        /// <summary>
        /// Clears the handlers first, so an event that arrives while the watchers are stopping
        /// finds no callback and does nothing. It then stops every watcher and nulls the slots that
        /// StartWMIEventsWatchers filled. A later start builds fresh watchers.
        /// </summary>
        internal void StopWMIEventsWatchers()
        {
            refreshLogicHandler = null;
            goDownLogicHandler = null;
            serviceInstableHandler = null;

            foreach (ManagementEventWatcher instance in watcher)
            {
                instance?.Stop();
            }

            // Nulls exactly as many slots as there are queries, which matches the slots the start
            // filled.
            int cnt = 0;
            foreach (string query in WMIConsts.Events.QueryString)
            {
                watcher[cnt] = null;
                cnt++;
            }
        }

        /// <summary>
        /// OnEventArrived calls this for RefreshEvent. It does nothing if no refresh handler is
        /// registered.
        /// </summary>
        internal void OnRefresh()
        {
            if (refreshLogicHandler != null)
            {
                refreshLogicHandler.Invoke();
            }
        }

        /// <summary>
        /// First sends an association-changed broadcast with no items. It then asks the shell for
        /// the ID list of the Computer folder and sends an update-directory notification for it.
        /// The ID list is allocated by the shell and must be released with ILFree after use.
        /// </summary>
        internal void NotifyShell()
        {
            SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            IntPtr computerFolderPointer;
            int hr = SHGetKnownFolderIDList(KnownFolder.ComputerFolder, 0, IntPtr.Zero, out computerFolderPointer);
            // An HRESULT of 0 (S_OK) means computerFolderPointer is valid. On failure, the second
            // notification and the free are both skipped.
            if (hr == 0)
            {
                SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEDIR, HChangeNotifyFlags.SHCNF_IDLIST, computerFolderPointer, IntPtr.Zero);
                ILFree(computerFolderPointer);
            }
        }

        /// <summary>
        /// Event codes passed as wEventId to SHChangeNotify. Their values follow the Windows shell
        /// SHCNE constants.
        /// </summary>
        [System.Flags]
        enum HChangeNotifyEventID
        {
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEIMAGE = 0x00008000,
        }

        /// <summary>
        /// SHCNF_IDLIST is zero, which tells SHChangeNotify that dwItem1 and dwItem2 are item ID
        /// lists or null pointers, as NotifyShell passes them.
        /// </summary>
        [System.Flags]
        internal enum HChangeNotifyFlags
        {
            SHCNF_DWORD = 0x0003,
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_PRINTERW = 0x0006,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000,
        }


        internal static class KnownFolder
        {
            internal static readonly Guid ComputerFolder = new Guid("0AC0837C-BBF8-452A-850D-79D08E667CA7");
        }

        /// <summary>
        /// LPStruct marshals the Guid by reference, matching the native REFKNOWNFOLDERID parameter.
        /// The return value is an HRESULT, and ppidl receives a shell-allocated ID list.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderIDList(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)]
            Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppidl);

        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        internal static extern void ILFree([System.Runtime.InteropServices.In] IntPtr pidl);

        /// <summary>
        /// Picks the action by comparing the event's WMI class name with the WMIConsts event names
        /// using CompareTo. Any exception is swallowed, including one thrown by a registered
        /// handler, so a failing callback never reaches the watcher. A TbtNotSupportedProtocol
        /// event is matched but starts no action.
        /// </summary>
        private void OnEventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                string eventName = e.NewEvent.ClassPath.ClassName;
                if (eventName.CompareTo(WMIConsts.Events.RefreshEvent) == 0)
                {
                    OnRefresh();
                }
                else if (eventName.CompareTo(WMIConsts.Events.ServiceDownEvent) == 0)
                {
                    if (goDownLogicHandler != null)
                    {
                        goDownLogicHandler.Invoke();
                    }
                }
                else if (eventName.CompareTo(WMIConsts.Events.InstabilityEvent) == 0)
                {
                    if (serviceInstableHandler != null)
                    {
                        // The InstabilityCause property is unboxed as uint. If the property holds
                        // another type, the cast throws, the catch below swallows it and the
                        // handler is not called.
                        uint cause = (uint)e.NewEvent.Properties["InstabilityCause"].Value;
                        serviceInstableHandler.Invoke((WMIConsts.Events.InstabilityReasons)cause);
                    }
                }
                else if (eventName.CompareTo(WMIConsts.Events.NotifyShellEvent) == 0)
                {
                    NotifyShell();
                }
                else if (eventName.CompareTo(WMIConsts.Events.TbtNotSupportedProtocol) == 0)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the searcher's default WMI scope, adding a WHERE condition only when one is given.
        /// It throws if the query returns no instances. With a predicate, it returns the first
        /// matching instance or null when none matches; without one, it returns the first instance.
        /// </summary>
        internal ManagementObject GetWmiObject(string wmiClass, string condition = null, Func<ManagementObject, bool> predicate = null)
        {
            SelectQuery query = condition == null ? new SelectQuery(wmiClass) : new SelectQuery(wmiClass, condition);
            var searcher = new ManagementObjectSearcher(query);
            var results = searcher.Get();
            if (!results.Cast<ManagementObject>().Any())
            {
                throw new Exception("Queried object was not found.");
            }
            if (predicate != null)
            {
                return results.Cast<ManagementObject>().Where(predicate).FirstOrDefault();
            }
            return results.Cast<ManagementObject>().FirstOrDefault();
        }

        internal string GetNetworkingDriverVersion()
        {
            try
            {
                // WMIConsts.WmiClasses.SystemDrivers should return only the relevant driver,
                // but we add the Name check here for added security.
                ManagementObject networkingDriverObj = GetWmiObject(WMIConsts.WmiClasses.SystemDrivers,
                    $"DisplayName like '{WMIConsts.NetworkingDriverName}'",
                    product => product["Name"].ToString() == WMIConsts.NetworkingDriverUniqueIdentifier);
                // The version comes from the ProductVersion of the driver file at the instance's
                // PathName. If the predicate matched nothing, networkingDriverObj is null; the
                // resulting exception is caught and "UNKNOWN" is returned.
                string version = System.Diagnostics.FileVersionInfo.GetVersionInfo(networkingDriverObj["PathName"].ToString()).ProductVersion;
                if (!string.IsNullOrEmpty(version))
                {
                    return version;
                }
                // Thrown so that an empty version takes the same "UNKNOWN" path as any other
                // failure.
                throw new Exception("WMI query returned an empty version string.");
            }
            catch (Exception)
            {
                return "UNKNOWN";
            }
        }

        /// <summary>
        /// Sends each controller instance with a non-empty id to
        /// DataStore.UpdateOrCreateController, with UpdateController as the callback that fills its
        /// fields. It then returns the DataStore's controller collection. Any exception, including
        /// a null collection from WMIUtils, is logged and turns into a null return.
        /// </summary>
        public ObservableCollection<Controller> GetControllerDetails()
        {
            try
            {
                Console.WriteLine("[GetClassInstances] +");
                ManagementObjectCollection managementObjects = WMIUtils.GetClassInstances(WMIConsts.ControllerDetails.Path);
                Console.WriteLine("[GetClassInstances]" + ((null == managementObjects) ? "null) -" : managementObjects.Count.ToString()));

                {
                    // Counts only accepted controllers, so display ids are contiguous. For ids
                    // "A", "" and "B", A gets 0 and B gets 1.
                    int i = 0;

                    foreach (ManagementObject mo in managementObjects)
                    {
                        Console.WriteLine("[ManagementObject]+ " + WMIConsts.ControllerDetails.Fields.ControllerId);
                        string controllerId = (string) mo[WMIConsts.ControllerDetails.Fields.ControllerId];
                        Console.WriteLine("[ManagementObject]-" + controllerId);

                        if (!String.IsNullOrEmpty(controllerId))
                        {
                            Console.WriteLine("[UpdateOrCreateController] +");
                            DataStore.Me.UpdateOrCreateController(controllerId, UpdateController, i++, mo);
                            Console.WriteLine("[UpdateOrCreateController] -");
                        }
                    }
                }

                return DataStore.Me.Controllers;
            }
            catch (Exception err)
            {
                Console.WriteLine("[GetControllerDetails] Error => " + err.Message);
                return null;
            }
        }

        //return <driver version, service version>
        internal Tuple<string, string> SetSwDetails()
        {
            try
            {
                // Any failure, including a null collection, falls through to the catch, which
                // returns "UNKNOWN" for both values.
                ManagementObjectCollection managementObjects = WMIUtils.GetClassInstances(WMIConsts.SwDetails.Path);

                string driverVersion = "UNKNOWN";
                string serviceVersion = "UNKNOWN";

                // Each instance overwrites the values of the one before, so only the last
                // instance's versions are kept.
                foreach (ManagementObject mo in managementObjects)
                {
                    driverVersion = (string)mo[WMIConsts.SwDetails.Fields.DriverVersion];
                    serviceVersion = (string)mo[WMIConsts.SwDetails.Fields.ServiceVersion];
                }

                // A null or empty value from WMI also becomes "UNKNOWN", so callers never get an
                // empty version.
                if (string.IsNullOrEmpty(driverVersion))
                {
                    driverVersion = "UNKNOWN";
                }

                if (string.IsNullOrEmpty(serviceVersion))
                {
                    serviceVersion = "UNKNOWN";
                }

                return new Tuple<string, string>(driverVersion, serviceVersion);
            }
            catch (Exception)
            {
                return new Tuple<string, string>("UNKNOWN", "UNKNOWN");
            }
        }

        /// <summary>
        /// Takes the four characters after the first "DEV_" and wraps them in parentheses, so
        /// "X\DEV_ABCD&amp;REV" gives "(ABCD)". With no "DEV_" it returns an empty string. Fewer
        /// than four characters after the marker, or a null name, makes it throw.
        /// </summary>
        internal static string RetrieveDeviceId(string ControllerInstanceName)
        {
            // Parse the instance name for the device ID and return it
            const string DEV_ID_INDICATOR = "DEV_";
            const int DEV_ID_LEN = 4;

            int index = ControllerInstanceName.IndexOf(DEV_ID_INDICATOR);

            if (index < 0)
                return string.Empty;
            else
                return "(" + ControllerInstanceName.Substring(index + DEV_ID_INDICATOR.Length, DEV_ID_LEN) + ")";
        }

        /// <summary>
        /// Each field is read in its own try block, so a missing or differently typed property
        /// skips only that field. If arg is not a ManagementObject, every read throws and only
        /// DisplayID is set.
        /// </summary>
        static void UpdateController(Controller controller, int i, object arg)
        {

            ManagementObject managementObject = arg as ManagementObject;

            try { controller.DisplayID = i; }
            catch { }

            try { controller.PoweredOn = (bool)managementObject[WMIConsts.ControllerDetails.Fields.IsPoweredOn]; }
            catch { }

            try { controller.NumOfPorts = (uint)managementObject[WMIConsts.ControllerDetails.Fields.NumOfPorts]; }
            catch { }

            try { controller.SecurityLevel = (ThunderBoltSecurityLevel)(uint)managementObject[WMIConsts.ControllerDetails.Fields.SecurityLevel]; }
            catch { }

            try { controller.SafeMode = (bool)managementObject[WMIConsts.ControllerDetails.Fields.IsInSafeMode]; }
            catch { }

            // NvmVersion is read twice on purpose. The byte unboxing fails when the provider sends
            // a string, and the "as string" read yields null when it sends a byte, so whichever
            // form arrives fills one of the two properties.
            try { controller.NvmNumericVersion = (byte)managementObject[WMIConsts.ControllerDetails.Fields.NvmVersion]; }
            catch { }

            try { controller.NvmNumericVersion_string = managementObject[WMIConsts.ControllerDetails.Fields.NvmVersion] as string; }
            catch { }

            try { controller.PdVersion = (String)managementObject[WMIConsts.ControllerDetails.Fields.PdVersion]; }
            catch { }

            try { controller.Generation = (uint)managementObject[WMIConsts.ControllerDetails.Fields.Generation]; }
            catch { }
            // Appends a space and the parenthesised device id from RetrieveDeviceId to the current
            // TbtGeneration value. An instance name without "DEV_" appends only the space.
            try { controller.TbtGeneration = controller.TbtGeneration + " " + RetrieveDeviceId((string)managementObject[WMIConsts.ControllerDetails.Fields.InstanceName]); }
            catch { }

            try
            {
                controller.SupportsExGpu = (bool) managementObject[WMIConsts.ControllerDetails.Fields.SupportsExternalGpu];
            }
            catch
            {

            }
        }

        /// <summary>
        /// Looks up the ACL entry object by its uuid key and deletes it. Returns false when the
        /// lookup gives null or anything throws.
        /// </summary>
        internal bool DeleteACLEntry(string uuid)
        {
            try
            {
                ManagementObject eObject = WMIUtils.GetObject(new ManagementScope(WMIConsts.TBTPath), WMIConsts.TBTPath, WMIConsts.ACLEntry.Path, uuid);
                if (eObject != null)
                {
                    eObject.Delete();
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Has no try block, so WMI errors and failed unboxing casts reach the caller. ToList reads
        /// every instance before the method returns.
        /// </summary>
        internal List<NotSupportedNetworkProtocol> GetNotSupportedNetworkProtocol()
        {
            ManagementObjectCollection managementObjects = WMIUtils.GetClassInstances(WMIConsts.NotSupportedNetworkProtocol_wmi.Path);

            return managementObjects.Cast<ManagementObject>().Select(inst => new NotSupportedNetworkProtocol()
            {
                ControllerId = (string) inst[WMIConsts.NotSupportedNetworkProtocol_wmi.Fields.ContollderId],
                portMap = (uint) inst[WMIConsts.NotSupportedNetworkProtocol_wmi.Fields.PortsBitmap]
            }).ToList();
        }

        /// <summary>
        /// The first pass collects one Settings object per instance. A failure keeps the entries
        /// built so far and drops the rest. With no entries at all, it returns null and skips the
        /// networking read. Networking values come from the first networking instance only and are
        /// applied only to settingsList[0].
        /// </summary>
        internal List<Settings> GetSettings()
        {
            var settingsList = new List<Settings>();

            try
            {
                ManagementObjectCollection managementObjects = WMIUtils.GetClassInstances(WMIConsts.Settings.Path);

                foreach (ManagementObject wmi in managementObjects)
                {
                    var settings = new Settings()
                    {
                        CertifiedOnly = (bool) wmi[WMIConsts.Settings.Fields.CertifiedOnly],
                        OverrideFirstDepth = (bool) wmi[WMIConsts.Settings.Fields.OverrideFirstDepth],
                        ControllerId = (string) wmi[WMIConsts.Settings.Fields.ControllerId],
                    };
                    settingsList.Add(settings);
                }
            }
            catch
            {
                // ignored
            }

            if (settingsList.Count < 1)
                return null;

            try
            {
                ManagementObjectCollection managementObjects =
                    WMIUtils.GetClassInstances(WMIConsts.NetworkingSettings.Path);
                foreach (ManagementObject wmi in managementObjects)
                {
                    settingsList[0].P2PAutoApprove = (bool)wmi[WMIConsts.NetworkingSettings.Fields.AutoApprove];
                    settingsList[0].P2PAddsIcon = (bool)wmi[WMIConsts.NetworkingSettings.Fields.CreateDesktopIcon];
                    // Returns after the first networking instance. A failure, or no instance at
                    // all, leaves the P2P fields unset.
                    return settingsList;
                }
            }
            catch
            {
                // ignored
            }

            return settingsList;
        }

        /// <summary>
        /// Writes only the first instance of each class and commits each one with its own Put.
        /// Returns true even when either class has no instances. If the second write fails, false
        /// is returned, but the first Put has already been committed.
        /// </summary>
        internal bool SetSettings(Settings settings)
        {
            try
            {
                ManagementObjectCollection managementObjects =
                    WMIUtils.GetClassInstances(WMIConsts.Settings.Path);
                foreach (ManagementObject wmi in managementObjects)
                {
                    wmi[WMIConsts.Settings.Fields.CertifiedOnly] = settings.CertifiedOnly;
                    wmi[WMIConsts.Settings.Fields.OverrideFirstDepth] = settings.OverrideFirstDepth;
                    wmi.Put();
                    break;
                }

                managementObjects = WMIUtils.GetClassInstances(WMIConsts.NetworkingSettings.Path);
                foreach (ManagementObject wmi in managementObjects)
                {
                    wmi[WMIConsts.NetworkingSettings.Fields.AutoApprove] = settings.P2PAutoApprove;

                    wmi[WMIConsts.NetworkingSettings.Fields.CreateDesktopIcon] = settings.P2PAddsIcon;
                    wmi.Put();
                    break;
                }

                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The device type is derived from the model name: an empty or null model means P2P,
        /// anything else means EP.
        /// </summary>
        internal void UpdateACLEntry(ACLEntry aclEntry, ManagementObject queryObj)
        {
            aclEntry.UUID = (string) queryObj[WMIConsts.ACLEntry.Fields.UUID];
            aclEntry.ComputerName = (string) queryObj[WMIConsts.ACLEntry.Fields.ComputerName];
            aclEntry.VendorName = (string) queryObj[WMIConsts.ACLEntry.Fields.Vendor];
            aclEntry.ModelName = (string) queryObj[WMIConsts.ACLEntry.Fields.Model];
            aclEntry.DeviceType = string.IsNullOrEmpty(aclEntry.ModelName) ? DeviceType.P2P : DeviceType.EP;
        }

        internal void UpdateTestACLEntry(ACLEntry aclEntry, Device device)
        {
            aclEntry.ModelName = device.ModelName;
            aclEntry.UUID = device.UUID;
            aclEntry.VendorName = device.VendorName;
            aclEntry.ComputerName = device.ComputerName;
            aclEntry.DeviceType = device.Type;
        }

        /// <summary>
        /// Rebuilds the ACL list from every device currently in DataStore, one entry per device,
        /// copying the device's own type.
        /// </summary>
        internal void GetTestACLEntries()
        {
            var dataStore = DataStore.Me;
            dataStore.ClearAcl();
            var allDevices = dataStore.GetAllDevices();
            foreach (Device device in allDevices)
            {
                var acl = new ACLEntry();
                UpdateTestACLEntry(acl, device);
                dataStore.AddAcl(acl);
            }
        }

        /// <summary>
        /// In test mode this takes the DataStore path and always returns true.
        /// </summary>
        internal bool GetAllACLEntries(DataStore dataStore)
        {
            if (isTestMode)
            {
                GetTestACLEntries();
                return true;
            }

            try
            {
                int rCnt;
                string error;
                // The ACL is cleared after the query returns and before the null check, so a null
                // result leaves the ACL empty. An exception in the loop leaves a partly filled ACL
                // and returns false.
                ManagementObjectCollection managementObjects = WMIUtils.GetEnumeration(WMIConsts.ACLEntry.Path, out rCnt, null, null, 5, out error);
                dataStore.ClearAcl();
                if (managementObjects == null)
                {
                    return false;
                }

                foreach (ManagementObject managementObject in managementObjects)
                {
                    var acl = new ACLEntry();
                    UpdateACLEntry(acl, managementObject);
                    dataStore.AddAcl(acl);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds names from the controller's index in DataStore, the port number and the chain
        /// position. For index 1, port 0 and position 2, an EP device gets "Device-1-0-2" and
        /// "UUID-Device-1-0-2", and a P2P device gets "Computer-1-0-2". A controller missing from
        /// the list gives index -1.
        /// </summary>
        private void UpdateTestDevice(Device device, object obj)
        {
            uint devPosition = device.PositionInChain;
            uint devPortNum = device.Port.ControllerPortNumber;
            int conrollerIdx = DataStore.Me.Controllers.IndexOf(device.Port.Controller);

            device.UpdatedFromService = true;
            device.DevicePowerType = ThunderBoltDevicePowerMode.Self;
            device.ConnectionMode = ThunderBoltConnectionMode.DontConnect;
            device.Tunneled = false;
            device.Errors = 0;
            device.ModelName = $"Device-{conrollerIdx}-{devPortNum}-{devPosition}";
            device.Warnings = 0;
            if (device.IsEp)
            {
                device.ComputerName = null;
                device.VendorName = $"Vendor-{conrollerIdx}-{devPortNum}-{devPosition}";
                device.ModelName = $"Device-{conrollerIdx}-{devPortNum}-{devPosition}";
                device.UUID = $"UUID-Device-{conrollerIdx}-{devPortNum}-{devPosition}";
                if (testModeLongDeviceNames)
                {
                    device.VendorName += "--1234567890 1234567890 1234567890 1234567890 1234567890";
                }
            }
            else
            {
                device.ComputerName = $"Computer-{conrollerIdx}-{devPortNum}-{devPosition}";
                device.VendorName = null;
                device.ModelName = null;
                device.UUID = $"UUID-Computer-{conrollerIdx}-{devPortNum}-{devPosition}";
                if (testModeLongDeviceNames)
                {
                    device.ComputerName += "--1234567890 1234567890 1234567890 1234567890 1234567890";
                }
            }
        }

        /// <summary>
        /// TestAddPort adds a port to the last controller.
        /// </summary>
        internal void TestAddP2pDevice()
        {
            TestAddPort(DeviceType.P2P);
            TestChanged = true;
        }

        internal void TestRemoveP2pDevice()
        {
            TestChanged = true;
        }

        /// <summary>
        /// Inserts a new EP device on the port of the last device in DataStore order, at that
        /// device's chain position. It then renames every device on that port so the names match
        /// the new positions, and finally marks the inserted device with a "NewDevice-" prefix.
        /// With no devices, only the flag changes.
        /// </summary>
        internal void TestAddDevice()
        {
            TestChanged = true;
            var devices = DataStore.Me.GetAllDevices();
            if (devices.Count == 0)
            {
                return;
            }

            Device lastDev = devices[devices.Count - 1];

            Device newDev = lastDev.Port.InsertDevice(DeviceType.EP, lastDev.PositionInChain);

            foreach (Device device in newDev.Port.Devices)
            {
                UpdateTestDevice(device, null);
            }

            newDev.ModelName = "NewDevice-" + newDev.ModelName;
        }

        /// <summary>
        /// Walks the devices from the end and returns the last EP device in DataStore order, or
        /// null when there is none.
        /// </summary>
        private Device FindLastEpDevice()
        {
            var devices = DataStore.Me.GetAllDevices();
            devices.Reverse();

            foreach (Device device in devices)
            {
                if (device.Type == DeviceType.EP)
                {
                    return device;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the last EP device from its port. When no EP device exists, nothing is removed.
        /// </summary>
        internal void TestRemoveDevice()
        {
            TestChanged = true;

            Device device = FindLastEpDevice();
            device?.Port.RemoveDevice(device);
        }

        /// <summary>
        /// The new port number equals the current port count. A controller with ports 0 and 1 gets
        /// port 2. Display port numbers are then recomputed across the DataStore.
        /// </summary>
        internal void TestAddPort(DeviceType deviceType)
        {
            TestChanged = true;

            var controllers = DataStore.Me.Controllers;
            if (controllers.Count == 0)
            {
                return;
            }
            Controller lastController = controllers[controllers.Count - 1];
            int numPorts = lastController.Ports.Count;

            {
                lastController.FindOrCreatePort((uint)numPorts);
                DataStore.Me.UpdateDisplayPortNumbers();
            }
        }


        /// <summary>
        /// Removes the last port of the last controller. Nothing happens if there is no controller
        /// or the controller has no ports.
        /// </summary>
        internal void TestRemovePort()
        {
            TestChanged = true;

            var controllers = DataStore.Me.Controllers;
            if (controllers.Count == 0)
            {
                return;
            }
            Controller lastController = controllers[controllers.Count - 1];
            var allPorts = lastController.Ports;
            if (allPorts.Count == 0)
            {
                return;
            }
            Port lastPort = allPorts[allPorts.Count - 1];
            lastController.RemovePort(lastPort);
        }

        /// <summary>
        /// Creates controllerCount controllers ("Thunderbolt(TM)-n", index n+1, DPOnly security),
        /// each with portCount ports. For each port it walks a simulated chain and counts EP and
        /// P2P slots against the test caps. Reaching both caps returns at once, so later
        /// controllers and ports are not created.
        /// </summary>
        internal void GetAllDevicesTest(int controllerCount, int portCount, int maxChainCount)
        {
            DataStore dataStore = DataStore.Me;
            // The chain length shrinks by one per port and does not reset between controllers.
            // With maxChainCount 3, the ports get chains of 3, 2, 1, 3, 2 and so on.
            int devicePosition = maxChainCount;
            int p2pCount = 0;
            int devCount = 0;

            if (testModeMaxP2pCount <= 0 && testModeMaxDeviceCount <= 0)
            {
                return;
            }

            for (int ctrlIdx = 0; ctrlIdx < controllerCount; ctrlIdx++)
            {
                string controllerId = $"Thunderbolt(TM)-{ctrlIdx}";
                Controller controller = dataStore.UpdateOrCreateController(controllerId, null, ctrlIdx + 1, null);
                controller.SecurityLevel = ThunderBoltSecurityLevel.DPOnly;
                for (uint portIdx = 0; portIdx < portCount; portIdx++)
                {
                    controller.FindOrCreatePort(portIdx);
                    for (int posIdx = 0; posIdx < devicePosition; posIdx++)
                    {
                        DeviceType p2pOrEp = DeviceType.EP;
                        // Fixed spots (controller 1 port 1, controller 3 port 0, controller 4 port
                        // 0) end their chain with a P2P slot.
                        if (ctrlIdx == 1 && portIdx == 1 && posIdx == devicePosition - 1)
                        {
                            p2pOrEp = DeviceType.P2P;
                        }

                        if (ctrlIdx == 3 && portIdx == 0 && posIdx == devicePosition - 1)
                        {
                            p2pOrEp = DeviceType.P2P;
                        }

                        if (ctrlIdx == 4 && portIdx == 0 && posIdx == devicePosition - 1)
                        {
                            p2pOrEp = DeviceType.P2P;
                        }

                        if (testModeP2pOnEveryPort && posIdx == devicePosition - 1)
                        {
                            p2pOrEp = DeviceType.P2P;
                        }

                        // When the P2P cap is used up, the slot falls back to EP. When the EP cap
                        // is then also used up, it switches back to P2P.
                        if (p2pOrEp == DeviceType.P2P &&
                            testModeMaxP2pCount >= 0 && p2pCount >= testModeMaxP2pCount)
                        {
                            p2pOrEp = DeviceType.EP;
                        }

                        if (p2pOrEp == DeviceType.EP &&
                            testModeMaxDeviceCount >= 0 && devCount >= testModeMaxDeviceCount)
                        {
                            p2pOrEp = DeviceType.P2P;
                        }

                        // Reaching this point means the kind chosen above is still over its cap,
                        // so both caps are exhausted and generation stops.
                        if ((p2pOrEp == DeviceType.EP &&
                             testModeMaxDeviceCount >= 0 && devCount >= testModeMaxDeviceCount) ||
                            (p2pOrEp == DeviceType.P2P &&
                             testModeMaxP2pCount >= 0 && p2pCount >= testModeMaxP2pCount))
                        {
                            return;
                        }

                        switch (p2pOrEp)
                        {
                            case DeviceType.EP:
                                devCount++;
                                break;
                            case DeviceType.P2P:
                                p2pCount++;
                                break;
                        }

                        // A P2P slot ends the chain on this port.
                        if (p2pOrEp == DeviceType.P2P)
                        {
                            break;
                        }
                    }

                    devicePosition--;

                    // Once the chain length reaches 0, it wraps back to the maximum.
                    if (devicePosition == 0)
                    {
                        devicePosition = maxChainCount;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the device object from the Thunderbolt namespace, keyed by UUID. Used by the
        /// methods that invoke device WMI methods.
        /// </summary>
        private ManagementObject GetDeviceObject(string UUID)
        {
            return WMIUtils.GetObject(new ManagementScope(WMIConsts.TBTPath), WMIConsts.TBTPath, WMIConsts.Device.Path, UUID);
        }

        /// <summary>
        /// Unlike UpdateController, no field is guarded, so any missing or differently typed
        /// property throws to the caller. GetAllDevices then returns false.
        /// </summary>
        private void UpdateDevice(Device device, object obj)
        {
            ManagementObject managementObject = obj as ManagementObject;

            device.UpdatedFromService = true;
            device.DevicePowerType = (ThunderBoltDevicePowerMode)managementObject[WMIConsts.Device.Fields.DevicePower];
            device.Type = (DeviceType)(uint)managementObject[WMIConsts.Device.Fields.DeviceType];
            device.ConnectionMode = (ThunderBoltConnectionMode)(uint)managementObject[WMIConsts.Device.Fields.DeviceState];
            device.Tunneled = (bool)managementObject[WMIConsts.Device.Fields.IsTunneled];
            device.Errors = (byte)managementObject[WMIConsts.Device.Fields.Errors];
            device.ModelName = (string)managementObject[WMIConsts.Device.Fields.Model];
            device.ComputerName = (string)managementObject[WMIConsts.Device.Fields.ComputerName];
            device.UUID = (string)managementObject[WMIConsts.Device.Fields.UUID];
            // The byte bitmap is cast straight to the UserNotified flags enum.
            byte userNotifiedBitmap = (byte)managementObject[WMIConsts.Device.Fields.UserNotified];
            device.UserNotified = (UserNotified)userNotifiedBitmap;
            device.VendorName = (string)managementObject[WMIConsts.Device.Fields.Vendor];
            device.Warnings = (byte)managementObject[WMIConsts.Device.Fields.Warnings];
            device.ControllerId = (string)managementObject[WMIConsts.Device.Fields.ControllerId];
            // Converts the provider's 1-based position to 0-based. In an unchecked context a
            // provider value of 0 would wrap to uint.MaxValue.
            device.PositionInChain = (uint)managementObject[WMIConsts.Device.Fields.PositionInChain] - 1;
            device.ExternalGpu = (bool)managementObject[WMIConsts.Device.Fields.IsExternalGpu];
        }

        internal static bool Is64BitSystem()
        {
            // Reads AddressWidth from the first Win32_Processor instance. First throws if there is
            // none. A value that is not a ushort becomes null, and the method returns false.
            ushort? addressWidth = new ManagementObjectSearcher("SELECT * FROM Win32_Processor").Get().Cast<ManagementObject>().First().GetPropertyValue("AddressWidth") as ushort?;
            int CONST_X64 = 64;
            return (addressWidth == CONST_X64);
        }

        internal bool UpdateConnectionMode(Device device)
        {
            // Sends the decision already stored on the device.
            return UpdateConnectionMode(device, device.Decision);
        }

        /// <summary>
        /// Calls the device's UserDecision WMI method with the decision as a uint. Returns false on
        /// null parameters, a null result or any exception. When no device object matches the UUID,
        /// it invokes nothing and still returns true.
        /// </summary>
        internal bool UpdateConnectionMode(Device device, ThunderBoltConnectionMode decision)
        {
            try
            {
                ManagementObject userDecisionObject = GetDeviceObject(device.UUID);
                if (userDecisionObject != null)
                {
                    ManagementBaseObject inParams = userDecisionObject.GetMethodParameters(WMIConsts.Device.Funcs.UserDecision);
                    if (inParams == null)
                    {
                        return false;
                    }
                    inParams[WMIConsts.Device.Funcs.UserDecisionFields.UserDecision] = (uint)decision;
                    var wmiResult = userDecisionObject.InvokeMethod(WMIConsts.Device.Funcs.UserDecision, inParams, null);
                    if (wmiResult == null)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the device's UserNotified flags as a uint bitmap through SetUserNotified. A null
        /// parameter object throws inside the try and yields false. As in UpdateConnectionMode, an
        /// unknown UUID returns true.
        /// </summary>
        internal bool UpdateUserNotified(Device device)
        {
            try
            {
                ManagementObject userNotifiedObject = GetDeviceObject(device.UUID);
                if (userNotifiedObject != null)
                {
                    ManagementBaseObject inParams = userNotifiedObject.GetMethodParameters(WMIConsts.Device.Funcs.SetUserNotified);
                    inParams[WMIConsts.Device.Funcs.SetUserNotifiedFields.UserNotifiedBitmap] = (uint)device.UserNotified;
                    var wmiResult = userNotifiedObject.InvokeMethod(WMIConsts.Device.Funcs.SetUserNotified, inParams, null);
                    if (wmiResult == null)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal bool GetAllDevices(DataStore dataStore)
        {
            try
            {
                int result;
                string error;
                // A result of zero or below clears every device in DataStore and returns false.
                ManagementObjectCollection managementObjects = WMIUtils.GetEnumeration(WMIConsts.Device.Path, out result, null, null, 5, out error);
                if (result <= 0)
                {
                    dataStore.ClearAllDevices();
                    return false;
                }

                // Each instance with a non-empty controller id goes to
                // DataStore.UpdateOrCreateDevice, with its port, 0-based position, UUID and type,
                // and with UpdateDevice as the callback that fills the remaining fields. A failure
                // partway leaves the devices already processed updated and returns false.
                foreach (ManagementObject managementObject in managementObjects)
                {
                    uint portNum = (uint)managementObject[WMIConsts.Device.Fields.PortNum];
                    string controllerId = (string)managementObject[WMIConsts.Device.Fields.ControllerId];
                    uint position = (uint)managementObject[WMIConsts.Device.Fields.PositionInChain] - 1;
                    string uuid = (string)managementObject[WMIConsts.Device.Fields.UUID];
                    DeviceType deviceType = (DeviceType)(uint)managementObject[WMIConsts.Device.Fields.DeviceType];
                    if (!string.IsNullOrEmpty(controllerId))
                    {
                        dataStore.UpdateOrCreateDevice(managementObject, deviceType, controllerId, portNum, position, uuid, UpdateDevice);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
