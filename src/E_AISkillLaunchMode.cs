/// <summary>
/// How an enemy AI picks among its skills (EnemyAI table, "LaunchMode").
/// </summary>
public enum E_AISkillLaunchMode
{
    All = 0,
}
