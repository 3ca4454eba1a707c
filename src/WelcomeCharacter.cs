using UnityEngine;

/// <summary>
/// The characters that welcome the player: PlayerPrefs under WelcomeCharacterKey holds a JSON
/// array of { id, spineName, skinName }, one entry per character, kept up to date when a costume
/// is changed (ConnectCosplay).
/// </summary>
public class WelcomeCharacter : MonoBehaviour
{
    public const string WelcomeCharacterKey = "WelcomeCharacter";
}
