/// <summary>
/// Camera movement of a skill.
/// </summary>
public enum eCameraMovementType
{
    None = 0,
    Original = 1,
}
