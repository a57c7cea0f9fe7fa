/*
 * Loads resources embedded in an assembly as bytes or text, and appends messages to log files in a
 * LOG folder under the current directory. GetEmbeddedStream picks the first manifest resource
 * whose name contains the requested name. The byte and string loaders read that stream in full
 * through ToByteArray and return false instead of throwing. Each logging method holds its own
 * lock, creates the LOG folder when it is absent, and appends to one of the fixed paths built when
 * the class is first initialized. InitResultLastLog and InitPcInfo reset their files to empty.
 */
using System;
using System.IO;
using System.Reflection;


namespace DeviceTool
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Rewinds to position 0, so the whole stream is returned however much was read before. It
        /// needs a seekable stream with a known Length, and it calls Read again whenever a call
        /// returns fewer bytes than were asked for.
        /// </summary>
        public static byte[] ToByteArray(this Stream stream)
        {
            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            for (int totalBytesCopied = 0; totalBytesCopied < stream.Length;)
                totalBytesCopied += stream.Read(buffer, totalBytesCopied, Convert.ToInt32(stream.Length) - totalBytesCopied);
            return buffer;
        }
    }

    public static class Tool
    {
        //////////加截读取产品专用图边档获取/////////
        /// <summary>
        /// 從DLL中嵌入的資源，加載目標OS產品機種圖片Byte
        /// </summary>
        public static bool GetEmbeddedResourceByte(this Assembly assmbly, out byte[] _byteArray, string file)
        {
            // An out parameter must be assigned before any return, so on failure the caller gets
            // this one-byte array.
            _byteArray = new byte[1];
            try
            {
                // When no resource matches, the stream is null and the call on it throws; the
                // catch below turns that into a false return.
                using (Stream stream = GetEmbeddedStream(assmbly, file))
                {
                    _byteArray = stream.ToByteArray();
                }
                return true;
            }
            catch (Exception ex)
            { ;}
            return false;
        }
        //////////加載Dll內嵌的清單檔案/////////
        public static Stream GetEmbeddedStream(this Assembly assmbly, string fileName)
        {
            Stream oReturnStream = null;
            string inamespaceName = "";
            // The match is by substring, in the order the assembly lists its names, so "a.png"
            // would match both "Images.a.png" and "Images.ba.png" and take whichever comes first.
            foreach (var name in assmbly.GetManifestResourceNames())
            {
                if (name.Contains(fileName))
                {
                    inamespaceName = name;
                    break;
                }
            }
            // Still empty means no resource name matched.
            if (inamespaceName.Equals(""))
            {
                return null;
            }
            try
            {
                oReturnStream = assmbly.GetManifestResourceStream(inamespaceName);
            }
            /* 例外キャッチ */
            catch (Exception e)
            {
                // A missing resource stream is reported as null, the same as no match; any other
                // exception goes to the caller.
                if (e is FileNotFoundException)
                {
                    return null;
                }
                else
                {
                    throw e;
                }
            }
            /* 読み込んだManifest情報を返却します */
            return oReturnStream;

        }

        //////////加截读取讲好测试项目XML清单获取/////////
        /// <summary>
        /// 從DLL中嵌入的資源，加載文字內容
        /// </summary>
        public static bool GetEmbeddedResourceString(Assembly assmbly, ref string strText, string file)
        {
            try
            {
                using (Stream stream = GetEmbeddedStream(assmbly, file))
                {
                    // Decoded with Encoding.Default, so the text depends on the platform's default
                    // encoding. On failure strText keeps its previous value.
                    strText = System.Text.Encoding.Default.GetString(stream.ToByteArray());
                }
                return true;
            }
            catch (Exception ex)
            { ;}
            return false;
        }

        /// <summary>
        /// Writes the message with a yyyy/MM/dd HH:mm:ss timestamp and a tab to LogFull.txt. When
        /// bNeedInResultLog is true, it also writes the message without a timestamp to LogLast.txt.
        /// Both writes run under m_lock, and every exception is swallowed, so a failed write is
        /// silent.
        /// </summary>
        public static void LogToFileWithTime(string strMsg, bool bNeedInResultLog = true)
        {
            try
            {
                lock (m_lock)
                {
                    //判斷LOG資料夾是否存在，如不存在則建立
                    if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\LOG"))
                    {
                        Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\LOG");
                    }
                    using (StreamWriter writer = File.AppendText(strDebugLogFilePath))
                    {
                        writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + strMsg);
                        writer.Close();
                    }
                    if (bNeedInResultLog)
                    {
                        using (StreamWriter writer = File.AppendText(strDebugLogLastFilePath))
                        {
                            writer.WriteLine(strMsg);
                            writer.Close();
                        }
                    }
                }
            }
            catch (Exception exp) { ;}
        }

        /// <summary>
        /// Same pattern for PcInfo.txt, but under its own lock so it does not wait on the main log.
        /// </summary>
        public static void LogPcInfoToFileWithTime(string strMsg)
        {
            try
            {
                lock (m_lockPcInfo)
                {
                    //判斷LOG資料夾是否存在，如不存在則建立
                    if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\LOG"))
                    {
                        Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\LOG");
                    }
                    using (StreamWriter writer = File.AppendText(strDebugLogPcInfoFilePath))
                    {
                        writer.WriteLine(strMsg);
                        writer.Close();
                    }
                }
            }
            catch (Exception exp) { ;}
        }

        /// <summary>
        /// Same pattern for ThunderboltInfo.txt, under a separate lock.
        /// </summary>
        public static void LogThunderboltInfoToFileWithTime(string strMsg)
        {
            try
            {
                lock (m_lockThunderboltInfo)
                {
                    //判斷LOG資料夾是否存在，如不存在則建立
                    if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\LOG"))
                    {
                        Directory.CreateDirectory(Directory.GetCurrentDirectory() + "\\LOG");
                    }
                    using (StreamWriter writer = File.AppendText(strDebugLogThunderboltInfoFilePath))
                    {
                        writer.WriteLine(strMsg);
                        writer.Close();
                    }
                }
            }
            catch (Exception exp) { ;}
        }




        /// <summary>
        /// Built once, from the current directory at type initialization, with backslash
        /// separators.
        /// </summary>
        public static string strDebugLogFilePath = Directory.GetCurrentDirectory() + @"\LOG\" + "LogFull.txt";
        public static string strDebugLogLastFilePath = Directory.GetCurrentDirectory() + @"\LOG\" + "LogLast.txt";
        public static string strDebugLogPcInfoFilePath = Directory.GetCurrentDirectory() + @"\LOG\" + "PcInfo.txt";
        public static string strDebugLogThunderboltInfoFilePath = Directory.GetCurrentDirectory() + @"\LOG\" + "ThunderboltInfo.txt";

        /// <summary>
        /// Deleting and then recreating leaves an empty LogLast.txt. Each step ignores its own
        /// errors, and neither step takes m_lock.
        /// </summary>
        public static void InitResultLastLog()
        {
            try
            {
                File.Delete(strDebugLogLastFilePath);
            }
            catch
            {
            }
            try
            {
                File.Create(strDebugLogLastFilePath).Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resets PcInfo.txt to empty in the same way, without taking m_lockPcInfo.
        /// </summary>
        public static void InitPcInfo()
        {
            try
            {
                File.Delete(strDebugLogPcInfoFilePath);
            }
            catch
            {
            }
            try
            {
                File.Create(strDebugLogPcInfoFilePath).Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Each lock object guards one log method's file writes.
        /// </summary>
        public static object m_lock = new object();
        public static object m_lockPcInfo = new object();
        public static object m_lockThunderboltInfo = new object();        
    }
}
