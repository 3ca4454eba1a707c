using System;
using System.Collections.Generic;

/// <summary>
/// One difficulty level of a battle in the NewBattle table.
/// </summary>
[Serializable]
public class unitBattleInfo
{
    /// <summary>0 for the empty level GetNewBattleInfo gives for an unknown battle.</summary>
    public int ID;

    /// <summary>Whether the battle can be played at this difficulty.</summary>
    public bool Enable;

    /// <summary>The biscuits (stamina) one play costs.</summary>
    public int Biscuit;

    /// <summary>The ticket one play costs instead of biscuits; 0 or less means the battle costs biscuits.</summary>
    public int TicketId;

    /// <summary>
    /// The skill targets of the items advised for the battle, one per item slot; None asks for an
    /// item named by a stage condition (SpecificItemUsed or SpecificItemToBoss).
    /// </summary>
    public E_SkillKind_Target[] AdviceItemsKind = new E_SkillKind_Target[0];

    /// <summary>The conditions of the battle's stars, in star order.</summary>
    public List<StarCondition> Stars = new List<StarCondition>();

    /// <summary>The rewards the battle can give, each with its chance.</summary>
    public List<baseGift> GiftList = new List<baseGift>();

    /// <summary>The level the battle is meant for; 0 means none is set and the enemies' level is used.</summary>
    public int AdviceLevel;

    /// <summary>The map (scenery) the battle is fought on.</summary>
    public string SceneryID = string.Empty;

    /// <summary>The difficulty this level is (its place in unitBattle.LevelInfo).</summary>
    public eBattleDifficulty eDifficulty;

    /// <summary>The picture behind the battle's pause screen; empty for the default one.</summary>
    public string Background = string.Empty;

    public List<unitWave> Waves = new List<unitWave>();

    /// <summary>Characters that join the player's team in this battle.</summary>
    public List<baseEnemy> Helpers = new List<baseEnemy>();

    /// <summary>The battle's own music; empty for the normal or boss battle music.</summary>
    public string BGM = string.Empty;

    /// <summary>
    /// The elements of the enemies of all waves, each once, in the order first met (the hawk
    /// report's hint); enemies with no character or no element are left out.
    /// </summary>
    public List<E_Property> EnemyProperty
    {
        get
        {
            List<E_Property> result = new List<E_Property>();
            foreach (unitWave wave in Waves)
            {
                foreach (baseEnemy enemy in wave.Enemys)
                {
                    unitCharacter character = enemy.Character;
                    if (character == null || character.Property == E_Property.None || result.Contains(character.Property))
                        continue;
                    result.Add(character.Property);
                }
            }
            return result;
        }
    }
}
