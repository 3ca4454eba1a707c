/*
 * Runs a card-pairing memory game inside the panel that hosts it. SetParam fills IconValue with
 * one string per pair. GameInit builds two cards for each value, sizes and shuffles them after a
 * screen transition, and only then re-enables the component. GameStart makes the cards clickable
 * and starts the countdown. OnCardClicked keeps the first pick in LastPickCard, compares it with
 * the second once that card has flipped, and counts matched pairs in NowMatch. GameEnd runs either
 * when the timer callback fires or when every pair is matched, and picks the result, sounds and a
 * random NPC line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Obrivel;
using UGui;
using Util;

namespace ZalviMex
{
    /// <summary>
    /// 翻牌配對
    /// </summary>
    public class LittleGameMemorySearch : LittleGameBase
    {
        #region NPC談話設定
        /// <summary>
        /// One NPC together with the localization keys of lines it can say; ShowRandomTalk picks
        /// one entry and then one key from it.
        /// </summary>
        [System.Serializable]
        public class NpcTalkSetting
        {
            public int NpcID;
            public List<string> LocalizeMessage;
        }
        #endregion //NPC談話設定

        #region Const Value
        #endregion

        #region Static Value
        #endregion

        #region Inspector
        [Header("Card")]
        public GameObject Container;
        public MemoryCardIcon MemoryIcon;
        public Image Background;
        public CanvasGroup CardCg;
        public GameObject BlockerObj;
        public ParticleSystem Firework;
        public GridLayoutGroup GridLayout;
        /// <summary>
        /// Cell sizes for the card grid, chosen by Values[0] in GameInit; indexes past the end use
        /// the last entry.
        /// </summary>
        public List<Vector2> SizeSetting;
        public List<NpcTalkSetting> VictoryTalk;
        public List<NpcTalkSetting> LoseTalk;
        #endregion

        #region Runtime Value
        /// <summary>
        /// Card instances built in GameInit's transition callback; they stay unset until that
        /// callback has run.
        /// </summary>
        protected List<MemoryCardIcon> Icons;
        /// <summary>
        /// Created on first access, so callers never see null; SetParam clears and refills it.
        /// </summary>
        protected List<string> IconValue
        {
            get
            {
                return mIconValue ?? (mIconValue = new List<string>());
            }
        }
        /// <summary>
        /// Number of pairs to find: each IconValue entry becomes exactly two cards.
        /// </summary>
        protected int MatchCount
        {
            get
            {
                return IconValue.Count;
            }
        }
        protected List<string> mIconValue;
        /// <summary>
        /// Pairs matched so far; GameEnd compares it with MatchCount to decide a perfect result.
        /// </summary>
        private int NowMatch;
        /// <summary>
        /// First card of the pair being picked, or null while waiting for a first pick.
        /// </summary>
        private MemoryCardIcon LastPickCard;
        #endregion

        #region Message

        void OnDestroy()
        {
            Icons = null;
            LastPickCard = null;
        }

        /// <summary>
        /// Everything that touches the cards runs inside the transition callback. The panel's
        /// prepare countdown runs about 4.6 s before GameStart uses Icons, and the transition takes
        /// 0.3 s, so the cards exist by then.
        /// </summary>
        public override void GameInit(LittleGamePanel inPanel)
        {
            base.GameInit(inPanel);
            NowMatch = 0;
            LastPickCard = null;

            UIHelper.SetActive(Firework, false);

            RootPanel.BlackBGActive(false);
            RootPanel.ShowTimeBar(true);
            RootPanel.SetTapImageActive(false);
            RootPanel.SetGameHintMessage(eLittleHintType.MemorySearch);
            RootPanel.ShowHintMessage(true);
            Singleton<AudioSingleton>.Instance.BGMKill(2f);
            RootPanel.ShowHintPanel(false);

            //閉塞輸入
            UIHelper.SetActive(this, false);

            var fullScreenPanel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            if (fullScreenPanel != null)
            {
                //特效完成後讓初始化
                fullScreenPanel.PlayTransition(0.3f, FullScreenPanel.eFullScreenPattern.Whirlpool, () =>
                {
                    //建立卡片
                    Icons = Container.GetComponentsInChildren(MemoryIcon, IconValue.Count * 2);

                    for (var i = 0; i < Icons.Count; i++)
                    {
                        // IconValue[i / 2] gives cards 0 and 1 value 0, and cards 2 and 3 value 1.
                        // With 3 values, the 6 cards hold A, A, B, B, C, C.
                        Icons[i].SetData(IconValue[i / 2]);
                        Icons[i].IconIndex = i;
                        Icons[i].SetButtonInteractive(false);
                        Icons[i].SetBackCardActive(true);
                    }

                    //卡片大小
                    GridLayout.cellSize = (Values[0] >= SizeSetting.Count) ? SizeSetting[SizeSetting.Count - 1] : SizeSetting[Values[0]];

                    //亂數安排卡片位置
                    for (var i = 0; i < Icons.Count; i++)
                    {
                        // Each card moves to a random sibling slot, and the GridLayoutGroup lays
                        // the cards out in sibling order, so this is what mixes their places on
                        // screen.
                        Icons[i].transform.SetSiblingIndex(Random.Range(0, Icons.Count));
                    }

                    //提示訊息
                    RootPanel.ShowHintPanel(true);

                    //取消輸入禁止
                    UIHelper.SetActive(this, true);
                });
            }
        }
        #endregion //Message


        #region External
        /// <summary>
        /// Reads the pair values from the ParamStringKey array, in order. Without that field
        /// IconValue stays empty and MatchCount is 0. Then starts an async load of the background
        /// sprite named by ParamBackgroundKey.
        /// </summary>
        protected override void SetParam(JSONObject inParam)
        {
            base.SetParam(inParam);

            IconValue.Clear();
            if (inParam.HasField(ParamStringKey))
            {
                var values = inParam[ParamStringKey];
                for (var i = 0; i < values.Count; i++)
                {
                    IconValue.Add(values[i].str);
                }
            }

            ManagerBundle.GameBundle.GetSpriteAsync(inParam.GetStrValue(new string[] { ParamBackgroundKey }), E_BundleKind.Chapters, Background, true);
        }

        public override void GameStart()
        {
            IsPlaying = true;

            Singleton<AudioSingleton>.Instance.PlayBGM(PlayingBgm, false, true, 0f);
            // GameEnd is the time-up callback, so running out of time ends the game through the
            // same path as finishing all pairs.
            RootPanel.PlayTimeBar(Duration, GameEnd);

            for (var i = 0; i < Icons.Count; i++)
            {
                Icons[i].SetButtonInteractive(true);
            }

            RootPanel.ShowHintMessage(false);

            if (Firework != null)
            {
                // Re-sorts the firework particles onto the panel canvas so they render above it.
                CanvasControl.ParticleRendererResort(Firework.gameObject, RootPanel.PanelCanvas, 1);
            }

            // Hides the blocker so the now interactive cards can be clicked.
            UIHelper.SetActive(BlockerObj, false);
        }

        protected override void GameEnd()
        {
            IsPlaying = false;
            // Perfect only when every pair was found; otherwise MyResult keeps whatever value it
            // already had.
            var perfect = NowMatch >= MatchCount;
            if (perfect)
            {
                MyResult = eLittleGameResult.Perfect;
            }
            else
            {
                Singleton<AudioSingleton>.Instance.Play(TimesUpSfx);
            }

            Singleton<AudioSingleton>.Instance.BGMKill(2f);

            RootPanel.StopTimeBar();

            ShowRandomTalk(perfect);

            Singleton<AudioSingleton>.Instance.Play(perfect ? WinSfx : LoseSfx);

            base.GameEnd();
        }

        public override void ClosePanel()
        {
            Singleton<AudioSingleton>.Instance.PlayBGM(AudioSingleton.DefaultSymbol, false, true, 2f);

            // Only deactivates this object; the panel's Reset destroys it on the next PlayGame.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// This game reports no numeric value to GameEndEvent.
        /// </summary>
        public override int GetValue()
        {
            return 0;
        }
        #endregion //External

        #region Internal
        /// <summary>
        /// Ignored once IsPlaying is false, so clicks after time-up do nothing. The first pick just
        /// flips and is remembered. The second shows BlockerObj so no third card can be picked
        /// while it flips, and compares the two cards only when the flip animation finishes.
        /// </summary>
        public void OnCardClicked(MemoryCardIcon inIcon)
        {
            if (!IsPlaying)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);

            RootPanel.PlayClickVfx();

            if (LastPickCard == null)
            {
                inIcon.TurnOverCard(true);
                LastPickCard = inIcon;
                return;
            }

            UIHelper.SetActive(BlockerObj, true);

            inIcon.TurnOverCard(true, delegate ()
            {
                var match = LastPickCard.CharacterIcon == inIcon.CharacterIcon;
                if (match)
                {
                    // Both cards of a pair share one y drawn from -750 to -691 (the integer
                    // overload excludes the upper bound), so they fly to the same height.
                    var y = Random.Range(-750, -690);
                    LastPickCard.PlayDissappear(true, y);
                    inIcon.PlayDissappear(true, y);
                    NowMatch++;

                    UIAudioHelper.Play(eAudioType.ToyFly);
                }
                else
                {
                    LastPickCard.TurnOverCard(false);
                    inIcon.TurnOverCard(false);

                    UIAudioHelper.Play(eAudioType.MixEnd);
                }

                LastPickCard = null;
                // The IsPlaying check stops a second GameEnd when time ran out during the flip
                // animation.
                if (IsPlaying && NowMatch >= MatchCount)
                {
                    GameEnd();
                }

                // Clears the blocker in both the match and mismatch branches, after LastPickCard
                // was reset, so the next click starts a new pair.
                UIHelper.SetActive(BlockerObj, false);
            });
        }

        /// <summary>
        /// Shows and plays, or hides and stops, the firework; it does nothing when no particle
        /// system is assigned.
        /// </summary>
        void PlayVfx(bool bPlay)
        {
            if (Firework == null)
            {
                return;
            }

            UIHelper.SetActive(Firework, bPlay);

            if (bPlay)
            {
                Firework.Play();
            }
            else
            {
                Firework.Stop();
            }
        }

        /// <summary>
        /// Draws a random NPC entry from the victory or loss list, then a random line from that
        /// entry, and looks the line up as a localization key. It shows nothing when the chosen
        /// list or the chosen entry's messages are empty.
        /// </summary>
        public void ShowRandomTalk(bool bVictory)
        {
            var talkList = bVictory ? VictoryTalk : LoseTalk;
            if(talkList.Count == 0)
            {
                return;
            }

            var idx = Random.Range(0, talkList.Count);
            var setting = talkList[idx];

            if(setting.LocalizeMessage.Count == 0)
            {
                return;
            }

            var subIdx = Random.Range(0, setting.LocalizeMessage.Count);
            var message = setting.LocalizeMessage[subIdx];

            RootPanel.ShowNpcTalkPanel(setting.NpcID, LocalizeManager.Instance.GetMessage(message));
        }
        #endregion //Internal
    }
}
