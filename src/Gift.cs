/*
 * Describes one reward entry and how it is stored and shown. baseGift round-trips through
 * JSONObject with ToJson and FromJson. It resolves a display name by looking up GiftID in the
 * table for its GiftKind, and reports how many of that item or material the saved player owns.
 * EditorGift wraps a baseGift for editing.
 */
using UnityEngine;

public class EditorGift
{
    /// <summary>
    /// baseGift is a struct, so this field holds its own copy, and later changes to the caller's
    /// value don't reach it.
    /// </summary>
    public baseGift Gift;

    public EditorGift(baseGift inGift)
    {
        Gift = inGift;
    }
}

[System.Serializable]
public struct baseGift
{
    public E_OwnerKind GiftKind;
    public int GiftID; //項目ID
    public int GiftCount; //數量
    public int Chances; //機率
    public int Quality; //品質

    /// <summary>
    /// DefaultValue is only metadata and assigns nothing; the -1 and Random values are set by Init.
    /// </summary>
    [System.ComponentModel.DefaultValue(-1)]
    public int EquipRandomQuality; //給裝品質用
    [System.ComponentModel.DefaultValue(EEquipRandomType.Random)]
    public EEquipRandomType EquipRandomType;
    public void Init()
    {
        GiftKind = E_OwnerKind.None;
        GiftID = 0;
        GiftCount = 0;
        Chances = 0;
        Quality = 1;
        EquipRandomQuality = -1;
        EquipRandomType = EEquipRandomType.Random;
    }

    public JSONObject ToJson()
    {
        JSONObject root = new JSONObject();
        root.AddField("GiftKind", (int)GiftKind);
        root.AddField("GiftID", GiftID);
        root.AddField("GiftCount", GiftCount);
        // The JSON keys for Chances and Quality are GiftChances and GiftQuality, not the field
        // names. FromJson reads the same keys, so rename both places together.
        root.AddField("GiftChances", Chances);
        root.AddField("GiftQuality", Quality);
        root.AddField("EquipRandomQuality", EquipRandomQuality);
        root.AddField("EquipRandomType", (int)EquipRandomType);
        return root;
    }

    public void FromJson(JSONObject inJson)
    {
        // The leading number passed to GetIntValue differs per field: 2 for GiftKind, 0 for ids
        // and counts, and -1 for the two equip fields. For EquipRandomQuality, -1 matches Init.
        GiftKind = (E_OwnerKind)inJson.GetIntValue(2, "GiftKind");
        GiftID = inJson.GetIntValue(0, "GiftID");
        GiftCount = inJson.GetIntValue(0, "GiftCount");
        Chances = inJson.GetIntValue(0, "GiftChances");
        Quality = inJson.GetIntValue(0, "GiftQuality");
        EquipRandomQuality = inJson.GetIntValue(-1, "EquipRandomQuality");
        EquipRandomType = (EEquipRandomType)inJson.GetIntValue(-1, "EquipRandomType");
    }

    /// <summary>
    /// Returns an empty string when the kind has no case here or the lookup finds nothing. Equip,
    /// item, material and character lookups return structs tested with ID != 0, while cosplay and
    /// ticket lookups are tested for null.
    /// </summary>
    public string GetGiftName()
    {
        string tmpName = string.Empty;
        switch (GiftKind)
        {
            case E_OwnerKind.Equip:
                {
                    baseEquip tmpEquip = ManagerData.GameData.GetEquip(GiftID);
                    if (tmpEquip.ID != 0)
                    {
                        tmpName = tmpEquip.Name;
                    }
                }
                break;
            case E_OwnerKind.Item:
                {
                    baseItem tmpItem = ManagerData.GameData.GetItem(GiftID);
                    if (tmpItem.ID != 0)
                    {
                        tmpName = tmpItem.Name;
                    }
                }
                break;
            case E_OwnerKind.Material:
                {
                    baseMaterial tmpMaterial = ManagerData.GameData.GetMaterial(GiftID);
                    if (tmpMaterial.ID != 0)
                    {
                        tmpName = tmpMaterial.Name;
                    }
                }
                break;
            case E_OwnerKind.Character:
                {
                    baseCharacter tmpCharacter = ManagerData.GameData.GetCharacter(GiftID);
                    if (tmpCharacter.ID != 0)
                    {
                        tmpName = tmpCharacter.Name;
                    }
                }
                break;
            case E_OwnerKind.CharacterFragment:
                {
                    baseCharacter tmpCharacter = ManagerData.GameData.GetCharacter(GiftID);
                    if (tmpCharacter.ID != 0)
                    {
                        // The localized FragmentName text is a format string whose {0} receives
                        // the character name.
                        tmpName = string.Format(LocalizeManager.Instance.GetMessage("FragmentName"), tmpCharacter.Name);
                    }
                }
                break;
            case E_OwnerKind.Cosplay:
                {
                    unitCosplay tmpCosplay = ManagerData.GameData.GetCosplayById(GiftID);
                    if (tmpCosplay != null)
                    {
                        tmpName = tmpCosplay.Name;
                    }
                }
                break;
            case E_OwnerKind.Ticket:
                {
                    baseTicket tmpTicket =ManagerData.GameData.GetTicket(GiftID);
                    if(tmpTicket!=null)
                    {
                        tmpName = tmpTicket.Name;
                    }
                }
                break;
        }
        return tmpName;
    }

    public int OwnerCount
    {
        get
        {
            // Only Item and Material read the player's save. Every other kind, and any id that
            // isn't found, gives 0.
            switch (GiftKind)
            {
                case E_OwnerKind.Item:
                    {
                        unitItem tmpItem = ManagerSave.Player.FindItem(GiftID);
                        return tmpItem == null ? 0 : tmpItem.OwnerCount;
                    }
                case E_OwnerKind.Material:
                    {
                        unitMaterial tmpMaterial = ManagerSave.Player.FindMaterial(GiftID);
                        return tmpMaterial == null ? 0 : tmpMaterial.Count;
                    }
                default:
                    return 0;
            }
        }
    }
}
