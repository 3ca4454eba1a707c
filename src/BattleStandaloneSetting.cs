using UnityEngine;

/// <summary>
/// Put in a scene to play battles without the server: battle and chat requests are then skipped.
/// </summary>
public class BattleStandaloneSetting : MonoBehaviour
{
    public bool StandaloneMode = true;

    public bool IsStandaloneMode()
    {
        return StandaloneMode && enabled;
    }
}
