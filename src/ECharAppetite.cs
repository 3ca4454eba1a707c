/// <summary>
/// How hungry a pet is, from its food value.
/// </summary>
public enum ECharAppetite
{
    Hungry = 0,
    Full = 1,
}
