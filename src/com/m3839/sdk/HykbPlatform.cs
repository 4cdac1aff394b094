/*
 * Static bridge from C# to the Java UnityMiddleware singleton, fetched once and cached in a static
 * field. Each method forwards its arguments by Java method name; listeners are AndroidJavaProxy
 * objects the Java side calls back. pay sends its info as JSON, and getUser wraps the returned
 * Java object.
 */
using com.m3839.sdk.bean;
using com.m3839.sdk.listener;
using UnityEngine;

namespace com.m3839.sdk
{
	public class HykbPlatform
	{
		private static AndroidJavaObject middleware;

		/// <summary>
		/// Lazily fetches the singleton on first use, so any method here can be called first.
		/// </summary>
		public static AndroidJavaObject getMiddleware()
		{
			if (middleware == null)
			{
				AndroidJavaClass middlewareClass = new AndroidJavaClass("com.m3839.sdk.unity.UnityMiddleware");
				middleware = middlewareClass.CallStatic<AndroidJavaObject>("getInstance");
			}
			return middleware;
		}

		public static void initSdk(string appKey, int orientation, HykbInitListener listener)
		{
			getMiddleware().Call("initSdk", appKey, orientation, listener);
        }

		public static bool isInitOk()
		{
			return getMiddleware().Call<bool>("isInitOk");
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
			// A null Java user, such as when nobody is logged in, gives null instead of an empty
			// HykbUser.
			AndroidJavaObject javaUser = getMiddleware().Call<AndroidJavaObject>("getUser");
			if (null != javaUser)
			{
				return new HykbUser(javaUser);
			}
			return null;
		}

		public static void logout()
		{
			getMiddleware().Call("logout");
		}

		public static void pay(HykbPayInfo payInfo, HykbPayListener listener)
		{
			// JsonUtility serializes only HykbPayInfo's serializable fields, so the Java side
			// receives exactly those.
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
			return getMiddleware().Call<string>("getVersion");
		}

		public static void releaseSDK()
		{
			getMiddleware().Call("releaseSDK");
		}
	}
}
