/*
 * Shows a skill transition. Refresh sets the skill name, stores the fighter and callback, and
 * loads the fighter's profile sprite asynchronously. When loading returns, Play restarts every
 * DOTweenAnimation under the panel and waits for the longest one before passing the fighter to the
 * callback. OnSkipClick stops that wait and calls back at once. NotifyCallback clears the callback
 * after calling it, so it runs at most once per Refresh.
 */
using ZalviMex;
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;

namespace UGui
{
    public class ActiveSkillPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SkillTransition";

        public UnityEngine.UI.Image CharacterFront;
        public UnityEngine.UI.Image CharacterBack;
        public UnityEngine.UI.Text TextSkillName;

        Action<FighterCommander> mCallback;
        FighterCommander mTempFighter;

        Coroutine tempCoroutine;

        void OnDestroy()
        {
            mCallback = null;
            mTempFighter = null;
            tempCoroutine = null;
        }

        public void Refresh(FighterCommander inFighter, Action<FighterCommander> inCallback)
        {
            UIHelper.SetText(TextSkillName, inFighter.NowSkill.Name);
            mCallback = inCallback;
            mTempFighter = inFighter;
            ManagerBundle.GameBundle.GetSpriteAsync(inFighter.Sources.ProfilePic, E_BundleKind.Characters, (outSprite) =>
            {
                if (outSprite != null)
                {
                    CharacterFront.sprite = outSprite;
                    CharacterBack.sprite = outSprite;
                }
                // Play runs even when no sprite came back, so the transition and callback still
                // happen with the images already shown.
                this.Play();
            });
        }

        void Play()
        {
            var longestTime = 0f;
            var dotweenList = this.gameObject.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < dotweenList.Length; ++i)
            {
                dotweenList[i].DORestart();
                // A tween's length is its delay plus its duration. With tweens of 0.2 + 0.5 and 0
                // + 0.6, the wait is 0.7 seconds.
                var tmpTime = dotweenList[i].delay + dotweenList[i].duration;
                if (longestTime < tmpTime)
                    longestTime = tmpTime;
            }
            tempCoroutine = StartCoroutine(ProcessPlay(longestTime));
        }

        IEnumerator ProcessPlay(float waitTime)
        {
            var startTime = Time.realtimeSinceStartup;
            // Real time since startup is used, so the wait is not stretched or shortened by
            // Time.timeScale.
            while (Time.realtimeSinceStartup < startTime + waitTime)
            {
                yield return new WaitForEndOfFrame();
            }
            NotifyCallback();
        }

        void NotifyCallback()
        {
            if (mCallback != null)
            {
                mCallback(mTempFighter);
                mCallback = null;
                mTempFighter = null;
            }
        }

        public void OnSkipClick()
        {
            if (tempCoroutine != null)
            {
                StopCoroutine(tempCoroutine);
            }
            NotifyCallback();
        }
    }
}
