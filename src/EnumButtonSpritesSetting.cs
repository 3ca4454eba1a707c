/*
 * Holds a ButtonSprites list that EnumButtonSprites reads from an instantiated prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnumButtonSpritesSetting : MonoBehaviour
{
    #region Member
    public List<ButtonSprites> Sprites;
    #endregion
}
