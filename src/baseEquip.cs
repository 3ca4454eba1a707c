using System;

/// <summary>
/// One equipment of the Equips table.
/// </summary>
[Serializable]
public class baseEquip
{
    public const string LocalizeKeyName = "{0}_Name";
    public const string LocalizeKeyDescription = "{0}_Description";

    public baseLocalMessage LocalizeName;
    public baseLocalMessage LocalizeDescription;

    public int ID;
    /// <summary>Whether the equipment is in use; a disabled one shows no property.</summary>
    public bool Enable = true;
    public E_Property Property = E_Property.None;
    public int Star;
    /// <summary>The growth class of its stats; EquipNone for an equipment that does not grow.</summary>
    public E_GrowClass BaseGrow;
    public string IconID = string.Empty;
    public string PictureID = string.Empty;
    /// <summary>The highest level reinforcing reaches.</summary>
    public int MaxLevel = 1;
    /// <summary>Stats at level 1 and what each level above adds.</summary>
    public int HP;
    public int Atk;
    public int Def;
    public int HPGrow;
    public int AtkGrow;
    public int DefGrow;
    /// <summary>Experience it gives when used up as a reinforce material.</summary>
    public int MaterialExp;
    /// <summary>The equipments (Equips ids) a max-level one can evolve into.</summary>
    public int[] Evolutions = new int[0];
    /// <summary>The materials and items evolving into this equipment uses up.</summary>
    public baseGift[] Formula = new baseGift[0];
    /// <summary>Coins evolving into this equipment costs.</summary>
    public int EvolutionPrice;

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName == null ? string.Empty : LocalizeName.GetMessage(); } }
    public string KeyDescription { get { return string.Format(LocalizeKeyDescription, ID); } }
    public string Description { get { return LocalizeDescription == null ? string.Empty : LocalizeDescription.GetMessage(); } }
}
