/*
 * Panel for choosing a player picture: either one of the listed picture icons or a Facebook
 * avatar. BeforeOpen builds one icon per picture entry, highest ID first. Refresh stores the
 * callback and sets the first selection. ClosePanel reports the choice back through the callback
 * once, passing the selected icon's code, or -1 when Facebook or nothing is selected.
 */
using System;
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using System.Collections.Generic;
using System.Linq;
using UGui;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PickPlayerPicturePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PickPlayerPicturePanel";

        public GameObject Container;
        public PlayerPictureIcon Icon;

        public GameObject FbIcon;
        public Image FbImage;
        public GameObject FbFocus;

        public eFbPicType PicType;

        protected List<PlayerPictureIcon> Icons;

        private PlayerPictureIcon NowSelect = null;

        private Action<int> mCallback = null;

        private void OnDestroy()
        {
            NowSelect = null;
            mCallback = null;
        }

        public override void BeforeOpen()
        {
            List<unitPlayerPicture> ppList = ManagerData.GameData.GetPlayerPictureCheck();
            // Sorting by descending ID turns IDs 3, 7, 5 into 7, 5, 3. IconIndex follows this
            // order.
            ppList = ppList
                .OrderByDescending(x => x.ID)
                .ToList();

            // Instantiate Ppicon
            Icons = Container.GetComponentsInChildren<PlayerPictureIcon>(this.Icon, ppList.Count);

            // show Ppicon
            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].Refresh(ppList[i]);
                Icons[i].IconIndex = i;
            }

            // disable fb avatar
            UIHelper.SetActive(FbIcon, false);
        }

        /// <summary>
        /// A selectId of zero or more selects the icon with that code, and nothing changes if no
        /// icon matches. A selectId of -1 selects Facebook. Any other value, including the default
        /// -2, picks a random icon only when nothing is selected yet, so an earlier choice is kept.
        /// </summary>
        public void Refresh(Action<int> inCallback, int selectId = -2)
        {
            mCallback = inCallback;
            if (selectId >= 0)
            {
                var selectPpIcon = Icons.Find(x => x.IconCode == selectId);
                if (selectPpIcon != null)
                    SelectIcon(selectPpIcon);
            }
            else if (selectId == -1)
            {
                SelectFacebook();
            }
            else if (NowSelect == null)
            {
                // With int bounds, Random.Range excludes the maximum, so n lies in
                // 0..Icons.Count-1.
                int n = UnityEngine.Random.Range(0, Icons.Count);
                SelectIcon(Icons[n]);
            }

        }

        public override void OnBackButtonClicked()
        {

        }

        protected override void ParticleRendererResort()
        {

        }

        public override void ClosePanel(Action inCallback = null)
        {
            // The callback is cleared after its call, so a second close does not report the choice
            // again.
            if (mCallback != null)
            {
                mCallback(NowSelect != null ? NowSelect.IconCode : -1);
                mCallback = null;
            }
            base.ClosePanel(inCallback);
        }

        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            ClosePanel();
        }

        public void OnIconSelected(PlayerPictureIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            SelectIcon(inIcon);
        }

        private void SelectIcon(PlayerPictureIcon inIcon)
        {
            NowSelect = inIcon;

            for (int i = 0; i < Icons.Count; i++)
            {
                // Only the selected icon keeps its focus, and the Facebook focus is turned off
                // with it.
                Icons[i].Focus = NowSelect == Icons[i];
            }
            UIHelper.SetActive(FbFocus, false);
        }

        public void OnFacebookSelected()
        {
            UIAudioHelper.Play(eAudioType.Select);
            SelectFacebook();
        }

        private void SelectFacebook()
        {
            UIAudioHelper.Play(eAudioType.Select);

            // Clearing NowSelect makes ClosePanel report -1.
            NowSelect = null;

            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].Focus = false;
            }
            UIHelper.SetActive(FbFocus, true);
        }
    }
}
