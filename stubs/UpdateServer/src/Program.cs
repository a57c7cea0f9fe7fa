// Starts the stand-in for the update server (see Server.cs) from the command line:
//   mono stubs/UpdateServer/bin/Debug/net48/UpdateServer.exe <port> [<record file>]
// It serves data/ and uploads/ of stubs/UpdateServer and appends each feedback POST to the record file
// (feedback.log in the current folder when none is named). It runs until the process is ended.
using System;
using System.IO;
using System.Threading;

namespace UpdateServer
{
    class Program
    {
        static int Main(string[] args)
        {
            int nPort;
            if (args.Length < 1 || !int.TryParse(args[0], out nPort))
            {
                Console.Error.WriteLine("usage: mono UpdateServer.exe <port> [<record file>]");
                return 1;
            }
            string strRecordFile = Path.GetFullPath(args.Length > 1 ? args[1] : "feedback.log");
            // The exe is built into <folder>/bin/<configuration>/net48.
            string strFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));

            Server oServer = new Server(nPort, strFolder, strRecordFile);
            oServer.Start();
            Console.WriteLine("Update server on 127.0.0.1:" + oServer.nPort + ", data " + strFolder + ", record " + strRecordFile);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
