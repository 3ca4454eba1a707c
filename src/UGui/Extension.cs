using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Extension methods for filling and ordering lists of UI items and for sizing UI rects.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Makes inParent hold inCount active items of type T as direct children: the T children
        /// it has are reused, more are made from inPrefab, and the ones past inCount are hidden.
        /// Returns the inCount active items in child order; one item when no count is given.
        /// </summary>
        public static List<T> GetComponentsInChildren<T>(this GameObject inParent, T inPrefab, int inCount = 1) where T : Component
        {
            List<T> items = new List<T>();
            Transform parent = inParent.transform;
            for (int i = 0; i < parent.childCount; i++)
            {
                T item = parent.GetChild(i).GetComponent<T>();
                // The prefab may sit in the list as a hidden template; it is never handed out.
                if (item != null && item != inPrefab)
                {
                    items.Add(item);
                }
            }

            while (items.Count < inCount)
            {
                T item = Object.Instantiate(inPrefab);
                item.transform.SetParent(parent, false);
                items.Add(item);
            }

            for (int i = 0; i < items.Count; i++)
            {
                items[i].gameObject.SetActive(i < inCount);
            }

            return items.GetRange(0, inCount);
        }

        /// <summary>
        /// Hides the T children of inParent (leaving the prefab as it is).
        /// </summary>
        public static void HideComponentsInChildren<T>(this GameObject inParent, T inPrefab) where T : Component
        {
            inParent.GetComponentsInChildren(inPrefab, 0);
        }

        /// <summary>
        /// Makes a new T from inPrefab as a child of inParent and returns it.
        /// </summary>
        public static T AddComponentInChildren<T>(this GameObject inParent, T inPrefab) where T : Component
        {
            T item = Object.Instantiate(inPrefab);
            item.transform.SetParent(inParent.transform, false);
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>
        /// Splits the list into lists of inSize items in order, the last one holding the rest;
        /// null for a size below 1.
        /// </summary>
        public static List<List<T>> Split<T>(this List<T> inList, int inSize)
        {
            if (inSize < 1)
            {
                return null;
            }
            List<List<T>> parts = new List<List<T>>();
            for (int i = 0; i < inList.Count; i += inSize)
            {
                parts.Add(inList.GetRange(i, System.Math.Min(inSize, inList.Count - i)));
            }
            return parts;
        }

        /// <summary>
        /// Orders the TIcon items under inParent by the members of their TData data named in
        /// inOption (the first name first, the others breaking ties; a property is taken before
        /// a field of the same name, unknown names are skipped), moves them in the hierarchy to
        /// that order and returns them in it.
        /// </summary>
        public static List<TIcon> SortChilds<TIcon, TData>(this GameObject inParent, SortOption inOption, ESortDirection inDir, bool inIncludeInactive = false) where TIcon : BaseChildComponent
        {
            TIcon[] icons = inParent.GetComponentsInChildren<TIcon>(inIncludeInactive);

            IOrderedEnumerable<TIcon> ordered = null;
            if (inOption != null && inOption.FieldNames != null)
            {
                foreach (string fieldName in inOption.FieldNames)
                {
                    PropertyInfo property = typeof(TData).GetProperty(fieldName);
                    FieldInfo field = typeof(TData).GetField(fieldName);
                    if (property == null && field == null)
                    {
                        continue;
                    }

                    if (ordered == null)
                    {
                        ordered = property != null
                            ? SortHelper.OrderByProperty(icons, property, inDir)
                            : SortHelper.OrderByField(icons, field, inDir);
                    }
                    else
                    {
                        ordered = property != null
                            ? SortHelper.ThenByProperty(ordered, property, inDir)
                            : SortHelper.ThenByField(ordered, field, inDir);
                    }
                }
            }

            List<TIcon> result = ordered != null ? ordered.ToList() : icons.ToList();
            foreach (TIcon icon in result)
            {
                icon.transform.SetAsLastSibling();
            }
            return result;
        }

        public static float GetWidth(this RectTransform inRect)
        {
            return inRect.rect.width;
        }

        public static float GetHeight(this RectTransform inRect)
        {
            return inRect.rect.height;
        }

        /// <summary>
        /// Puts the rect's pivot at inPosition, a point in its parent's space (a canvas point of
        /// CanvasControl.WorldToCanvasPoint for a rect right under the canvas); its depth is kept.
        /// </summary>
        public static void SetPositionOfPivot(this RectTransform inRect, Vector2 inPosition)
        {
            inRect.localPosition = new Vector3(inPosition.x, inPosition.y, inRect.localPosition.z);
        }

        /// <summary>
        /// Sets the width through sizeDelta, which is the width for a rect whose anchors do not
        /// stretch.
        /// </summary>
        public static void SetWidth(this RectTransform inRect, float inWidth)
        {
            Vector2 size = inRect.sizeDelta;
            size.x = inWidth;
            inRect.sizeDelta = size;
        }
    }
}
