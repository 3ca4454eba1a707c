/*
 * Lists the candidates from the saved recruit, one RecruitCharacterIcon per entry, and shows only
 * entries whose status is 0. Picking a candidate opens the interview detail through RecruitHelper.
 * Rejecting from the list itself asks for confirmation and sends the give-up request directly.
 * After either succeeds, the candidate is marked done in the save and its icon is hidden. Once the
 * save reports the interview finished, the panel closes and a fresh recruit info request is sent.
 */
namespace UGui
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    using Util;
    using ZalviMex;
    using ZalviMex.NetworkData;

    public class InterviewListPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/InterviewListPanel";
        public const string MsgGiveupKey = "InterviewPanel_CancelCheck";
        
        public GameObject Container;
        public RecruitCharacterIcon IconPrefab;
        public EnumText HawkeyeText;

        Action CloseCallback;
        List<CandidateInfo> CandidateList;
        List<RecruitCharacterIcon> Icons;

        private void OnDestroy()
        {
            CloseCallback = null;
            CandidateList = null;
            Icons = null;
        }

        public override void BeforeOpen()
        {
            CandidateList = ManagerSave.Player.MyRecruit.CandidateList;
            // Icons are fetched from Container with IconPrefab and the candidate count. The loop
            // then indexes both lists with the same i, which becomes the icon's Index.
            Icons = Container.GetComponentsInChildren<RecruitCharacterIcon>(IconPrefab, CandidateList.Count);
            
            for (var i = 0; i < Icons.Count; ++i)
            {
                var icon = Icons[i];
                var candidate = CandidateList[i];
                // Status 0 marks a candidate still open; any other value hides the icon and skips
                // its refresh.
                var bLimited = (candidate.status == 0);

                UIHelper.SetActive(icon, bLimited);
                if (bLimited)
                    icon.Refresh(candidate.id, i);
            }

            // Integer Random.Range excludes the upper bound, so the label state is 0, 1 or 2.
            var rndText = UnityEngine.Random.Range(0, 3);
            UIHelper.SetEnum(HawkeyeText, rndText);
        }

        public void Refresh(System.Action inCloseCallback)
        {
            CloseCallback = inCloseCallback;
        }

        void RefreshStatus()
        {
            // Icons is null before BeforeOpen has run and after OnDestroy.
            if (Icons == null)
                return;
            
            for (var i = 0; i < Icons.Count; ++i)
            {
                var icon = Icons[i];
                icon.RefreshButtonText();
            }
        }
        
        #region [Button Event] ====================================================
        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            DoClosePanel();
        }

        public void DoClosePanel()
        {
            ClosePanel(CloseCallback);
        }

        public void OnButtonCharacterClicked(RecruitCharacterIcon inIcon)
        {
            if (inIcon == null)
                return;
            
            UIAudioHelper.Play(eAudioType.Enter);
            // Only a true result from the detail panel marks the slot done; a plain cancel leaves
            // it open.
            RecruitHelper.ShowInterviewPanel(inIcon.Data.DataID, inIcon.Index, (bool ret) =>
            {
                if (!ret)
                    return;

                // The slot is marked done before the IsFinishInterview check, so handling the last
                // open candidate is what triggers the close.
                ManagerSave.Player.MyRecruit.SetCandidateDone(inIcon.Index);
                RefreshStatus();
                UIHelper.SetActive(inIcon, false);
                
                // check server data
                if (ManagerSave.Player.MyRecruit.IsFinishInterview)
                {
                    DoClosePanel();
                    RecruitHelper.SendRecruitInfoRequestToServer();
                }
            });
        }
        
        public void OnButtonCancelJoinClicked(RecruitCharacterIcon inIcon)
        {
            if (inIcon == null)
                return;
            
            UIAudioHelper.Play(eAudioType.Enter);

            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Warning,
                LocalizeManager.Instance.GetMessage(MsgGiveupKey),
                (bool ret) =>
                {
                    if (!ret)
                        return;

                    ManagerConnect.Gacha.RequestInverview(inIcon.Index, true, (requestret, response) =>
                    {
                        if (!requestret)
                            return;

                        // Local state changes only after the reward display finishes, the same
                        // order InterviewDetailPanel uses.
                        RewardPanelHelper.UpdatePlayerAndShowPanel(response.reward, null,
                            () =>
                            {
                                ManagerSave.Player.MyRecruit.SetCandidateDone(inIcon.Index);
                                RefreshStatus();
                                UIHelper.SetActive(inIcon, false);
                                
                                // check server data
                                if (ManagerSave.Player.MyRecruit.IsFinishInterview)
                                {
                                    DoClosePanel();
                                    RecruitHelper.SendRecruitInfoRequestToServer();
                                }
                            });
                    });
                });
        }
        #endregion
    }
}
