using System;
using ZalviMex.NetworkData;

/// <summary>
/// An item the player owns: a table row from the Items table with the owned count.
/// </summary>
[Serializable]
public class unitItem
{
    public string UUID = string.Empty;
    public int OwnerCount;
    public baseItem Info = new baseItem();

    public int DataID { get { return Info == null ? 0 : Info.ID; } }
    public string Name { get { return Info.Name; } }
    public string Description { get { return Info.Description; } }
    public string Picture { get { return Info.Picture; } }
    public E_Property Property { get { return Info.Property; } }
    public int Star { get { return Info.Star; } }
    public bool IsAttackTypeIcon { get { return Info.IsAttackTypeIcon; } }
    /// <summary>The table row (Info under the name the battle item bar uses).</summary>
    public baseItem ItemInfo { get { return Info; } }
    public string Icon { get { return Info.IconID; } }
    /// <summary>The hint shown over the item in the battle item bar: its description.</summary>
    public string SimpleDescription { get { return Info.Description; } }
    /// <summary>Seconds the item needs between two uses in a battle.</summary>
    public float CoolDownTime { get { return Info.CoolDownTime; } }
    public int Level = 1;
    public int MaxLevel { get { return Info.MaxLevel; } }
    public bool IsMaxLevel { get { return Level >= MaxLevel; } }

    /// <summary>The item's skills from the Skills table, empty slots (id 0 or less) left out.</summary>
    public baseSkill[] SkillInfo
    {
        get
        {
            if (Info == null || Info.SkillID == null)
                return new baseSkill[0];
            return Array.ConvertAll(Array.FindAll(Info.SkillID, x => x > 0), x => ManagerData.GameData.GetSkill(x));
        }
    }

    /// <summary>The cost of the next level (Level + 1); a blank row when the table has none.</summary>
    public baseItemLevel GetLevelData()
    {
        baseItemLevel row = Info == null || Info.LevelCosts == null ? null : Array.Find(Info.LevelCosts, x => x.Level == Level + 1);
        return row ?? new baseItemLevel { Level = Level + 1 };
    }

    /// <summary>
    /// The learnt mix that makes this item, with the level the player holds; null when no learnt
    /// mix makes it.
    /// </summary>
    public unitMix GetMix()
    {
        baseMix mix = ManagerData.GameData.GetMix().Find(x => x.ItemId == DataID && ManagerSave.Flags.IsMixExist(x.ID));
        if (mix == null)
            return null;

        MixData flag = ManagerSave.Flags.MixFlags.Find(x => x.flags_mixtable_id == mix.ID);
        baseSkill[] skills = SkillInfo;
        return new unitMix
        {
            ID = mix.ID,
            Level = flag == null ? 1 : flag.lv,
            Info = skills.Length > 0 ? skills[0] : new baseSkill(),
        };
    }

    public void Item_SetInfo(int inDataId)
    {
        Info = ManagerData.GameData.GetItem(inDataId) ?? new baseItem();
    }

    public void SetData(ItemData inData)
    {
        Item_SetInfo(inData.item_id);
        UUID = inData.item_uuid;
        OwnerCount = inData.item_count;
    }
}
