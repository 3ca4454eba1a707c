/*
 * Detail view for one character. Refresh fills the title, description and sex icon, and loads the
 * picture, tinted by unlock state. For an unlocked character with a loadable model, it also starts
 * a Spine skeleton in idle. Clicking the model plays the next available action from a fixed list,
 * but only while it is idle; completion returns it to an idle loop. mIsPet records whether the
 * last full refresh was for a pet or an enemy, and this limits how far the action cycle goes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumCharDetail : MonoBehaviour
    {
        /// <summary>
        /// Static, so the action cycle position is shared by every AlbumCharDetail instance and
        /// survives refreshes.
        /// </summary>
        public static int loopIdx = 0;
        /// <summary>
        /// The id last requested; a repeat request for the same id returns before any work.
        /// </summary>
        public int ID;

        #region UI
        public Text TitleText;
        public Text DescText;
        public EnumIcon SexEnum;
        public Image PictureImage;

        public SkeletonAnimation SkeleAnim;
        public Button InteractiveButton;
        #endregion

        #region Constant
        /// <summary>
        /// Used when a breed is set, for example breed "Fox" and name "Kit" give "Fox - Kit".
        /// </summary>
        public static readonly string sStrTitleFormat = "{0} - {1}";
        public static readonly E_Anim[] sPetAnimList = { E_Anim.Atk, E_Anim.Atk2, E_Anim.Win, E_Anim.Buff };
        public static readonly E_Anim[] sEnemyAnimList = { E_Anim.Atk, E_Anim.Atk2 };
        #endregion

        #region Variable
        bool mIsPet = true;
        #endregion

        #region Public Methods
        public void Refresh(int inID, bool bPet = true)
        {
            // Clear Content
            if (inID == 0)
            {
                // Id 0 clears the content. If id 0 is already shown, the early return that follows
                // keeps it cleared.
                Reset();
            }

            // Returning here also leaves mIsPet unchanged, even if bPet differs from the last
            // call.
            if (ID == inID) { return; }

            ID = inID;

            Reset();

            // 隱藏
            baseCharacter _data = ManagerData.GameData.GetCharacter(inID);
            // Disabled characters stay in the cleared state. ID is already updated, but mIsPet is
            // not.
            if (!_data.Enable) { return; }

            UIHelper.SetText(TitleText, string.IsNullOrEmpty(_data.Breed) ? _data.Name : string.Format(sStrTitleFormat, _data.Breed, _data.Name));
            UIHelper.SetText(DescText, _data.Description);
            UIHelper.SetEnum(SexEnum, (int)_data.SexType);

            // 圖像
            UIHelper.SetEnable(PictureImage, true);
            ManagerBundle.GameBundle.GetSpriteAsync(_data.PictureID, E_BundleKind.Characters, PictureImage);

            // Unlock
            bool bUnlock = bPet ? ManagerSave.Player.CheckCharacter(ID) : ZalviMex.AlbumHelper.IsEnemyUnlock(_data.UnlockEventFlag);
            // Both tints have alpha 0.25. Unlocked pictures are tinted white and locked ones
            // black.
            UIHelper.SetColor(PictureImage,bUnlock ? new Color(1,1,1,0.25f) : new Color(0,0,0,0.25f) );

            // Texture
            if (SkeleAnim != null && bUnlock)
            {
                // Scale
                Transform trans = SkeleAnim.transform;
                trans.localScale = Vector3.one * _data.AlbumScaleSize;
                // The model keeps its rotation when the battle mold's sData contains "R";
                // otherwise it is turned 180 degrees on Y.
                trans.localEulerAngles = _data.BattleMold.sData.Contains("R") ? Vector3.zero : new Vector3(0, 180, 0);

                if (SkeleAnim.skeletonDataAsset != null) { SkeleAnim.Clear(); }

                // If the asset does not load, the skeleton stays hidden and the button stays
                // non-interactable, as Reset left them.
                SkeletonDataAsset modelSource = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + _data.BattleMold.sData);
                if (modelSource != null)
                {
                    UIHelper.SetInteractable(InteractiveButton, true);
                    UIHelper.SetActive(SkeleAnim, true);
                    SkeleAnim.Init(modelSource, _data.BattleMold.sName, ManagerInfo.Animation(E_Anim.Idle));
                }
            }

            // Reached only after a full refresh of an enabled character.
            mIsPet = bPet;
        }
        #endregion

        #region Private Methods
        void Reset()
        {
            UIHelper.SetText(TitleText, string.Empty);
            UIHelper.SetText(DescText, string.Empty);
            UIHelper.SetEnum(SexEnum, 0);
            UIHelper.SetEnable(PictureImage, false);
            UIHelper.SetInteractable(InteractiveButton, false);
            UIHelper.SetActive(SkeleAnim, false);
        }
        #endregion

        public void OnCharClick()
        {
            if (SkeleAnim == null) { return; }
            // Clicks during a non-idle animation are ignored, so an action is never interrupted.
            if (!SkeleAnim.AnimationName.Equals(ManagerInfo.Animation(E_Anim.Idle))) { return; }

            GetNextAnim();
            // This always reads sPetAnimList. In enemy mode loopIdx stays at 0 or 1, and those two
            // entries equal sEnemyAnimList.
            SkeleAnim.PlayAnim(ManagerInfo.Animation(sPetAnimList[loopIdx]), 1, OnComplete, false);
        }

        void GetNextAnim()
        {
            int nTryCount = 0;
            // The search is bounded by the list length. If no action exists on the skeleton,
            // loopIdx comes back to where it started, and that action is played anyway.
            while(nTryCount < (mIsPet ? sPetAnimList.Length : sEnemyAnimList.Length))
            {
                // loopIdx is incremented, then wrapped. In pet mode with loopIdx 3, it becomes 4 %
                // 4 = 0.
                loopIdx = ++loopIdx % (mIsPet ? sPetAnimList.Length : sEnemyAnimList.Length);
                if (SkeleAnim.IsAnimationExist(ManagerInfo.Animation(sPetAnimList[loopIdx]))) { break; }
                nTryCount++;
            }
        }

        void OnComplete()
        {
            // The final true makes idle loop again after the one-shot action.
            if(SkeleAnim != null) { SkeleAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 1, true); }
        }
    }
}
