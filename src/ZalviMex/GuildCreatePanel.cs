/*
 * Guild creation form. BeforeOpen builds the flag-shape and colour icon rows and shows the crystal
 * cost against the player's balance. AfterOpen then picks a random shape and colour, and clicks
 * move the focus. The choice lives in TempFlagType and TempFlagColor, which OnButtonCreateClicked
 * sends with the entered name after checking the name and the balance. On a successful server
 * reply the panel closes and the guild UI is shown and refreshed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using System.Linq;
using Util;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    public class GuildCreatePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GuildCreatePanel";
        
        public Text PlayerEnterText;

        public CountNumberUI CostNumber;
        public CountNumberUI NowNumber;

        /// <summary>
        /// Used both as the number of icons in each row and as the exclusive upper bound of the
        /// random initial pick.
        /// </summary>
        public int FlagCount = 5;

        public GameObject FlagContainer;
        public GuildFlagIcon FlagIcon;

        public GameObject ColorContainer;
        public GuildFlagIcon ColorIcon;

        protected System.Collections.Generic.List<GuildFlagIcon> FlagIcons;
        protected System.Collections.Generic.List<GuildFlagIcon> ColorIcons;

        /// <summary>
        /// Updated only by clicks, so the random focus set in AfterOpen is not recorded here.
        /// </summary>
        private GuildFlagIcon FocusFlag;
        private GuildFlagIcon FocusColor;

        private int CreateCost;

        private int TempFlagType = 0;
        private int TempFlagColor = 0;

        public override void BeforeOpen()
        {
            // Each icon gets its position as both its shape and its Index, so Index is what focus
            // matching and TempFlagType rely on.
            FlagIcons = FlagContainer.GetComponentsInChildren<GuildFlagIcon>(FlagIcon, FlagCount);
            for (var i = 0; i < FlagIcons.Count; i++)
            {
                FlagIcons[i].SetFlag(i);
                FlagIcons[i].SetIndex(i);
            }

            ColorIcons = ColorContainer.GetComponentsInChildren<GuildFlagIcon>(ColorIcon, FlagCount);
            for (var i = 0; i < ColorIcons.Count; i++)
            {
                ColorIcons[i].SetColor(i);
                ColorIcons[i].SetIndex(i);
            }

            // Falls back to 1000 when the parameter is missing. The same value is the threshold
            // checked at creation.
            CreateCost = ManagerData.GameData.GetParameterInt("CreateGuildCost", 1000);
            if (CostNumber != null)
            {
                CostNumber.RefreshText(CreateCost);
            }

            if (NowNumber != null)
            {
                NowNumber.RefreshText(ManagerSave.Player.PlayerCrystal);
            }
        }

        public override void AfterOpen()
        {
            // Random.Range with int arguments excludes the upper bound, so with FlagCount 5 the
            // pick is 0 to 4. This depends on BeforeOpen having filled the icon lists.
            SetFlagFocus(UnityEngine.Random.Range(0, FlagCount));
            SetColorFocus(UnityEngine.Random.Range(0, FlagCount));
        }

        /// <summary>
        /// Overriding with an empty body means the back button cannot close the panel; only Cancel
        /// or a successful creation does.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            //禁止退出公會建立
        }

        //=================================================================
        // Flag focus

        public void OnButtonFlagClicked(GuildFlagIcon inFlag)
        {
            if (inFlag == null)
            {
                return;
            }

            // Clicking the already focused icon does nothing, not even the sound.
            if (FocusFlag == inFlag)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);

            FocusFlag = inFlag;
            SetFlagFocus(inFlag.Index);
        }
        public void OnButtonColorClicked(GuildFlagIcon inColor)
        {
            if (inColor == null)
            {
                return;
            }

            if (FocusColor == inColor)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);

            FocusColor = inColor;
            SetColorFocus(inColor.Index);
        }

        //=================================================================
        // 選擇符號 & 顏色  (產生的結果)

        public void OnButtonCreateClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // Checks run in order: empty name first, then crystals. With the default cost of 1000,
            // a balance of 999 shows the not-enough-crystal message and sends no request.
            if (string.IsNullOrEmpty(PlayerEnterText.text))
            {
                MessageBoxHelper.ShowLocalizeMessage(MessageBox.E_MessageBoxTitle.Notice, "GuildPanel_NameEmpty");
                return;
            }

            if (ManagerSave.Player.PlayerCrystal < CreateCost)
            {
                MessageBoxHelper.CrystalNotEnougth();
                return;
            }

            ManagerConnect.Guild.RequestCreateGuild(PlayerEnterText.text, TempFlagType, TempFlagColor, (createRet, response) =>
            {
                // Any failure stops here, whether or not it comes with a response.
                if (!createRet)
                {
                    return;
                }

                ClosePanel();

                GuildHelper.HideWelcomePanel();
                GuildHelper.OnGuildButtonClcked();

                // The label concatenates the two numbers, so shape 3 and colour 2 log as "32".
                GuildHelper.GALog("Create", TempFlagType.ToString() + TempFlagColor);

                // The inspect panel is refreshed only if one is currently found.
                var inspect = CanvasControl.Instance.FindPanel<InspectPanel>();
                if (inspect != null)
                {
                    inspect.RefreshGuild();
                }
            }
            );

        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        /// <summary>
        /// Focuses the icon whose Index equals inIdx and records it as the shape to submit. Without
        /// icon lists nothing changes, including TempFlagType.
        /// </summary>
        private void SetFlagFocus(int inIdx)
        {
            if (FlagIcons == null)
            {
                return;
            }

            for (var i = 0; i < FlagIcons.Count; ++i)
            {
                FlagIcons[i].SetFocus(inIdx == FlagIcons[i].Index);
            }

            TempFlagType = inIdx;
        }
        /// <summary>
        /// Focuses the colour swatch, then recolours every shape icon so the preview matches the
        /// chosen colour.
        /// </summary>
        private void SetColorFocus(int inIdx)
        {
            if (ColorIcons == null)
            {
                return;
            }

            for (var i = 0; i < ColorIcons.Count; ++i)
            {
                ColorIcons[i].SetFocus(inIdx == ColorIcons[i].Index);
            }

            SetAllFlagColor(inIdx);
        }

        private void SetAllFlagColor(int inIdx)
        {
            if (FlagIcons == null)
            {
                return;
            }

            for (var i = 0; i < FlagIcons.Count; ++i)
            {
                FlagIcons[i].SetColor(inIdx);
            }

            // Set only after recolouring, so if FlagIcons is null TempFlagColor keeps its previous
            // value.
            TempFlagColor = inIdx;
        }

    }
}
