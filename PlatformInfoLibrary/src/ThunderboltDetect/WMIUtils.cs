/*
 * Reads system details and Thunderbolt data from WMI. Two checks read the first
 * Win32_ComputerSystem instance in the default namespace and compare its Manufacturer to fixed
 * strings. The other helpers work in the namespace at WMIConsts.TBTPath. GetEnumeration builds a
 * WQL query from class, filter and sort pieces, runs it with a timeout, and reports failure
 * through count -1 and an error string instead of throwing. GetObject finds one instance by its
 * UUID key and returns null on any failure.
 */
using System;
using System.Management;

namespace PlatformInfoLibrary.ThunderboltDetect
{
    public static class WMIUtils
    {        
        internal static readonly string SELECT_FROM = @"SELECT * FROM ";
        internal static readonly string ORDER_BY = @" ORDER BY ";
        internal static readonly string WHERE = " WHERE ";

        /// <summary>
        /// Only the first instance is checked, because the loop returns on its first pass; an empty
        /// collection gives false.
        /// </summary>
        internal static bool IsAppleSystem()
        {
            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");            
            ManagementObjectCollection moc = mc.GetInstances();

            if (moc.Count != 0)
            {
                foreach (ManagementObject mo in moc)
                {
                    return mo["Manufacturer"].ToString() == "Apple Inc.";
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same first-instance pattern as IsAppleSystem, but either of two manufacturer
        /// strings counts as a match.
        /// </summary>
        internal static bool IsDellSystem()
        {
            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();

            if (moc.Count != 0)
            {
                foreach (ManagementObject mo in moc)
                {
                    return mo["Manufacturer"].ToString() == "Dell Inc." || mo["Manufacturer"].ToString() == "Alienware";
                }
            }
            return false;
        }

        internal static ManagementObjectCollection GetClassInstances(string path)
        {           
            ManagementClass managementClass = GetManagementClass(path);
            return managementClass.GetInstances();
        }

        /// <summary>
        /// Binds the class path to the TBTPath scope, so names passed here resolve in that
        /// namespace rather than the default one the manufacturer checks use.
        /// </summary>
        internal static ManagementClass GetManagementClass(string classPath)
        {
            ManagementScope mScope = new ManagementScope(WMIConsts.TBTPath);
            ManagementPath mPath = new ManagementPath(classPath);
            return new ManagementClass(mScope, mPath, null);
        }

        internal static ManagementObject GetObject(ManagementScope scope, string fullPath, string className, string instanceID)
        {
            try
            {
                // For example, fullPath "P", className "C" and instanceID "7" give the path
                // "P:C.UUID='7'".
                ManagementPath managementPath = new ManagementPath()
                {
                    Path = $@"{fullPath}:{className}.UUID='{instanceID}'"
                };

                // Not disposed here: the caller uses the object.
                var managementObject = new ManagementObject(scope, managementPath, null);
                // Get fetches the instance and throws if it cannot be read; the catch turns that,
                // and any other failure, into null.
                managementObject.Get();
                return managementObject;
            }
            catch (Exception)
            {
                 return null;
            }
        }

        /// <summary>
        /// A failed query sets count to -1, returns null and puts the exception text in error;
        /// otherwise count is the number of matches and error stays empty.
        /// </summary>
        internal static ManagementObjectCollection GetEnumeration(string className, out int count, string query, string sort, int timeoutInSeconds, out string error)
        {
            error = string.Empty;

            ManagementObjectSearcher managementObjectSearcher = GetEnumerationInternal(className, query, sort, timeoutInSeconds);

            try
            {
                ManagementObjectCollection objCol = managementObjectSearcher.Get();
                count = objCol.Count;
                return objCol;
            }
            catch (Exception eX)
            {
                error = eX.ToString();
                count = -1;
                return null;
            }
        }

        private static ManagementObjectSearcher GetEnumerationInternal(string className, string query, string sort, int timeoutInSeconds)
        {
            // Turning null into an empty string lets GetWMIString leave out the WHERE and ORDER BY
            // clauses.
            if (query == null)
            {
                query = string.Empty;                
            }


            if (sort == null)
            {
                sort = string.Empty;                
            }

            ManagementObjectSearcher result;
            using (result = new ManagementObjectSearcher(WMIConsts.TBTPath, GetWMIString(className, query, sort)))
            {
                // The timeout is timeoutInSeconds seconds; for example, 30 gives 00:00:30.
                result.Options.Timeout = new TimeSpan(0, 0, timeoutInSeconds);  
                return result;
            }
        }

        private static string GetWMIString(string className, string query, string sort)
        {
            // For example, className "X", query "A=1" and sort "B" give "SELECT * FROM X WHERE A=1
            // ORDER BY B".
            string text = SELECT_FROM + className;
            if (!string.IsNullOrEmpty(query))
            {
                text += WHERE + query;
            }

            if (!string.IsNullOrEmpty(sort))
            {
                text += ORDER_BY + sort;
            }

            return text;
        }

    }
}
