using DG.Tweening;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// The toilet show of a conversation line (eTalkEffect.Toilet): the avatar object appears and
    /// the show's tweens play from the start; TalkNormalUI waits the time Play returns and then hides
    /// the avatar again.
    /// </summary>
    public class TalkToiletUI : MonoBehaviour
    {
        public GameObject AvatarObject;

        /// <summary>The tweens of the show; none found in the children when left empty.</summary>
        public DOTweenAnimation[] Tweens;

        /// <summary>
        /// Starts the show and returns how long it lasts: the end of its longest tween, delay
        /// included (for example delay 0.5 and duration 1.5 give 2 seconds).
        /// </summary>
        public float Play()
        {
            ShowAvatarObject(true);

            DOTweenAnimation[] tweens = (Tweens != null && Tweens.Length > 0) ? Tweens : GetComponentsInChildren<DOTweenAnimation>();
            float longest = 0f;
            for (int i = 0; i < tweens.Length; i++)
            {
                if (tweens[i] == null)
                    continue;

                tweens[i].DORestart();
                float end = tweens[i].delay + tweens[i].duration;
                if (end > longest)
                    longest = end;
            }
            return longest;
        }

        public void ShowAvatarObject(bool bShow)
        {
            UIHelper.SetActive(AvatarObject, bShow);
        }
    }
}
