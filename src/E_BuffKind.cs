/// <summary>
/// Kind of a toy buff (BuffData.buff_kind).
/// </summary>
public enum E_BuffKind
{
    UnlockActivity = 1,
}
