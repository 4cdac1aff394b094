using UnityEngine;
using System.IO;
using System.Net;
using System.Text;

namespace com.m3839.sdk
{
    public partial class CheckApkInstall
    {
        /// <summary>
        /// 同步取值守卫包名: the same request as the asynchronous HttpGet, waited on here. A failed
        /// request gives null, as there.
        /// </summary>
        public static PackageModel HttpGet(string host, string url, string data)
        {
            PackageModel package = null;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create($"{host}{url}{data}");
                req.Method = "GET";
                req.ContentType = "application/json; charset=utf-8";
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);
                string response_data = sr.ReadToEnd();
                package = JsonUtility.FromJson<PackageModel>(response_data);
            }
            catch (WebException) { }
            return package;
        }
    }
}
