/// <summary>
/// How a skill is started.
/// </summary>
public enum E_Skill_Startup
{
    Initiative = 0,
}
