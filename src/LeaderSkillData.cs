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
    /// <summary>How many times the leader skill has worked in this battle (kept in the battle cache).</summary>
    public int Counter;

    /// <summary>No leader skill (a wave without a boss).</summary>
    public void Init()
    {
        SkillId = 0;
        SkillData = new baseSkill();
        eType = default(eLeaderSkill);
        Name = string.Empty;
        Parameter = new float[baseCharacter.LeaderSkillParaCount];
        Icon = string.Empty;
        Counter = 0;
    }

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
