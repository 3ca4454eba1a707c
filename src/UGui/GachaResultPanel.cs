/*
 * Shows what a gacha draw gave and lets the player draw again. Refresh takes the reward, hides
 * everything and starts ProcessPlay, which plays a glow for GlowSec and then hands one prize to
 * ResultSingle or several to ResultMulti. Their finish callback first auto-summons any character
 * whose fragments now suffice, then shows the close button and the draw-again cost built from
 * GachaSourceParam. GachaSourceParam holds the source type, id and action, and looks up and caches
 * the lottery and ticket records they point to. Closing runs CloseCallback once before the panel
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZalviMex.NetworkData;
using Util;

namespace UGui
{
    public class GachaSourceParam
    {
        public enum EGachaSourceType
        {
            Lottery,
            Ticket,
        }

        private EGachaSourceType _type;
        /// <summary>
        /// Setting Type drops both cached records, so the next read looks them up for the new type.
        /// Changing Id alone keeps any record already cached.
        /// </summary>
        public EGachaSourceType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                _lotteryData = null;
                _ticketData = null;
            }
        }

        public int Id;
        public int Action;

        private baseLottery _lotteryData;
        public baseLottery LotteryData
        {
            get
            {
                switch (Type)
                {
                    case EGachaSourceType.Lottery:
                        // The lookup is cached only once it returns non-null, so a null result is
                        // looked up again on the next read. Non-Lottery types give null.
                        return _lotteryData ?? (_lotteryData = ManagerData.GameData.GetGacha(Id));
                }
                return null;
            }
        }

        private baseTicket _ticketData;
        public baseTicket TicketData
        {
            get
            {
                switch (Type)
                {
                    case EGachaSourceType.Lottery:
                        // A lottery's ticket is the one its TicketId names, and a TicketId of 0 or
                        // less gives null. For a Ticket source, Id itself is the ticket id.
                        return LotteryData != null && LotteryData.TicketId > 0 ? _ticketData ?? (_ticketData = ManagerData.GameData.GetTicket(LotteryData.TicketId)) : null;
                    default:
                        return _ticketData ?? (_ticketData = ManagerData.GameData.GetTicket(Id));
                }
            }
        }
    }

    public class GachaResultPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/GachaResultPanel";

        public List<OwnerKindData> Datas { get; protected set; }
        public int LastSortOrder { get; protected set; }
        public GachaSourceParam Param { get; protected set; }

        public GridLayoutGroup GachaResultContainer;
        public GameObject ResultGlowImage;
        public ParticleSystem ResultGlowVfx;
        public GachaResultSingle ResultSingle;
        public GachaResultMulti ResultMulti;
        public float GlowSec;
        public float SpawnSec;
        public Button ButtonSkip;
        public Button CloseButton;

        public GameObject AgainRoot;
        public Button ButtonAgain;
        public CostUI CostUiAgain;
        public PlayerHaveUI PlayerHaveAgain;

        private Coroutine _coroutine;
        private bool _skip;

        public System.Action CloseCallback = null;

        /// <summary>
        /// Left empty; this panel's particle sort orders are set in AddSortOrder instead.
        /// </summary>
        protected override void ParticleRendererResort()
        {
        }

        /// <summary>
        /// Takes three orders above inLastOrder. Starting from 10, the canvas gets 11, the glow
        /// effect 12, and both result views 13, which is also stored in LastSortOrder; the method
        /// returns 15, leaving 14 unused.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder;

            inLastOrder++;
            UIHelper.SetSort(ResultGlowVfx, PanelCanvas, inLastOrder);

            inLastOrder++;
            ResultSingle.Resort(PanelCanvas, inLastOrder);
            ResultMulti.Resort(PanelCanvas, inLastOrder);
            LastSortOrder = inLastOrder;

            inLastOrder += 2;
            return inLastOrder;
        }

        public override void OnBackButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // The back key acts only while the close button is visible, so during the reveal it
            // does nothing apart from playing the sound.
            if (UIHelper.GetActive(CloseButton))
                CloseButton.onClick.Invoke();
        }

        public void Refresh(RewardData inRewardData, GachaSourceParam inParam = null)
        {
            Param = inParam;
            // A null reward only enables closing and hides the result views; it does not stop a
            // playback already running.
            if (inRewardData == null)
            {
                UIHelper.SetActive(CloseButton, true);
                UIHelper.SetActive(AgainRoot, false);
                UIHelper.SetActive(ResultMulti, false);
                UIHelper.SetActive(ResultSingle, false);
                return;
            }
            // Any running playback is stopped and the skip flag is cleared before the new reward
            // is shown, so a draw-again starts from a clean state.
            StopPaly();
            _skip = false;
            Datas = inRewardData.GetOwnerKindDatas();
            UIHelper.SetActive(ResultGlowVfx, false);
            UIHelper.SetActive(ResultGlowImage, false);
            UIHelper.SetActive(CloseButton, false);
            UIHelper.SetActive(ResultSingle, false);
            UIHelper.SetActive(ResultMulti, false);
            UIHelper.SetActive(ButtonSkip, false);
            UIHelper.SetActive(AgainRoot, false);
            // With no prizes, the panel logs and offers only closing. ProcessPlay never starts,
            // since it reads Datas by index.
            if (Datas == null || Datas.Count == 0)
            {
                Debug.Log("Somethings wrong. RewardData is empty");
                UIHelper.SetActive(CloseButton, true);
                return;
            }
            RestartTween();

            _coroutine = StartCoroutine(ProcessPlay());
        }

        public void Refresh(JSONObject inRewardJson, GachaSourceParam inParam = null)
        {
            Refresh(JsonHelper.JSONObjectToObject<RewardData>(inRewardJson), inParam);
        }

        public void ShowAgain()
        {
            if (Param == null)
            {
                UIHelper.SetActive(AgainRoot, false);
                return;
            }
            switch(Param.Type)
            {
                case GachaSourceParam.EGachaSourceType.Lottery:
                    RefreshLotteryAgain();
                    break;
                case GachaSourceParam.EGachaSourceType.Ticket:
                    RefreshTicketAgain();
                    break;
            }
        }

        protected void RefreshLotteryAgain()
        {
            if (Param.LotteryData == null)
            {
                UIHelper.SetActive(AgainRoot, false);
                return;
            }
            UIHelper.SetActive(AgainRoot, true);

            // Action 0 takes the single-shot price and ticket count; any other value takes the
            // multi-shot ones. Price equals origin price, and tutorial checking is off.
            var costParam = new CostParam
            {
                OriginCostKind = Param.LotteryData.CostType,
                OriginPrice = Param.Action == 0 ? Param.LotteryData.OnShotCostValue : Param.LotteryData.MutiShotCostVale,
                Price = Param.Action == 0 ? Param.LotteryData.OnShotCostValue : Param.LotteryData.MutiShotCostVale,
                TicketId = Param.LotteryData.TicketId,
                OriginTicketCount = Param.Action == 0 ? Param.LotteryData.OneShotTicketCount : Param.LotteryData.MultiShotTicketCount,
                TicketCount = Param.Action == 0 ? Param.LotteryData.OneShotTicketCount : Param.LotteryData.MultiShotTicketCount,
                CheckTutorial = false,
            };
            CostUiAgain.Refresh(costParam);

            var param = new PlayerHaveUI.OwnerKindParam { Kind = CostUiAgain.FinalKind, Id = CostUiAgain.Param.TicketId };
            PlayerHaveAgain.Refresh(param);

            // The lottery button stays clickable whatever the balance, because
            // OnButtonAgainClicked checks the cost when it is pressed.
            UIHelper.SetInteractable(ButtonAgain, true);
        }

        protected void RefreshTicketAgain()
        {
            if (Param.TicketData == null)
            {
                UIHelper.SetActive(AgainRoot, false);
                return;
            }
            UIHelper.SetActive(AgainRoot, true);

            // Using a ticket costs one ticket of the kind Param.Id names, so the price and ticket
            // counts are a flat 1.
            var costParam = new CostParam
            {
                OriginOwnerKind = E_OwnerKind.Ticket,
                OriginPrice = 1,
                Price = 1,
                TicketId = Param.Id,
                OriginTicketCount = 1,
                TicketCount = 1,
                CheckTutorial = false,
            };

            CostUiAgain.Refresh(costParam);

            var param = new PlayerHaveUI.OwnerKindParam { Kind = CostUiAgain.FinalKind, Id = CostUiAgain.Param.TicketId };
            PlayerHaveAgain.Refresh(param);

            // Here the button is disabled when the player lacks the ticket, and the click does not
            // check again.
            UIHelper.SetInteractable(ButtonAgain, CostUiAgain.IsEnough);
        }

        protected void StopPaly()
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;
        }

        protected System.Collections.IEnumerator ProcessPlay()
        {
            UIAudioHelper.Play(eAudioType.Lottery);

            UIHelper.SetActive(ResultGlowVfx, true);
            UIHelper.SetActive(ResultGlowImage, true);
            if (ResultGlowVfx != null)
                ResultGlowVfx.Play();
            UIHelper.SetActive(ButtonSkip, true);
            // The glow runs until GlowSec has passed or skip is set, checked once per frame. With
            // GlowSec 1.5 and skip pressed at 0.5 seconds, it ends on the next frame.
            float endTime = Time.time + GlowSec;
            while (!_skip && Time.time < endTime)
            {
                yield return new WaitForEndOfFrame();
            }
            if (ResultGlowVfx != null)
                ResultGlowVfx.Pause();
            UIHelper.SetActive(ResultGlowVfx, false);
            UIHelper.SetActive(ResultGlowImage, false);
            // Once skip is set, the reveal gets a spawn time of 0, so icons appear without waits
            // between them.
            if (Datas.Count == 1)
            {
                UIHelper.SetActive(ResultSingle, true);
                ResultSingle.Refresh(Datas[0], _skip ? 0 : SpawnSec);
                ResultSingle.Play(OnPlayFinished);
            }
            else
            {
                UIHelper.SetActive(ResultMulti, true);
                ResultMulti.Refresh(Datas, _skip ? 0 : SpawnSec);
                ResultMulti.Play(OnPlayFinished);
            }
        }

        protected void OnPlayFinished()
        {
            // Auto-summon runs before the close and draw-again controls appear, so the panel
            // cannot be left while the chain is running.
            var summonList = GetSummonableCharacters();
            if (summonList.Count > 0)
            {
                AutoSummon(summonList);
            }
            else
            {
                OnResultFinished();
            }
        }

        /// <summary>
        /// Summons one character at a time, removing it from the list first and recursing from the
        /// summon callback. For [5, 9], it summons 5, then 9, then calls OnResultFinished. The list
        /// passed in ends up empty.
        /// </summary>
        protected void AutoSummon(List<int> inSummonList)
        {
            if (inSummonList == null || inSummonList.Count == 0)
            {
                OnResultFinished();
                return;
            }
            int charaId = inSummonList[0];
            inSummonList.RemoveAt(0);
            ManagerSave.DoSummon(charaId, () => AutoSummon(inSummonList));
        }

        protected void OnResultFinished()
        {
            UIHelper.SetActive(CloseButton, true);
            ShowAgain();
            FrameworkManager.Instance.SendMessage("TutorialGachResultDone");

            // Sharing is offered only once the gacha tutorial is finished and the prizes qualify
            // under IsFacebookShare.
            if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Gacha) &&
                IsFacebookShare(Datas))
            {
                Util.FaceBookHelpe.Instance.FaceBookShare(Util.FaceBookHelpe.ShareType.Gacha, this);
            }
        }
        /// <summary>
        /// Returns true on the first equipment prize whose star is 3 or more and whose base growth
        /// class is not EquipNone. The star comes from a temporary unitEquip given the prize's
        /// random quality and type. Other kinds are skipped.
        /// </summary>
        public bool IsFacebookShare(List<OwnerKindData> inDatas)
        {
            foreach (OwnerKindData data in inDatas)
            {
                if (data.Kind != E_OwnerKind.Equip)
                {
                    continue;
                }
                unitEquip unitEquip = new unitEquip();
                unitEquip.Equip_SetInfo(data.Id);
                unitEquip.RandomQuality = data.EquipRandomQuality;
                unitEquip.RandomType = data.EquipRandomType;
                if (unitEquip.Star >= 3 && unitEquip.Info.BaseGrow != E_GrowClass.EquipNone)
                {
                    return true;
                }
            }
            return false;
        }
        public virtual void RestartTween()
        {

        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            // Clearing CloseCallback after calling it means it fires once per assignment, even if
            // the panel is closed again.
            if(CloseCallback != null)
            {
                CloseCallback();
                CloseCallback = null;
            }
            ClosePanel();
        }

        public void OnButtonSkipClicked()
        {
            // Skip also goes to ResultMulti because it may already be walking icons. If skip is
            // pressed during the glow, ResultMulti.Refresh clears its own flag, but the multi view
            // is then given a spawn time of 0.
            UIHelper.SetActive(ButtonSkip, false);
            _skip = true;
            ResultMulti.SkipPlay();
        }

        public void OnButtonAgainClicked()
        {
            if (Param == null)
                return;

            switch (Param.Type)
            {
                case GachaSourceParam.EGachaSourceType.Lottery:
                    // For a lottery, affordability is checked here because the button stays
                    // clickable; a ticket use goes straight to the request.
                    if (!CostUiAgain.IsEnough)
                    {
                        SystemSwitchHelper.ShowNotEnough(CostUiAgain.FinalKind);
                        return;
                    }
                    ManagerConnect.Gacha.RequestDoGacha(Param.Id, Param.Action, (result, response) =>
                    {
                        if (!result)
                            return;
                        // A successful draw reruns Refresh with the same Param, replaying the
                        // whole sequence; on failure the panel stays as it is.
                        Refresh(response.reward, Param);
                    });
                    break;
                case GachaSourceParam.EGachaSourceType.Ticket:
                    ManagerConnect.Shop.RequestUseTicket(Param.Id, (result, response) =>
                    {
                        if (result)
                            Refresh(response.reward, Param);
                    });
                    break;
            }
        }
        

        /// <summary>
        /// Lists the character ids from fragment prizes for characters the player does not own yet
        /// and whose held fragments reach the character's SummonCount, each id once. With a
        /// SummonCount of 30, holding 32 fragments qualifies while holding 20 does not.
        /// </summary>
        public List<int> GetSummonableCharacters()
        {
            List<int> result = new List<int>();
            if (Datas == null || Datas.Count == 0)
                return result;
            for(int i = 0; i < Datas.Count; i++)
            {
                OwnerKindData data = Datas[i];
                if (data.Kind != E_OwnerKind.CharacterFragment)
                    continue;
                var summonedCharacter = ManagerSave.Player.FindCharacter(data.Id);
                if (summonedCharacter != null)
                    continue;
                var character = ManagerData.GameData.GetCharacter(data.Id);
                var fragment = ManagerSave.Player.CharacterFragments.Find(x => x.DataId == data.Id);
                if (fragment == null || fragment.FragmentCount < character.SummonCount)
                    continue;
                if (!result.Contains(data.Id))
                    result.Add(data.Id);
            }
            return result;
        }
    }
}
