/*
 * Serializable room settings for a drawing game; GetDefault gives paint time 60, the "default"
 * word-list key, at most 16 rounds and one loop.
 */
using UnityEngine;

[System.Serializable]
public struct DrawGameRoomCustomProperties
{
    //绘画时间
    [SerializeField] public int paintTime;

    //词库Key值
    [SerializeField] public string dictName;

    //最大的回合数
    [SerializeField] public int maxRound;
    //重复的循环次数
    [SerializeField] public int loop;

    public static DrawGameRoomCustomProperties GetDefault()
    {
        return new DrawGameRoomCustomProperties()
        {
            paintTime = 60,
            dictName = "default",

            maxRound = 16,
            loop = 1,
        };
    }
}
