/*
 * Counts teleport events that match TeleportId and TeleportMap. Once the count reaches Threshold,
 * it sets CheckProgramEnable, and ProcessFatVelnefen then swaps a skeleton's data to the asset at
 * FatVelnefenPath. The swap keeps the current animation name and time scale and logs an analytics
 * event.
 */
using UnityEngine;
using ZalviMex;
using UGui;

namespace ZalviMex
{
    public class FatVelnefenProgram : Util.Framework 
    {
        public const string FatVelnefenPath = "10002 SData(R)";
        public const string FatSkinName = "10002";
        public const string ThinVelnefenPath = "10001 SData(R)";
        public const string ThinSkinName = "10001";
        public const int TeleportId = 100011;
        public const string TeleportMap = "Map_Title_20001";
        public const int Threshold = 7;

        private int counter;
        public bool CheckProgramEnable;

        public void CheckThreshold(EventTeleport inEvent)
        {
            if (inEvent == null) return;
            if (inEvent.TeleportId == TeleportId && inEvent.TeleportMessage == TeleportMap)
            {
                AddCounter();
            }
        }

        public void AddCounter()
        {
            // With Threshold 7, the seventh matching event sets the flag. ClearFlag resets only
            // the counter, so once the flag is set it stays set.
            counter++;
            if (counter >= Threshold)
            {
                CheckProgramEnable = true;
            }
        }

        public void ClearFlag()
        {
            counter = 0;
        }

        public void ProcessFatVelnefen(SkeletonAnimation inSkAnim)
        {
            if (CheckProgramEnable) LoadFatVelnefen(inSkAnim);
        }

        public void LoadFatVelnefen(SkeletonAnimation inSkAnim)
        {
            if (inSkAnim == null) return;
            // Only skeletons with no data asset, or with an asset named ThinVelnefenPath, are
            // swapped. Skeletons using any other asset are left unchanged.
            if (inSkAnim.skeletonDataAsset != null && inSkAnim.skeletonDataAsset.name != ThinVelnefenPath) return;

            float animSpeed = inSkAnim.timeScale;
            string animName = inSkAnim.AnimationName;
            // An empty animation name falls back to Idle, so Init always gets a name to start
            // with.
            if (string.IsNullOrEmpty(animName))
            {
                animName = E_Anim.Idle.ToString();
            }
            var fat = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + FatVelnefenPath);
            if (fat == null) return;
            inSkAnim.Init(fat, FatSkinName, animName, true);
            // The time scale read before Init is applied again, so the new data plays at the old
            // speed.
            inSkAnim.SetTimeScale(animSpeed);

            Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(new EventHitBuilder().SetEventCategory(eTrackerEvent.FatProgram.ToString()).SetEventAction("Fat"));
        }
    }
}
