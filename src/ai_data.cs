/*
 * AI describes one rule: a launch condition, a use limit, a chance and an ordered skill list.
 * baseAI groups rules and can fill itself from JSON. unitAI fetches a baseAI from game data in
 * AI_SetInfo and builds a parallel RuntimeDetail per rule that tracks remaining uses and the
 * position in the skill rotation. AI_SetInfo must run before any indexed call, because Detail and
 * AIList share indices.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public struct AI
{
    public int ID;
    public string Name;

    public LaunchCondition LaunchCondition;
    
    /// <summary>
    /// LimitTimes seeds RuntimeDetail.RemainTimes in unitAI, and Skills is the rotation NextSkill
    /// cycles through.
    /// </summary>
    public int LimitTimes;
    public int Chances;
    public List<int> Skills;
    public E_AISkillLaunchMode LaunchMode;

    public bool LaunchSpecificTarget;

    public string Description;
    public bool IsSuperSkill;

    /// <summary>
    /// Init must run before Skills is used, because a default struct leaves the list null. Defaults
    /// are one use and a Chances of 100.
    /// </summary>
    public void Init() {
        ID = 0;
        Name = string.Empty;
        LaunchCondition.Init();
        LimitTimes = 1;
        Chances = 100;
        Skills = new List<int>();
        LaunchMode = E_AISkillLaunchMode.All;
        LaunchSpecificTarget = false;
        Description = string.Empty;
        IsSuperSkill = false;
    }
}

[System.Serializable]
public struct baseAI
{
    public int ID;
    public string Name;

    public List<AI> AIList;

    public string Description;
    public bool Enable;

    public void Init() {
        ID = 0;
        Name = string.Empty;
        AIList = new List<AI>();
        Description = string.Empty;
        Enable = false;
    }

	
	public void Init(JSONObject _json)
	{
        ID = _json["ID"].IntNum;
        Name = _json["Name"].str;
        AIList = new List<AI>();
        //把List值丟進去
        for(int i = 0; i < _json["AIList"].Count; i++) {
            AI tmpAI = new AI();
            tmpAI.Init();
            JSONObject tmpItem = _json["AIList"][i];
            JSONObject tmpJlaunchCondition = tmpItem["LaunchCondition"];
            JSONObject tmpJskill = tmpItem["Skills"];
            tmpAI.LaunchCondition.Timing = (E_LaunchTiming)tmpJlaunchCondition["Timing"].IntNum;
            tmpAI.LaunchCondition.Detail = (E_LaunchDetail)tmpJlaunchCondition["Detail"].IntNum;
            tmpAI.LaunchCondition._DetailTargetID = tmpJlaunchCondition["_DetailTargetID"].IntNum;
            tmpAI.LaunchCondition.DetailType = (E_LaunchDetailType)tmpJlaunchCondition["DetailType"].IntNum;
            tmpAI.LaunchCondition.TargetParameter = (E_SkillKind_Target)tmpJlaunchCondition["TargetParameter"].IntNum;
            tmpAI.LaunchCondition.CompareOperator = (E_CompareOperator)tmpJlaunchCondition["CompareOperator"].IntNum;
            tmpAI.LaunchCondition.SpecifiedValue = tmpJlaunchCondition["SpecifiedValue"].IntNum;
            tmpAI.LaunchCondition.ValueUnit = (E_Skill_Amount)tmpJlaunchCondition["ValueUnit"].IntNum;
            tmpAI.LaunchCondition.TargetParamValue = (E_SkillKind_Target)tmpJlaunchCondition["TargetParamValue"].IntNum;
            tmpAI.LaunchCondition.LaunchTarget = (E_LaunchTargetType)tmpJlaunchCondition["LaunchTarget"].IntNum;
            tmpAI.LaunchCondition._LaunchTargetID = tmpJlaunchCondition["_LaunchTargetID"].IntNum;
            tmpAI.LimitTimes = tmpItem["LimitTimes"].IntNum;
            tmpAI.Chances = tmpItem["Chances"].IntNum;
            // Skills keep their JSON order, which sets the rotation order.
            for(int s = 0; s < tmpJskill.Count; s++) {
                tmpAI.Skills.Add(tmpJskill[s].IntNum);
            }
            tmpAI.LaunchMode = (E_AISkillLaunchMode)tmpItem["LaunchMode"].IntNum;
            tmpAI.LaunchSpecificTarget = tmpItem["LaunchSpecificTarget"].b;
            tmpAI.Description = tmpItem["Description"].str;
            //如果本來json有這個欄位才讀取，為了相容性
            if(tmpItem.HasField("IsSuperSkill")){
                tmpAI.IsSuperSkill = tmpItem["IsSuperSkill"].b;
            }
            AIList.Add(tmpAI);
        }

        Description = _json["Description"].str;
        Enable = _json["Enable"].b;
	}

    
}

[System.Serializable]
public class unitAI
{
    /// <summary>
    /// Holds a baseAI with a null AIList until AI_SetInfo runs.
    /// </summary>
    baseAI Info = new baseAI();

    /// <summary>
    /// Parallel to Info.AIList: entry i tracks the remaining uses and the current skill position of
    /// rule i.
    /// </summary>
    public List<RuntimeDetail> Detail = new List<RuntimeDetail>();

    public unitAI()
	{

    }

    private void SetRuntimeDetail()
    {
        //如果傳過來的Ai沒東西，那我們也不要給他東西

        if(Info.AIList == null)
            return;

		// RemainTimes starts at LimitTimes and CurSkillIdx at -1, so the first NextSkill returns
		// 0. Entries are appended to Detail, not replaced.
		for(int i = 0; i < Info.AIList.Count; i++)
		{
            RuntimeDetail tmpDetail = new RuntimeDetail();
            tmpDetail.RemainTimes = Info.AIList[i].LimitTimes;
            tmpDetail.CurSkillIdx = -1;
            Detail.Add(tmpDetail);
		}
    }

    //參數資料放置
    [System.Serializable]
    public class RuntimeDetail
    {
        public int RemainTimes; //剩餘次數
        public int CurSkillIdx; //現在該發動誰的idx
        public void SpendTimes(int _time)
        {
            RemainTimes -= _time;
        }
        public void NextSkillIdx()
        { 
            CurSkillIdx += 1;
        }
        public void SpendOnce()
        { 
            RemainTimes -= 1;
        }
        public void ResetSkillIdx()
        { 
            CurSkillIdx = -1;
        }
    }

    public baseAI AIInfo
    {
        get { return Info; }
    }
    public int DataID
    {
        get { return Info.ID; }
    }
    public string Name
    {
        get { return Info.Name; }
    }
    public List<AI> AIList
    {
        get { return Info.AIList; }
    }

    public int RemainTimes(int _idx)
    {
        return Detail[_idx].RemainTimes;
    }

    public int CurSkillIdx(int _idx)
    {
        return Detail[_idx].CurSkillIdx;
    }
    public string Description
    {
        get { return Info.Description; } 
    }
    /// <summary>
    /// An exhausted rule is left alone, but the check runs before subtracting, so Spend(i, 3) with
    /// 1 use left gives -2.
    /// </summary>
    public void Spend(int _idx, int _time = 1)
    {
        if(Detail[_idx].RemainTimes <= 0)
            return;

        Detail[_idx].SpendTimes(_time);
    }

    public int NextSkill(int _idx)
    {
        // Trace with 3 skills: -1→0, 0→1, 1→2, then 2 equals Count-1, so it resets to -1 and
        // advances to 0. With no skills, -1 matches Count-1 and every call returns 0.
        if(Detail[_idx].CurSkillIdx == Info.AIList[_idx].Skills.Count-1)
            Detail[_idx].ResetSkillIdx(); //如果輪轉了，就重置為-1
        Detail[_idx].NextSkillIdx();
        return Detail[_idx].CurSkillIdx;
    }

	public void SpendOnce(int idx){
		// Unlike Spend, an index past the end of Detail returns quietly instead of throwing; a
		// negative index still throws.
		if (idx >= Detail.Count || Detail [idx].RemainTimes <= 0) {
			return;
		}

		Detail[idx].SpendOnce ();
	}


    //AI的ctor請外部函式使用
    public void AI_SetInfo(int _dataID)
    {
        // Loads the rule data by ID, then builds the runtime details. A null AIList leaves Detail
        // unchanged and only logs a warning.
        Info = ManagerData.GameData.GetEnemyAI(_dataID);
        SetRuntimeDetail();
        if(Info.AIList == null)
            Debug.LogWarning("AI SetRuntimeDetail failed by give ID:" + _dataID);
    }

}//endClass
