/*
 * Shows the first inStar images of ImageStars and hides the rest, so 2 of 5 shows two. Zero or a
 * negative value hides them all, and a value above the count shows them all.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UGui
{
    public class StarUI : MonoBehaviour
    {
        public List<Image> ImageStars;

        public void SetStar(int inStar)
        {
            if (ImageStars == null || ImageStars.Count == 0)
            {
                return;
            }
            for (int i = 0; i < ImageStars.Count; ++i)
            {
                UIHelper.SetActive(ImageStars[i], i < inStar);
            }
        }

    }
}
