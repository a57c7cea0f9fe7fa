// Stands in for System.ServiceProcess.ServiceController.GetServices, which fails under Mono on Linux:
// the services are the Win32_Service instances (Name) of the machine file (HostStandIn.Machine), as on Windows.
using System.Collections.Generic;
using System.Management;
using HostStandIn;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private ServiceController(string strName) { ServiceName = strName; }

        public string ServiceName { get; }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> list = new List<ServiceController>();
            foreach (ManagementObject mo in Machine.Instances(Machine.DefaultNamespace, "Win32_Service"))
            {
                list.Add(new ServiceController((string)mo["Name"]));
            }
            return list.ToArray();
        }
    }
}
