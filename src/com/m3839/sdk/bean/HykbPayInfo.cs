using System;
using UnityEngine;

namespace com.m3839.sdk.bean
{
    /// <summary>An order: sent to the SDK as json by <see cref="HykbPlatform.pay"/>, read back from its Java object in the pay result.</summary>
    [Serializable]
    public class HykbPayInfo
    {
        public string goodsName;
        /// <summary>Price in yuan.</summary>
        public int money;
        public string cpOrderId;
        public string ext;

        public HykbPayInfo()
        {
        }

        public HykbPayInfo(AndroidJavaObject payInfo)
        {
            if (payInfo == null) return;
            goodsName = payInfo.Call<string>("getGoodsName", Array.Empty<object>());
            money = payInfo.Call<int>("getMoney", Array.Empty<object>());
            cpOrderId = payInfo.Call<string>("getCpOrderId", Array.Empty<object>());
            ext = payInfo.Call<string>("getExt", Array.Empty<object>());
        }
    }
}
