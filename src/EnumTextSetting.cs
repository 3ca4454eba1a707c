/*
 * Holds a string list that EnumText can take through its ForeignSetting.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnumTextSetting : MonoBehaviour
{
    public List<string> Texts;   
}
