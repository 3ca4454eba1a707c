/*
 * Popup that announces a newly opened map. It shows the map's icon from Resources, its name in
 * red, and a localized message. It restarts its tween and closes itself after the given number of
 * seconds, unless the close button closes it first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Util;
using DG.Tweening;

namespace UGui
{
    public class MapOpenResultPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MapOpenResultPanel";

        public Text MapOpenInfoText;
        public Image MapIconImage;
        public DOTweenAnimation tweencontrol;

        /// <summary>
        /// Seconds before the panel closes itself; Refresh replaces the default of 1.
        /// </summary>
        float delaytime = 1f;

        public void Refresh(string mapid , float fshowtimecount)
        {
            string mapname = ManagerData.GameData.GetLocationNameFromMapData(mapid);

            string spritepath = "image/map/" + mapid;
            // The sprite path is the map id under "image/map/".
            MapIconImage.sprite = Resources.Load<Sprite>(spritepath);
            MapIconImage.SetNativeSize();
            UIHelper.SetText(MapOpenInfoText, "<color=#FF0000>" + mapname + "\n</color> " + LocalizeManager.Instance.GetMessage("MapOpenResultPanel_MapOpen"));
            delaytime = fshowtimecount;

            // Each call to Refresh starts its own close timer.
            StartCoroutine(DelayClosePanel());
        }

        IEnumerator DelayClosePanel()
        {
            tweencontrol.DORestart();
            yield return new WaitForSeconds(delaytime);
            OnClosePanel();
        }

        public void OnButtonCloseClicked()
        {
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel();
        }
    }
}
