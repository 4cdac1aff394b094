/*
 * Holds plain command structs, one per request kind. Each sets a fixed cmd code in its static Get
 * factory and copies the caller's arguments into public fields. The structs keep no state and
 * check nothing, and the suppressed naming rule lets their members stay lower-case.
 */
using System.Collections.Generic;

/// <summary>
/// Only a container for the nested structs; it has no members of its own.
/// </summary>
public class NetworkCommand
{
    /// <summary>
    /// 获取当前状态
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct GetCurrentStage
    {
        /// <summary>
        /// Only Get fills cmd, so a struct made with new or default has a null cmd.
        /// </summary>
        public string cmd;

        /// <summary>
        /// Each call returns a fresh value, so changing one copy never affects another.
        /// </summary>
        public static GetCurrentStage Get() => new GetCurrentStage
        {
            cmd = "GCS"
        };
    }

    /// <summary>
    /// 玩家准备
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct PlayerReady
    {
        public string cmd;

        public static PlayerReady Get() => new PlayerReady
        {
            cmd = "RD"
        };
    }

    /// <summary>
    /// 玩家取消准备
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct PlayerCancelReady
    {
        public string cmd;

        public static PlayerCancelReady Get() => new PlayerCancelReady
        {
            cmd = "CRD"
        };
    }

    /// <summary>
    /// 玩家选择目标
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct PlayerChooseWord
    {
        public string cmd;
        /// <summary>
        /// The index is passed through as given, with no range check.
        /// </summary>
        public int index;

        public static PlayerChooseWord Get(int _index)
            => new PlayerChooseWord
            {
                cmd = "CW",
                index = _index
            };
    }

    /// <summary>
    /// 玩家提交答案
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct PlayerConfirmAnswer
    {
        public string cmd;
        public int round;
        /// <summary>
        /// Holds the answer text exactly as the caller gave it.
        /// </summary>
        public string answer;

        /// <summary>
        /// The text comes first here, although the round field comes before the answer field, so
        /// swapped arguments would not compile because the types differ.
        /// </summary>
        public static PlayerConfirmAnswer Get(string answerText, int round)
            => new PlayerConfirmAnswer
            {
                cmd = "AS",
                round = round,
                answer = answerText
            };
    }

    /// <summary>
    /// 玩家提交画作
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct PlayerConfirmPaint
    {
        public string cmd;
        public int round;
        /// <summary>
        /// Holds the paint data string exactly as the caller gave it.
        /// </summary>
        public string paint;
        /// <summary>
        /// Copied unchanged from the isFinal argument.
        /// </summary>
        public bool isFinal;

        public static PlayerConfirmPaint Get(string paintData, int round, bool isFinal)
            => new PlayerConfirmPaint
            {
                cmd = "PT",
                round = round,
                paint = paintData,
                isFinal = isFinal,
            };
    }
    
    /// <summary>
    /// 玩家投票
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct PlayerVote
    {
        public string cmd;
        /// <summary>
        /// Carries the caller's bool unchanged.
        /// </summary>
        public bool good;

        public static PlayerVote Get(bool isGood)
            => new PlayerVote
            {
                cmd = "VT",
                good = isGood
            };
    }

    /// <summary>
    /// 房主投票
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct OwnerVote
    {
        public string cmd;
        /// <summary>
        /// The ID comes straight from the argument, unchecked and possibly null.
        /// </summary>
        public string playerId;

        public static OwnerVote Get(string votePlayerID)
            => new OwnerVote
            {
                cmd = "OR",
                playerId = votePlayerID
            };
    }
    
    /// <summary>
    /// 回到房间
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct BackToRoom
    {
        /// <summary>
        /// Like GetCurrentStage, this carries only its code.
        /// </summary>
        public string cmd;

        public static BackToRoom Get()
            => new BackToRoom
            {
                cmd = "CF"
            };
    }

    /// <summary>
    /// 提取玩家的答案画图
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    public struct FetchPaintCache
    {
        public string cmd;
        /// <summary>
        /// Filled with a snapshot array, so later changes to the source list do not change the
        /// command.
        /// </summary>
        public string[] playerIds;

        /// <summary>
        /// ToArray copies the list now; a null list throws a NullReferenceException.
        /// </summary>
        public static FetchPaintCache Get(List<string> playerIDs)
            => new FetchPaintCache
            {
                cmd = "GRPS",
                playerIds = playerIDs.ToArray()
            };
    }
}
