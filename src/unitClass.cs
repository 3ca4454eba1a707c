/*
 * Defines growth tables: each baseClass holds, for one E_GrowClass, a list of per-level rows with
 * experience and stat values. Rows are read from JSON and are also reused to give training lock
 * levels per skill slot. MakeExpList turns the first rows of a table into a list of experience
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


#region 角色  Class

[Serializable]
public struct baseClassList
{
    public int Level;
    public int Exp;
    public int HP;
    public int Atk;
    public int Def;
    public int Recover;

    public static bool IsEquipClass(E_GrowClass inType)
    {
        // True when the enum member's name contains "Equip", e.g. EquipNone.
        return inType.ToString().Contains("Equip");
    }

    public int GetSkillTrainingLockLevel(int inSkillPosition)
    {
        // Slot 0 reads Exp, 1 reads HP, 2 reads Atk; any other position gives 0.
        switch (inSkillPosition)
        {
            case 0: return Exp;
            case 1: return HP;
            case 2: return Atk;
            default: return 0;
        }
    }

    public void Init()
    {
        Level = 0;
        Exp = 0;
        HP = 0;
        Atk = 0;
        Def = 0;
        Recover = 0;
    }

    public void Init(JSONObject inJson)
    {
        Init();
        Level = inJson.GetIntValue("Level");
        Exp = inJson.GetIntValue("Exp");
        HP = inJson.GetIntValue("HP");
        Atk = inJson.GetIntValue("Atk");
        Def = inJson.GetIntValue("Def");
        Recover = inJson.GetIntValue("Recover");
    }
}
#endregion

#region New Class 
[Serializable]
public class ClassDatas
{
    public List<baseClass> Datas;
}

[Serializable]
public struct baseClass
{
    public E_GrowClass Class;
    public List<baseClassList> ClassList;

    public List<int> MakeExpList(int inCount)
    {
        List<int> outList = new List<int>();
        int i = 0;
        // Collects Exp from the first inCount rows. The count is checked after adding, so inCount
        // 0 still yields one entry. Rows with Exp 0, 100, 250, 400 and inCount 3 give [0, 100, 0]
        // once the last entry is zeroed. An empty ClassList gives an empty list.
        foreach (baseClassList list in ClassList)
        {
            outList.Add(list.Exp);
            i++;
            if (i >= inCount)
                break;
        }
        //@20130930 1等不一定是0，所以1等的down等級消耗經驗值會不是0，需要設為0
        if (outList.Count > 0)
        {
            outList[outList.Count - 1] = 0;
        }
        return outList;
    }
    public void Init()
    {
        ClassList = new List<baseClassList>();
    }
}
public class unitClass
{
}
#endregion
