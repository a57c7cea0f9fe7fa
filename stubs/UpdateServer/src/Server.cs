// Stand-in for the update server that the code names, which cannot be had here:
// - http://update.vendor.example: the CPU, VGA and HDR spec lists (detection_api/getcpuparameter.php,
//   getvgaparameter.php, gethdrparameter.php) and the detection feedback (detection_api/feedback.php);
// - http://update.dortero.example: the module list (detection_api/getmodule.php, gettestmodule.php)
//   and the packages it names (/uploads/<file>);
// - any other host, such as the http://www.microsoft.com reachability check.
// It listens on 127.0.0.1 and answers the absolute-URI requests that clients send to their HTTP proxy
// (runs and tests set http_proxy=http://127.0.0.1:<port>), and origin-form requests by their Host header.
// The spec lists are data/cpu.json, vga.json and hdr.json of its folder, the module list is built from
// the <Category>_<version>.zip files in uploads/, and each feedback POST is appended to the record file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace UpdateServer
{
    public class Server
    {
        private const string strVendorHost = "update.vendor.example";
        private const string strDorteroHost = "update.dortero.example";

        private TcpListener m_oListener;
        private int m_nPort;
        private string m_strDataFolder;
        private string m_strRecordFile;
        private object m_oRecordLock = new object();

        /// <summary>
        /// nPort 0 picks a free port. strDataFolder holds data/ and uploads/; a POST to feedback.php
        /// is appended to strRecordFile, one line per post.
        /// </summary>
        public Server(int nPort, string strDataFolder, string strRecordFile)
        {
            m_nPort = nPort;
            m_strDataFolder = strDataFolder;
            m_strRecordFile = strRecordFile;
        }

        /// <summary>
        /// The port it listens on, once Start has run.
        /// </summary>
        public int nPort
        {
            get { return m_nPort; }
        }

        public void Start()
        {
            m_oListener = new TcpListener(IPAddress.Loopback, m_nPort);
            m_oListener.Start();
            m_nPort = ((IPEndPoint)m_oListener.LocalEndpoint).Port;

            Thread oThread = new Thread(AcceptLoop);
            oThread.IsBackground = true;
            oThread.Start();
        }

        public void Stop()
        {
            try
            {
                m_oListener.Stop();
            }
            catch { }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient oClient;
                try
                {
                    oClient = m_oListener.AcceptTcpClient();
                }
                catch
                {
                    // Stop closed the listener.
                    return;
                }
                ThreadPool.QueueUserWorkItem(x => Serve(oClient));
            }
        }

        /// <summary>
        /// One request per connection: request line, headers, a Content-Length body, then the answer
        /// with Connection: close.
        /// </summary>
        private void Serve(TcpClient oClient)
        {
            try
            {
                using (oClient)
                using (NetworkStream oStream = oClient.GetStream())
                {
                    oStream.ReadTimeout = 10000;
                    string[] strRequest = ReadLine(oStream).Split(' ');
                    if (strRequest.Length < 3)
                    {
                        return;
                    }
                    string strMethod = strRequest[0].ToUpperInvariant();
                    string strTarget = strRequest[1];

                    Dictionary<string, string> oHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string strLine;
                    while ((strLine = ReadLine(oStream)) != "")
                    {
                        int nColon = strLine.IndexOf(':');
                        if (nColon > 0)
                        {
                            oHeaders[strLine.Substring(0, nColon).Trim()] = strLine.Substring(nColon + 1).Trim();
                        }
                    }

                    byte[] oBody = new byte[0];
                    string strLength;
                    if (oHeaders.TryGetValue("Content-Length", out strLength) && int.Parse(strLength) > 0)
                    {
                        string strExpect;
                        if (oHeaders.TryGetValue("Expect", out strExpect) && strExpect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        {
                            byte[] oContinue = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                            oStream.Write(oContinue, 0, oContinue.Length);
                        }
                        oBody = new byte[int.Parse(strLength)];
                        int nRead = 0;
                        while (nRead < oBody.Length)
                        {
                            int n = oStream.Read(oBody, nRead, oBody.Length - nRead);
                            if (n <= 0)
                            {
                                return;
                            }
                            nRead += n;
                        }
                    }

                    // Absolute URI as a proxy receives it, else the path and the Host header.
                    string strHost;
                    string strPath;
                    if (strTarget.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    {
                        Uri oUri = new Uri(strTarget);
                        strHost = oUri.Host;
                        strPath = oUri.AbsolutePath;
                    }
                    else
                    {
                        string strHostHeader = "";
                        oHeaders.TryGetValue("Host", out strHostHeader);
                        strHost = (strHostHeader ?? "").Split(':')[0];
                        strPath = strTarget.Split('?')[0];
                    }

                    int nStatus;
                    string strType;
                    byte[] oContent = Answer(strMethod, strHost.ToLowerInvariant(), strPath, oBody, out nStatus, out strType);

                    string strHead = "HTTP/1.1 " + nStatus + (nStatus == 200 ? " OK" : " Not Found") + "\r\n"
                                   + "Content-Type: " + strType + "\r\n"
                                   + "Content-Length: " + oContent.Length + "\r\n"
                                   + "Connection: close\r\n\r\n";
                    byte[] oHead = Encoding.ASCII.GetBytes(strHead);
                    oStream.Write(oHead, 0, oHead.Length);
                    if (strMethod != "HEAD")
                    {
                        oStream.Write(oContent, 0, oContent.Length);
                    }
                    oStream.Flush();
                    oClient.Client.Shutdown(SocketShutdown.Send);
                }
            }
            catch { }
        }

        private byte[] Answer(string strMethod, string strHost, string strPath, byte[] oBody, out int nStatus, out string strType)
        {
            nStatus = 200;
            strType = "application/json; charset=utf-8";
            bool bGet = strMethod == "GET" || strMethod == "HEAD";

            if (strHost == strVendorHost)
            {
                string strDataFile = null;
                if (bGet && strPath == "/detection_api/getcpuparameter.php")
                {
                    strDataFile = "cpu.json";
                }
                else if (bGet && strPath == "/detection_api/getvgaparameter.php")
                {
                    strDataFile = "vga.json";
                }
                else if (bGet && strPath == "/detection_api/gethdrparameter.php")
                {
                    strDataFile = "hdr.json";
                }
                else if (strMethod == "POST" && strPath == "/detection_api/feedback.php")
                {
                    lock (m_oRecordLock)
                    {
                        File.AppendAllText(m_strRecordFile, Encoding.UTF8.GetString(oBody).TrimEnd('\r', '\n') + "\n");
                    }
                    strType = "text/plain";
                    return Encoding.ASCII.GetBytes("OK");
                }

                string strDataPath = strDataFile == null ? null : Path.Combine(m_strDataFolder, "data", strDataFile);
                if (strDataPath != null && File.Exists(strDataPath))
                {
                    return File.ReadAllBytes(strDataPath);
                }
            }
            else if (strHost == strDorteroHost)
            {
                if (bGet && (strPath == "/detection_api/getmodule.php" || strPath == "/detection_api/gettestmodule.php"))
                {
                    return Encoding.UTF8.GetBytes(GetModuleList());
                }
                if (bGet && strPath.StartsWith("/uploads/"))
                {
                    string strName = Uri.UnescapeDataString(strPath.Substring("/uploads/".Length));
                    FileInfo oFile = GetUploads().FirstOrDefault(x => x.Name == strName);
                    if (oFile != null)
                    {
                        strType = "application/zip";
                        return File.ReadAllBytes(oFile.FullName);
                    }
                }
            }
            else
            {
                strType = "text/plain";
                return Encoding.ASCII.GetBytes("OK");
            }

            nStatus = 404;
            strType = "text/plain";
            return Encoding.ASCII.GetBytes("Not Found");
        }

        /// <summary>
        /// The zips in uploads/ whose name is <Category>_<version>.zip.
        /// </summary>
        private List<FileInfo> GetUploads()
        {
            DirectoryInfo oUploads = new DirectoryInfo(Path.Combine(m_strDataFolder, "uploads"));
            if (!oUploads.Exists)
            {
                return new List<FileInfo>();
            }
            return oUploads.GetFiles("*.zip").Where(x => Path.GetFileNameWithoutExtension(x.Name).LastIndexOf('_') > 0).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// JSON of VersionCheckerDll.DllList: one entry per package in uploads/, category and version
        /// from its name, size and createdate from the file.
        /// </summary>
        private string GetModuleList()
        {
            List<object> oData = new List<object>();
            foreach (FileInfo oFile in GetUploads())
            {
                string strName = Path.GetFileNameWithoutExtension(oFile.Name);
                int nIndex = strName.LastIndexOf('_');
                oData.Add(new
                {
                    filename = oFile.Name,
                    version = strName.Substring(nIndex + 1),
                    category = strName.Substring(0, nIndex),
                    path = "/uploads/" + oFile.Name,
                    size = oFile.Length.ToString(),
                    createdate = oFile.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff")
                });
            }
            return JsonConvert.SerializeObject(new { category = "Dll List", data = oData });
        }

        private static string ReadLine(NetworkStream oStream)
        {
            StringBuilder oLine = new StringBuilder();
            int nByte;
            while ((nByte = oStream.ReadByte()) >= 0 && nByte != '\n')
            {
                if (nByte != '\r')
                {
                    oLine.Append((char)nByte);
                }
            }
            return oLine.ToString();
        }
    }
}
