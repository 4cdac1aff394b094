using System;
using com.m3839.sdk.bean;
using com.m3839.sdk.listener;
using UnityEngine;

namespace com.m3839.sdk
{
	public class HykbPlatform
	{
		private static AndroidJavaObject middleware;

		public static AndroidJavaObject getMiddleware()
		{
			if (middleware == null)
			{
				AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.m3839.sdk.unity.UnityMiddleware");
				middleware = androidJavaClass.CallStatic<AndroidJavaObject>("getInstance", Array.Empty<object>());
			}
			return middleware;
		}

		public static void initSdk(string appKey, int orientation, HykbInitListener listener)
		{
			getMiddleware().Call("initSdk", appKey, orientation, listener);
        }

		public static bool isInitOk()
		{
			return getMiddleware().Call<bool>("isInitOk", Array.Empty<object>());
		}

		public static void login(HykbLoginListener listener)
		{
			getMiddleware().Call("login", listener);
		}

		public static void switchAccount(HykbLoginListener listener)
		{
			getMiddleware().Call("switchAccount", listener);
		}

		public static HykbUser getUser()
		{
			AndroidJavaObject androidJavaObject = getMiddleware().Call<AndroidJavaObject>("getUser", Array.Empty<object>());
			if (null != androidJavaObject)
			{
				return new HykbUser(androidJavaObject);
			}
			return null;
		}

		public static void logout()
		{
			getMiddleware().Call("logout", Array.Empty<object>());
		}

		public static void pay(HykbPayInfo payInfo, HykbPayListener listener)
		{
			string json = JsonUtility.ToJson(payInfo);
			getMiddleware().Call("pay", json, listener);
		}

		public static void reportNotifyGoods(string cpOrderId, string money, string goodsName)
		{
			getMiddleware().Call("reportNotifyGoods", cpOrderId, money, goodsName);
		}

		public static void unityCallBackReport(string cpOrderId)
		{
			getMiddleware().Call("unityCallBackReport", cpOrderId);
		}

		public static void setDebug(bool isDebug)
		{
			getMiddleware().Call("setDebug", isDebug);
		}

		public static string getVersion()
		{
			return getMiddleware().Call<string>("getVersion", Array.Empty<object>());
		}

		public static void releaseSDK()
		{
			getMiddleware().Call("releaseSDK", Array.Empty<object>());
		}
	}
}
