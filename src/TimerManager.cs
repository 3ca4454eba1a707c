using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs callbacks after a delay; it lives on the FrameworkManager, so timers outlast scene
/// loads.
/// </summary>
public class TimerManager : Util.Framework
{
    /// <summary>
    /// Runs inCallback after inSeconds of game time.
    /// </summary>
    public void StartTimer(float inSeconds, Action inCallback)
    {
        StartCoroutine(ProcessTimer(inSeconds, inCallback));
    }

    private IEnumerator ProcessTimer(float inSeconds, Action inCallback)
    {
        yield return new WaitForSeconds(inSeconds);
        if (inCallback != null)
        {
            inCallback();
        }
    }
}
