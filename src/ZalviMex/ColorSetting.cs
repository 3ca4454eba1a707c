using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// The shared UI colours, kept on the prefab Resources/ColorSetting: text colours picked by
    /// index (see TextColorMenuAttribute) or by name, and one colour per element property.
    /// </summary>
    public class ColorSetting : MonoBehaviour
    {
        private const string PrefabPath = "ColorSetting";

        public List<Color> TextColors = new List<Color>();

        /// <summary>
        /// The name of each text colour ("TextRed", "TextGreen"...), at the colour's index.
        /// </summary>
        public List<string> TextColorNames = new List<string>();

        /// <summary>
        /// Indexed by the E_Property value.
        /// </summary>
        public List<Color> PropertyColors = new List<Color>();

        private static ColorSetting _instance;

        /// <summary>
        /// The setting on the prefab; without the prefab, an empty setting whose colours are
        /// all white.
        /// </summary>
        public static ColorSetting Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject prefab = Resources.Load<GameObject>(PrefabPath);
                    if (prefab != null)
                    {
                        _instance = prefab.GetComponent<ColorSetting>();
                    }
                    if (_instance == null)
                    {
                        GameObject settingObject = new GameObject(PrefabPath);
                        DontDestroyOnLoad(settingObject);
                        _instance = settingObject.AddComponent<ColorSetting>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Text colour inIndex; white when there is no such colour.
        /// </summary>
        public Color GetTextColor(int inIndex)
        {
            return GetColor(TextColors, inIndex);
        }

        /// <summary>
        /// The text colour named inName; white when there is no such colour.
        /// </summary>
        public Color GetTextColor(string inName)
        {
            return GetColor(TextColors, TextColorNames.IndexOf(inName));
        }

        /// <summary>
        /// A colour as rich text writes it after '#': RRGGBB in hex.
        /// </summary>
        public static string ColorToHex(Color inColor)
        {
            return ToByte(inColor.r).ToString("X2") + ToByte(inColor.g).ToString("X2") + ToByte(inColor.b).ToString("X2");
        }

        private static int ToByte(float inValue)
        {
            return Mathf.Clamp(Mathf.RoundToInt(inValue * 255f), 0, 255);
        }

        /// <summary>
        /// The colour of an element property; white when there is none for it.
        /// </summary>
        public Color GetPropertyColor(E_Property inProperty)
        {
            return GetColor(PropertyColors, (int)inProperty);
        }

        private static Color GetColor(List<Color> inColors, int inIndex)
        {
            if (inColors == null || inIndex < 0 || inIndex >= inColors.Count)
            {
                return Color.white;
            }
            return inColors[inIndex];
        }
    }
}
