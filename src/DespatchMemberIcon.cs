using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// One member slot of a despatch: the character sent (0 for an empty slot) and a mark when the
/// character fits the despatch's wishes.
/// </summary>
public class DespatchMemberIcon : MonoBehaviour
{
    public Text TextName;
    public GameObject EmptyMark;
    public GameObject FitMark;

    public int CharID { get; protected set; }

    public void Refresh(int inCharId, bool inFit)
    {
        CharID = inCharId;
        unitCharacter character = inCharId > 0 ? ManagerSave.Player.FindCharacter(inCharId) : null;
        UIHelper.SetText(TextName, character != null ? character.Name : string.Empty);
        UIHelper.SetActive(EmptyMark, character == null);
        UIHelper.SetActive(FitMark, character != null && inFit);
    }
}
