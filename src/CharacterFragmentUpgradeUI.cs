/*
 * One upgrade option in the info panel: it shows a focus marker and plays the upgrade effect.
 * ShowUpdate stores a callback, plays the particle effect and calls DoTween after VfxWaitTime, or
 * calls it at once when there is no effect.
 */
using System;
using DG.Tweening;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class CharacterFragmentUpgradeUI : MonoBehaviour
{
    public Image ImageFocus;
    public eCharacterTrainingAction Action;

    [Header("升級表現")]
    public ParticleSystem UpgradeVfx;
    public float VfxWaitTime;
    public Vector3 UpgradeScale;
    public float UpgradeDuration;
    public Ease UpgradeEase;
    public Transform UpgradeTarget;
    private Tweener _upgradeTweener;

    /// <summary>
    /// Focus has no field of its own and simply reflects whether ImageFocus is active.
    /// </summary>
    public bool Focus
    {
        get { return UIHelper.GetActive(ImageFocus); }
        set { UIHelper.SetActive(ImageFocus, value); }
    }

    private void Start()
    {
        UIHelper.SetActive(UpgradeVfx, false);
    }

    private Action _vfxDone;
    public void ShowUpdate(Action inVfxDone = null)
    {
        UIAudioHelper.Play(eAudioType.Reward);
        _vfxDone = inVfxDone;
        UIHelper.SetActive(UpgradeVfx, true);
        if (UpgradeVfx != null)
        {
            UpgradeVfx.Play();
            FrameworkManager.GetFramework<TimerManager>().StartTimer(VfxWaitTime, DoTween);
        }
        else
        {
            DoTween();
        }
    }

    protected void DoTween()
    {
        // The stored callback runs once and is cleared. A running tween is killed and the scale
        // reset to 1 before a new two-loop yoyo, so the target grows to UpgradeScale and returns.
        if (_vfxDone != null)
            _vfxDone();
        _vfxDone = null;
        if (_upgradeTweener != null)
        {
            _upgradeTweener.Pause();
            _upgradeTweener.Kill();
        }

        if (UpgradeTarget != null)
        {
            UIAudioHelper.Play(eAudioType.EquipUp);
            UpgradeTarget.transform.localScale = new Vector3(1, 1, 1);
            _upgradeTweener = UpgradeTarget.transform.DOScale(UpgradeScale, UpgradeDuration).SetEase(UpgradeEase).SetLoops(2, LoopType.Yoyo);
        }
    }
}
