using UnityEngine;

/// <summary>
/// The base's entry button of the raid event; MainGameBasePanel only holds it.
/// </summary>
public class RaidEventEntryUI : MonoBehaviour
{
}
