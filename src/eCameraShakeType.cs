/// <summary>
/// Camera shake of a skill.
/// </summary>
public enum eCameraShakeType
{
    None = 0,
}
