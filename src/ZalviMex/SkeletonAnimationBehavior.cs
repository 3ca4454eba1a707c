using UnityEngine;
using System;
using DG.Tweening;

namespace ZalviMex
{
    /// <summary>
    /// Wraps a SkeletonAnimation with facing, movement and animation calls. Facing works by
    /// flipping the x scale toward a target point. bRightData inverts the flip for skeleton assets
    /// whose name contains "(R)". DoMove tweens the root linearly. The PlayAction overloads
    /// remember the last animation name and ignore a repeat request unless forced. StopAction
    /// clears that name and sets the time scale to 0, so the next request plays again.
    /// </summary>
    public class SkeletonAnimationBehavior : MonoBehaviour
    {
        public SkeletonAnimation MyAnimation;

        private Transform MyTransform;
        private Transform AnimationTran;

        private bool bRightData;

        void OnDestroy()
        {
            MyTransform = null;
            AnimationTran = null;
            MyAnimation = null;
        }
        void Awake()
        {
            MyTransform = transform;

            if (MyAnimation == null)
                MyAnimation = GetComponentInChildren<SkeletonAnimation>();

            if (MyAnimation != null)
            {
                AnimationTran = MyAnimation.transform;
                // Reads the facing from the asset name. SetRightSkeletonData can override it
                // later.
                bRightData = MyAnimation.skeletonDataAsset.name.Contains("(R)");
            }
        }

        public void SetRightSkeletonData(bool bRight)
        {
            bRightData = bRight;
        }

        public void SetPosition(Vector3 inPos)
        {
            if (MyTransform != null)
                MyTransform.position = inPos;
        }

        public void SetLocalPosition(Vector3 inPos)
        {
            if (MyTransform != null)
                MyTransform.localPosition = inPos;
        }

        public void RotateDirection(Vector3 inDir)
        {
            // A target to the right flips x negative. For example, at x 0 aiming at x 5 gives
            // scale (-1, …) from (1, …). A right-facing asset gives the opposite.
            bool bRote = MyTransform.position.x < inDir.x;
            if (bRightData)
                bRote = !bRote;

            Vector3 tmpScale = MyTransform.localScale;
            tmpScale.x = Mathf.Abs(tmpScale.x);
            tmpScale.x = tmpScale.x * (bRote ? -1f : 1f);
            MyTransform.localScale = tmpScale;
        }

        public void RotateSkeletonDirection(Vector3 inDir)
        {
            if (AnimationTran == null)
                return;

            // Compares the skeleton's own position, and an equal x counts as a flip.
            bool bRote = AnimationTran.position.x <= inDir.x;
            if (bRightData)
                bRote = !bRote;

            // Takes its size from the root's scale but writes it to the skeleton child.
            Vector3 tmpScale = MyTransform.localScale;
            tmpScale.x = Mathf.Abs(tmpScale.x);
            tmpScale.x = tmpScale.x * (bRote ? -1f : 1f);
            AnimationTran.localScale = tmpScale;
        }

        public void DoMove(Vector3 inDir, float duration, TweenCallback inCallback = null, bool bRotate = true)
        {
            if (bRotate)
                RotateSkeletonDirection(inDir);

            if (MyTransform != null)
                MyTransform.DOMove(inDir, duration).SetEase(Ease.Linear).OnComplete(inCallback).SetAutoKill(true);
        }

        string strFinalAnimation;
        public void PlayAction(E_Anim inAnim, float inTime = 1f, bool inLoop = false)
        {
            PlayAction(ManagerInfo.Animation(inAnim), inTime, inLoop, false);
        }
        public void PlayAction(string inAnim, float inTime = 1f, bool inLoop = false, bool bForce = false)
        {
            // A repeated name is ignored so the animation doesn't restart; bForce overrides this.
            if (strFinalAnimation == inAnim && !bForce)
                return;
            strFinalAnimation = inAnim;

            MyAnimation.PlayAnim(inAnim, inTime, inLoop);
        }

        public void PlayAction(E_Anim inAnim, float inTime, Action inComplete, bool inLoop = false)
        {
            string inFinalA = ManagerInfo.Animation(inAnim);
            if (strFinalAnimation == inFinalA)
                return;
            strFinalAnimation = inFinalA;

            MyAnimation.PlayAnim(inFinalA, inTime, inComplete, inLoop);
        }

        public void PlayAction(E_Anim inAnim, Vector3 inDir, float inTime = 1f, bool inLoop = false)
        {
            // Turns toward inDir even when the animation request below is ignored as a repeat.
            RotateSkeletonDirection(inDir);

            string inFinalA = ManagerInfo.Animation(inAnim);
            if (strFinalAnimation == inFinalA)
                return;
            strFinalAnimation = inFinalA;

            MyAnimation.PlayAnim(inFinalA, inTime, inLoop);
        }

        public void StopAction()
        {
            strFinalAnimation = string.Empty;
            MyAnimation.SetTimeScale(0);
        }

        public void PlayActionAndMove(E_Anim inAnim, Vector3 inDir, float inDuration, float inTime = 1f, bool inLoop = false, TweenCallback inCallback = null, bool bRotate = true)
        {
            DoMove(inDir, inDuration, inCallback, bRotate);
            // Always requests a looping animation, whatever inLoop is.
            PlayAction(inAnim, inDir, inTime, true);
        }
    }
}
