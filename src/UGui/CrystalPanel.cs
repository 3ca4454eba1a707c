/*
 * Shows the player's free and purchased crystal counts by asking the server each time the panel
 * opens. BeforeOpen sets the two text fields to the "--" placeholder and sends the request. On
 * success, the free and buy values go to the two counters; on failure, nothing changes.
 */
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using Util;
namespace UGui
{
    public class CrystalPanel : BaseUiPanel
    {
        #region Inspector
        public Text TextFreeCrystal;
        public Text TextShopCrystal;
        public CountNumberUI FreeCrystal;
        public CountNumberUI ShopCrystal;
        #endregion
        public const string Name = "UGuiPrefabs/CrystalPanel";
        public const string StrEmpty = "--";

        public override void BeforeOpen()
        {
            UIHelper.SetText(TextFreeCrystal, StrEmpty);
            UIHelper.SetText(TextShopCrystal, StrEmpty);

            SendShowCrystalInfoToServer();
        }

        /// <summary>
        /// The back button is ignored; closing goes through OnButtonCancelClicked.
        /// </summary>
        public override void OnBackButtonClicked()
        {

        }

        protected override void ParticleRendererResort()
        {

        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        #region Send request adn set text
        private void SendShowCrystalInfoToServer()
        {
            ManagerConnect.Info.RequestCrystalInfo((ret, callback) =>
            {
                // A failed request leaves the counters as they were.
                if (false == ret)
                {
                    return;
                }

                SetCrystalFree(callback.free);
                SetCrystalShop(callback.buy);
            });
        }

        private void SetCrystalFree(int inValue)
        {
            // A counter not assigned in the prefab is skipped.
            if (FreeCrystal != null)
            {
                FreeCrystal.SetNumber(inValue);
            }
        }

        private void SetCrystalShop(int inValue)
        {
            if (ShopCrystal != null)
            {
                ShopCrystal.SetNumber(inValue);
            }
        }
        #endregion
    }
}
