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
    public int FinalHP;
    public int FinalAtk;
    public int FinalDef;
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
        FinalHP = inData.equip_hp_force;
        FinalAtk = inData.equip_atk_force;
        FinalDef = inData.equip_def_force;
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
