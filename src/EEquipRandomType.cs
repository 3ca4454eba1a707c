/// <summary>
/// How a random equipment reward rolls its stats; -1 (no value sent) is Random.
/// </summary>
public enum EEquipRandomType
{
    Random = -1,
    Normal = 0,
    Hp = 1,
}
