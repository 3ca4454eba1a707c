using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Base of list items and icons that show one data object. SetData stores the data and
    /// redraws the item through OnRefresh.
    /// </summary>
    public class BaseChildComponent : MonoBehaviour
    {
        /// <summary>
        /// The data shown; SortHelper sorts items by fields of it.
        /// </summary>
        public object Data;

        /// <summary>
        /// The item's position in the list that made it.
        /// </summary>
        public int IconIndex;

        public void SetData(object inData)
        {
            Data = inData;
            OnRefresh();
        }

        /// <summary>
        /// Redraws the item from Data.
        /// </summary>
        public virtual void OnRefresh()
        {
        }
    }
}
