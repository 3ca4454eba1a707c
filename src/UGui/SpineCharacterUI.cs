/*
 * Shows a character's cosplay Spine skeleton in the UI and cycles it through a fixed list of
 * animations. Refresh hides and clears the skeleton, loads the character's art data and skin, and
 * starts playback. Each finished animation calls CharacterAutoPaly again, and a click on the
 * character skips to the next animation. The button is disabled when there is no skeleton or no
 * art data.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    public class SpineCharacterUI : MonoBehaviour
    {
        [Header("Spine")]
        public SkeletonAnimation SkeleAnim;

        public MeshRenderer SkeleMesh;

        public Button InteractiveButton;

        /// <summary>
        /// Sets the playback order. Repeated entries such as Run and Walk come up more than once
        /// per cycle.
        /// </summary>
        public static readonly E_Anim[] CosplayAnimList =
        {
            E_Anim.Walk,
            E_Anim.Win,
            E_Anim.Idle,
            E_Anim.Atk,
            E_Anim.Run,
            E_Anim.Run,
            E_Anim.Atk2,
            E_Anim.Walk,
            E_Anim.Daze1,
            E_Anim.Daze2,
            E_Anim.Dig,
            E_Anim.Buff
        };

        /// <summary>
        /// Static, so every SpineCharacterUI instance shares this position. Refresh sets it to -1
        /// so the next step lands on index 0.
        /// </summary>
        public static int loopIdx = 0;
        /// <summary>
        /// Moves the skeleton mesh to the canvas's sorting layer, one order above the canvas, so it
        /// draws in front of it.
        /// </summary>
        public void AddSortingOrder(Canvas inCanvas)
        {
            // For order @ world space UGUI.
            if (SkeleMesh != null && inCanvas != null)
            {
                SkeleMesh.sortingLayerID = inCanvas.sortingLayerID;
                SkeleMesh.sortingOrder = inCanvas.sortingOrder + 1;
            }
        }

        public void Refresh(unitCharacter inCharacter)
        {
            {
                if (inCharacter == null)
                {
                    return;
                }
                // The skeleton is hidden first and shown again only after art data loads, so a
                // character without data leaves it hidden.
                UIHelper.SetActive(SkeleAnim, false);

                if (SkeleAnim == null)
                {
                    Debug.LogWarning("ShopCosplayPanel Skeleton Animation not found.");
                    UIHelper.SetInteractable(InteractiveButton, false);
                }
                else
                {
                    if (SkeleAnim.skeletonDataAsset != null)
                    {
                        SkeleAnim.Clear();
                    }

                    ArtSources artSources = unitCharacterHelper.CosplayArtSource(inCharacter);
                    var tmpData = artSources.Module.SData;

                    if (tmpData == null)
                    {                        
                        UIHelper.SetInteractable(InteractiveButton, false);
                        return;
                    }
                    else
                    {
                        UIHelper.SetActive(SkeleAnim, true);
                        UIHelper.SetInteractable(InteractiveButton, true);
                        SkeleAnim.Init(artSources.Module.SData, artSources.Module.SkinName);
                        loopIdx = -1;
                        CharacterAutoPaly();
                    }
                }
            }
        }

        public void OnCharClick()
        {
            if (SkeleAnim == null)
            {
                return;
            }

            CharacterAutoPaly();
        }

        /// <summary>
        /// Moves to the next animation in the list and skips any the skeleton lacks. Each finished
        /// animation calls this method again, so playback keeps looping. If none of the listed
        /// animations exist, nothing is played.
        /// </summary>
        private void CharacterAutoPaly()
        {
            if (SkeleAnim == null)
            {
                return;
            }

            for (int i = 0; i < CosplayAnimList.Length; i++)
            {
                // Increment, then wrap: -1 becomes 0, and 11 becomes 0 again with 12 entries. Each
                // pass tries one entry, so at most one full cycle is checked.
                loopIdx = ++loopIdx % CosplayAnimList.Length;
                var animationStr = ManagerInfo.Animation(CosplayAnimList[loopIdx]);
                if (SkeleAnim.IsAnimationExist(animationStr))
                {
                    // The completion callback is this method, so playback moves on to the next
                    // available animation.
                    SkeleAnim.PlayAnim(animationStr, 1f, CharacterAutoPaly);
                    return;
                }
            }
        }
    }
}
