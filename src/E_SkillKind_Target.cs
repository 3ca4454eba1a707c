/// <summary>
/// The stat or state a skill acts on; the number is also the row of the SkillSetting table.
/// </summary>
public enum E_SkillKind_Target
{
    None = 0,
    HP = 1,
    TotalHP = 2,
    Confusion = 3,
    // The property targets: a Condition skill on one switches its targets' property.
    Earth = 4,
    Fire = 5,
    Ice = 6,
    Thunder = 7,
}
