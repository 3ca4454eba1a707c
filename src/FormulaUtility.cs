/*
 * Holds static game formulas. One rolls attack damage. The others use the GetClass table to
 * convert between a total experience amount and a level for a growth class. In the level lookups,
 * each row's Exp is the amount needed to leave that level.
 */
using UnityEngine;

public class FormulaUtility
{

    //common formula
    /// <summary>
    /// 公式：隨機結果=（最終攻擊力）*隨機（0.85，1.15）
    /// 資料表欄位說明：最終攻擊力：最終攻擊力
    /// </summary>
    public static int AttackPoint(int _orinAtk)
    {
        // Scales attack by a random factor in [0.85, 1.15] and rounds down, so 100 gives 85 to
        // 115.
        return Mathf.FloorToInt(_orinAtk * Random.Range(0.85f, 1.15f));
    }

    public static int GetLevelByClass(E_GrowClass inType, int inTotalExp, int inLevel = 1)
    {
        // Raises a start level below 1 to 1; other values pass through unchanged.
        int inFinalLevel = Mathf.Clamp(inLevel, 1, inLevel);

        int inFinalTotalExp = inTotalExp;

        // Pays each level's Exp out of the total until the rest can't cover the next row, or until
        // a row reports Level 0. For example, if every row needs 100, a total of 250 from level 1
        // gives level 3.
        while (inFinalTotalExp > 0)
        {
            baseClassList baseClass = ManagerData.GameData.GetClass(inType, inFinalLevel);
            if (baseClass.Level == 0)
                break;

            if (inFinalTotalExp < baseClass.Exp)
                break;

            inFinalLevel++;            
            inFinalTotalExp -= baseClass.Exp;
        }
        return inFinalLevel;
    }

    public static int GetLevelByClass(E_GrowClass inType, int inTotalExp, out int outRankExp, out int outRankExpMax, int inStartLevel = 1)
    {
        int inFinalLevel = Mathf.Clamp(inStartLevel, 1, inStartLevel);

        int inFinalTotalExp = inTotalExp;

        // outRankExp ends as the experience gained inside the reached level, and outRankExpMax as
        // that level's requirement. With a total of 0 the loop never runs, leaving them at 0 and
        // 1.
        outRankExp = inTotalExp;
        outRankExpMax = 1;

        while (inFinalTotalExp > 0)
        {
            baseClassList baseClass = ManagerData.GameData.GetClass(inType, inFinalLevel);

            outRankExpMax = baseClass.Exp;

            if (baseClass.Level == 0)
                break;

            if (inFinalTotalExp < baseClass.Exp)
                break;

            inFinalLevel++;
            inFinalTotalExp -= baseClass.Exp;
            outRankExp -= baseClass.Exp;
        }
        return inFinalLevel;
    }

    public static int GetExpByClass(E_GrowClass inType, int inLevel)
    {
        int inFinalLevel = Mathf.Clamp(inLevel, 1, inLevel);
        int inFinalTotalExp = 0;

        // Sums the rows for levels inLevel-1 down to 0 and skips rows whose Level is 0. Level 3,
        // for example, adds rows 2, 1 and 0.
        while (inFinalLevel > 0)
        {
            inFinalLevel--;
            baseClassList baseClass = ManagerData.GameData.GetClass(inType, inFinalLevel);

            if (baseClass.Level == 0)
                continue;

            inFinalTotalExp += baseClass.Exp;
        }
        return inFinalTotalExp;
    }
}
