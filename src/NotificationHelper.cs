using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's local notifications that the game has scheduled, by type.
/// </summary>
public static class NotificationHelper
{
    public enum ENofiticationType
    {
        /// <summary>Every type; also the key of the player's master switch.</summary>
        All,
    }

    // The type of each scheduled notification.
    private static readonly List<ENofiticationType> _scheduled = new List<ENofiticationType>();

    /// <summary>
    /// Cancels the scheduled notifications of inType; All cancels every one.
    /// </summary>
    public static void CancelByType(ENofiticationType inType)
    {
        int count = _scheduled.RemoveAll(x => inType == ENofiticationType.All || x == inType);
        Debug.Log("NotificationHelper: cancelled " + count + " notification(s) of type " + inType);
    }
}
