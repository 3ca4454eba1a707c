/*
 * Describes an enemy leader as plain serializable values and turns them into runtime objects.
 * Init() or Init(AvatarSetting, float) fills the fields. Character, NewEquip and NewAI then build
 * a fresh unit object from those fields on every read. baseSpineModule separately holds a data
 * string and a name string.
 */
using ZalviMex;
using System;
using UnityEngine;

[System.Serializable]
public struct baseEnemy
{
    public int ID; //隊長ID
    public int Level; //隊長等級
    public E_GrowClass GrowClass;
    public int AIMold; //隊長AI
    public int Equip; //隊長裝備
    public float CharScale;
    public int EquipLevel;//隊長裝備等級
    public int[] SkillLv;

    public void Init()
    {
        ID = 0;
        Level = 1;
        GrowClass = E_GrowClass.Soldier;
        AIMold = 0;
        Equip = 0;
        CharScale = 1.0f;
        EquipLevel = 1;
        SkillLv = new int[3];
    }

    /// <summary>
    /// Copies an avatar setup. GrowClass comes from the character table only when ID is above zero;
    /// otherwise the previous value stays. AIMold is not touched and keeps whatever it held.
    /// </summary>
    public void Init(AvatarSetting inAvatar, float inCharScale)
    {
        ID = inAvatar.ID;
        Level = inAvatar.Level;
        GrowClass = ID > 0 ? ManagerData.GameData.GetCharacter(ID).GrowClass : GrowClass;
        Equip = inAvatar.EquipID;
        EquipLevel = inAvatar.EquipLevel;
        // ToArray gives this struct its own skill array rather than the avatar's.
        SkillLv = inAvatar.SkillLv.ToArray();
        CharScale = inCharScale;
    }

    public unitCharacter Character
    {
        get
        {
            // A new unitCharacter is built on every read, so changes made to it are not kept here.
            unitCharacter infoChar = new unitCharacter();

            if (ID != 0)
            {
                infoChar.Character_SetInfo(ID);
                infoChar.Level = Level;
                infoChar.Info.GrowClass = GrowClass;
                // The SkillLv array is assigned, not copied, so the returned character and this
                // struct share one array.
                infoChar.Training.SkillTraining = SkillLv;
            }
            else
            {
                infoChar = null;
            }

            return infoChar;
        }
    }

    public unitEquip NewEquip
    {
        get
        {
            unitEquip tmpEquip = new unitEquip();
            // Built even when Equip is 0, since there is no ID check here.
            tmpEquip.Equip_SetInfo(Equip);
            tmpEquip.Level = EquipLevel;
            return tmpEquip;
        }
    }

    public unitAI NewAI
    {
        get
        {
            unitAI tmpAI = null;

            // A zero or negative AIMold yields null, so callers must handle a missing AI.
            if (AIMold > 0)
            {
                tmpAI = new unitAI();
                tmpAI.AI_SetInfo(AIMold);
            }

            return tmpAI;
        }
    }
}

// -----------------------------------------------
// DataSpineModule
// -----------------------------------------------
[System.Serializable]
public struct baseSpineModule
{
    public string sData;
    public string sName;

    public void Init()
    {
        sData = string.Empty;
        sName = string.Empty;
    }

    public void Init(string _data, string _name)
    {
        sData = _data;
        sName = _name;
    }
}
