using System;
using UnityEngine;

/// <summary>
/// The game's service settings, shipped as the text asset Resources/DrawGameSettings.json and read
/// once on first use.
/// </summary>
[Serializable]
public class DrawGameSettings
{
    /// <summary>MGOBE game id, secret key and server address.</summary>
    public string mgobeAPPID;
    public string mgobeKey;
    public string mgobeURL;

    /// <summary>Base address of the cloud functions (ban lookup, dictionaries, reports, word filter), ending with '/'.</summary>
    public string cloudFunctionsURL;

    private static DrawGameSettings setting;

    public static DrawGameSettings Setting
    {
        get
        {
            if (setting == null)
            {
                var asset = Resources.Load<TextAsset>("DrawGameSettings");
                if (asset == null)
                {
                    Debug.LogError("找不到配置文件 DrawGameSettings");
                    return new DrawGameSettings();
                }

                setting = JsonUtility.FromJson<DrawGameSettings>(asset.text);
            }

            return setting;
        }
    }
}
