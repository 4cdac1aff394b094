// Stand-in for the platform SDK's Java side, com.m3839.sdk.unity.UnityMiddleware, reached through the
// Android bridge: a plain sign-in service. Init and login succeed with one stand-in account; pay always
// answers unpaid. A test may make init or login fail (FailInit, FailLogin) and put it back (Reset).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.m3839.sdk.unity
{
    public class UnityMiddleware
    {
        /// <summary>Answer codes of this stand-in (0 is success).</summary>
        public const int EmptyAppKeyCode = 1001, NotInitCode = 1002, NotLoggedInCode = 3001, PayUnavailableCode = 3002;

        public const string DefaultUserId = "10000001", DefaultNick = "快爆玩家";

        private static readonly UnityMiddleware instance = new UnityMiddleware();
        private static readonly List<string> callbackReports = new();
        private static int failInitCode, failLoginCode;
        private static string failInitMessage;
        private static string accountId = DefaultUserId, accountNick = DefaultNick;

        private bool inited, debug;
        private AndroidJavaProxy initListener;
        private Account user;

        // ---- test API ----

        /// <summary>Makes every later init answer onInitError(code, message); code 0 lets init succeed again.</summary>
        public static void FailInit(int code, string message)
        {
            failInitCode = code;
            failInitMessage = message;
        }

        /// <summary>Makes every later login answer onLoginFinished(false, code, null); code 0 lets login succeed again.</summary>
        public static void FailLogin(int code)
        {
            failLoginCode = code;
        }

        /// <summary>The account the next login signs in with.</summary>
        public static void SetAccount(string userId, string nick)
        {
            accountId = userId;
            accountNick = nick;
        }

        /// <summary>The order ids the game reported back after pay results, in order.</summary>
        public static IReadOnlyList<string> CallbackReports => callbackReports;

        /// <summary>Back to a fresh device: not initialised, signed out, no failures, the default account.</summary>
        public static void Reset()
        {
            FailInit(0, null);
            FailLogin(0);
            SetAccount(DefaultUserId, DefaultNick);
            callbackReports.Clear();
            instance.releaseSDK();
            instance.debug = false;
        }

        // ---- Java methods ----

        public static UnityMiddleware getInstance()
        {
            return instance;
        }

        public void initSdk(string appKey, int orientation, AndroidJavaProxy listener)
        {
            initListener = listener;
            if (failInitCode != 0 || string.IsNullOrEmpty(appKey))
            {
                inited = false;
                listener.Invoke("onInitError", failInitCode != 0
                    ? new object[] { failInitCode, failInitMessage }
                    : new object[] { EmptyAppKeyCode, "appKey 不能为空" });
                return;
            }

            inited = true;
            listener.Invoke("onInitSuccess", new object[] { user });
        }

        public bool isInitOk()
        {
            return inited;
        }

        public void login(AndroidJavaProxy listener)
        {
            int code = !inited ? NotInitCode : failLoginCode;
            if (code == 0)
            {
                user ??= new Account(accountId, accountNick);
            }

            listener.Invoke("onLoginFinished", new object[] { code == 0, code, code == 0 ? user : null });
        }

        public void switchAccount(AndroidJavaProxy listener)
        {
            user = null;
            login(listener);
            if (user != null)
            {
                initListener?.Invoke("onSwitchUser", new object[] { true, 0, user });
            }
        }

        public Account getUser()
        {
            return user;
        }

        public void logout()
        {
            user = null;
        }

        /// <summary>Never pays: answers the order back unpaid.</summary>
        public void pay(string json, AndroidJavaProxy listener)
        {
            JObject order = JObject.Parse(json);
            var payInfo = new PayInfo((string)order["goodsName"], (int?)order["money"] ?? 0, (string)order["cpOrderId"],
                (string)order["ext"]);
            if (user == null)
                listener.Invoke("onPayResult", new object[] { NotLoggedInCode, "请先登录", payInfo });
            else
                listener.Invoke("onPayResult", new object[] { PayUnavailableCode, "支付未完成", payInfo });
        }

        public void reportNotifyGoods(string cpOrderId, string money, string goodsName)
        {
            if (debug) Debug.Log($"[UnityMiddleware] notify goods {cpOrderId} {money} {goodsName}");
        }

        public void unityCallBackReport(string cpOrderId)
        {
            callbackReports.Add(cpOrderId);
        }

        public void setDebug(bool isDebug)
        {
            debug = isDebug;
        }

        public string getVersion()
        {
            return "1.0.0-standin";
        }

        public void releaseSDK()
        {
            inited = false;
            user = null;
            initListener = null;
        }

        /// <summary>The signed-in account's Java object.</summary>
        public class Account
        {
            private readonly string userId, nick, accessToken = Guid.NewGuid().ToString("N");

            public Account(string userId, string nick)
            {
                this.userId = userId;
                this.nick = nick;
            }

            public string getUserId() => userId;
            public string getNick() => nick;
            public string getType() => "hykb";
            public string getAccessToken() => accessToken;
        }

        /// <summary>An order's Java object, as built from the pay json.</summary>
        public class PayInfo
        {
            private readonly string goodsName, cpOrderId, ext;
            private readonly int money;

            public PayInfo(string goodsName, int money, string cpOrderId, string ext)
            {
                this.goodsName = goodsName;
                this.money = money;
                this.cpOrderId = cpOrderId;
                this.ext = ext;
            }

            public string getGoodsName() => goodsName;
            public int getMoney() => money;
            public string getCpOrderId() => cpOrderId;
            public string getExt() => ext;
        }
    }
}
