using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// Switches every image under this object between its own material and a swap material
    /// (the black-and-white look of something locked).
    /// </summary>
    public class ImageMaterialSwapRecursive : MonoBehaviour
    {
        public Material SwapMaterial;

        private bool mActive;

        /// <summary>
        /// True shows the images with SwapMaterial, false with their default material.
        /// </summary>
        public bool Active
        {
            get { return mActive; }
            set
            {
                mActive = value;
                foreach (Image image in GetComponentsInChildren<Image>(true))
                {
                    image.material = value ? SwapMaterial : null;
                }
            }
        }
    }
}
