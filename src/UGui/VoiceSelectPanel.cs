/*
 * Lists every voice kind as a selectable icon and records the chosen one. BeforeOpen builds one
 * icon per enum value and labels each through the localized "VoiceKind_<name>" key. While nothing
 * has been selected yet, it also focuses the icon of the current voice. Selecting an icon focuses
 * that one alone and writes its kind to the game bundle at once. The cancel button only closes the
 * panel and runs the callback set through SetCloseAction.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class VoiceIcon : MonoBehaviour
    {
        public const string VoiceKindFormat = "VoiceKind_{0}";
        public Text TextVoice;
        public Button ButtonVoice;
        public GameObject FocusObject;

        public eVoiceKind VoiceKind
        {
            get;
            protected set;
        }

        /// <summary>
        /// Reads as false when no focus object is set.
        /// </summary>
        public bool Focus
        {
            get
            {
                return FocusObject != null && UIHelper.GetActive(FocusObject);
            }
            set
            {
                UIHelper.SetActive(FocusObject, value);
            }
        }

        public void Refresh(eVoiceKind inLanguage)
        {
            VoiceKind = inLanguage;
            UIHelper.SetText(TextVoice, GetVoiceDisplay(VoiceKind));
        }

        public static string GetVoiceDisplay(eVoiceKind inKind)
        {
            return LocalizeManager.Instance.GetMessage(string.Format(VoiceKindFormat, inKind.ToString()));
        }
    }

    public class VoiceSelectPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/VoiceSelectPanel";
        public GameObject Container;
        public VoiceIcon IconPrefab;
        public ScrollRectRefreshEffect ScrollEffect;

        protected List<VoiceIcon> Icons;
        private VoiceIcon NowIcon;

        private System.Action CloseCallback;

        /// <summary>
        /// Builds a new list from the enum on every read, in declared order. BeforeOpen reads it
        /// once into a local.
        /// </summary>
        public static List<eVoiceKind> VoiceList
        {
            get
            {
                List<eVoiceKind> ret = new List<eVoiceKind>();
                var values = System.Enum.GetValues(typeof(eVoiceKind));
                foreach (var item in values)
                {
                    ret.Add((eVoiceKind)((int)item));
                }
                return ret;
            }
        }

        public override void BeforeOpen()
        {
            var list = VoiceList;
            Icons = Container.GetComponentsInChildren(IconPrefab, list.Count);
            for (int loop = 0; loop < Icons.Count; loop++)
            {
                // Icons and voice kinds are paired by position, so the icon order follows the enum
                // order.
                Icons[loop].Refresh(list[loop]);
            }

            // NowIcon is kept between opens, so the current voice is looked up only while nothing
            // has been selected yet.
            if (NowIcon == null)
            {
                var nowVoice = ManagerBundle.NowVoiceKind;
                var nowIcon = Icons.Find(x => x.VoiceKind == nowVoice);
                if (nowIcon != null)
                {
                    SelectIcon(nowIcon);
                }
            }

            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }
        }

        public void SetCloseAction(System.Action inCallback)
        {
            CloseCallback = inCallback;
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            ClosePanel(CloseCallback);
        }


        public void OnButtonVoiceClicked(VoiceIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select, 0f, 1f);
            SelectIcon(inIcon);
        }

        private void SelectIcon(VoiceIcon inIcon)
        {
            if (Icons == null || inIcon == null)
            {
                return;
            }
            NowIcon = inIcon;

            for (int loop = 0; loop < Icons.Count; loop++)
            {
                // Exactly one icon ends up focused: the one matching NowIcon by reference.
                Icons[loop].Focus = Icons[loop] == NowIcon;
            }
            
            if(ManagerBundle.GameBundle != null)
            {
                // The selection takes effect immediately with no confirm step, and cancelling does
                // not undo it.
                ManagerBundle.GameBundle.MyVoiceKind = NowIcon.VoiceKind;
            }
        }
    }
}
