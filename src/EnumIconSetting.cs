/*
 * Holds a list of sprites assigned in the inspector on a Unity component.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnumIconSetting : MonoBehaviour
{
    public List<Sprite> Sprites;
}
