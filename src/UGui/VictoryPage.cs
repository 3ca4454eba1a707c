using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;
using ZalviMex.NetworkData;

namespace UGui
{
    /// <summary>
    /// The first page of the victory panel: the stars won, the coins and creative points the battle
    /// gave, and the exp each character of the team gained. The team plays its win animation. The
    /// next button goes on to the panel's next step.
    /// </summary>
    public class VictoryPage : MonoBehaviour
    {
        /// <summary>One icon a star, lit (1) when the star was won, dark (0) when not.</summary>
        public EnumIcon[] StarList;

        public Text CoinText;

        public Text CreativeText;

        /// <summary>The exp icons are made from this under ExpContainer, one a character.</summary>
        public PrizeIcon ExpIcon;

        public GameObject ExpContainer;

        public List<PrizeData> ExpList { get; protected set; }

        /// <summary>
        /// inCharacters is the battle-end result of each character; the exp gained is read against
        /// the saved character, which the victory panel updates only when the battle is left.
        /// </summary>
        public void Show(List<FighterCommander> inFighter, JSONObject inJson, List<BattleEndCharacterData> inCharacters, bool[] inStar)
        {
            for (int i = 0; StarList != null && i < StarList.Length; i++)
            {
                bool won = inStar != null && i < inStar.Length && inStar[i];
                UIHelper.SetEnum(StarList[i], won ? 1 : 0);
            }

            UIHelper.SetText(CoinText, (inJson != null ? inJson.GetIntValue("coin") : 0).ToString());
            UIHelper.SetText(CreativeText, (inJson != null ? inJson.GetIntValue("player_creative_point") : 0).ToString());

            ExpList = new List<PrizeData>();
            if (inCharacters != null)
            {
                for (int i = 0; i < inCharacters.Count; i++)
                {
                    ExpList.Add(CreateExpPrize(inCharacters[i]));
                }
            }

            if (ExpContainer != null && ExpIcon != null)
            {
                List<PrizeIcon> icons = ExpContainer.GetComponentsInChildren(ExpIcon, ExpList.Count);
                for (int i = 0; i < icons.Count; i++)
                {
                    icons[i].SetPrize(ExpList[i]);
                }
            }

            if (inFighter != null)
            {
                for (int i = 0; i < inFighter.Count; i++)
                {
                    if (inFighter[i] == null || inFighter[i].IsEmpty || inFighter[i].IsDead)
                        continue;

                    inFighter[i].PlaySpecifyAnimation(E_Anim.Win, true);
                }
            }
        }

        /// <summary>
        /// The exp prize of one character: the new level and exp from the battle end, the old ones
        /// from the save (none when the character is not owned, as for a friend's helper).
        /// </summary>
        public static PrizeData CreateExpPrize(BattleEndCharacterData inData)
        {
            CharacterExpData exp = new CharacterExpData();
            exp.character_id = inData.character_id;
            exp.character_level = inData.character_level;
            exp.character_exp = inData.character_exp;
            exp.character_allexp = inData.character_allexp;

            unitCharacter saved = ManagerSave.Player.FindCharacter(inData.character_id);
            exp.OldLevel = saved != null ? saved.Level : inData.character_level;
            exp.OldExp = saved != null ? saved.Exp : inData.character_exp;
            exp.OldTotalExp = saved != null ? saved.TotalExp : inData.character_allexp;

            PrizeData prize = new PrizeData(E_OwnerKind.Exp, inData.character_id, exp.TotalExpDiff);
            prize.CharacterExp = exp;
            return prize;
        }

        public void OnNextClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            BattleVictoryPanel panel = GetComponentInParent<BattleVictoryPanel>();
            if (panel != null)
            {
                panel.ShowNext();
            }
        }
    }
}
