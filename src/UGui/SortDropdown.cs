/*
 * A Unity Dropdown that grows a background image to fit its open option list and restores the
 * image when the list closes. Awake records the background's original top offset,
 * CreateDropdownList extends it by one item height for each option beyond the first, and
 * DestroyDropdownList puts it back. Short lists with a top pivot are also moved up by one item
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{

    public class SortDropdown : Dropdown
    {
        public Image ImageSortBg;

        public RectTransform OptionItem;


        /// <summary>
        /// Top offset of the background before any list opens; this is the value restored on close.
        /// </summary>
        private float BgSizeY;

        protected override void Awake()
        {
            if (ImageSortBg != null)
            {
                // Recorded before base.Awake, and only when a background is assigned.
                BgSizeY = ImageSortBg.rectTransform.offsetMax.y;
            }
            base.Awake();
        }

        protected override GameObject CreateDropdownList(GameObject template)
        {
            if (ImageSortBg != null && OptionItem != null)
            {
                var newSizeMax = ImageSortBg.rectTransform.offsetMax;
                // Example: an original offset of 40, 4 options and items 30 high give 40 + 3 × 30
                // = 130.
                newSizeMax.y = BgSizeY + (options.Count - 1) * OptionItem.sizeDelta.y;
                ImageSortBg.rectTransform.offsetMax = newSizeMax;
            }

            // The background is resized before the base class builds the list.
            GameObject obj = base.CreateDropdownList(template);

            // With two or fewer options and a top pivot, the list is moved up by one item height.
            // This is skipped when no OptionItem is assigned.
            if(options.Count <= 2 && OptionItem != null)
            {
                var tran = obj.transform.GetComponent<RectTransform>();
                if(tran != null)
                {
                    // Only moved when the pivot is exactly at the top.
                    if(tran.pivot.y == 1f)
                    {
                        var pos = obj.transform.localPosition;
                        pos.y += OptionItem.sizeDelta.y;
                        obj.transform.localPosition = pos;
                    }
                }
            }

            return obj;
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            if (ImageSortBg != null && OptionItem != null)
            {
                var newSizeMax = ImageSortBg.rectTransform.offsetMax;
                // Restores the recorded offset, undoing the growth from CreateDropdownList.
                newSizeMax.y = BgSizeY;
                ImageSortBg.rectTransform.offsetMax = newSizeMax;
            }

            base.DestroyDropdownList(dropdownList);
        }


    }

}
