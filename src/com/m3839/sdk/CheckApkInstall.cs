/*
 * Decides whether the game may run on an Android device by looking up installed packages through
 * the current activity's PackageManager. A PackageModel, read as JSON from the host and path with
 * the game ID appended, lists packages that count as success, packages that block with a message,
 * and fallback text and link. Expected packages are tried first; undesirable ones are checked only
 * if none was found; otherwise the not-installed message and link are filled in. With no model, a
 * single fixed package name is checked locally. The synchronous and coroutine versions apply the
 * same decision; the coroutine first waits for HttpGet, which runs the request on a worker thread.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Threading.Tasks;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Text;

namespace com.m3839.sdk
{
    /// <summary>
    /// Shape that JsonUtility fills from the server response, so field names must match the JSON
    /// keys; undesirable and undesirable_appname are read at the same index.
    /// </summary>
    [Serializable]
    public class PackageModel
    {
        public string[] expected;
        public string[] undesirable;
        public string[] undesirable_appname;
        public string malwaremsg;
        public string notinstallmsg;
        public string gameurl;
    }
    /// <summary>
    /// Status starts as NotInstallError and is raised to Success or UnExpected by the checks; msg
    /// and link are set only for some outcomes.
    /// </summary>
    [Serializable]
    public class CheckApkInstallResult
    {
        public Status status;
        public string msg;
        public string link;
    }

    public partial class CheckApkInstall
    {
        /// <summary>
        /// ^同步验证方式
        /// </summary>
        /// <param name="gameID"></param>
        /// <returns></returns>
        public static CheckApkInstallResult checkIsInstall(string gameID = "YOUR_GAME_ID")
        {
            CheckApkInstallResult result = new CheckApkInstallResult();
            result.status = Status.NotInstallError;
            try
            {
                // Reaches the Android PackageManager via UnityPlayer.currentActivity; this needs
                // the Android player, and any failure here lands in the outer catch.
                AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject packageManager = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getPackageManager");
                if (packageManager != null)
                {
                    // Blocks the calling thread for the request; a WebException escaping the try
                    // block is caught below and turns the result into Success.
                    PackageModel package = HttpGet("https://huodong3.3839.com", "/qudao/kuaibao/", gameID);
                    if (package != null)
                    {
                        string[] expected = package.expected;
                        if (expected != null)
                        {
                            for (int i = 0; i < expected.Length; i++)
                            {
                                try
                                {
                                    // On Android, getPackageInfo throws when the package is not
                                    // installed; the inner catch swallows that so the loop moves
                                    // on to the next name.
                                    AndroidJavaObject expectedObject = packageManager.Call<AndroidJavaObject>("getPackageInfo", expected[i], 0);
                                    if (expectedObject != null)
                                    {
                                        Debug.Log("Expected And OK" + expected[i]);
                                        result.status = Status.Success;
                                        break;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                        string[] unexpected = package.undesirable;
                        // Undesirable apps are looked for only when no expected app was found, so
                        // an expected app takes priority over a blocked one.
                        if (result.status == Status.NotInstallError && unexpected != null)
                        {
                            for (int i = 0; i < unexpected.Length; i++)
                            {
                                try
                                {
                                    AndroidJavaObject unexpectedObject = packageManager.Call<AndroidJavaObject>("getPackageInfo", unexpected[i], 0);
                                    if (unexpectedObject != null)
                                    {
                                        result.status = Status.UnExpected;
                                        // The app name is taken from the same index i, and the
                                        // {appname} placeholder in malwaremsg is replaced with it,
                                        // e.g. "{appname} found" with name X becomes "X found".
                                        string appName = package.undesirable_appname[i];
                                        result.msg = package.malwaremsg.Replace("{appname}", appName);
                                        break;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                        if (result.status == Status.NotInstallError)
                        {
                            result.msg = package.notinstallmsg;
                            result.link = package.gameurl;
                        }
                    }
                    else
                    {
                        // When no model is available, only one fixed package name is checked; if
                        // it is absent the result stays NotInstallError with no msg or link.
                        try
                        {
                            AndroidJavaObject obj = packageManager.Call<AndroidJavaObject>("getPackageInfo", "com.xmcy.hykb", 0);
                            if (obj != null)
                            {
                                Debug.Log("Expected And OK Local HYKB");
                                result.status = Status.Success;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (WebException)
            {
                result.status = Status.Success;
            }
            catch (Exception)
            {
                // Other exceptions keep NotInstallError and set a fixed error message.
                result.msg = "系统异常";
            }
            return result;
        }
        /// <summary>
        /// 异步验证方式
        /// </summary>
        /// <param name="gameID"></param>
        /// <param name="asyncCallback"></param>
        /// <returns></returns>
        public static IEnumerator checkIsInstall(string gameID, Action<CheckApkInstallResult> asyncCallback)
        {
            CheckApkInstallResult result = new CheckApkInstallResult();
            result.status = Status.NotInstallError;
            PackageModel packageModel = null;
            // Yielding the HttpGet enumerator makes Unity run it to completion first, so
            // packageModel has been assigned (possibly to null) by the next line.
            yield return HttpGet("https://huodong3.3839.com", "/qudao/kuaibao/", gameID, _package =>
            {
                packageModel = _package;
            });
            try
            {
                AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject packageManager = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getPackageManager");
                if (packageManager != null)
                {
                    // HttpGet swallows WebException and passes null, so a failed request reaches
                    // the local fixed-package check here rather than the WebException catch.
                    if (packageModel != null)
                    {
                        string[] expected = packageModel.expected;
                        if (expected != null)
                        {
                            for (int i = 0; i < expected.Length; i++)
                            {
                                try
                                {
                                    AndroidJavaObject expectedObject = packageManager.Call<AndroidJavaObject>("getPackageInfo", expected[i], 0);
                                    if (expectedObject != null)
                                    {
                                        Debug.Log("Expected And OK" + expected[i]);
                                        result.status = Status.Success;
                                        break;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                        string[] unexpected = packageModel.undesirable;
                        if (result.status == Status.NotInstallError && unexpected != null)
                        {
                            for (int i = 0; i < unexpected.Length; i++)
                            {
                                try
                                {
                                    AndroidJavaObject unexpectedObject = packageManager.Call<AndroidJavaObject>("getPackageInfo", unexpected[i], 0);
                                    if (unexpectedObject != null)
                                    {
                                        result.status = Status.UnExpected;
                                        string appName = packageModel.undesirable_appname[i];
                                        result.msg = packageModel.malwaremsg.Replace("{appname}", appName);
                                        break;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                        if (result.status == Status.NotInstallError)
                        {
                            result.msg = packageModel.notinstallmsg;
                            result.link = packageModel.gameurl;
                        }
                    }
                    else
                    {
                        try
                        {
                            AndroidJavaObject obj = packageManager.Call<AndroidJavaObject>("getPackageInfo", "com.xmcy.hykb", 0);
                            if (obj != null)
                            {
                                Debug.Log("Expected And OK Local HYKB");
                                result.status = Status.Success;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (WebException)
            {
                result.status = Status.Success;
            }
            catch (Exception)
            {
                result.msg = "系统异常";
            }

            // The callback runs once, after all checks, on the thread driving the coroutine.
            asyncCallback?.Invoke(result);
            yield return null;
        }
        /// <summary>
        /// 异步取值守卫包名
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static IEnumerator HttpGet(string host, string url, string data, Action<PackageModel> asyncCallback)
        {
            PackageModel package = null;
            Task task_work = Task.Run(() =>
            {
                try
                {
                    // ServicePointManager's callback is process-wide, so setting it affects every
                    // later HTTPS request made through it in the app.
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
            });
            // Polls the task once per frame so the main thread never blocks; package is read only
            // after the worker has finished.
            while (!task_work.IsCompleted)
            {
                yield return null;
            }
            asyncCallback?.Invoke(package);
            yield return null;
        }
        /// <summary>
        /// 校验证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(System.Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // A certificate is accepted only when the platform reported no SSL policy errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
