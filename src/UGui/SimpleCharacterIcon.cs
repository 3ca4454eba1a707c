/*
 * Small icon for a baseCharacter that shows its icon sprite and join type, or the empty
 * placeholder when there is no data or the character is not enabled. Refresh(int) first looks the
 * character up by id.
 */
namespace UGui
{
    using UGui;
    using UnityEngine;
    using UnityEngine.UI;

    public class SimpleCharacterIcon : BaseChildComponent
    {
        public Image ImageIcon;
        public EnumIcon TypeIcon;
        public GameObject EmptyObject;

        baseCharacter Character
        {
            get { return (baseCharacter)Data; }
        }

        public override void OnRefresh()
        {
            bool bValid = Data != null;
            // A character that is set but not enabled also counts as empty.
            if (Data != null)
                bValid = Character.Enable;

            UIHelper.SetActive(EmptyObject, !bValid);
            if (!bValid)
                return;

            ManagerBundle.GameBundle.GetSpriteAsync(Character.IconID, E_BundleKind.Icon_Characters, ImageIcon, true);
            TypeIcon.SetEnum((int)Character.JoinType);
        }

        public void Refresh(baseCharacter inData)
        {
            Data = inData;
            OnRefresh();
        }

        public void Refresh(int inId)
        {
            Refresh(ManagerData.GameData.GetCharacter(inId));
        }
    }
}
