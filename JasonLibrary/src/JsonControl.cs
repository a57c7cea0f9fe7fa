using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace JasonLibrary
{
    /// <summary>
    /// JSON helpers of the spec lists, the module list and the feedback. The JSON work is
    /// Newtonsoft.Json's: it reads unquoted property names and fills public fields and setters.
    /// </summary>
    public class JsonControl
    {
        /// <summary>
        /// 將JSON轉成物件，失敗時回傳default
        /// </summary>
        public static T GetJsonObj<T>(string strJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(strJson);
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        /// <summary>
        /// 將物件轉成JSON
        /// </summary>
        public static string CreateJason<T>(T oObject)
        {
            return JsonConvert.SerializeObject(oObject);
        }

        /// <summary>
        /// GET of a URL: 0 with the body in strResult, or -1 with the error in strMessage.
        /// </summary>
        public static int Get(string strUrl, out string strResult, out string strMessage)
        {
            strResult = "";
            strMessage = "";
            try
            {
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(strUrl);
                oRequest.Method = "GET";
                oRequest.Timeout = 10000;
                using (HttpWebResponse oResponse = (HttpWebResponse)oRequest.GetResponse())
                {
                    using (StreamReader oReader = new StreamReader(oResponse.GetResponseStream()))
                    {
                        strResult = oReader.ReadToEnd();
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
            }
            return -1;
        }
    }
}
