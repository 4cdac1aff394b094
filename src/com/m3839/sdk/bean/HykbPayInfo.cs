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
            goodsName = payInfo.Call<string>("getGoodsName");
            money = payInfo.Call<int>("getMoney");
            cpOrderId = payInfo.Call<string>("getCpOrderId");
            ext = payInfo.Call<string>("getExt");
        }
    }
}
