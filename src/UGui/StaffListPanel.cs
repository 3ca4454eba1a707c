/*
 * Staff credits screen with clickable characters. Start gives each character renderer a sorting
 * order equal to the absolute value of its local y position. It then places the chat canvases one
 * above the highest of those orders and the staff list two above, so bubbles and list draw over
 * every character. A click shows that character's chat bubble for ShowChatTime seconds, cancelling
 * any bubble still open, and records the character by name. Once all characters but one have been
 * clicked, a thank-you message box is raised above everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class StaffListPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/StaffListPanel";

        #region member
        /// <summary>
        /// Names of characters clicked so far. Repeat clicks are not added again, and the object
        /// named CharPet is never added.
        /// </summary>
        List<string> CharactorsChicked = new List<string>();
        public float ShowChatTime = 2.0f;

        public GameObject StaffList;
        public GameObject ParentPanel;
        public List<MeshRenderer> TotalCharactors;
        public List<Canvas> TotalChats;

        private Image CurChat = null;
        private Coroutine CurCoroutine = null;
        private int MaxOrderLayer = 0;

        private string SamSkinName = "50004";
        #endregion

        #region method
        private void Start()
        {
            Canvas panelCanvas = ParentPanel.GetComponent<Canvas>();
            if (TotalCharactors == null)
            {
                return;
            }
            foreach (var item in TotalCharactors)
            {
                item.gameObject.layer = base.gameObject.layer;

                if (panelCanvas != null)
                {
                    item.sortingLayerID = panelCanvas.sortingLayerID;
                }
                // The cast truncates before Abs, so a character at local y -120.7 gets order 120.
                // MaxOrderLayer ends as the largest such order.
                item.sortingOrder = Mathf.Abs((int)item.transform.localPosition.y);

                if (MaxOrderLayer < item.sortingOrder)
                {
                    MaxOrderLayer = item.sortingOrder;
                }

                item.transform.SetAsLastSibling();
            }
            foreach (var item in TotalChats)
            {
                item.sortingOrder = MaxOrderLayer+1;
            }
            StaffList.GetComponent<Canvas>().sortingOrder = MaxOrderLayer + 2;
            Canvas.ForceUpdateCanvases();
        }
        /// <summary>
        /// Reapplies the list's order above the characters before showing it.
        /// </summary>
        public void Refresh()
        {
            StaffList.GetComponent<Canvas>().sortingOrder = MaxOrderLayer + 2;
            Canvas.ForceUpdateCanvases();
            UIHelper.SetActive(StaffList, true);
        }
        public void OnCharactorButtonClicked(Image inImageChat)
        {
            // Stops the previous timer and hides its bubble so only one bubble is open. Without
            // this, the old coroutine could hide the new bubble early or clear CurCoroutine while
            // the new timer runs.
            if (CurCoroutine != null)
            {
                StopCoroutine(CurCoroutine);
                CurCoroutine = null;
            }
            if (CurChat != null)
            {
                UIHelper.SetActive(CurChat, false);
            }
            CurChat = inImageChat;
            CurCoroutine = StartCoroutine(ShowChat(inImageChat));

            // The bubble image must be a direct child of the character object, whose name
            // identifies the character.
            Transform charactorTransform = inImageChat.transform.parent;
            if (inImageChat.transform.parent.name == "CharSam")
            { 
                SkeletonAnimation nowSkeletonAnimation = inImageChat.transform.parent.GetComponent<SkeletonAnimation>();
                if (nowSkeletonAnimation.initialSkinName != SamSkinName)
                {
                    ChangeSkin(nowSkeletonAnimation, SamSkinName);
                }
            }

            if (!CharactorsChicked.Contains(charactorTransform.name) && charactorTransform.name != "CharPet")
            {
                CharactorsChicked.Add(charactorTransform.name);
                // With 5 entries in TotalCharactors, the message appears when the 4th distinct
                // name is added. The check uses equality and names are never added twice, so it
                // fires once.
                if (CharactorsChicked.Count == TotalCharactors.Count - 1)
                {
                    MessageBox lastBox = MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("StaffListPanel_Title"),
                                                LocalizeManager.Instance.GetMessage("StaffListPanel_Thankyou"), null);
                    // The message box canvas goes on the UGui sorting layer at MaxOrderLayer + 3,
                    // above the staff list at + 2.
                    Canvas panelCanvas = lastBox.GetComponent<Canvas>();
                    panelCanvas.sortingLayerID = SortingLayer.NameToID("UGui");
                    panelCanvas.sortingOrder = MaxOrderLayer + 3;
                    StaffList.GetComponent<Canvas>().sortingOrder = MaxOrderLayer + 2;
                    Canvas.ForceUpdateCanvases();
                }
            }
        }

        public void OnChocoButtonClicked()
        {
            UIHelper.SetActive(StaffList, true);
        }

        public void OnCloseButtonClicked()
        {
            ClosePanel(null);
        }
        public void OnStaffListButtonClicked()
        {
            UIHelper.SetActive(StaffList, false);
        }
        /// <summary>
        /// Clears CurCoroutine when it finishes, so the next click does not try to stop a finished
        /// coroutine.
        /// </summary>
        private IEnumerator ShowChat(Image inImageChat)
        {
            UIHelper.SetActive(inImageChat, true);
            yield return new WaitForSeconds(ShowChatTime);
            UIHelper.SetActive(inImageChat, false);
            CurCoroutine = null;
        }
        public void ChangeSkin(SkeletonAnimation inSkeletonAnimation, string inSkinName)
        {
            inSkeletonAnimation.ChangeSkin(inSkinName);
        }
        #endregion
    }
}
