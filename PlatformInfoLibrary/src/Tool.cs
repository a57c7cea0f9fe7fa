/*
 * Static helpers used across the library cover several jobs: fetching text over HTTP, reading
 * files and embedded resources, AES decryption, and normalizing hardware names for comparison.
 * GetEmbeddedResourceString chains several of them: GetEmbeddedStream finds a manifest resource by
 * partial name, ToByteArray reads it, DByte optionally decrypts it, and the bytes are decoded to
 * text. UpdateNameToCompareName combines RemoveParentheses with a regex pass to produce
 * space-separated tokens. Most methods catch exceptions and report failure through a bool, a null
 * or the unchanged input, while Get and Post also hand back an error message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace PlatformInfoLibrary
{
    class Tool
    {
        /// <summary>
        /// Removes the span from the first "(" to the first ")" after it, then recurses until no
        /// such pair remains. For example, "Intel(R) Core(TM)" becomes "Intel Core(TM)" and then
        /// "Intel Core". Replace deletes every copy of that exact span. If the first ")" comes
        /// before the first "(", nothing is removed. Null or empty input returns null.
        /// </summary>
        private static string RemoveParentheses(string _strSourceString)
        {
            try
            {
                if (string.IsNullOrEmpty(_strSourceString))
                {
                    return null;
                }

                int nOpenIndex = _strSourceString.IndexOf("(");
                int nCloseIndex = _strSourceString.IndexOf(")");

                if (nOpenIndex >= 0 && nCloseIndex >= 0 && nCloseIndex > nOpenIndex)
                {
                    string strParentheses = _strSourceString.Substring(nOpenIndex, (nCloseIndex-nOpenIndex+1));
                    _strSourceString = RemoveParentheses(_strSourceString.Replace(strParentheses, ""));
                }

                return _strSourceString;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// On any failure this returns false and leaves strWebString unchanged.
        /// </summary>
        internal static bool GetWebString(string _Url, ref string strWebString)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    strWebString = client.DownloadString(_Url);
                }
                return true;
            }
            catch { }

            return false;
        }

        private static bool GetStringFromFile(string strPath, ref string strText)
        {
            try
            {
                // The reset runs before the file is opened, so a failed open leaves the caller
                // with "" and a false result.
                strText = "";

                using (System.IO.TextReader tr = File.OpenText(strPath))
                {
                    strText = tr.ReadToEnd();
                }

                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns null when either argument is null or empty. StringSplitOptions.None keeps empty
        /// entries, so splitting "a,,b" on "," gives three parts.
        /// </summary>
        internal static string[] SplitString(string _strSource, string _strSplitWord)
        {
            try
            {
                if (string.IsNullOrEmpty(_strSource) || string.IsNullOrEmpty(_strSplitWord))
                {
                    return null;
                }

                return _strSource.Split(new string[] { _strSplitWord },StringSplitOptions.None);
            }
            catch { }

            return null;
        }

        public static byte[] DFile(string strPath)
        {
            // A missing or unreadable file makes GetFileData return null, and DByte then throws on
            // that null array.
            return DByte(GetFileData(strPath));
        }
        public static byte[] DByte(byte[] dataByteArray)
        {
            // Decrypts with AES using the provider's default CBC mode and PKCS7 padding. Bad
            // length or padding makes FlushFinalBlock throw, and the exception reaches the caller.
            AesCryptoServiceProvider dec = new AesCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();

            // The key is the SHA-256 hash of a fixed ASCII string, giving 32 bytes for AES-256.
            // The IV is the MD5 hash of another fixed string, giving 16 bytes to match the AES
            // block size.
            byte[] desKey = sha256.ComputeHash(System.Text.Encoding.ASCII.GetBytes("KEY_PLACEHOLDER"));
            byte[] desIV = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes("IV_PLACEHOLDER"));

            dec.Key = desKey;
            dec.IV = desIV;
            using (MemoryStream mem = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(mem, dec.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(dataByteArray, 0, dataByteArray.Length);
                    cs.FlushFinalBlock();

                    // The plaintext is copied out only after FlushFinalBlock, because the last
                    // block is written to mem only at that point.
                    byte[] dfBytes = new byte[mem.Length];
                    mem.Position = 0;
                    mem.Read(dfBytes, 0, System.Convert.ToInt32(mem.Length));

                    mem.Close();
                    return dfBytes;
                }
            }
        }

        /// <summary>
        /// Returns null both when the file does not exist and when reading it throws.
        /// </summary>
        public static byte[] GetFileData(string filename)
        {
            if (!File.Exists(filename))
            {
                return null;
            }

            byte[] fileData;
            try
            {
                fileData = File.ReadAllBytes(filename);
            }
            catch (Exception)
            {
                return null;
            }

            return fileData;
        }

        internal static bool ExtractEmbeddedResource(string outputDir, string file)
        {
            try
            {
                // If no resource matches, the stream is null, stream.Length throws, and the method
                // returns false. FileMode.Create overwrites any existing file of the same name in
                // outputDir.
                using (Stream stream = GetEmbeddedStream(file))
                {
                    using (FileStream fileStream = new FileStream(Path.Combine(outputDir, file), FileMode.Create))
                    {
                        for (int i = 0; i < stream.Length; i++)
                        {
                            fileStream.WriteByte((byte)stream.ReadByte());
                        }
                        fileStream.Close();
                    }
                }
                return true;
            }
            catch { }


            return false;
        }

        /// <summary>
        /// On failure, for example a missing resource or a decryption error, this returns false and
        /// leaves strText unchanged. The text is decoded with Encoding.Default, the platform's
        /// default encoding.
        /// </summary>
        public static bool GetEmbeddedResourceString(ref string strText, string file, bool bNeedDecode = true)
        {
            try
            {
                using (Stream stream = GetEmbeddedStream(file))
                {
                    byte[] mem = stream.ToByteArray();
                    if (bNeedDecode)
                        mem = DByte(mem);

                    strText = System.Text.Encoding.Default.GetString(mem);
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static Stream GetEmbeddedStream(string fileName)
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            Stream stream = null;

            string strResourceName = "";
            // The first manifest name that contains fileName anywhere wins, so "cpu.txt" would
            // also match a resource ending in "oldcpu.txt".
            foreach (var resourceName in currentAssembly.GetManifestResourceNames())
            {
                if (resourceName.Contains(fileName))
                {
                    strResourceName = resourceName;
                    break;
                }
            }

            if (strResourceName.Equals(""))
            {
                return null;
            }

            try
            {
                stream = currentAssembly.GetManifestResourceStream(strResourceName);
            }
            catch (Exception ex)
            {
                // Only FileNotFoundException turns into a null result; any other exception is
                // rethrown to the caller.
                if (ex is FileNotFoundException)
                {
                    return null;
                }
                else
                {
                    throw ex;
                }
            }

            return stream;
        }

        internal static string UpdateNameToCompareName(string inputName)
        {
            string result = inputName;
            try
            {
                // Brackets are stripped, and every character that is not a word character, "." or
                // "+" becomes a space. For example, "Intel(R) Core(TM) i7-8700 CPU @ 3.20GHz" ends
                // up as "Intel Core i7 8700 CPU 3.20GHz" once the empty parts are dropped below.
                // If inputName is null, RemoveParentheses returns null, the Replace call throws,
                // and inputName is returned unchanged.
                string[] splitName = System.Text.RegularExpressions.Regex.Replace(RemoveParentheses(inputName).Replace("[","").Replace("]",""), @"[^\w\.\+]", " ").Split(' ');
                string cleanName = "";
                foreach (string strPart in splitName)
                {
                    if (!string.IsNullOrWhiteSpace(strPart))
                    {
                        cleanName += strPart + " ";
                    }
                }

                if (!string.IsNullOrWhiteSpace(cleanName))
                {
                    try
                    {
                        // Each kept part is appended with a trailing space, so this trims the last
                        // one and leaves single spaces between tokens.
                        if (cleanName.Last().Equals(' '))
                        {
                            cleanName = cleanName.Substring(0, cleanName.Length - 1);
                        }
                    }
                    catch (Exception) { }

                    result = cleanName;
                }
            }
            catch { }

            return result;
        }

        private static readonly Encoding encoding = Encoding.UTF8;
        internal static string CleanNonWordInput(string strIn)
        {
            // Unlike UpdateNameToCompareName, this deletes the disallowed characters instead of
            // turning them into spaces, so "i7-8700 @" becomes "i78700".
            return System.Text.RegularExpressions.Regex.Replace(strIn, @"[^\w\.\+]", "");
        }

        /// <summary>
        /// Sends a GET with a 5-second timeout. GetResponse throws a WebException on non-success
        /// HTTP statuses, so those also return false, with strErrorMessage holding the URL and the
        /// exception message.
        /// </summary>
        public static bool Get(string targetUrl, out string strResultString, out string strErrorMessage)
        {
            bool bResult = false;
            strErrorMessage = "";
            strResultString = "";

            try
            {
                HttpWebRequest webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;

                webRequest.Method = "GET";
                webRequest.ContentType = "application/json";
                webRequest.Timeout = 5000;

                using (HttpWebResponse response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        strResultString = reader.ReadToEnd();
                    }
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Get\r\n targetUrl=" + targetUrl
                               + "\r\n ex:" + ex.Message;
            }

            return bResult;
        }

        public static bool Post(string targetUrl, string parame, out string strResultString, out string strErrorMessage)
        {
            bool bResult = false;
            strErrorMessage = "";
            strResultString = "";

            try
            {
                // ContentLength must be set from these bytes before GetRequestStream.
                var byteArray = Encoding.UTF8.GetBytes(parame);

                HttpWebRequest webRequest = WebRequest.Create(targetUrl) as HttpWebRequest;

                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                // The body is UTF-8 JSON and the timeout is 10 seconds. On failure, the error text
                // includes the full request body as well as the URL.
                webRequest.Timeout = 10000;
                webRequest.ContentLength = byteArray.Length;

                using (Stream dataStream = webRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }

                using (HttpWebResponse response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        strResultString = reader.ReadToEnd();
                    }
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                strErrorMessage = "Post\r\n targetUrl=" + targetUrl
                               + "\r\n parame=" + parame
                               + "\r\n ex:" + ex.Message;
            }

            return bResult;
        }


        /// <summary>
        /// Success only requires that OpenRead returns a response stream; the body is never read.
        /// Any exception, such as a DNS failure, an HTTP error or a timeout, gives false.
        /// </summary>
        public static bool CheckInternetConnection(string strUrl = "http://www.microsoft.com")
        {
            bool bResult = false;
            try
            {
                using (var client = new WebClient())
                {
                    using (var stream = client.OpenRead(strUrl))
                    {
                        bResult = true;
                    }
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }
    }
}
