/// <summary>
/// Element of an equipment or a skill tree; None is no element. The number also picks the element
/// icon.
/// </summary>
public enum E_Property
{
    None = 0,
    Earth = 1,
    Fire = 2,
    Ice = 3,
    Thunder = 4,
}
