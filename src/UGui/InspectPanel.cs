/*
 * Shows the player's summary header from ManagerSave.Player: name, profile icon, guild flag, coin
 * and crystal counts, and a marker for new characters. AfterOpen calls Refresh with inUpdateCount
 * false, so the counts are set directly. Later refreshes animate the counts with a sound. Buttons
 * open the character info, shop and chat panels. The head button is gated first by the tutorial
 * and then by the EditorTeam system switch.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class InspectPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/InspectPanel";

        #region UIObject

        public GameObject MainRoot;

        public Image ImageHeader;

        public Text TextName;

        public Text TextCoin;

        public Text TextCrystal;

        public CountNumberUI CountCoinUi;

        public CountNumberUI CountCrystalUi;

        public FocusEffectUI FocusEffectCoin;

        public FocusEffectUI FocusEffectCrystal;

        public FocusEffectUI FocusEffectTest;

        public ParticleSystem NewCharacterEffect;

        public Text TextLabel;

        public ImageMaterialSwapRecursive BWControl;

        public DOTweenAnimation DoTweenMove;

        public BiscuitUI BiscuitUi;

        public PlayerProfileIcon PlayerIcon;

        public ZalviMex.GuildFlagIcon GuildIcon;

        #endregion

        /// <summary>
        /// Reads and toggles only MainRoot's active state, so hiding the contents leaves this panel
        /// component active.
        /// </summary>
        public bool Show
        {
            get { return UIHelper.GetActive(MainRoot); }
            set { UIHelper.SetActive(MainRoot, value); }
        }

        /// <summary>
        /// The empty override means the back button does nothing while this panel is shown.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            // 不做事情
        }

        public override void AfterOpen()
        {
            Refresh(false);
        }

        /// <summary>
        /// Every part is redrawn in order. inUpdateCount chooses between UpdateCount, which plays a
        /// sound and calls UpdateNumber, and SetCount, which calls SetNumber with no sound.
        /// </summary>
        public void Refresh(bool inUpdateCount = true)
        {
            RefreshNewCharacter();

            UIHelper.SetText(TextName, ManagerSave.Player.PlayerName);

            RefreshPlayerIcon();

            RefreshGuild();

            if (inUpdateCount)
            {
                UpdateCount();
            }
            else
            {
                SetCount();
            }
        }

        /// <summary>
        /// True plays DoTweenMove forward and false plays it backwards.
        /// </summary>
        public void PlayMove(bool inOnOff)
        {
            if (inOnOff)
            {
                DoTweenMove.DOPlayForward();
            }
            else
            {
                DoTweenMove.DOPlayBackwards();
            }
        }

        public void UpdateCount()
        {
            UIAudioHelper.Play(eAudioType.ToyGoldUp);

            CountCoinUi.UpdateNumber(ManagerSave.Player.PlayerCoin);
            CountCrystalUi.UpdateNumber(ManagerSave.Player.PlayerCrystal);
        }

        public void SetCount()
        {
            CountCoinUi.SetNumber(ManagerSave.Player.PlayerCoin);
            CountCrystalUi.SetNumber(ManagerSave.Player.PlayerCrystal);
        }

        /// <summary>
        /// Looks up the character by id and loads its icon sprite into ImageHeader through the
        /// bundle's asynchronous sprite call.
        /// </summary>
        public void RefreshHeader(int inCharacterId)
        {
            var tmpCharacter = ManagerData.GameData.GetCharacter(inCharacterId);

            ManagerBundle.GameBundle.GetSpriteAsync(tmpCharacter.IconID, E_BundleKind.Icon_Characters, ImageHeader);
        }

        public void RefreshPlayerIcon()
        {
            // PlayerIcon is optional; when it is not assigned, the method does nothing.
            if (PlayerIcon == null)
            {
                return;
            }

            PlayerIcon.Refresh(new PlayerProfileInfo()
            {
                FacebookID = ManagerSave.Player.FacebookID,
                PictureCode = ManagerSave.Player.PictureCode
            });
        }

        /// <summary>
        /// 按下角色頭像
        /// </summary>
        public void OnButtonHeadClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            Debug.Log("Inspect Head Clicked");

            // When the tutorial does not allow character info yet, the method returns before any
            // panel change, but after the click sound and the log have run.
            if(!TutorialManager.CanShowCharacterInfo()) return;

            // New-character flags are cleared before the EditorTeam lock check, so a click clears
            // the marker even when the team editor is locked.
            if (ManagerSave.Player.NewCharacters.Count > 0)
            {
                ManagerSave.Player.ClearNewCharacter();
                
                RefreshNewCharacter();
            }

            if (SystemSwitchHelper.IsLock(eSystemSwitchType.EditorTeam))
            {
                SystemSwitchHelper.ShowLockMessage();
                return;
            }

            // Opens CharacterInfoPanel in normal mode on its Character page.
            var editTeam = CanvasControl.Instance.ShowPanel<CharacterInfoPanel>("UGuiPrefabs/CharacterInfoPanel", null);
            editTeam.Refresh(ZalviMex.eEditorTeamMode.Normal);
            editTeam.SetDefaultPage((int)ZalviMex.ECharacterInfoPage.Character);
        }

        public void OnButtonCoinClicked()
        {
            // The coin button opens the shop at its CrystalPackage page, while the crystal button
            // below opens the Crystal page.
            UIAudioHelper.Play(eAudioType.Enter);

            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
        }

        public void OnButtonCrystalClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.Crystal);
        }
        
        public void OnTestClicked()
        {
            Vector3 mousePos = Input.mousePosition;
            // Converts the mouse position through the canvas's world camera so the test effect
            // plays at the world point of the click.
            Vector3 worldPos = CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(mousePos);
            FocusEffectTest.Play(worldPos,null);
        }

        /// <summary>
        /// 如果有新角色要打開亮亮的打叉顯示
        /// </summary>
        public void RefreshNewCharacter()
        {
            // The effect is shown when there is at least one new character or when a character
            // fragment is usable.
            UIHelper.SetActive(NewCharacterEffect,
                ManagerSave.Player.NewCharacters.Count > 0 || ManagerSave.Player.CharacterFragmentUseable);
            
            // When the tutorial allows character info, BWControl is turned off and TextLabel is
            // shown. Otherwise BWControl is on and the label is hidden.
            var activeTutorialUi =TutorialManager.CanShowCharacterInfo();
            BWControl.Active= ! activeTutorialUi;
            UIHelper.SetActive(TextLabel, activeTutorialUi);
        }
        

        public void OnButtonChatClicked()
        {
            // Toggles chat: an active and enabled ChatPanel is hidden with the cancel sound;
            // otherwise one is shown with the enter sound.
            var chatPanel = CanvasControl.Instance.FindPanel<ChatPanel>();

            if (chatPanel != null && chatPanel.isActiveAndEnabled)
            {
                UIAudioHelper.Play(eAudioType.Cancel);
                CanvasControl.Instance.HidePanel<ChatPanel>();
            }
            else
            {
                UIAudioHelper.Play(eAudioType.Enter);
                CanvasControl.Instance.ShowPanel<ChatPanel>("UGuiPrefabs/ChatPanel");
            }
        }

        public void RefreshGuild()
        {
            // The guild flag is shown only when the player has a guild, and MyGuild is read for
            // its flag type and color only in that case.
            var tmpHaveGuild = ManagerSave.Player.GuildInfo.HaveGuild;
            UIHelper.SetActive(GuildIcon, tmpHaveGuild);
            if (tmpHaveGuild)
            {
                GuildIcon.Refresh(ManagerSave.Player.GuildInfo.MyGuild.FlagType, ManagerSave.Player.GuildInfo.MyGuild.FlagColor);
            }
        }
    }
}
