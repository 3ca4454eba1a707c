using System;
using System.Collections;
using UnityEngine;
using UGui;

/// <summary>
/// The result page of a single draw: one GachaResultIcon, revealed after the spawn delay.
/// </summary>
public class GachaResultSingle : MonoBehaviour
{
    public GachaResultIcon ResultIcon;

    public OwnerKindData Data { get; protected set; }

    private float _spawnSec;

    public void Resort(Canvas inParentCanvas, int inSortOrder)
    {
        if (ResultIcon != null)
        {
            ResultIcon.Resort(inParentCanvas, inSortOrder);
        }
    }

    public void Refresh(OwnerKindData inData, float inSpawnSec)
    {
        // Stopping here drops a reveal still waiting from the previous data, and its callback is
        // never called.
        StopAllCoroutines();
        Data = inData;
        _spawnSec = inSpawnSec;
        if (ResultIcon != null)
        {
            ResultIcon.Refresh(inData);
        }
    }

    public void Play(Action inFinished)
    {
        // Restarting drops the previous wait; that call's inFinished never runs.
        StopAllCoroutines();
        StartCoroutine(ProcessPlay(inFinished));
    }

    private IEnumerator ProcessPlay(Action inFinished)
    {
        // With a delay of zero or less, the icon plays and inFinished runs before Play returns.
        if (_spawnSec > 0f)
        {
            yield return new WaitForSeconds(_spawnSec);
        }
        if (ResultIcon != null)
        {
            ResultIcon.Play();
        }
        if (inFinished != null)
        {
            inFinished();
        }
    }
}
