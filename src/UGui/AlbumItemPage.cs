/*
 * A MonoBehaviour whose Refresh and OnDestroy have empty bodies, so neither does anything.
 */
using UnityEngine;

namespace UGui
{
    public class AlbumItemPage : MonoBehaviour
    {
        #region Monobehavior Methods
        void OnDestroy()
        {

        }
        #endregion

        public void Refresh()
        {

        }
    }
}
