/*
 * Wraps one Spine character model used in the recruit animation. It loads the character's art,
 * sets the renderer's sorting layer and order, and plays named animations. Awake fills any
 * unassigned references from children. SetCharacter initialises the skeleton with the character's
 * art and the Idle animation, and PlayAnimation then switches clips on that skeleton.
 */
namespace ZalviMex
{
    using UnityEngine;

    public class RecruitSpineCharacter : MonoBehaviour
    {
        public SourceLoader CharacterLoader;
        public MeshRenderer CharacterRenderer;
        public SkeletonAnimation CharacterSkeletion;
        
        public unitCharacter UnitCharacter { get; protected set; }

        private void Awake()
        {
            if (CharacterLoader == null)
                CharacterLoader = GetComponentInChildren<SourceLoader>();

            if (CharacterRenderer == null)
                CharacterRenderer = GetComponentInChildren<MeshRenderer>();

            if (CharacterSkeletion == null)
                CharacterSkeletion = GetComponentInChildren<SkeletonAnimation>();
        }

        public void SetCharacter(int inCharacterId)
        {
            // Prefers the player's own copy and falls back to static data. The owned copy is what
            // CosplayArtSource receives when one exists.
            UnitCharacter = ManagerSave.Player.FindCharacter(inCharacterId);
            if (UnitCharacter == null)
            {
                UnitCharacter = new unitCharacter();
                UnitCharacter.SetData(inCharacterId);
            }
            
            if (UnitCharacter == null)
            {
                Debug.LogWarning("RecruitSpineCharacter init failed");
                return;
            }

            var artSource = unitCharacterHelper.CosplayArtSource(UnitCharacter);
            
            if (CharacterSkeletion != null)
                CharacterSkeletion.Init(artSource.Module.SData, artSource.Module.SkinName, "Idle");
        }

        public void SetLayerOrder(int inLayerId, int inOrder)
        {
            // Looks the renderer up again in case it is still unset when this is called.
            if (CharacterRenderer == null)
                CharacterRenderer = GetComponentInChildren<MeshRenderer>();

            if (CharacterRenderer == null)
            {
                Debug.LogWarning("RecruitSpineCharacter Set layer order failed");
                return;
            }

            CharacterRenderer.sortingLayerID = inLayerId;
            CharacterRenderer.sortingOrder = inOrder;
        }

        public void PlayAnimation(E_Anim inAnim, float inTimeScale = 1f, bool bLoop = true)
        {
            if (CharacterSkeletion == null)
                return;
            
            // Falls back to Idle when the skeleton lacks the requested clip, so a missing Run clip
            // still plays Idle at the given time scale.
            if (!CharacterSkeletion.IsAnimationExist(ManagerInfo.Animation(inAnim)))
                inAnim = E_Anim.Idle;
            CharacterSkeletion.PlayAnim(ManagerInfo.Animation(inAnim), inTimeScale, bLoop);
        }
    }
}
