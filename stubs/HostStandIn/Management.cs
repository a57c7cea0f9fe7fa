// Stands in for System.Management (WMI), which throws NotImplementedException under Mono on Linux:
// only the members PlatformAbility and PlatformInfoLibrary call, answered from the machine file
// (HostStandIn.Machine). Nothing is written back to the file; no events arrive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HostStandIn;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class PropertyData
    {
        internal PropertyData(string strName, object oValue)
        {
            Name = strName;
            Value = oValue;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    /// <summary>Properties in name order, as WMI lists them.</summary>
    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> m_oList = new List<PropertyData>();

        public int Count { get { return m_oList.Count; } }

        /// <summary>A property the object lacks throws "Not found", as WMI does.</summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData p = Find(propertyName);
                if (p == null)
                {
                    throw new ManagementException("Not found");
                }
                return p;
            }
        }

        public IEnumerator GetEnumerator() { return m_oList.GetEnumerator(); }

        internal PropertyData Find(string strName) { return m_oList.Find(x => x.Name.Equals(strName, StringComparison.OrdinalIgnoreCase)); }
        internal void Add(PropertyData p) { m_oList.Add(p); }
        internal void RemoveAll(Predicate<PropertyData> match) { m_oList.RemoveAll(match); }
    }

    /// <summary>A path such as root\Intel\Thunderbolt:Device.UUID='x' (namespace, class, keys).</summary>
    public class ManagementPath
    {
        private static readonly Regex s_oPath = new Regex(@"^(?:(?<ns>[^:]*):)?(?<class>\w+)(?:\.(?<keys>.*))?$");

        public ManagementPath() { }
        public ManagementPath(string path) { Path = path; }

        public string Path { get; set; }

        public string ClassName { get { return s_oPath.Match(Path ?? "").Groups["class"].Value; } }

        internal string NamespacePath
        {
            get
            {
                Group ns = s_oPath.Match(Path ?? "").Groups["ns"];
                return ns.Success && ns.Value != "" ? ns.Value : null;
            }
        }

        /// <summary>The key values of an instance path: UUID='x',Port=2 (quotes ' or ").</summary>
        internal Dictionary<string, string> Keys
        {
            get
            {
                Dictionary<string, string> keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match m in Regex.Matches(s_oPath.Match(Path ?? "").Groups["keys"].Value, @"(\w+)\s*=\s*(?:'([^']*)'|""([^""]*)""|([^,]*))"))
                {
                    keys[m.Groups[1].Value] = m.Groups[2].Value + m.Groups[3].Value + m.Groups[4].Value;
                }
                return keys;
            }
        }
    }

    public class ManagementScope
    {
        public ManagementScope(string path) { Path = new ManagementPath(path); }

        public ManagementPath Path { get; set; }
    }

    public class ObjectGetOptions { }

    public class InvokeMethodOptions { }

    public class EnumerationOptions
    {
        public TimeSpan Timeout { get; set; }
    }

    public class SelectQuery
    {
        public SelectQuery(string className) { QueryString = "SELECT * FROM " + className; }
        public SelectQuery(string className, string condition) { QueryString = "SELECT * FROM " + className + " WHERE " + condition; }

        internal string QueryString { get; }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(string strNamespace, string strClass)
        {
            Namespace = strNamespace;
            ClassPath = new ManagementPath(strNamespace + ":" + strClass);
        }

        internal string Namespace { get; set; }

        public ManagementPath ClassPath { get; internal set; }

        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        /// <summary>Reading a property the object lacks throws "Not found"; setting one adds it (method parameters have no schema here).</summary>
        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set
            {
                PropertyData p = Properties.Find(propertyName);
                if (p == null)
                {
                    Properties.Add(new PropertyData(propertyName, value));
                }
                else
                {
                    p.Value = value;
                }
            }
        }

        public object GetPropertyValue(string propertyName) { return this[propertyName]; }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly ManagementPath m_oPath;

        internal ManagementObject(string strNamespace, string strClass) : base(strNamespace, strClass) { }

        /// <summary>
        /// The properties stay empty here until Get is called, so indexing before Get throws "Not
        /// found". System.Management binds the instance on first property access.
        /// </summary>
        public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : base(path.NamespacePath ?? scope?.Path?.Path ?? Machine.DefaultNamespace, path.ClassName)
        {
            m_oPath = path;
        }

        /// <summary>Reads the instance the path names from the machine file; none gives "Not found".</summary>
        public void Get()
        {
            Dictionary<string, string> keys = m_oPath.Keys;
            ManagementObject mo = Machine.Instances(Namespace, m_oPath.ClassName).Find(x =>
            {
                foreach (KeyValuePair<string, string> key in keys)
                {
                    PropertyData p = x.Properties.Find(key.Key);
                    if (p == null || p.Value == null || !Convert.ToString(p.Value, Globalization.CultureInfo.InvariantCulture).Equals(key.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
                return true;
            });
            if (mo == null)
            {
                throw new ManagementException("Not found");
            }
            ClassPath = mo.ClassPath;
            Properties.RemoveAll(x => true);
            foreach (PropertyData p in mo.Properties)
            {
                Properties.Add(p);
            }
        }

        /// <summary>The values set stay on this instance; the machine file is not written.</summary>
        public ManagementPath Put()
        {
            return m_oPath ?? ClassPath;
        }

        /// <summary>An instance read through its path must still be in the machine file; the file is not written.</summary>
        public void Delete()
        {
            if (m_oPath != null)
            {
                Get();
            }
        }

        /// <summary>The machine file defines no methods: the in-parameters start empty and take what the caller sets.</summary>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject(Namespace, "__PARAMETERS");
        }

        /// <summary>
        /// Win32_PnPEntity.GetDeviceProperties answers from the instance's DEVPKEY_* properties: one
        /// Win32_PnPDeviceProperty per asked key, without Data when the device lacks it. No other
        /// method body runs here: the out-parameters carry ReturnValue 0 (success).
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            ManagementBaseObject oOut = new ManagementBaseObject(Namespace, "__PARAMETERS");
            oOut["ReturnValue"] = 0u;
            if (methodName == "GetDeviceProperties" && ClassPath.ClassName == "Win32_PnPEntity")
            {
                PropertyData oKeys = inParameters == null ? null : inParameters.Properties.Find("devicePropertyKeys");
                List<ManagementBaseObject> oList = new List<ManagementBaseObject>();
                foreach (string strKey in (oKeys == null ? null : oKeys.Value as string[]) ?? new string[0])
                {
                    ManagementBaseObject oProperty = new ManagementBaseObject(Namespace, "Win32_PnPDeviceProperty");
                    oProperty["KeyName"] = strKey;
                    oProperty["DeviceID"] = Properties.Find("DeviceID")?.Value;
                    PropertyData p = Properties.Find(strKey);
                    if (p != null)
                    {
                        oProperty["Data"] = p.Value;
                    }
                    oList.Add(oProperty);
                }
                oOut["deviceProperties"] = oList.ToArray();
            }
            return oOut;
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : this(null, new ManagementPath(path), null) { }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, path, options) { }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Machine.Instances(Namespace, ClassPath.ClassName));
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> m_oList;

        internal ManagementObjectCollection(List<ManagementObject> list) { m_oList = list; }

        public int Count { get { return m_oList.Count; } }

        public void Dispose() { }

        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(m_oList.GetEnumerator()); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>Gives ManagementBaseObject, so "foreach (var mo in ...)" can index mo.</summary>
        public class ManagementObjectEnumerator : IEnumerator
        {
            private List<ManagementObject>.Enumerator m_oEnumerator;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator oEnumerator) { m_oEnumerator = oEnumerator; }

            public ManagementBaseObject Current { get { return m_oEnumerator.Current; } }

            object IEnumerator.Current { get { return Current; } }

            public bool MoveNext() { return m_oEnumerator.MoveNext(); }

            public void Reset() { throw new NotSupportedException(); }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string m_strNamespace;
        private readonly string m_strQuery;

        public ManagementObjectSearcher(string queryString) : this(Machine.DefaultNamespace, queryString) { }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            m_strNamespace = scope;
            m_strQuery = queryString;
        }

        public ManagementObjectSearcher(SelectQuery query) : this(Machine.DefaultNamespace, query.QueryString) { }

        /// <summary>
        /// Get never reads these options in this stub, so Timeout has no effect. In
        /// System.Management the timeout limits the enumeration.
        /// </summary>
        public EnumerationOptions Options { get; set; } = new EnumerationOptions();

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Machine.Query(m_strNamespace, m_strQuery));
        }

        public void Dispose() { }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject oEvent) { NewEvent = oEvent; }

        public ManagementBaseObject NewEvent { get; }
    }

    /// <summary>No events arrive from the machine file: Start checks the namespace and registers the watcher, Stop unregisters it.</summary>
    public class ManagementEventWatcher
    {
        private static readonly List<ManagementEventWatcher> s_oStarted = new List<ManagementEventWatcher>();
        private readonly string m_strNamespace;

        /// <summary>
        /// The query is ignored in this stub, so Start only checks the namespace. System.Management
        /// would also reject an invalid event query.
        /// </summary>
        public ManagementEventWatcher(string scope, string query)
        {
            m_strNamespace = scope;
        }

#pragma warning disable CS0067 // subscribed by the callers, never raised here
        public event EventArrivedEventHandler EventArrived;
#pragma warning restore CS0067

        public void Start()
        {
            Machine.Namespace(m_strNamespace);
            lock (s_oStarted)
            {
                s_oStarted.Add(this);
            }
        }

        public void Stop()
        {
            lock (s_oStarted)
            {
                s_oStarted.Remove(this);
            }
        }
    }
}
