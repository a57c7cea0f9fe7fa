// Stands in for the Windows host that WMI, Get-PnpDevice and the service list read: the
// machine-description file named by the setting PCCHECK_MACHINE (format: stubs/sample-machine.xml),
// read again on every query.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace HostStandIn
{
    internal static class Machine
    {
        internal const string DefaultNamespace = @"root\CIMV2";

        /// <summary>CIM type names of the file and the .NET types WMI hands out for them ("datetime" is a DMTF string).</summary>
        private static readonly Dictionary<string, Type> s_oCimTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "string", typeof(string) }, { "datetime", typeof(string) }, { "boolean", typeof(bool) }, { "char16", typeof(char) },
            { "uint8", typeof(byte) }, { "sint8", typeof(sbyte) }, { "uint16", typeof(ushort) }, { "sint16", typeof(short) },
            { "uint32", typeof(uint) }, { "sint32", typeof(int) }, { "uint64", typeof(ulong) }, { "sint64", typeof(long) },
            { "real32", typeof(float) }, { "real64", typeof(double) },
        };

        private static readonly Regex s_oSelect = new Regex(@"^\s*SELECT\s+(?<props>.+?)\s+FROM\s+(?<class>\w+)(?:\s+WHERE\s+(?<where>.+?))?(?:\s+ORDER\s+BY\s+(?<order>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Only =, &lt;&gt;, != and LIKE joined by AND are parsed here. WQL's OR, NOT, &lt;, &gt;
        /// and parentheses end up as "Invalid query" in this stub, while WMI accepts them.
        /// </summary>
        private static readonly Regex s_oTerm = new Regex(@"\G\s*(?<and>AND\s+)?(?<name>\w+)\s*(?<op>=|<>|!=|LIKE\b)\s*(?:'(?<value>[^']*)'|""(?<value>[^""]*)""|(?<value>[^\s'""]+))\s*", RegexOptions.IgnoreCase);

        /// <summary>Instances of a class in a namespace; Win32_PnPEntity leaves out the devices marked Present false, as WMI does (Get-PnpDevice asks with bWithAbsent).</summary>
        internal static List<ManagementObject> Instances(string strNamespace, string strClass, bool bWithAbsent = false)
        {
            List<ManagementObject> list = new List<ManagementObject>();
            foreach (XElement oInstance in Namespace(strNamespace).Elements().Where(x => x.Name.LocalName.Equals(strClass, StringComparison.OrdinalIgnoreCase)))
            {
                ManagementObject mo = new ManagementObject(strNamespace, oInstance.Name.LocalName);
                foreach (XElement oProperty in oInstance.Elements().OrderBy(x => x.Name.LocalName, StringComparer.OrdinalIgnoreCase))
                {
                    mo.Properties.Add(new PropertyData(oProperty.Name.LocalName, Value(oProperty)));
                }
                if (bWithAbsent || !strClass.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase) || !false.Equals(Find(mo, "Present")))
                {
                    list.Add(mo);
                }
            }
            return list;
        }

        /// <summary>Runs a WQL query: SELECT * | p1, p2 FROM Class [WHERE a = 'x' [AND b LIKE 'y%']] [ORDER BY c].</summary>
        internal static List<ManagementObject> Query(string strNamespace, string strQuery)
        {
            Match m = s_oSelect.Match(strQuery ?? "");
            if (!m.Success)
            {
                throw new ManagementException("Invalid query");
            }
            List<ManagementObject> list = Instances(strNamespace, m.Groups["class"].Value);

            string strWhere = m.Groups["where"].Value;
            for (int nPos = 0; nPos < strWhere.Length;)
            {
                Match t = s_oTerm.Match(strWhere, nPos);
                if (!t.Success || t.Length == 0 || t.Groups["and"].Success == (nPos == 0))
                {
                    throw new ManagementException("Invalid query");
                }
                string strName = t.Groups["name"].Value, strOp = t.Groups["op"].Value, strValue = t.Groups["value"].Value;
                list = list.FindAll(x => Matches(Find(x, strName), strOp, strValue));
                nPos += t.Length;
            }

            foreach (string strName in m.Groups["order"].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Reverse())
            {
                list = list.OrderBy(x => Find(x, strName) as IComparable).ToList();
            }

            string strProps = m.Groups["props"].Value.Trim();
            if (strProps != "*")
            {
                string[] strNames = strProps.Split(',').Select(x => x.Trim()).ToArray();
                list.ForEach(x => x.Properties.RemoveAll(p => !strNames.Contains(p.Name, StringComparer.OrdinalIgnoreCase)));
            }
            return list;
        }

        /// <summary>The namespace element of the file; a namespace the file lacks gives WMI's "Invalid namespace".</summary>
        internal static XElement Namespace(string strNamespace)
        {
            string strFile = Environment.GetEnvironmentVariable("PCCHECK_MACHINE");
            if (string.IsNullOrEmpty(strFile))
            {
                throw new ManagementException("PCCHECK_MACHINE names no machine file");
            }
            // "\\.\root\cimv2" and "root\cimv2" are the same namespace
            string strName = Regex.Replace(strNamespace ?? DefaultNamespace, @"^\\\\[^\\]+\\", "");
            XElement oNamespace = XDocument.Load(strFile).Root.Elements("Namespace").FirstOrDefault(x => strName.Equals((string)x.Attribute("Path"), StringComparison.OrdinalIgnoreCase));
            if (oNamespace == null)
            {
                throw new ManagementException("Invalid namespace");
            }
            return oNamespace;
        }

        private static object Find(ManagementBaseObject mo, string strName)
        {
            PropertyData p = mo.Properties.Find(strName);
            return p == null ? null : p.Value;
        }

        private static bool Matches(object oValue, string strOp, string strValue)
        {
            if (oValue == null)
            {
                return false;
            }
            string str = Convert.ToString(oValue, CultureInfo.InvariantCulture);
            if (strOp.Equals("LIKE", StringComparison.OrdinalIgnoreCase))
            {
                // WQL wildcards: % any run of characters, _ one character
                StringBuilder sb = new StringBuilder("^");
                foreach (char c in strValue)
                {
                    // '[' and '^' are escaped and matched literally in this stub. WQL's LIKE reads
                    // [ ] as a character set.
                    sb.Append(c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()));
                }
                return Regex.IsMatch(str, sb.Append("$").ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            // Values are compared as invariant strings in this stub, so a number written
            // differently (02 for 2) does not match, unlike WMI's typed comparison.
            return str.Equals(strValue, StringComparison.OrdinalIgnoreCase) == (strOp == "=");
        }

        /// <summary>A property element's value: Type (default string, "[]" for an array of Item elements), Null="true" for no value.</summary>
        private static object Value(XElement oProperty)
        {
            if ((bool?)oProperty.Attribute("Null") == true)
            {
                return null;
            }
            string strType = (string)oProperty.Attribute("Type") ?? "string";
            if (!strType.EndsWith("[]"))
            {
                return Scalar(strType, oProperty.Value);
            }
            strType = strType.Substring(0, strType.Length - 2);
            string[] strItems = oProperty.Elements("Item").Select(x => x.Value).ToArray();
            Array oArray = Array.CreateInstance(CimType(strType), strItems.Length);
            for (int i = 0; i < strItems.Length; i++)
            {
                oArray.SetValue(Scalar(strType, strItems[i]), i);
            }
            return oArray;
        }

        private static object Scalar(string strType, string strValue)
        {
            return Convert.ChangeType(strValue, CimType(strType), CultureInfo.InvariantCulture);
        }

        private static Type CimType(string strType)
        {
            Type oType;
            if (!s_oCimTypes.TryGetValue(strType, out oType))
            {
                throw new InvalidDataException("Unknown CIM type in the machine file: " + strType);
            }
            return oType;
        }
    }
}
