/*
 * Proxy for the Java login listener interface; Java calls onLoginFinished by name, which wraps a
 * non-null user and forwards to the abstract handler.
 */
using com.m3839.sdk.bean;
using UnityEngine;

namespace com.m3839.sdk.listener
{
	public abstract class HykbLoginListener : AndroidJavaProxy
	{
		public HykbLoginListener() : base("com.m3839.sdk.login.listener.HykbLoginListener")
		{
		}

		public void onLoginFinished(bool login, int code, AndroidJavaObject user)
		{
			OnLoginFinished(login, code, (null == user) ? null : new HykbUser(user));
		}

		public abstract void OnLoginFinished(bool login, int code, HykbUser user);
	}
}
