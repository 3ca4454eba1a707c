using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Null-safe setters for UI elements; a field left unassigned in a prefab is skipped.
    /// The component ones can also be called as extension methods.
    /// </summary>
    public static class UIHelper
    {
        public static void SetActive(this Component inTarget, bool inActive)
        {
            if (inTarget != null)
            {
                inTarget.gameObject.SetActive(inActive);
            }
        }

        public static void SetActive(GameObject inTarget, bool inActive)
        {
            if (inTarget != null)
            {
                inTarget.SetActive(inActive);
            }
        }

        /// <summary>
        /// The target's own active flag; false for a missing target.
        /// </summary>
        public static bool GetActive(this Component inTarget)
        {
            return inTarget != null && inTarget.gameObject.activeSelf;
        }

        public static bool GetActive(GameObject inTarget)
        {
            return inTarget != null && inTarget.activeSelf;
        }

        public static void SetText(this Text inTarget, string inText)
        {
            if (inTarget != null)
            {
                inTarget.text = inText;
            }
        }

        public static void SetColor(this Graphic inTarget, Color inColor)
        {
            if (inTarget != null)
            {
                inTarget.color = inColor;
            }
        }

        public static void SetColor(this Shadow inTarget, Color inColor)
        {
            if (inTarget != null)
            {
                inTarget.effectColor = inColor;
            }
        }

        public static void SetSprite(this Image inTarget, Sprite inSprite)
        {
            if (inTarget != null)
            {
                inTarget.sprite = inSprite;
            }
        }

        public static void SetInteractable(this Selectable inTarget, bool inInteractable)
        {
            if (inTarget != null)
            {
                inTarget.interactable = inInteractable;
            }
        }

        /// <summary>
        /// Shows sprite inIndex of an EnumIcon.
        /// </summary>
        public static void SetEnum(EnumIcon inTarget, int inIndex)
        {
            if (inTarget != null)
            {
                inTarget.SetImage(inIndex);
            }
        }

        /// <summary>
        /// Applies colour inIndex of an EnumColor.
        /// </summary>
        public static void SetEnum(EnumColor inTarget, int inIndex)
        {
            if (inTarget != null)
            {
                inTarget.SetColor(inIndex);
            }
        }

        /// <summary>
        /// Switches the TextColor beside the target between its force colour (a warning colour,
        /// such as a cost the player cannot pay) and its normal colour.
        /// </summary>
        public static void SetForceColor(Component inTarget, bool inUseForceColor)
        {
            if (inTarget == null)
            {
                return;
            }
            TextColor textColor = inTarget.GetComponent<TextColor>();
            if (textColor != null)
            {
                textColor.UseForceColor = inUseForceColor;
            }
        }
    }
}
