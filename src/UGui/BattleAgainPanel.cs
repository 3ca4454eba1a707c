/*
 * Offers a choice between paying crystals to continue, retreating, or retreating toward a training
 * screen. Callers register retreat and revive actions. Each button plays a sound, runs the
 * matching action at most once and closes the panel. BeforeOpen fills in the crystal count, sets
 * the continue button's state and starts a looping squash-and-stretch tween.
 */
using DG.Tweening;
using ZalviMex;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BattleAgainPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattleAgainPanel";
        public const string CrystalFormat = "{0}/{1}";

        public Text CrystalText;
        public Button CostButton;

        public BaseEventListener EquipLocker;
        public BaseEventListener FragLocker;
        public BaseEventListener ItemLocker;
        public RectTransform ChokoTween;

        public Ease KusoEase = Ease.Linear;
        public float KusoDuration = 1.0f;

        private Action RetreatCallback;
        private Action ReviveCallback;

        private void OnDestroy()
        {
            RetreatCallback = null;
            ReviveCallback = null;
        }

        /// <summary>
        /// An empty override, so back-button calls do nothing on this panel.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }

        public override void BeforeOpen()
        {
            int crystalToContinue = ManagerData.GameData.GetParameterInt(InfoSP.CrystalToContinue);
            int crystalHave = ManagerSave.Player.PlayerCrystal;
            // Shows the required count and the owned count; for example, 5 needed with 3 owned
            // reads "5/3".
            CrystalText.SetText(string.Format(CrystalFormat, crystalToContinue, crystalHave));

            GameBattleMode temp = GameObject.FindObjectOfType<GameBattleMode>();
            bool isStandaloneMode = temp != null && temp.IsStandaloneMode();
            // Continue is enabled in standalone mode, or when owned crystals reach the cost. With
            // 3 owned and 5 needed outside standalone mode, the button stays disabled.
            bool enableContinue = isStandaloneMode || (false == (crystalHave < crystalToContinue));

            CostButton.SetInteractable(enableContinue);

            if (ChokoTween != null)
            {
                // The infinite yoyo loop swings the X/Y scale between (0.95, 1.05) and (1.05,
                // 0.95), one second each way.
                ChokoTween.DOScale(new Vector3(1.05f, 0.95f, KusoDuration), 1.0f).SetEase(KusoEase)
                    .ChangeStartValue(new Vector3(0.95f, 1.05f, 1f)).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public override void AfterOpen()
        {
            IapProductHelper.ShowPackageProduct();
        }

        public void RegisterAgainEvent(Action inRetreat, Action inRevive)
        {
            RegisterRetreatEvent(inRetreat);
            RegisterReviveEvent(inRevive);
        }

        public void RegisterRetreatEvent(Action inRetreat)
        {
            RetreatCallback = inRetreat;
        }

        public void RegisterReviveEvent(Action inRevive)
        {
            ReviveCallback = inRevive;
        }

        public void OnButtonEquipClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            if (EquipLocker != null && EquipLocker.Locked)
            {
                EquipLocker.ShowLockHint();
                return;
            }

            // Records 1 under ShowTraningType before retreating; the training and item-mix buttons
            // write 3 and 2. A locked button shows its hint instead and does not retreat.
            PlayerPrefs.SetInt("ShowTraningType", 1);
            NotifyRetreat();
        }

        public void OnButtonTranningClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            if (FragLocker != null && FragLocker.Locked)
            {
                FragLocker.ShowLockHint();
                return;
            }

            PlayerPrefs.SetInt("ShowTraningType", 3);
            NotifyRetreat();
        }
        public void OnButtonItemMixClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            if (ItemLocker != null && ItemLocker.Locked)
            {
                ItemLocker.ShowLockHint();
                return;
            }

            PlayerPrefs.SetInt("ShowTraningType", 2);
            NotifyRetreat();
        }

        public void OnButtonRetreatClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            NotifyRetreat();
        }

        public void OnButtonReviveClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            NotifyRevive();
        }

        /// <summary>
        /// The callback is cleared after it runs, so a second click cannot fire it again; the panel
        /// closes even when no callback was registered.
        /// </summary>
        private void NotifyRetreat()
        {
            if (RetreatCallback != null)
            {
                RetreatCallback();
                RetreatCallback = null;
            }

            ClosePanel();
        }

        private void NotifyRevive()
        {
            if (ReviveCallback != null)
            {
                ReviveCallback();
                ReviveCallback = null;
            }

            ClosePanel();
        }
    }
}
