/*
 * Static helpers for the UI. One decodes image bytes into a frozen BitmapImage, one refreshes the
 * names and result states of every device in Singleton.DeviceList, and one appends timestamped
 * lines to LOG\UiLog.txt under the working directory. Log writes are serialized by a shared lock.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using System.IO;

namespace UiLibrary
{
    public class Tool
    {
        /// <summary>
        /// Built once at type initialization from the working directory at that moment.
        /// </summary>
        public static string strDebugLogFilePath = Directory.GetCurrentDirectory() + @"\LOG\UiLog.txt";
        public static object m_lock = new object();
        /// <summary>
        /// 讀取影像 
        /// </summary>
        /// <param name="imageData"></param>
        /// <returns></returns>
        public static BitmapImage LoadImage(byte[] imageData)
        {
            // Null or empty input returns null.
            if (imageData == null || imageData.Length == 0)
                return null;
            var image = new BitmapImage();
            using (var mem = new System.IO.MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad reads the whole stream during EndInit, which lets the MemoryStream be
                // disposed when the using block ends.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            // Freezing makes the image immutable, so it can be used from threads other than the
            // one that created it.
            image.Freeze();
            return image;
        }
        /// <summary>
        /// 更新所有設備的名稱
        /// </summary>
        public static void UpdateAllDeviceName()
        {
            foreach (VIEWMODEL.DeviceItemViewModel device in Singleton.DeviceList)
            {
                device.UpdateDeviceName();
                device.UpdateResultState();
            }
        }
        public static void LogToFileWithTime(string strMsg)
        {
            try
            {
                lock (m_lock)
                {
                    // The folder of the file resolved at first use, even if the working directory changed since.
                    if (!Directory.Exists(Path.GetDirectoryName(strDebugLogFilePath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(strDebugLogFilePath));
                    }

                    // AppendText creates the file if it does not exist. Any I/O failure is
                    // swallowed, and that log line is lost.
                    using (StreamWriter w = File.AppendText(strDebugLogFilePath))
                    {
                        // Each line is local time to the second, then a tab, then the message.
                        w.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + strMsg);
                        w.Close();
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
