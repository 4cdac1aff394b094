/*
 * A serializable snapshot of one game's server-side state: the current stage and rewind type,
 * server timestamps in milliseconds, round and loop counters, the player IDs around the current
 * turn, paint and answer data, scores and cached rewind paints. Both Unity field serialization and
 * Newtonsoft JSON can read these public fields. Two computed properties turn the millisecond
 * timestamps into UTC DateTime values, and ToString dumps the whole struct as JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public struct GameStateJson
{
    [SerializeField]
    public int Version;

    [Serializable]
    public enum GameState
    {
        /// <summary>
        /// Both serializers store enum values as integers here, so inserting or reordering members
        /// changes what saved or received stage numbers mean.
        /// </summary>
        Prepare,
        PrepareTick,
        Choosing,
        Painting,
        Answering,
        Rewinding,
        Rating,
        OwnerRating,
        OwnerRatingConfirm,
        Final
    }
    [SerializeField]
    public GameState Stage;

    [Serializable]
    public enum Rewinding
    {
        None,
        Choose,
        Paint,
        Answer
    }
    [SerializeField]
    public Rewinding RewindingType;


    /// <summary>
    /// Read as milliseconds: StartUTC multiplies it by TimeSpan.TicksPerMillisecond before adding
    /// Constants.TickFrom1970.
    /// </summary>
    [SerializeField]
    public long StartServerUTC;

    [SerializeField]
    public long CurrentServerUTC;

    [SerializeField]
    public float TotalTickTime;

    [SerializeField]
    public string[] Selection;

    [SerializeField]
    public string Question;

    [SerializeField]
    public string CurRate;

    [SerializeField]
    public int TotalRound;

    [SerializeField]
    public int NowRound;

    [SerializeField]
    public int TotalLoop;

    [SerializeField]
    public int NowLoop;

    [Serializable]
    public enum eConfirmState
    {
        None,
        NullOffLine,
        NullOnLine,
        ValueOnLine,
        ValueOnLintIllegal
    }

    [SerializeField]
    public eConfirmState ConfirmState;

    [SerializeField]
    public int ConfirmSeed;

    [SerializeField]
    public string[] Paint;

    [SerializeField]
    public string[] PaintsOwner;

    [SerializeField]
    public string PrevPlayerID;

    [SerializeField]
    public string ThisPlayerID;

    [SerializeField]
    public string NextPlayerID;

    [SerializeField]
    public string Text;

    [SerializeField]
    public string Answer;

    [SerializeField]
    public bool EndWithPainting;

    [SerializeField]
    public string FinalAnswer;

    [SerializeField]
    public string[] FinalPaint;

    [SerializeField]
    public string StartPlayerID;

    [SerializeField]
    public Dictionary<string, int> Scores;

    [SerializeField]
    public Dictionary<string, PaintCache> RewindingPaints;

    /// <summary>
    /// Holds the same three paint and confirm fields as the top-level state, so one rewind entry
    /// can be stored per key in RewindingPaints.
    /// </summary>
    [Serializable]
    public struct PaintCache
    {
        public string[] Paint;
        public eConfirmState ConfirmState;
        public int ConfirmSeed;
    }

    [Serializable]
    public struct Score
    {
        public string player;
        public int score;
    }

    /// <summary>
    /// Example: StartServerUTC = 1500 gives 1500 * 10000 = 15,000,000 ticks, plus
    /// Constants.TickFrom1970, as a UTC DateTime.
    /// </summary>
    public DateTime StartUTC => new DateTime(StartServerUTC * TimeSpan.TicksPerMillisecond + Constants.TickFrom1970, DateTimeKind.Utc);

    /// <summary>
    /// A CurrentServerUTC of zero means no current time has been set, so the start time is used
    /// instead.
    /// </summary>
    public DateTime CurrentServerTime => new DateTime((CurrentServerUTC == 0 ? StartServerUTC : CurrentServerUTC) * TimeSpan.TicksPerMillisecond + Constants.TickFrom1970, DateTimeKind.Utc);


    public string GetPrevPlayer()
    {
        return PrevPlayerID;
    }

    public void SomeJson()
    {
       
    }
     /// <summary>
     /// Newtonsoft also writes the public get-only properties StartUTC and CurrentServerTime, so
     /// the output has two more DateTime fields than the stored ones.
     /// </summary>
     public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
