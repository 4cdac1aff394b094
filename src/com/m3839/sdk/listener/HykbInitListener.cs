/*
 * Passes the SDK's Java init callbacks on to C#. The bridge finds the lowercase methods by name
 * and argument count. Each wraps any Java user object in a HykbUser, with null staying null, and
 * hands the result to the subclass's capitalised abstract method.
 */
using com.m3839.sdk.bean;
using UnityEngine;

namespace com.m3839.sdk.listener
{
    /// <summary>The SDK's init callbacks, received from Java and handed on with a <see cref="HykbUser"/>.</summary>
    public abstract class HykbInitListener : AndroidJavaProxy
    {
        /// <summary>
        /// The Java interface this proxy stands for; the lowercase method names below must match
        /// that interface's methods.
        /// </summary>
        public HykbInitListener() : base("com.m3839.sdk.init.listener.HykbInitListener")
        {
        }

        public void onInitSuccess(AndroidJavaObject user)
        {
            OnInitSuccess((null == user) ? null : new HykbUser(user));
        }

        public void onInitError(int code, string message)
        {
            OnInitError(code, message);
        }

        public void onSwitchUser(bool switchUser, int code, AndroidJavaObject user)
        {
            OnSwitchUser(switchUser, code, (null == user) ? null : new HykbUser(user));
        }

        public abstract void OnInitSuccess(HykbUser user);

        public abstract void OnInitError(int code, string message);

        public abstract void OnSwitchUser(bool switchUser, int code, HykbUser user);
    }
}
