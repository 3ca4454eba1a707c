using System.Collections.Generic;
using UnityEngine;
using UGui;

/// <summary>
/// The ability tiers of a bonding combo, one ComboAbilityText each; a tier is marked reached
/// while every member of the team meets its level limit (as baseAlbumTeam.GetVaildAbility sums
/// them).
/// </summary>
public class ComboAbilityUI : MonoBehaviour
{
    public GameObject Container;
    public ComboAbilityText TextTemplate;

    private List<ComboAbilityText> TextList;

    public void Refresh(baseAlbumTeam inData)
    {
        List<TeamAbility> abilities = inData.AbilityList ?? new List<TeamAbility>();
        TextList = Container.GetComponentsInChildren(TextTemplate, abilities.Count);

        List<int> levels = ManagerSave.Player.GetCharacterLevel(inData.TeamList);
        bool reached = true;
        for (int i = 0; i < TextList.Count; i++)
        {
            // Tiers are cumulative: once one is not reached, none after it is.
            reached = reached && abilities[i].CheckLvLimitByLevel(levels);
            TextList[i].SetText(abilities[i].Display);
            TextList[i].SetReached(reached);
        }
    }
}
