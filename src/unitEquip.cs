using System;
using ZalviMex.NetworkData;

/// <summary>
/// An equipment the player owns (or one shown as a reward).
/// </summary>
[Serializable]
public class unitEquip
{
    public string UUID = string.Empty;
    public int Level = 1;
    /// <summary>The character wearing it; 0 when nobody does.</summary>
    public int CharacterID;
    /// <summary>A support equipment only this character may wear; 0 for anyone.</summary>
    public int UniqueID;
    /// <summary>Points the server has added to each stat (EquipData's *_force).</summary>
    public int HpForce;
    public int AtkForce;
    public int DefForce;
    public int Exp;
    public int AllExp;
    public int RandomQuality;
    public EEquipRandomType RandomType;
    public baseEquip Info = new baseEquip();

    /// <summary>The equipment's id in the Equips table; 0 when no equipment is set.</summary>
    public int DataID { get { return Info == null ? 0 : Info.ID; } }
    public string Name { get { return Info.Name; } }
    public string Description { get { return Info.Description; } }
    public string Icon { get { return Info.IconID; } }
    public E_Property Property { get { return Info.Property; } }
    /// <summary>The table's stars raised by the random quality of this one.</summary>
    public int Star { get { return Info.Star + RandomQuality; } }
    public int MaxLevel { get { return Info.MaxLevel; } }
    public bool IsLevelMax { get { return Level >= MaxLevel; } }
    /// <summary>Whether a character wears it.</summary>
    public bool IsEquiped { get { return CharacterID != 0; } }
    /// <summary>What it can evolve into (Equips ids); empty when nothing.</summary>
    public int[] Evolutions { get { return Info.Evolutions; } }
    /// <summary>Marked favourite by the player (kept in unitPlayer.FavoriteEquips); favourites are not used up as material.</summary>
    public bool Favorite { get { return ManagerSave.Player != null && ManagerSave.Player.FavoriteEquips.Contains(UUID); } }

    /// <summary>Stats at the current level: the table's level-1 value, its growth per level above 1, and the server's added points.</summary>
    public int FinalHP { get { return Info.HP + Info.HPGrow * (Level - 1) + HpForce; } }
    public int FinalAtk { get { return Info.Atk + Info.AtkGrow * (Level - 1) + AtkForce; } }
    public int FinalDef { get { return Info.Def + Info.DefGrow * (Level - 1) + DefForce; } }

    /// <summary>Experience it gives when used up as a reinforce material: the table's material experience and all it has gained.</summary>
    public int RecoverExp { get { return Info.MaterialExp + AllExp; } }

    public void Equip_SetInfo(int inDataId)
    {
        baseEquip info = ManagerData.GameData.GetEquip(inDataId);
        Info = info ?? new baseEquip();
    }

    public void SetData(EquipData inData)
    {
        Equip_SetInfo(inData.equip_id);
        UUID = inData.equip_uuid;
        Level = inData.equip_level;
        CharacterID = inData.equip_characterid;
        HpForce = inData.equip_hp_force;
        AtkForce = inData.equip_atk_force;
        DefForce = inData.equip_def_force;
        Exp = inData.equip_exp;
        AllExp = inData.equip_allexp;
        RandomQuality = inData.quality;
        RandomType = (EEquipRandomType)inData.prop;
    }

    public unitEquip Clone()
    {
        return (unitEquip)MemberwiseClone();
    }

    /// <summary>True for null and for an equipment with no table row.</summary>
    public static bool IsNullOrEmpty(unitEquip inEquip)
    {
        return inEquip == null || inEquip.DataID == 0;
    }
}
