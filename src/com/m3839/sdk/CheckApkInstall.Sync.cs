using System.Threading;

namespace com.m3839.sdk
{
    public partial class CheckApkInstall
    {
        /// <summary>
        /// 同步取值守卫包名: the asynchronous HttpGet, waited on here. A failed request gives null, as
        /// there.
        /// </summary>
        public static PackageModel HttpGet(string host, string url, string data)
        {
            PackageModel package = null;
            var request = HttpGet(host, url, data, _package => package = _package);
            while (request.MoveNext())
            {
                Thread.Sleep(1);
            }
            return package;
        }
    }
}
