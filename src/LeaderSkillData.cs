/// <summary>
/// A character's leader skill as shown: a skill of the Skills table, or one of the built-in
/// leader skills (eLeaderSkill) with its parameters.
/// </summary>
public class LeaderSkillData
{
    public int SkillId;
    /// <summary>The skill of the Skills table; empty when SkillId is 0.</summary>
    public baseSkill SkillData;
    public eLeaderSkill eType;
    public string Name = string.Empty;
    public float[] Parameter;
    public string Icon = string.Empty;

    /// <summary>Reads the leader skill of the character data (passed by reference, not copied).</summary>
    public void Init(ref baseCharacter inInfo)
    {
        SkillId = inInfo.LeaderSkillID;
        SkillData = SkillId > 0 ? ManagerData.GameData.GetSkill(SkillId) : new baseSkill();
        eType = inInfo.LeaderSkill;
        Name = inInfo.LeaderTitle;
        Parameter = inInfo.LeaderSkillPara ?? new float[baseCharacter.LeaderSkillParaCount];
        Icon = inInfo.LeaderIcon;
    }
}
