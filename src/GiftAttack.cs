using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex;

/// <summary>
/// The gift that the tap mini-game hits: counts the taps, and holds the result tiers, each
/// reached while the tap count is at most its HitCount (ordered by rising HitCount; the last one
/// is the count that destroys the gift).
/// </summary>
public class GiftAttack : MonoBehaviour
{
    [Serializable]
    public class GiftParam
    {
        public int HitCount;
        public eLittleGameResult Result;
    }

    public List<GiftParam> Params = new List<GiftParam>();

    public int HitCount { get; protected set; }

    /// <summary>Starts a new game: no tap counted.</summary>
    public void Reset()
    {
        HitCount = 0;
    }

    public void OnHit()
    {
        HitCount++;
    }
}
