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

        public static void SetText(this InputField inTarget, string inText)
        {
            if (inTarget != null)
            {
                inTarget.text = inText;
            }
        }

        /// <summary>
        /// The text shown; empty for a missing target.
        /// </summary>
        public static string GetText(Text inTarget)
        {
            return inTarget != null ? inTarget.text : string.Empty;
        }

        /// <summary>
        /// What the player typed; empty for a missing target.
        /// </summary>
        public static string GetText(InputField inTarget)
        {
            return inTarget != null ? inTarget.text : string.Empty;
        }

        /// <summary>
        /// Turns the component itself on or off, leaving its GameObject as it is.
        /// </summary>
        public static void SetEnable(Behaviour inTarget, bool inEnable)
        {
            if (inTarget != null)
            {
                inTarget.enabled = inEnable;
            }
        }

        /// <summary>
        /// Whether the component itself is on (its GameObject aside); false when there is none.
        /// </summary>
        public static bool GetEnable(Behaviour inTarget)
        {
            return inTarget != null && inTarget.enabled;
        }

        /// <summary>
        /// Shows inStar stars on the star bar.
        /// </summary>
        public static void SetStar(StarUI inTarget, int inStar)
        {
            if (inTarget != null)
            {
                inTarget.SetStar(inStar);
            }
        }

        /// <summary>
        /// Sets the alpha of the graphic's colour, keeping its RGB.
        /// </summary>
        public static void SetAlpha(Graphic inTarget, float inAlpha)
        {
            if (inTarget != null)
            {
                Color color = inTarget.color;
                color.a = inAlpha;
                inTarget.color = color;
            }
        }

        /// <summary>
        /// Sets the alpha of an EnumIcon's image.
        /// </summary>
        public static void SetAlpha(EnumIcon inTarget, float inAlpha)
        {
            if (inTarget != null)
            {
                SetAlpha(inTarget.MyImage, inAlpha);
            }
        }

        /// <summary>
        /// Sets the local scale of the component's transform.
        /// </summary>
        public static void SetScale(Component inTarget, Vector3 inScale)
        {
            if (inTarget != null)
            {
                inTarget.transform.localScale = inScale;
            }
        }

        public static void SetFillAmount(Image inTarget, float inAmount)
        {
            if (inTarget != null)
            {
                inTarget.fillAmount = inAmount;
            }
        }

        /// <summary>
        /// Shows level inLevel of inMaxLevel on a LevelUI.
        /// </summary>
        public static void SetLevel(LevelUI inTarget, int inLevel, int inMaxLevel)
        {
            if (inTarget != null)
            {
                inTarget.Refresh(inLevel, inMaxLevel);
            }
        }

        /// <summary>
        /// Draws a particle effect on inCanvas's layer and sorting layer at order inSortOrder.
        /// </summary>
        public static void SetSort(ParticleSystem inTarget, Canvas inCanvas, int inSortOrder)
        {
            if (inTarget != null && inCanvas != null)
            {
                CanvasControl.ParticleRendererResort(inTarget.gameObject, inCanvas.gameObject.layer, inCanvas.sortingLayerName, inSortOrder);
            }
        }

        /// <summary>
        /// Draws a renderer (a Spine character) on inCanvas's layer and sorting layer,
        /// inOrderOffset orders above the canvas.
        /// </summary>
        public static void SetSort(Renderer inTarget, Canvas inCanvas, int inOrderOffset)
        {
            if (inTarget != null && inCanvas != null)
            {
                inTarget.gameObject.layer = inCanvas.gameObject.layer;
                inTarget.sortingLayerName = inCanvas.sortingLayerName;
                inTarget.sortingOrder = inCanvas.sortingOrder + inOrderOffset;
            }
        }

        /// <summary>
        /// Sorts a nested canvas on inCanvas's sorting layer, inOrderOffset orders above it.
        /// </summary>
        public static void SetSort(Canvas inTarget, Canvas inCanvas, int inOrderOffset)
        {
            if (inTarget != null && inCanvas != null)
            {
                inTarget.overrideSorting = true;
                inTarget.sortingLayerName = inCanvas.sortingLayerName;
                inTarget.sortingOrder = inCanvas.sortingOrder + inOrderOffset;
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
        public static void SetEnum(this EnumIcon inTarget, int inIndex)
        {
            if (inTarget != null)
            {
                inTarget.SetImage(inIndex);
            }
        }

        /// <summary>
        /// Applies colour inIndex of an EnumColor.
        /// </summary>
        public static void SetEnum(this EnumColor inTarget, int inIndex)
        {
            if (inTarget != null)
            {
                inTarget.SetColor(inIndex);
            }
        }

        /// <summary>
        /// Shows text inIndex of an EnumText.
        /// </summary>
        public static void SetEnum(this EnumText inTarget, int inIndex)
        {
            if (inTarget != null)
            {
                inTarget.SetText(inIndex);
            }
        }

        /// <summary>
        /// Gives a button the sprites of entry inIndex of an EnumButtonSprites.
        /// </summary>
        public static void SetEnum(this EnumButtonSprites inTarget, int inIndex)
        {
            if (inTarget != null)
            {
                inTarget.SetSprites(inIndex);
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
