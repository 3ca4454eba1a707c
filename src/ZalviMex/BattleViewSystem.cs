using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ZalviMex
{
    /// <summary>
    /// What the player sees of a battle, beside the GameBattleMode on the battle object: the
    /// battle UI (item bar, drop counter, pause button), the wave, boss-alert and VS banners, the
    /// scene transition, and a HUD over each fighter (hit points, and angry points for the
    /// player's fighters) that follows the fighter's events: damage and heal numbers, skill
    /// intros, buffs, talents, element changes and sleep. It only shows; the rules stay with the
    /// fighters and the CTB.
    /// </summary>
    public class BattleViewSystem : MonoBehaviour
    {
        /// <summary>The HUD of one fighter.</summary>
        private class FighterHud
        {
            public FighterCommander Fighter;
            public ProgressBarUI HpBar;
            public ProgressBarUI ApBar;
            /// <summary>The hit points last shown, so a change shows its amount.</summary>
            public int LastHp;
            /// <summary>The buffs and debuffs the fighter carries now.</summary>
            public List<E_SkillKind_Target> Buffs = new List<E_SkillKind_Target>();
            public bool Idiot;
        }

        #region Field

        public UIItemController MyItemController;

        /// <summary>The item bar's units that the bar lacks are made from this.</summary>
        public UIItemUnit ItemUnitPrefab;

        /// <summary>Everything of the battle UI; ShowBattleUI switches it.</summary>
        public GameObject BattleUIRoot;

        /// <summary>The part of the battle UI that fades in while a fight runs.</summary>
        public CanvasGroup BattleUIGroup;

        public float BattleUIFadeTime = 0.3f;

        /// <summary>The team's character info, shown between fights.</summary>
        public GameObject CharacterInfoRoot;

        /// <summary>The cover of the scene change; PlayTransition(false) takes it away.</summary>
        public CanvasGroup TransitionGroup;

        public float TransitionTime = 0.5f;

        public GameObject WaveRoot;

        public Text WaveText;

        public string WaveFormat = "{0}/{1}";

        /// <summary>The warning shown when a boss wave starts, until the boss enters.</summary>
        public GameObject AlertObject;

        public float WaveShowTime = 1.5f;

        public GameObject VsObject;

        public float VsShowTime = 2f;

        public Text DropGiftText;

        /// <summary>The marker of the fighter an attack is aimed at.</summary>
        public TargetSignHUD TargetSign;

        /// <summary>The fighters' HUDs hang here.</summary>
        public Transform HudRoot;

        public ProgressBarUI HpBarPrefab;

        public ProgressBarUI ApBarPrefab;

        /// <summary>The floating damage and heal number (a VFXHitHUD), taken from the pool.</summary>
        public GameObject HitHudPrefab;

        /// <summary>The floating text over a fighter (a VFXTextHUD), taken from the pool.</summary>
        public GameObject TextHudPrefab;

        /// <summary>How far above the fighter its HUD stands, in world units.</summary>
        public Vector3 HudOffset = new Vector3(0f, 2.2f, 0f);

        /// <summary>How far below the hit-point bar the angry-point bar stands, in canvas units.</summary>
        public float ApBarOffset = 12f;

        public float TextHudTime = 1.2f;

        private GameBattleMode MyBattleMode;

        private readonly List<FighterHud> Huds = new List<FighterHud>();

        /// <summary>Whether the fighters' HUDs may show at all (SetFighterInfoVisable).</summary>
        private bool bFighterInfoVisable = true;

        private bool bFighterInfoShown;

        private Coroutine ShowFighterInfoRoutine;

        private Tweener BattleUITween;

        private Tweener TransitionTween;

        /// <summary>The friend's support item in the item bar's support slot (SetItemInfo).</summary>
        private SupportItem MySupport;

        #endregion Field

        #region Game Framework

        /// <summary>
        /// The battle beside it; looked up when first needed, as the battle object may get its
        /// required components before the battle itself.
        /// </summary>
        private GameBattleMode BattleMode
        {
            get
            {
                if (MyBattleMode == null)
                {
                    MyBattleMode = GetComponent<GameBattleMode>();
                }
                return MyBattleMode;
            }
        }

        void OnDestroy()
        {
            if (BattleUITween != null) BattleUITween.Kill();
            if (TransitionTween != null) TransitionTween.Kill();
            Huds.Clear();
            MyBattleMode = null;
        }

        /// <summary>
        /// While a fight runs and the battle is not paused, the item cooldowns run at the battle's
        /// speed.
        /// </summary>
        void Update()
        {
            if (BattleMode == null || MyItemController == null || MyItemController.ItemCD == null)
                return;

            if (BattleMode.IsStartFight && !BattleMode.IsPause && !BattleMode.IsGameOver)
            {
                MyItemController.UpdateItemProgress(BattleHelper.GetNowSpeed);
            }
        }

        /// <summary>The HUDs follow their fighters while they show.</summary>
        void LateUpdate()
        {
            if (bFighterInfoShown)
            {
                UpdateFighterInfoHUDPosition();
            }
        }

        #endregion Game Framework

        #region Battle UI

        public void ShowBattleUI(bool bShow)
        {
            UIHelper.SetActive(BattleUIRoot, bShow);
        }

        /// <summary>Fades the fight part of the battle UI in or out; it takes taps only when in.</summary>
        public void ShowBattleUITween(bool bShow)
        {
            if (BattleUIGroup == null)
                return;

            if (BattleUITween != null)
                BattleUITween.Kill();

            BattleUIGroup.interactable = bShow;
            BattleUIGroup.blocksRaycasts = bShow;
            BattleUITween = BattleUIGroup.DOFade(bShow ? 1f : 0f, BattleUIFadeTime / BattleHelper.GetNowSpeed);

            if (MyItemController != null && MyItemController.UIItemList != null)
            {
                MyItemController.DeselectItem(bShow);
            }
        }

        public void ShowCharacterInfo(bool bShow)
        {
            UIHelper.SetActive(CharacterInfoRoot, bShow);
        }

        /// <summary>Brings the scene-change cover in (true) or takes it away (false).</summary>
        public void PlayTransition(bool bShow)
        {
            if (TransitionGroup == null)
                return;

            if (TransitionTween != null)
                TransitionTween.Kill();

            UIHelper.SetActive(TransitionGroup, true);
            TransitionGroup.blocksRaycasts = bShow;
            TransitionTween = TransitionGroup.DOFade(bShow ? 1f : 0f, TransitionTime).OnComplete(() =>
            {
                if (!bShow)
                {
                    UIHelper.SetActive(TransitionGroup, false);
                }
            });
        }

        /// <summary>
        /// Puts the team's items into the item bar, one slot each; the bar gets the units it
        /// lacks (a slot for each item and the support slot) made from ItemUnitPrefab.
        /// </summary>
        public void SetItemInfo(InitBattleItemData inData)
        {
            if (MyItemController == null || inData == null)
                return;

            if (MyItemController.UIItemList == null)
            {
                MyItemController.UIItemList = new List<UIItemUnit>();
            }
            int slots = Mathf.Max(inData.Item.Count, UIItemController.SupportIdx + 1);
            while (ItemUnitPrefab != null && MyItemController.UIItemList.Count < slots)
            {
                UIItemUnit unit = Instantiate(ItemUnitPrefab);
                unit.name = string.Format("ItemUnit ({0})", MyItemController.UIItemList.Count);
                unit.transform.SetParent(MyItemController.transform, false);
                unit.gameObject.SetActive(true);
                MyItemController.UIItemList.Add(unit);
            }

            MyItemController.SetItem(inData);
            MyItemController.ClickItemEvent = OnClickItem;

            // A friend's support item not used yet flies into the support slot (SupportUI).
            MySupport = ManagerTempInfo.Temp.NewBattleCache.BattleType == eBattleType.PVE ? ManagerTempInfo.Temp.NewBattleCache.SupportList.Find(x => !x.IsUsed) : null;
            SupportUI support = MySupport != null ? CanvasControl.Instance.ShowPanel<SupportUI>(SupportUI.Name) : null;
            if (support != null)
                support.Refresh(MySupport);
        }

        /// <summary>
        /// A ready item of the bar was tapped during a fight: each of its skills acts from the team
        /// leader (or the first fighter standing) on its side's targets, the marked enemy first; the
        /// slot counts one down, unless the leader's BINGO skill keeps it (its first parameter is the
        /// chance in percent); the use counts for the star conditions.
        /// </summary>
        private void OnClickItem(int inIndex, unitItem inItem, baseSkill[] inSkills)
        {
            if (BattleMode == null || !BattleMode.IsStartFight || BattleMode.IsPause || BattleMode.IsGameOver)
                return;
            List<FighterCommander> standing = BattleHelper.PickAvailableFighter(BattleMode.PlayerFighters);
            if (standing.Count == 0)
                return;
            FighterCommander leader = BattleHelper.GetTeamLeader(BattleMode.PlayerFighters);
            FighterCommander user = leader != null && !leader.IsDead ? leader : standing[0];
            FighterCommander sign = GetComponent<CTBSystem>() != null ? GetComponent<CTBSystem>().SignTarget : null;
            bool toBoss = false;
            for (int i = 0; i < inSkills.Length; i++)
            {
                if (!inSkills[i].Enable)
                    continue;
                List<FighterCommander> targets = BattleHelper.PickSkillTargets(user, inSkills[i], sign, false);
                toBoss |= targets.Exists(x => x.IsBoss);
                BattleHelper.ProcessSkillEffect(inSkills[i], targets, inItem.Property);
            }
            LeaderSkillData leaderSkill = BattleMode.PlayerLeaderData;
            bool bingo = Singleton<LeaderSkillSingleton>.Instance.HasPlayerSkill(eLeaderSkill.BINGO)
                && leaderSkill.Parameter != null && leaderSkill.Parameter.Length > 0
                && BattleHelper.RandomRange100((int)leaderSkill.Parameter[0]);
            MyItemController.RemoveCount(inIndex, bingo);
            if (inIndex == UIItemController.SupportIdx && MySupport != null)
                MySupport.IsUsed = true;
            BattleMode.AddUseItemList(inItem.DataID, toBoss);
        }

        /// <summary>Shows how many gifts the battle has dropped so far.</summary>
        public void SetDripGiftCount(int inCount)
        {
            UIHelper.SetText(DropGiftText, inCount.ToString());
        }

        /// <summary>
        /// The pause button: during a fight it pauses the battle and opens the pause panel
        /// (retreating from there leaves the battle); the panel calls it again when it closes,
        /// which lets the battle go on.
        /// </summary>
        public void OnSettingPauseClick()
        {
            if (BattleMode == null)
                return;

            if (BattleMode.IsPause)
            {
                BattleMode.IsPause = false;
                return;
            }

            if (!BattleMode.IsStartFight || BattleMode.IsGameOver)
                return;

            BattlePausePanel panel = CanvasControl.Instance.ShowPanel<BattlePausePanel>(BattlePausePanel.Name);
            if (panel == null)
                return;

            BattleMode.IsPause = true;
            panel.Refresh(BattleMode.Confirm_Leave);
        }

        /// <summary>The speed button: the battle runs at BattleHelper's speed-up rate, or at normal speed again.</summary>
        public void OnSpeedUpClick()
        {
            BattleHelper.IsSpeedUp = !BattleHelper.IsSpeedUp;
        }

        /// <summary>The auto button: the boss intro and the result screens go on by themselves (kept in prefs).</summary>
        public void OnAutoClick()
        {
            PlayerPrefs.SetInt(BattleHelper.AutoPrefKey, BattleHelper.IsPlayerPrefAuto() ? 0 : 1);
            PlayerPrefs.Save();
        }

        #endregion Battle UI

        #region Banner

        /// <summary>
        /// Shows the wave banner ("2/3" for the second of three waves) for a while; a boss wave
        /// also raises the alert, which stays until ShowAlertHud(false).
        /// </summary>
        public void ShowWave(bool bBoss, int inWave, int inTotal)
        {
            UIHelper.SetText(WaveText, string.Format(WaveFormat, inWave + 1, inTotal));
            ShowAlertHud(bBoss);
            StartCoroutine(ShowForAWhile(WaveRoot, WaveShowTime, null));
        }

        public void ShowAlertHud(bool bShow)
        {
            UIHelper.SetActive(AlertObject, bShow);
        }

        /// <summary>Shows the PvP VS banner for a while, then runs inCallback.</summary>
        public void ShowVsUI(Action inCallback)
        {
            StartCoroutine(ShowForAWhile(VsObject, VsShowTime, inCallback));
        }

        private IEnumerator ShowForAWhile(GameObject inObject, float inTime, Action inCallback)
        {
            UIHelper.SetActive(inObject, true);
            yield return new WaitForSeconds(inTime / BattleHelper.GetNowSpeed);
            UIHelper.SetActive(inObject, false);
            if (inCallback != null)
            {
                inCallback();
            }
        }

        #endregion Banner

        #region Fighter HUD

        /// <summary>Gives the fighter a HUD, hidden until the fighters' info shows.</summary>
        public void AddFighterInfoHUD(FighterCommander inFighter)
        {
            if (inFighter == null || FindHud(inFighter) != null)
                return;

            FighterHud hud = new FighterHud();
            hud.Fighter = inFighter;
            hud.HpBar = CreateBar(HpBarPrefab, inFighter.name + "_HP");
            if (inFighter.IsPlayer)
            {
                hud.ApBar = CreateBar(ApBarPrefab, inFighter.name + "_AP");
            }
            Huds.Add(hud);

            RefreshHud(hud);
            SetHudActive(hud, false);
        }

        private ProgressBarUI CreateBar(ProgressBarUI inPrefab, string inName)
        {
            if (inPrefab == null)
                return null;

            ProgressBarUI bar = Instantiate(inPrefab);
            bar.name = inName;
            if (HudRoot != null)
            {
                bar.transform.SetParent(HudRoot, false);
            }
            return bar;
        }

        /// <summary>Whether the fighters' HUDs may show; false hides them at once.</summary>
        public void SetFighterInfoVisable(bool bVisable)
        {
            bFighterInfoVisable = bVisable;
            if (!bVisable)
            {
                ShowFighterInfoUI(false, 0f);
            }
        }

        /// <summary>
        /// Shows or hides the HUDs of the fighters after inDelay seconds; they show only while
        /// allowed, and never for an empty slot or a dead fighter.
        /// </summary>
        public void ShowFighterInfoUI(bool bShow, float inDelay)
        {
            if (ShowFighterInfoRoutine != null)
            {
                StopCoroutine(ShowFighterInfoRoutine);
                ShowFighterInfoRoutine = null;
            }

            if (inDelay > 0f)
            {
                ShowFighterInfoRoutine = StartCoroutine(DelayShowFighterInfo(bShow, inDelay));
            }
            else
            {
                DoShowFighterInfo(bShow);
            }
        }

        private IEnumerator DelayShowFighterInfo(bool bShow, float inDelay)
        {
            yield return new WaitForSeconds(inDelay);
            ShowFighterInfoRoutine = null;
            DoShowFighterInfo(bShow);
        }

        private void DoShowFighterInfo(bool bShow)
        {
            bFighterInfoShown = bShow && bFighterInfoVisable;
            for (int i = 0; i < Huds.Count; i++)
            {
                SetHudActive(Huds[i], bFighterInfoShown && IsShowable(Huds[i].Fighter));
            }
            if (bFighterInfoShown)
            {
                UpdateFighterInfoHUDPosition();
            }
        }

        /// <summary>Brings every HUD up to its fighter's hit and angry points.</summary>
        public void UpdateFighterUpUI()
        {
            for (int i = 0; i < Huds.Count; i++)
            {
                RefreshHud(Huds[i]);
            }
        }

        /// <summary>Brings one fighter's HUD up to date (after a revive, for example).</summary>
        public void UpdateFighterInfoHUD(FighterCommander inFighter)
        {
            FighterHud hud = FindHud(inFighter);
            if (hud == null)
                return;

            RefreshHud(hud);
            SetHudActive(hud, bFighterInfoShown && IsShowable(inFighter));
        }

        /// <summary>Puts each HUD over its fighter's head on the canvas.</summary>
        public void UpdateFighterInfoHUDPosition()
        {
            for (int i = 0; i < Huds.Count; i++)
            {
                FighterHud hud = Huds[i];
                if (hud.Fighter == null)
                    continue;

                Vector3 world = hud.Fighter.GetTransform().position + HudOffset;
                Vector3 pos = ToHudPosition(world);
                if (hud.HpBar != null)
                {
                    hud.HpBar.transform.position = pos;
                }
                if (hud.ApBar != null)
                {
                    hud.ApBar.transform.position = pos;
                    hud.ApBar.transform.localPosition += new Vector3(0f, -ApBarOffset, 0f);
                }
            }
        }

        /// <summary>
        /// Orders the HUDs as the fighters are drawn: the fighter standing highest first, so the
        /// HUDs of the fighters in front lie on top.
        /// </summary>
        public void SortFighterHUD()
        {
            List<FighterHud> sorted = Huds.Where(x => x.Fighter != null).OrderByDescending(x => x.Fighter.GetTransform().position.y).ToList();
            int index = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                if (sorted[i].HpBar != null) sorted[i].HpBar.transform.SetSiblingIndex(index++);
                if (sorted[i].ApBar != null) sorted[i].ApBar.transform.SetSiblingIndex(index++);
            }
        }

        /// <summary>Shows or hides the marker of the attack target.</summary>
        public void SetHudSignSymbol(bool bShow)
        {
            if (TargetSign == null)
                return;

            TargetSign.SetActive(bShow);
            TargetSign.Show(bShow);
        }

        private void RefreshHud(FighterHud inHud)
        {
            FighterCommander fighter = inHud.Fighter;
            if (fighter == null)
                return;

            inHud.LastHp = fighter.Hp;
            if (inHud.HpBar != null)
            {
                inHud.HpBar.SetProgress(fighter.Hp, fighter.TempTotalHP);
            }
            if (inHud.ApBar != null)
            {
                inHud.ApBar.SetProgress(fighter.AngryValue, FighterCommander.MaxAngry);
            }
        }

        private void SetHudActive(FighterHud inHud, bool bActive)
        {
            UIHelper.SetActive(inHud.HpBar, bActive);
            UIHelper.SetActive(inHud.ApBar, bActive);
        }

        private FighterHud FindHud(FighterCommander inFighter)
        {
            return Huds.Find(x => x.Fighter == inFighter);
        }

        private static bool IsShowable(FighterCommander inFighter)
        {
            return inFighter != null && !inFighter.IsEmpty && !inFighter.IsDead;
        }

        /// <summary>A world point as the HUD canvas places it (the same point without a camera).</summary>
        private Vector3 ToHudPosition(Vector3 inWorld)
        {
            Camera cam = Camera.main;
            Canvas canvas = CanvasControl.Instance != null ? CanvasControl.Instance.Canvas : null;
            if (cam == null || canvas == null || canvas.worldCamera == null)
                return inWorld;

            Vector3 screen = cam.WorldToScreenPoint(inWorld);
            Vector3 pos = canvas.worldCamera.ScreenToWorldPoint(screen);
            pos.z = HudRoot != null ? HudRoot.position.z : pos.z;
            return pos;
        }

        private void PlayText(FighterCommander inFighter, string inText)
        {
            if (TextHudPrefab == null || inFighter == null || string.IsNullOrEmpty(inText))
                return;

            GameObject obj = ObjectPoolManager.CreatePooled(TextHudPrefab, Vector3.zero, Quaternion.identity);
            if (obj == null)
                return;

            if (HudRoot != null)
            {
                obj.transform.SetParent(HudRoot, false);
            }
            VFXTextHUD text = obj.GetComponent<VFXTextHUD>();
            if (text != null)
            {
                text.PlayText(inText, TextHudTime / BattleHelper.GetNowSpeed, ToHudPosition(inFighter.GetTransform().position + HudOffset));
            }
        }

        #endregion Fighter HUD

        #region Fighter Event

        public void RegisterHitPointHudEvent(FighterCommander inFighter) { inFighter.OnHitPointChanged += OnHitPointChanged; }
        public void UnRegisterHitPointHudEvent(FighterCommander inFighter) { inFighter.OnHitPointChanged -= OnHitPointChanged; }

        public void RegisterAngryPointEvent(FighterCommander inFighter) { inFighter.OnAngryChanged += OnAngryChanged; }
        public void UnRegisterAngryPointEvent(FighterCommander inFighter) { inFighter.OnAngryChanged -= OnAngryChanged; }

        public void RegisterOnSkillEvent(FighterCommander inFighter) { inFighter.OnLaunchSkill += OnLaunchSkill; }
        public void UnRegisterOnSkillEvent(FighterCommander inFighter) { inFighter.OnLaunchSkill -= OnLaunchSkill; }

        public void RegisterSkillEndEvent(FighterCommander inFighter) { inFighter.OnSkillEnd += OnSkillEnd; }
        public void UnRegisterSkillEndEvent(FighterCommander inFighter) { inFighter.OnSkillEnd -= OnSkillEnd; }

        public void RegisterAddBuffEvent(FighterCommander inFighter) { inFighter.OnBuffAdded += OnBuffAdded; }
        public void UnRegisterAddBuffEvent(FighterCommander inFighter) { inFighter.OnBuffAdded -= OnBuffAdded; }

        public void RegisterRemoveBuffEvent(FighterCommander inFighter) { inFighter.OnBuffRemoved += OnBuffRemoved; }
        public void UnRegisterRemoveBuffEvent(FighterCommander inFighter) { inFighter.OnBuffRemoved -= OnBuffRemoved; }

        public void RegisterPropertyEvent(FighterCommander inFighter) { inFighter.OnPropertyChanged += OnPropertyChanged; }
        public void UnRegisterPropertyEvent(FighterCommander inFighter) { inFighter.OnPropertyChanged -= OnPropertyChanged; }

        public void RegisterTalentSkillEvent(FighterCommander inFighter) { inFighter.OnTalentSkill += OnTalentSkill; }
        public void UnRegisterTalentSkillEvent(FighterCommander inFighter) { inFighter.OnTalentSkill -= OnTalentSkill; }

        public void RegisterBuffNotifyEvent(FighterCommander inFighter) { inFighter.OnBuffNotify += OnBuffNotify; }
        public void UnRegisterBuffNotifyEvent(FighterCommander inFighter) { inFighter.OnBuffNotify -= OnBuffNotify; }

        public void RegisterIdiotEvent(FighterCommander inFighter) { inFighter.OnIdiot += OnIdiot; }
        public void UnRegisterIdiotEvent(FighterCommander inFighter) { inFighter.OnIdiot -= OnIdiot; }

        /// <summary>
        /// The fighter's hit points changed to inHp: the change against what its HUD last showed
        /// floats up over it (a loss as damage, a gain as a heal) and its bar follows; a fighter
        /// that died loses its HUD.
        /// </summary>
        private void OnHitPointChanged(FighterCommander inFighter, int inHp)
        {
            FighterHud hud = FindHud(inFighter);
            int inValue = hud != null ? inHp - hud.LastHp : 0;
            bool heal = inValue > 0;
            bool bCritical = false;

            if (HitHudPrefab != null)
            {
                GameObject obj = ObjectPoolManager.CreatePooled(HitHudPrefab, Vector3.zero, Quaternion.identity);
                if (obj != null)
                {
                    if (HudRoot != null)
                    {
                        obj.transform.SetParent(HudRoot, false);
                    }
                    VFXHitHUD hit = obj.GetComponent<VFXHitHUD>();
                    if (hit != null)
                    {
                        hit.Play(ToHudPosition(inFighter.GetTransform().position + HudOffset), inValue, bCritical, heal);
                    }
                }
            }

            if (hud != null)
            {
                RefreshHud(hud);
                if (inFighter.IsDead)
                {
                    SetHudActive(hud, false);
                }
            }
        }

        private void OnAngryChanged(FighterCommander inFighter)
        {
            FighterHud hud = FindHud(inFighter);
            if (hud != null)
            {
                RefreshHud(hud);
            }
        }

        /// <summary>
        /// A player's fighter launches its active skill: the fighters' info steps aside for the
        /// skill intro and comes back when the intro ends.
        /// </summary>
        private void OnLaunchSkill(FighterCommander inFighter, baseSkill inSkill)
        {
            if (inFighter == null || !inFighter.IsPlayer)
                return;

            ActiveSkillPanel panel = CanvasControl.Instance.ShowPanel<ActiveSkillPanel>(ActiveSkillPanel.Name);
            if (panel == null)
                return;

            ShowFighterInfoUI(false, 0f);
            panel.Refresh(inFighter, (fighter) =>
            {
                CanvasControl.Instance.HidePanel<ActiveSkillPanel>();
            });
        }

        private void OnSkillEnd(FighterCommander inFighter, baseSkill inSkill)
        {
            if (BattleMode != null && BattleMode.IsStartFight && !BattleMode.IsGameOver)
            {
                ShowFighterInfoUI(true, 0f);
            }
            UpdateFighterUpUI();
        }

        private void OnBuffAdded(FighterCommander inFighter, E_SkillKind_Target inKind)
        {
            FighterHud hud = FindHud(inFighter);
            if (hud != null && !hud.Buffs.Contains(inKind))
            {
                hud.Buffs.Add(inKind);
            }
        }

        private void OnBuffRemoved(FighterCommander inFighter, E_SkillKind_Target inKind)
        {
            FighterHud hud = FindHud(inFighter);
            if (hud != null)
            {
                hud.Buffs.Remove(inKind);
            }
        }

        /// <summary>The fighter's element changed: its HUD is brought up to date.</summary>
        private void OnPropertyChanged(FighterCommander inFighter, E_Property inProperty)
        {
            FighterHud hud = FindHud(inFighter);
            if (hud != null)
            {
                RefreshHud(hud);
            }
        }

        /// <summary>A talent of the fighter worked: its name floats up over the fighter.</summary>
        private void OnTalentSkill(FighterCommander inFighter, baseSkill inSkill)
        {
            PlayText(inFighter, inSkill.Name);
        }

        private void OnBuffNotify(FighterCommander inFighter, string inText)
        {
            PlayText(inFighter, inText);
        }

        /// <summary>
        /// The fighter falls asleep (or wakes up): its angry-point bar hides while it sleeps, as it
        /// can launch nothing then.
        /// </summary>
        private void OnIdiot(FighterCommander inFighter, bool bIdiot)
        {
            FighterHud hud = FindHud(inFighter);
            if (hud == null)
                return;

            hud.Idiot = bIdiot;
            UIHelper.SetActive(hud.ApBar, bFighterInfoShown && !bIdiot && IsShowable(inFighter));
        }

        #endregion Fighter Event
    }
}
