/*
 * Settings screen for language, music, sound, voice and the asset cache. Music and sound are
 * stored as 1/0 ints in PlayerPrefs under "OptionMusic" and "OptionSound", both defaulting to 1.
 * Each toggle flips the stored value, saves it, mutes or unmutes the audio singleton, then calls
 * Reset to redraw everything from the stored values. The language and voice buttons open child
 * panels whose close callbacks redraw this panel.
 */
using Obrivel;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class OptionPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/OptionPanel";

        // use language
        public Text CurrentLanguageText;

        public EnumIcon MusicButtonBg;
        public Image MusicOnStatus;
        public Image MusicOffStatus;
        public EnumIcon SoundButtonBg;
        public Image SoundOnStatus;
        public Image SoundOffStatus;

        public Image ImageVoice;
        public Text TextVoice;

        public override void BeforeOpen()
        {
            Reset();
        }

        /// <summary>
        /// Rebuilds every displayed value from the localization manager, PlayerPrefs and the
        /// current voice. It can therefore be called after any change without tracking which part
        /// changed.
        /// </summary>
        public void Reset()
        {
            LocalizeManager language = Util.FrameworkManager.GetFramework<LocalizeManager>();

            UIHelper.SetText(CurrentLanguageText, language.CurrentLanageName);

            // get current setting
            var optMusic = PlayerPrefs.GetInt("OptionMusic", 1);
            var optSound = PlayerPrefs.GetInt("OptionSound", 1);

            // set to UI
            UIHelper.SetEnum(MusicButtonBg, optMusic);
            // 1 shows the on image and 0 shows the off image; any other value hides both.
            UIHelper.SetActive(MusicOnStatus, optMusic == 1 ? true : false);
            UIHelper.SetActive(MusicOffStatus, optMusic == 0 ? true : false);
            UIHelper.SetEnum(SoundButtonBg, optSound);
            UIHelper.SetActive(SoundOnStatus, optSound == 1 ? true : false);
            UIHelper.SetActive(SoundOffStatus, optSound == 0 ? true : false);

            // Voice
            RefreshVoice();
        }

        #region NGUI button events

        /// <summary>
        /// [Attribute] NGUI 按下按鈕時會執行的 function
        /// </summary>
        public void OnButtonClosedClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel(null);
        }

        public void OnLanguageButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            LanguagePanel panel = CanvasControl.Instance.ShowPanel<LanguagePanel>("UGuiPrefabs/LanguagePanel", null);
            if (panel != null)
            {
                panel.Refresh();
                // BeforeOpen only calls Reset, so closing the language panel redraws the language
                // name along with the rest.
                panel.CloseCallback = this.BeforeOpen;
            }
        }

        public void OnMusicButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            var opt = PlayerPrefs.GetInt("OptionMusic", 1);
            // Flips 1 to 0 and any other value to 1. Muting follows the new value, so 0 mutes the
            // background music.
            if (opt == 1)
            {
                opt = 0;
            }
            else
            {
                opt = 1;
            }
            PlayerPrefs.SetInt("OptionMusic", opt);
            PlayerPrefs.Save();

            Singleton<AudioSingleton>.Instance.SetBgmMuted(opt == 0);
            Reset();
        }

        public void OnSoundButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            var opt = PlayerPrefs.GetInt("OptionSound", 1);
            if (opt == 1)
            {
                opt = 0;
            }
            else
            {
                opt = 1;
            }
            PlayerPrefs.SetInt("OptionSound", opt);
            PlayerPrefs.Save();

            Singleton<AudioSingleton>.Instance.SetAudioMuted(opt == 0);
            Reset();
        }

        public void OnButtonCleanCacheClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            Debug.Log(string.Format("Clean {0} disk space", Caching.spaceOccupied));
            // Logs the cache size, then cleans only when something is cached. With nothing cached,
            // CleanCache is not called and the failure message is shown.
            var result = Caching.spaceOccupied > 0 && Caching.CleanCache();

            MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Infomation, result ? "OptionPanel_CleanSuccess" : "OptionPanel_CleanFailed", null);
        }

        #endregion NGUI button events

        #region

        public void OnButtonVoiceClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            VoiceSelectPanel panel = CanvasControl.Instance.ShowPanel<VoiceSelectPanel>("UGuiPrefabs/VoiceSelectPanel", null);
            if (panel != null)
            {
                // RefreshVoice runs when the voice panel closes through its cancel button,
                // updating the voice name shown here.
                panel.SetCloseAction(RefreshVoice);
            }
        }

        private void RefreshVoice()
        {
            // 目前只有登入場景可以更改聲優
            var isSignInScene = Util.SceneHelper.CheckScene(E_Scene.SignIn);
            // ImageVoice appears only in the sign-in scene, while the voice name is shown in every
            // scene.
            UIHelper.SetActive(this.ImageVoice, isSignInScene);

            UIHelper.SetText(TextVoice, VoiceIcon.GetVoiceDisplay(ManagerBundle.NowVoiceKind));
        }

        #endregion
    }
}
