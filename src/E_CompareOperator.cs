/// <summary>
/// How a launch condition compares its target value with the specified value.
/// </summary>
public enum E_CompareOperator
{
    None = 0,
}
