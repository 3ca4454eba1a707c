/*
 * Fills one candidate slot of a recruit list with a character's name, nickname, breed, feature
 * text and icons. It also sets a two-state recruit label from whether the player already owns that
 * character. Callers pass either a character object or an id. The id overload prefers the player's
 * saved copy and otherwise builds one from static data. Both overloads then store Data and Index
 * and redraw.
 */
using UnityEngine;
using UnityEngine.UI;

using UGui;

public class RecruitCharacterIcon : MonoBehaviour
{
    public Image ImageIcon;
    public Text TextName;
    public Text TextNickName;
    public Text TextBreed;
    public Text TextFeature;

    public EnumIcon FeatureIcon;
    public EnumIcon TypeBoardIcon;
    public EnumIcon TypeTagIcon;

    public EnumText RecruitText;

    public unitCharacter Data { get; protected set; }
    public int Index { get; protected set; }

    public void Refresh(unitCharacter inData, int inIndex)
    {
        Data = inData;
        Index = inIndex;

        RefreshData(Data);
        RefreshButtonText();
    }

    /// <summary>
    /// When the player does not own the character, a new unitCharacter is built from the id, so the
    /// slot still shows base data. The list panel later reads Index to identify this slot.
    /// </summary>
    public void Refresh(int inCharacterId, int inIndex)
    {
        var character = ManagerSave.Player.FindCharacter(inCharacterId);
        if (character == null)
        {
            character = new unitCharacter();
            character.SetData(inCharacterId);
        }

        Refresh(character, inIndex);
    }

    /// <summary>
    /// Label state 1 means the save already holds a character with this DataID, and 0 means it does
    /// not. Nothing changes until Refresh has set Data.
    /// </summary>
    public void RefreshButtonText()
    {
        if (Data == null)
            return;

        var bInserted = ManagerSave.Player.CheckCharacter(Data.DataID);
        UIHelper.SetEnum(RecruitText, bInserted ? 1 : 0);
    }

    protected void RefreshData(unitCharacter inData)
    {
        if (inData == null)
        {
            UIHelper.SetText(TextName, string.Empty);
            UIHelper.SetText(TextNickName, string.Empty);
            UIHelper.SetText(TextBreed, string.Empty);
            UIHelper.SetText(TextFeature, string.Empty);
            UIHelper.SetActive(ImageIcon, false);
        }
        else
        {
            UIHelper.SetText(TextName, inData.Name);
            // The nickname falls back to the plain name when no custom name is set, so both texts
            // then read the same.
            UIHelper.SetText(TextNickName, string.IsNullOrEmpty(inData.CustomName) ? inData.Name : inData.CustomName);
            UIHelper.SetText(TextBreed, inData.Breed);
            UIHelper.SetText(TextFeature, LocalizeManager.Instance.GetMessage("Feature_" + (int)inData.Feature));

            UIHelper.SetEnum(FeatureIcon, (int)inData.Feature);
            // The board icon and the tag icon are keyed by the same JoinType value.
            UIHelper.SetEnum(TypeBoardIcon, (int)inData.Info.JoinType);
            UIHelper.SetEnum(TypeTagIcon, (int)inData.Info.JoinType);

            UIHelper.SetActive(ImageIcon, true);
            ManagerBundle.GameBundle.GetSpriteAsync(inData.Icon, E_BundleKind.Icon_Characters, ImageIcon);
        }
    }
}
