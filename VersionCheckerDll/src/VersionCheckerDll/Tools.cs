/*
 * Network helpers for the updater: a reachability probe, HTTP and FTP downloads that stream a
 * response to disk while reporting progress through ref parameters, size queries that read only
 * the response's content length, and a check that compares a file on disk with an expected size.
 * Both download methods call CheckFileSizeIsCorrect before writing anything. A file already on
 * disk whose length equals the reported content length is therefore kept and reported as finished.
 * Every method catches its own exceptions and reports failure as false or a size of 0.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;


namespace VersionCheckerDll
{
    class Tools
    {
        /// <summary>
        /// Succeeds if the URL can be opened for reading; the stream is disposed at once without
        /// reading the body, and any exception, such as a DNS failure or an HTTP error status,
        /// yields false.
        /// </summary>
        public static bool CheckInternetConnection(string strUrl = "http://www.microsoft.com")
        {
            bool bReturnValue = false;

            try
            {
                using (WebClient client = new WebClient())
                {
                    using (client.OpenRead(strUrl))
                    {
                        bReturnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bReturnValue = false;
            }

            return bReturnValue;
        }

        public static bool DownLoadBinFile(string url, string FullFileName, ref double dFilePersent, ref double dTotalFileSize)
        {
            bool bReturnValue = false;

            try
            {
                // Process-wide setting: it affects service points created after this call, not
                // only this download, turning off the 100-Continue handshake.
                System.Net.ServicePointManager.Expect100Continue = false;
            }
            catch
            {
            }

            try
            {
                HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(url);
                // A null proxy makes the request connect directly, bypassing the system proxy
                // settings.
                oHttpRequest.Proxy = null;

                using (HttpWebResponse oResponse = (HttpWebResponse)oHttpRequest.GetResponse())
                {
                    // ContentLength is -1 when the server sends no length; the value is passed
                    // back through dTotalFileSize before any data is read.
                    double dFileSize = oResponse.ContentLength;
                    dTotalFileSize = dFileSize;
                    double dSendBytes = 0;

                    // Skips the transfer when the target file already has exactly the reported
                    // length, e.g. 764601 bytes on disk and a Content-Length of 764601; progress
                    // is set to 100 and the file is left as it is.
                    if (Tools.CheckFileSizeIsCorrect(dTotalFileSize, FullFileName))
                    {
                        dFilePersent = 100;
                        return true;
                    }

                    using (Stream oResponseStream = oResponse.GetResponseStream())
                    {
                        // 64 MiB buffer allocated on each call; each Read may fill only part of
                        // it.
                        byte[] oBuffer = new byte[67108864];
                        oResponseStream.ReadTimeout = 20000;

                        // FileMode.Create truncates an existing file, so a transfer that fails
                        // midway leaves a partial file and the method returns false.
                        using (FileStream oFileStream = new FileStream(FullFileName, FileMode.Create, FileAccess.ReadWrite))
                        {
                            int bytesize = 0;

                            do
                            {
                                bytesize = oResponseStream.Read(oBuffer, 0, oBuffer.Length);
                                if (bytesize > 0)
                                {
                                    oFileStream.Write(oBuffer, 0, bytesize);
                                    // Progress is truncated to a whole percent: 382300 of 764601
                                    // bytes is 49.99 and is reported as 49.
                                    dSendBytes += bytesize;
                                    // No content length (-1): the share is unknown.
                                    if (dFileSize > 0) dFilePersent = (int)((dSendBytes / dFileSize) * 100);

                                    // Pauses 12 ms after each chunk, which throttles the transfer.
                                    Thread.Sleep(12);
                                }
                            }
                            while (bytesize > 0);
                        }
                    }
                }

                bReturnValue = true;
            }
            catch(Exception ex)
            {
            }

            return bReturnValue;
        }

        /// <summary>
        /// FTP variant of DownLoadBinFile with the same skip-if-complete check and truncating
        /// progress, but a 4 MiB buffer, a 5 s read timeout and a 50 ms pause per chunk.
        /// </summary>
        public static bool DownLoadFtpBinFile(string url, string FullFileName, ref double dFilePersent, ref double dTotalFileSize)
        {
            bool bReturnValue = false;

            try
            {
                FtpWebRequest oFtpRequest = (FtpWebRequest)WebRequest.Create(url);
                oFtpRequest.Method = WebRequestMethods.Ftp.DownloadFile;

                using (FtpWebResponse oResponse = (FtpWebResponse)oFtpRequest.GetResponse())
                {
                    double dFileSize = oResponse.ContentLength;
                    dTotalFileSize = dFileSize;
                    double dSendBytes = 0;

                    if (Tools.CheckFileSizeIsCorrect(dTotalFileSize, FullFileName))
                    {
                        dFilePersent = 100;
                        return true;
                    }

                    using (Stream oResponseStream = oResponse.GetResponseStream())
                    {
                        byte[] oBuffer = new byte[4194304];//4MB

                        using (FileStream oFileStream = new FileStream(FullFileName, FileMode.Create, FileAccess.ReadWrite))
                        {
                            int bytesize = 0;
                            oResponseStream.ReadTimeout = 5000;

                            do
                            {
                                bytesize = oResponseStream.Read(oBuffer, 0, oBuffer.Length);
                                if (bytesize > 0)
                                {
                                    oFileStream.Write(oBuffer, 0, bytesize);
                                    dSendBytes += bytesize;
                                    dFilePersent = (int)((dSendBytes / dFileSize) * 100);

                                    Thread.Sleep(50);
                                }
                            }
                            while (bytesize > 0);
                        }
                    }
                }

                bReturnValue = true;
            }
            catch(Exception ex)
            {
            }

            return bReturnValue;
        }

        /// <summary>
        /// Opens a GET response only to read its Content-Length and disposes it without reading the
        /// body; the result is -1 when the server sends no length and 0 when the request fails or
        /// exceeds the 20 s timeout.
        /// </summary>
        public static double GetDownLoadSize(string url)
        {
            double dFileSize = 0;

            try
            {
                HttpWebRequest oHttpRequest = (HttpWebRequest)WebRequest.Create(url);
                oHttpRequest.Timeout = 20000;

                using (HttpWebResponse oResponse = (HttpWebResponse)oHttpRequest.GetResponse())
                {
                    dFileSize = oResponse.ContentLength;
                }
            }
            catch (Exception ex)
            {
            }

            return dFileSize;
        }

        /// <summary>
        /// FTP counterpart of GetDownLoadSize: it starts a download request only to read the
        /// reported length, and returns 0 on any failure.
        /// </summary>
        public static double GetFtpDownLoadSize(string url)
        {
            double dFileSize = 0;

            try
            {
                FtpWebRequest oFtpRequest = (FtpWebRequest)WebRequest.Create(url);
                oFtpRequest.Method = WebRequestMethods.Ftp.DownloadFile;

                using (FtpWebResponse oResponse = (FtpWebResponse)oFtpRequest.GetResponse())
                {
                    dFileSize = oResponse.ContentLength;
                }
            }
            catch (Exception ex)
            {
            }

            return dFileSize;
        }

        /// <summary>
        /// True only when the file exists and its length equals dTotalSize, or when dTotalSize is
        /// 0, which accepts any existing file. A missing file or an invalid path gives false, and a
        /// size of -1 never matches a real length.
        /// </summary>
        public static bool CheckFileSizeIsCorrect(double dTotalSize, string strFilePath)
        {
            bool bReturnValue = false;

            try
            {
                FileInfo oFile = new FileInfo(strFilePath);

                if (oFile != null && oFile.Exists)
                {
                    bReturnValue = oFile.Length == dTotalSize || dTotalSize == 0;
                }
            }
            catch { }

            return bReturnValue;
        }
    }
}
