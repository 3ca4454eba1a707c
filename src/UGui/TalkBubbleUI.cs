/*
 * Play resets state, stores the conversation, the completion callback and the anchor object, shows
 * the character icon, shows the first talk and places the bubble. Each OnNextClick plays the Talk
 * sound and shows the next talk. The callback fires once, after the last talk, or after the first
 * talk when the conversation is random. Each shown talk starts its audio and BGM and switches
 * between the two bubble roots. It then writes its text with placeholders replaced. Update moves
 * the active bubble every frame to the anchor's screen position, raised by the mesh height.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Obrivel;

namespace UGui
{
    /// <summary>
    /// Shows one conversation as speech bubbles that follow a world object each frame, with a
    /// separate bubble for the character whose ID equals VelnefenId.
    /// </summary>
    public class TalkBubbleUI : MonoBehaviour
    {
        #region Const Fields
        /// <summary>
        /// A talk with this CharacterID uses the Velnefen bubble, anchored to the scene object
        /// EventCharacter instead of the passed event object.
        /// </summary>
        public const int VelnefenId = 10001;
        #endregion

        #region Public Fields
        public RectTransform BubbleTran;
        public RectTransform VelnefenTran;

        public Text TextBubble;
        public Text TextVelnefen;

        public GameObject BubbleRoot;
        public GameObject VelnefenRoot;

        public Image BubbleCharIcon;
        #endregion

        #region Private Fields
        private baseConversation tempConversation;
        private baseTalk tempTalk;
        private Transform BubbleEventObj;
        private MeshFilter BubbleEventMesh;
        private bool IsPlayText;
        private bool IsPlayStory;
        /// <summary>
        /// Number of talks already shown. It drives the index into Talks and the end check, and it
        /// is reset to 0 by Reset.
        /// </summary>
        private int MyStep;
        private Action OnComplete;
        private StringBuilder MyBuilder;
        private GameObject VelnefenObject;

        /// <summary>
        /// Last accepted mesh top, used as the bubble's height offset; kept between frames so small
        /// height changes do not move the bubble.
        /// </summary>
        private float tempMeshHeight;
        private int tempCharacterId;
        #endregion

        #region Private Properties
        private bool IsVelnefenBubble
        {
            get
            {
                return tempTalk.CharacterID == TalkBubbleUI.VelnefenId;
            }
        }
        #endregion

        #region MonoBehaviour Overrides
        /// <summary>
        /// Drops references to the callback and scene objects so they are not kept alive by this
        /// component.
        /// </summary>
        void OnDestroy()
        {
            BubbleEventObj = null;
            BubbleEventMesh = null;
            OnComplete = null;
            MyBuilder = null;
            VelnefenObject = null;
        }

        void Awake()
        {
            Reset();
        }

        void Update()
        {
            UpdateBubblePosition();
        }
        #endregion

        #region Public Methods
        public void Play(baseConversation inTalk, Action inCallback, Transform inEventObj, int inCharacterId)
        {
            Reset();
            tempConversation = inTalk;
            OnComplete = inCallback;
            BubbleEventObj = inEventObj;
            tempCharacterId = inCharacterId;
            ProcessIcon();
            ProcessNextTalk();
            UpdateBubblePosition();
        }

        /// <summary>
        /// Clears the callback after invoking it, so repeated calls fire it only once per Play.
        /// </summary>
        public void EndDialogue()
        {
            if (OnComplete != null)
            {
                OnComplete();
                OnComplete = null;
            }
        }
        #endregion

        #region Button Event
        public void OnNextClick()
        {
            ProcessNextTalk();
        }
        #endregion

        #region Private Methods
        private void ProcessNextTalk()
        {
            if (IsPlayStory)
            {
                return;
            }

            if (IsPlayText)
            {
                UIHelper.SetText(TextBubble, tempTalk.ShowText);
                OnPlayTextComplete();
                return;
            }

            // The Talk sound plays on each advance after the first talk, including the click that
            // ends the dialogue.
            if (MyStep > 0)
            {
                UIAudioHelper.Play(eAudioType.Talk);
            }

            // Example: with 3 talks, MyStep reaches 3 after the third is shown, and the next click
            // ends the dialogue. A random conversation ends on the click after its single talk. An
            // empty Talks list ends the dialogue immediately inside Play.
            if (MyStep >= tempConversation.Talks.Count || (tempConversation.IsRandomType && MyStep > 0))
            {
                EndDialogue();
                return;
            }

            ResetTalkText();
            PlayNextTalk();
        }

        private void OnPlayTextComplete()
        {
            IsPlayText = false;
            MyStep++;
        }

        private void PlayNextTalk()
        {
            // Set while the talk is being set up, so a re-entrant ProcessNextTalk during this work
            // returns without advancing.
            IsPlayStory = true;

            if (tempConversation.IsRandomType)
            {
                var count = tempConversation.Talks.Count;
                // Range with int arguments excludes the maximum, so the index is 0 to count-1.
                tempTalk = tempConversation.Talks[UnityEngine.Random.Range(0, count)];
            }
            else
            {
                tempTalk = tempConversation.Talks[MyStep];
            }

            PlayTalkAudio(tempTalk.AudioPrefab, tempTalk.AudioDelay);
            PlayTalkBGM(tempTalk.BGM);
            RefreshBubble();
            SetTalkText();
            IsPlayStory = false;
        }

        private void SetTalkText()
        {
            if (IsPlayText)
            {
                return;
            }

            IsPlayText = true;
            MyBuilder.Append(tempTalk.Text);
            // Replaces the two-character sequence backslash-n from the data with a real line
            // break, then replaces the name marker with the player's name.
            MyBuilder.Replace("\\n", "\n");
            MyBuilder.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
            // Writes to whichever bubble RefreshBubble just made active.
            UIHelper.SetText(IsVelnefenBubble ? TextVelnefen : TextBubble, MyBuilder.ToString());
            OnPlayTextComplete();
        }

        /// <summary>
        /// Also clears the anchor and mesh, so a new Play never uses the previous conversation's
        /// height source until RefreshBubble sets one.
        /// </summary>
        private void Reset()
        {
            OnComplete = null;
            MyStep = 0;
            tempMeshHeight = 0.0f;
            IsPlayText = false;
            BubbleEventObj = null;
            BubbleEventMesh = null;

            // The builder is created once and reused; later resets only clear it.
            if (MyBuilder == null)
            {
                MyBuilder = new StringBuilder();
            }

            StringHelper.Clear(MyBuilder);
            UIHelper.SetActive(BubbleCharIcon, false);
            ResetTalkText();
        }

        private void ResetTalkText()
        {
            // Only TextBubble is blanked; TextVelnefen keeps its old text until SetTalkText overwrites
            // it.
            StringHelper.Clear(MyBuilder);
            UIHelper.SetText(TextBubble, string.Empty);
        }

        private void RefreshBubble()
        {
            UIHelper.SetActive(BubbleRoot, !IsVelnefenBubble);
            UIHelper.SetActive(VelnefenRoot, IsVelnefenBubble);

            if (IsVelnefenBubble)
            {
                if (GetEventCharacter() != null)
                {
                    // For VelnefenId talks the height comes from the first MeshFilter under the scene
                    // object named EventCharacter; otherwise from the MeshFilter on the passed
                    // event object itself.
                    BubbleEventMesh = GetEventCharacter().GetComponentInChildren<MeshFilter>();
                }
            }
            else
            {
                if (BubbleEventObj != null)
                {
                    BubbleEventMesh = BubbleEventObj.GetComponent<MeshFilter>();
                }
            }
        }

        /// <summary>
        /// With no anchor object the position falls back to the world origin. Without a mesh, no
        /// height offset is added.
        /// </summary>
        private void UpdateBubblePosition()
        {
            var pos = IsVelnefenBubble ?
                GetEventCharacter() != null ?
                GetEventCharacter().transform.position : Vector3.zero :
                BubbleEventObj != null ?
                BubbleEventObj.position : Vector3.zero;

            if (BubbleEventMesh != null && BubbleEventMesh.mesh != null)
            {
                float meshHeight = BubbleEventMesh.mesh.bounds.max.y;

                // A mesh top at or below zero keeps the previously accepted height.
                if (meshHeight > 0.0f)
                {
                    float diff = Mathf.Abs(tempMeshHeight - meshHeight);

                    // Example: stored 0, mesh top 2.0, so the difference is 2.0 and 2.0 is stored.
                    // A later top of 2.3 differs by 0.3 and is ignored, so the bubble stays at
                    // +2.5 units.
                    if (diff > 0.5f)
                    {
                        tempMeshHeight = meshHeight;
                    }
                }

                // The bubble sits a quarter above the mesh top: height 2.0 lifts it by 2.5.
                pos.y += tempMeshHeight * 1.25f;
            }

            // Converts the world point through the main camera into canvas space for placing the
            // pivot.
            var endPos = CanvasControl.Instance.WorldToCanvasPoint(Camera.main, pos);

            if (IsVelnefenBubble)
            {
                if (VelnefenTran != null)
                {
                    VelnefenTran.SetPositionOfPivot(endPos);
                }
            }
            else
            {
                if (BubbleTran != null)
                {
                    BubbleTran.SetPositionOfPivot(endPos);
                }
            }
        }

        /// <summary>
        /// The icon stays hidden, as Reset left it, unless an anchor exists, the ID is positive,
        /// and the character is enabled with a non-empty IconID.
        /// </summary>
        private void ProcessIcon()
        {
            if (BubbleEventObj == null)
            {
                return;
            }

            if (tempCharacterId <= 0)
            {
                return;
            }

            var character = ManagerData.GameData.GetCharacter(tempCharacterId);

            if (!character.Enable || string.IsNullOrEmpty(character.IconID))
            {
                return;
            }

            // The sprite is requested asynchronously for BubbleCharIcon, and the image is shown at
            // once.
            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, BubbleCharIcon, true);
            UIHelper.SetActive(BubbleCharIcon, true);
        }

        private void PlayTalkAudio(string inAudio, float inDelay)
        {
            // Talks without an audio entry play no clip.
            if (string.IsNullOrEmpty(inAudio))
            {
                return;
            }

            AudioSingleton.Instance.Play(inAudio, inDelay, 1.0f);
        }

        private void PlayTalkBGM(string inBGM)
        {
            // An empty BGM entry leaves the current music playing.
            if (string.IsNullOrEmpty(inBGM))
            {
                return;
            }

            AudioSingleton.Instance.PlayBGM(inBGM, false, true, 2.0f);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Caches the Find result. When the object is missing or destroyed, Unity's null comparison
        /// is true, so the search runs again on the next call.
        /// </summary>
        public GameObject GetEventCharacter()
        {
            if (VelnefenObject == null)
            {
                VelnefenObject = GameObject.Find("EventCharacter");
            }

            return VelnefenObject;
        }
        #endregion
    }
}
