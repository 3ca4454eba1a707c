/*
 * Press effect for UI elements that uses DOTween to scale a target down on pointer press and back
 * up on release or exit. Parameters come either from the shared ClickFeedbackSetting asset or from
 * this component's own ClickFeedbackParam, depending on UseGlobalSetting. Only one scale tween
 * runs per component, because each new tween kills the previous one. ClickFeedbackSetting is
 * loaded lazily from Resources and falls back to a fresh instance with default values.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using DG.Tweening;

    public class ClickFeedback : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler 
    {
        public bool UseGlobalSetting = true;
        public GameObject TargetObject;
        public Button TargetButton { get; protected set; }

        public Tweener CurrentTweener;

        public ClickFeedbackParam Param;

        /// <summary>
        /// The target defaults to this GameObject. The button is looked for on this object first,
        /// then on its children. It is used only to detect a non-interactable state on press.
        /// </summary>
        void Start()
        {
            if (this.TargetObject == null)
            {
                this.TargetObject = this.gameObject;
            }

            if (this.TargetButton == null)
            {
                TargetButton = this.gameObject.GetComponent<Button>();
            }
            if (this.TargetButton == null)
            {
                TargetButton = this.gameObject.GetComponentInChildren<Button>();
            }
        }

        protected void DoTween(Vector3 inScale, float inDuration, Ease inEase)
        {
            // Stops the running tween so press and release tweens never fight over the same scale.
            if (CurrentTweener != null)
            {
                CurrentTweener.Pause();
                CurrentTweener.Kill();
            }

            if (this.TargetObject == null)
            {
                return;
            }

            CurrentTweener = this.TargetObject.transform.DOScale(inScale, inDuration).SetEase(inEase);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A disabled button plays the cancel sound and does not shrink. Exit and release still
            // tween to UpScale, which keeps the scale at normal.
            if (this.TargetButton != null && TargetButton.interactable == false)
            {
                UIAudioHelper.Play(eAudioType.Cancel);
                return;
            }

            var param = UseGlobalSetting ? ClickFeedbackSetting.Instance.Param : Param;
            DoTween(param.DownScale, param.Duration, param.EaseType);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            var param = UseGlobalSetting ? ClickFeedbackSetting.Instance.Param : Param;
            DoTween(param.UpScale, param.Duration, param.EaseType);
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            var param = UseGlobalSetting ? ClickFeedbackSetting.Instance.Param : Param;
            DoTween(param.UpScale, param.Duration, param.EaseType);
        }
    }

    [System.Serializable]
    public class ClickFeedbackParam
    {
        /// <summary>
        /// Defaults: a press shrinks x and y to 90% with z unchanged, over 0.3 seconds, easing out
        /// elastically.
        /// </summary>
        public Vector3 DownScale = new Vector3(0.9f,0.9f,1f);
        public Vector3 UpScale = new Vector3(1f, 1f, 1f);
        public float Duration = 0.3f;
        public Ease EaseType = Ease.OutElastic;
    }

    [System.Serializable]
    public class ClickFeedbackSetting : ScriptableObject
    {
        [SerializeField]
        public ClickFeedbackParam Param = new ClickFeedbackParam();

        private static ClickFeedbackSetting _instance;
        public static ClickFeedbackSetting Instance
        {
            get
            {
                // Cached after first access. If Resources has no asset named ClickFeedbackSetting,
                // an in-memory instance with default Param is used for the rest of the session.
                if (_instance == null)
                {
                    _instance = Resources.Load("ClickFeedbackSetting") as ClickFeedbackSetting;
                    if (_instance == null)
                    {
                        _instance = ScriptableObject.CreateInstance<ClickFeedbackSetting>();
                    }
                }
                return _instance;
            }
        }
        public void DirtyEditor()
        {
        }
    }
}
