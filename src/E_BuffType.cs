/// <summary>
/// State of a toy buff (BuffData.buff_type).
/// </summary>
public enum E_BuffType
{
    Getting = 1,
}
