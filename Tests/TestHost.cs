using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Win32;
using PlatformInfoLibrary;

namespace Tests
{
    /// <summary>
    /// The host a test runs on: machine files for the host stand-in (PCCHECK_MACHINE), the OS key of
    /// Mono's registry, the update-server stand-in reached as the HTTP proxy, and a fresh start of
    /// PlatformInfoLibrary's caches.
    /// </summary>
    static class TestHost
    {
        public const string OS_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        public const string WIN10 = "CurrentVersion=6.3;ProductName=Windows 10 Pro;ReleaseId=1809;CurrentBuild=17763";
        static readonly string s_strFile = Path.Combine(Path.GetTempPath(), "pccheck-test-machine.xml");
        public static readonly string RecordFile = Path.Combine(Path.GetTempPath(), "pccheck-test-feedback.log");
        static UpdateServer.Server s_oServer;

        /// <summary>
        /// Points PCCHECK_MACHINE at the sample PC, with the instances given here in place of the
        /// sample's instances of their classes and the classes in strDrop left out, in root\CIMV2 or
        /// the namespace named.
        /// </summary>
        public static void Machine(string strInstances, params string[] strDrop)
        {
            MachineIn(@"root\CIMV2", strInstances, strDrop);
        }

        public static void MachineIn(string strNamespace, string strInstances, params string[] strDrop)
        {
            XDocument oDoc = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-machine.xml"));
            XElement oNamespace = oDoc.Root.Elements("Namespace").First(x => (string)x.Attribute("Path") == strNamespace);
            List<XElement> oNew = XElement.Parse("<x>" + strInstances + "</x>").Elements().ToList();
            oNamespace.Elements().Where(x => strDrop.Contains(x.Name.LocalName) || oNew.Any(y => y.Name == x.Name)).Remove();
            oNamespace.Add(oNew);
            oDoc.Save(s_strFile);
            Environment.SetEnvironmentVariable("PCCHECK_MACHINE", s_strFile);
        }

        /// <summary>
        /// Writes the OS key of Mono's registry from "Name=value;..." ('#' before a number makes a
        /// DWORD; null: no key), runs the job and puts the key back as it was.
        /// </summary>
        public static T WithOsKey<T>(string strValues, Func<T> oJob)
        {
            Dictionary<string, object> oSaved = null;
            using (RegistryKey oOld = Registry.LocalMachine.OpenSubKey(OS_KEY))
            {
                oSaved = oOld?.GetValueNames().ToDictionary(x => x, x => oOld.GetValue(x));
            }
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(OS_KEY, false);
                if (strValues != null)
                {
                    using (RegistryKey oKey = Registry.LocalMachine.CreateSubKey(OS_KEY))
                    {
                        foreach (string[] pair in strValues.Split(';').Select(x => x.Split('=')))
                        {
                            oKey.SetValue(pair[0], pair[1].StartsWith("#") ? (object)int.Parse(pair[1].Substring(1)) : pair[1]);
                        }
                    }
                }
                return oJob();
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(OS_KEY, false);
                if (oSaved != null)
                {
                    using (RegistryKey oKey = Registry.LocalMachine.CreateSubKey(OS_KEY))
                    {
                        foreach (KeyValuePair<string, object> kv in oSaved)
                        {
                            oKey.SetValue(kv.Key, kv.Value);
                        }
                    }
                }
                // no key before: no empty parents left behind
                for (string strKey = OS_KEY; oSaved == null && (strKey = strKey.Substring(0, Math.Max(0, strKey.LastIndexOf('\\')))) != "";)
                {
                    using (RegistryKey oKey = Registry.LocalMachine.OpenSubKey(strKey))
                    {
                        if (oKey == null || oKey.SubKeyCount > 0 || oKey.ValueCount > 0)
                        {
                            break;
                        }
                    }
                    Registry.LocalMachine.DeleteSubKey(strKey);
                }
            }
        }

        /// <summary>
        /// The update-server stand-in on a free port, serving stubs/UpdateServer (or the folder
        /// given), made the proxy of every request as http_proxy makes it for a run.
        /// </summary>
        public static UpdateServer.Server Server(string strFolder = null)
        {
            UpdateServer.Server oServer;
            if (strFolder == null)
            {
                if (s_oServer == null)
                {
                    s_oServer = new UpdateServer.Server(0, Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "UpdateServer")), RecordFile);
                    s_oServer.Start();
                }
                oServer = s_oServer;
            }
            else
            {
                oServer = new UpdateServer.Server(0, strFolder, RecordFile);
                oServer.Start();
            }
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + oServer.nPort);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + oServer.nPort);
            return oServer;
        }

        /// <summary>
        /// No server: the requests fail as they do offline.
        /// </summary>
        public static void Offline()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
        }

        /// <summary>
        /// Library keeps what it detected for the process (PC type, CPU name, display cards); a test of
        /// another machine starts it afresh, as a new run would.
        /// </summary>
        public static void ResetLibrary()
        {
            Set("eCurrentPcType", PcType.Unknown);
            Set("strCurrentCpuName", "");
            Set("CurrentVgaList", new List<PlatformAbility.DisplayCardPoint.DisplayCardInfo>());
            Library.VgaInfoList = new List<Parameter.VgaInfo>();
            PlatformInfoLibrary.ThunderboltDetect.DataStore.Me.Controllers.Clear();
        }

        static void Set(string strField, object oValue)
        {
            typeof(Library).GetField(strField, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, oValue);
        }
    }
}
