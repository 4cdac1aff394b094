/*
 * Proxy for the Java pay listener interface; each result wraps the Java pay info, reports its
 * order ID through HykbPlatform.unityCallBackReport, then calls the abstract handler.
 */
using com.m3839.sdk.bean;
using UnityEngine;

namespace com.m3839.sdk.listener
{
	public abstract class HykbPayListener : AndroidJavaProxy
    {
		public HykbPayListener() : base("com.m3839.sdk.pay.listener.HykbPayListener")
		{
		}

		public void onPayResult(int code, string message, AndroidJavaObject payInfo)
		{
			HykbPayInfo hykbPayInfo = new HykbPayInfo(payInfo);
			HykbPlatform.unityCallBackReport(hykbPayInfo.cpOrderId);
			OnPayResult(code, message, hykbPayInfo);
		}

		public abstract void OnPayResult(int code, string message, HykbPayInfo payInfo);
	}
}
