// Stands in for System.Management.Automation (PowerShell), which is not there under Mono on Linux:
// only the script PlatformInfoLibrary runs, "$t = Get-PnpDevice; $t;", answered as Windows does from
// Win32_PnPEntity of the machine file (HostStandIn.Machine), absent devices included.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Text.RegularExpressions;
using HostStandIn;

namespace System.Management.Automation
{
    public class PSPropertyInfo
    {
        internal PSPropertyInfo(string strName, object oValue)
        {
            Name = strName;
            Value = oValue;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    public class PSMemberInfoCollection<T> where T : PSPropertyInfo
    {
        private readonly List<T> m_oList = new List<T>();

        /// <summary>null for a name the object lacks, as PowerShell gives.</summary>
        public T this[string name] { get { return m_oList.Find(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); } }

        internal void Add(T oMember) { m_oList.Add(oMember); }
    }

    public class PSObject
    {
        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; } = new PSMemberInfoCollection<PSPropertyInfo>();
    }

    public class PowerShell : IDisposable
    {
        private string m_strScript = "";

        public static PowerShell Create() { return new PowerShell(); }

        public void Dispose() { }

        public PowerShell AddScript(string script)
        {
            m_strScript += script;
            return this;
        }

        /// <summary>Get-PnpDevice gives one object per device; any other script fails as a runspace without it would.</summary>
        public Collection<PSObject> Invoke()
        {
            if (!Regex.IsMatch(m_strScript, @"^\s*\$t\s*=\s*Get-PnpDevice\s*;\s*\$t\s*;?\s*$", RegexOptions.IgnoreCase))
            {
                throw new NotSupportedException("Only Get-PnpDevice is answered here: " + m_strScript);
            }
            Collection<PSObject> oResult = new Collection<PSObject>();
            foreach (ManagementObject mo in Machine.Instances(Machine.DefaultNamespace, "Win32_PnPEntity", true))
            {
                PSObject ps = new PSObject();
                foreach (PropertyData p in mo.Properties)
                {
                    ps.Properties.Add(new PSPropertyInfo(p.Name, p.Value));
                }
                oResult.Add(ps);
            }
            return oResult;
        }
    }
}
