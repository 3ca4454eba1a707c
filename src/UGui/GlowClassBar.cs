/*
 * Drives an animated level and experience bar. ListExp, set by Init, holds the experience needed
 * for each level. MakeInfo turns a total experience value into level, progress within that level
 * and the level's cap. The Set methods jump straight to a value and reset OriginInfo. The Update
 * methods leave OriginInfo alone and run a coroutine that moves Info toward TargetInfo, redrawing
 * the bar each frame. ShowInfo compares Info with OriginInfo to decide which of the bar images and
 * level-change texts to show, and plays a scale tween whenever the shown level changes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class GlowClassBar : MonoBehaviour
    {
        [Header("Text物件")]
        [Tooltip("顯示當前的Level")]
        public Text TextLevel;
        [Tooltip("顯示增加的Level")]
        public Text TextLevelAdd;
        [Tooltip("顯示最大Level")]
        public Text TextMaxLevel;
        [Tooltip("/")]
        public Text LabelLevelSlash;
        [Tooltip("顯示當前等級的Exp")]
        public Text TextExp;
        [Tooltip("顯示當前Exp/最大Exp")]
        public Text TextExpMaxExp;
        /// <summary>
        /// When true, experience numbers use the "N0" format, which adds group separators, for
        /// example 1,200.
        /// </summary>
        public bool ExpUseComma;

        [Header("Image物件")]
        [Tooltip("底板圖片")]
        public Image ImageBarBg;
        [Tooltip("Bar圖片")]
        public Image ImageBar;
        [Tooltip("變動BarBack圖片")]
        public Image ImageBarChangedBack;
        [Tooltip("變動BarFront圖片")]
        public Image ImageBarChangedFront;

        [Header("Tweener參數")]
        [Tooltip("Tweener Sacle")]
        public Vector3 TweenerSacle;
        [Tooltip("Tweener 時間")]
        public float TweenerDuration;
        [Tooltip("Tweener 模式")]
        public Ease TweenerEase;

        [Header("Update參數")]
        [Tooltip("Fixed Update Sec")]
        public float FixedUpdateSec = 1f;

        /// <summary>
        /// Baseline for showing changes. Only SetAllExp changes it, so a series of Update calls
        /// keeps measuring from the same start.
        /// </summary>
        [Header("初始值(觀察用無須填值)")]
        public ClassLevelInfo OriginInfo;
        [Header("現有值(觀察用無須填值)")]
        public ClassLevelInfo Info;
        [Header("目標值(觀察用無須填值)")]
        public ClassLevelInfo TargetInfo;
        [Header("Exp表(觀察用無須填值)")]
        public List<int> ListExp;

        /// <summary>
        /// Handle of the running animation, kept so StopUpdate can cancel it before a new one
        /// starts.
        /// </summary>
        Coroutine _updateCoroutine;
        Tweener _tweenerImageBg;
        Tweener _tweenerLevelAdd;
        Tweener _tweenerMaxLevel;
        /// <summary>
        /// Level drawn by the previous ShowInfo; the scale tween plays only when the new level
        /// differs from it.
        /// </summary>
        int _lastShowLevel = 0;

        // ------------------------------------
        // Get/Set
        // ------------------------------------

        public void Init(List<int> inListExp)
        {
            ListExp = inListExp;
        }

        /// <summary>
        /// The new total is based on the displayed Info.AllExp, so during an animation it adds to
        /// the in-between value.
        /// </summary>
        public void SetAddExp(int inExp, bool inShowChanged = false)
        {
            var tmpTargetValue = Info.AllExp + inExp;
            SetAllExp(tmpTargetValue, inShowChanged);
        }

        /// <summary>
        /// All three infos end up equal, so no change is shown and any running animation is stopped
        /// first.
        /// </summary>
        public void SetAllExp(int inAllExp, bool inShowChanged = false)
        {
            StopUpdate();
            TargetInfo = MakeInfo(inAllExp, ListExp);
            Info = TargetInfo;
            OriginInfo = Info;
            ShowInfo(inShowChanged);
        }

        public void UpdateAddExp(int inExp, bool inShowChanged, System.Action inCallback = null)
        {
            var tmpTargetValue = Info.AllExp + inExp;
            UpdateAllExp(tmpTargetValue, inShowChanged, inCallback);
        }

        /// <summary>
        /// Only TargetInfo changes here; Info moves toward it over time and OriginInfo stays as the
        /// baseline.
        /// </summary>
        public void UpdateAllExp(int inAllExp, bool inShowChanged, System.Action inCallback = null)
        {
            TargetInfo = MakeInfo(inAllExp, ListExp);
            UpdateToTargetInfo(inShowChanged, inCallback);
        }

        // ------------------------------------
        // Method
        // ------------------------------------

        // 2018/07/09 經與策劃確認進度條處理方式
        public void ShowInfo(bool inShowChanged = false)
        {
            UIHelper.SetActive(ImageBar, true);
            UIHelper.SetActive(ImageBarChangedBack, false);
            UIHelper.SetActive(ImageBarChangedBack, false);

            // The fill rate defaults to 1 when the level cap is 0 or less, as for the final 0
            // entry in the test table, so a capped bar shows full.
            float tmpRate = 1f;
            if (Info.LevelMaxExp > 0)
            {
                int tmpLevelMaxExp = Mathf.Clamp(Info.LevelMaxExp, 1, int.MaxValue);
                tmpRate = (float)Info.ShowExp / (float)tmpLevelMaxExp;
            }
            // In change mode the main bar keeps its previous fill. It stays visible only while the
            // level is unchanged and experience has not dropped. The back bar shows gains and the
            // front bar shows losses, both at the new rate.
            if (inShowChanged)
            {
                UIHelper.SetActive(
                    ImageBar, Info.Level == OriginInfo.Level && !(Info.AllExp < OriginInfo.AllExp));
                UIHelper.SetActive(ImageBarChangedBack, (Info.AllExp > OriginInfo.AllExp));
                UIHelper.SetActive(ImageBarChangedFront, (Info.AllExp < OriginInfo.AllExp));
                ImageBarChangedBack.fillAmount = tmpRate;
                ImageBarChangedFront.fillAmount = tmpRate;
            }
            else
            {
                ImageBar.fillAmount = tmpRate;
                UIHelper.SetActive(ImageBar, true);
                UIHelper.SetActive(ImageBarChangedBack, false);
                UIHelper.SetActive(ImageBarChangedFront, false);
            }

            RefreshText(Info, inShowChanged);

            // 升級效果
            if (inShowChanged &&
                Info.Level != _lastShowLevel)
            {
                _tweenerImageBg = DoTween(ImageBarBg, _tweenerImageBg, TweenerSacle, TweenerDuration, TweenerEase);
                _tweenerLevelAdd = DoTween(TextLevelAdd, _tweenerLevelAdd, TweenerSacle, TweenerDuration, TweenerEase);
                _tweenerMaxLevel = DoTween(TextLevel, _tweenerMaxLevel, TweenerSacle, TweenerDuration, TweenerEase);
            }
            // Recorded even when no change is shown, so a later change-mode call compares against
            // the level actually drawn.
            _lastShowLevel = Info.Level;
        }

        public void StopUpdate()
        {
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _updateCoroutine = null;
        }

        public void UpdateToTargetInfo(bool inShowChanged, System.Action inCallback)
        {
            StopUpdate();
            _updateCoroutine = StartCoroutine(ProcessUpdate(inShowChanged, inCallback));
        }

        /// <summary>
        /// Example: from 150 to 450 with FixedUpdateSec 1, at 0.5 s the bar shows (int)Lerp(150,
        /// 450, 0.5) = 300. After the loop Info snaps to TargetInfo, so the last frame is exact.
        /// The callback runs only if the coroutine is not stopped first.
        /// </summary>
        protected IEnumerator ProcessUpdate(bool inShowChanged, System.Action inCallback)
        {
            var tmpStartExp = Info.AllExp;
            var tmpEndExp = TargetInfo.AllExp;
            if (FixedUpdateSec > 0f)
            {
                var tmpUpdateStartTime = Time.time;
                var tmpUpdateEndTime = tmpUpdateStartTime + FixedUpdateSec;
                while (Time.time < tmpUpdateEndTime)
                {
                    var tmpRate = Mathf.Clamp((Time.time - tmpUpdateStartTime) / FixedUpdateSec, 0f, 1f);
                    var tmpCurrExp = (int)Mathf.Lerp(tmpStartExp, tmpEndExp, tmpRate);
                    Info = MakeInfo(tmpCurrExp, ListExp);
                    ShowInfo(inShowChanged);
                    yield return new WaitForEndOfFrame();
                }
            }
            Info = TargetInfo;
            ShowInfo(inShowChanged);

            if (inCallback != null)
            {
                inCallback();
            }
        }

        protected void RefreshText(ClassLevelInfo inInfo, bool inShowLevelAdd = false)
        {
            // Level
            int tmpLevelAdd = Info.Level - OriginInfo.Level;
            UIHelper.SetText(TextLevelAdd,
                tmpLevelAdd != 0 ? string.Format((tmpLevelAdd > 0 ? "+{0}" : "{0}"), tmpLevelAdd) : string.Empty);
            UIHelper.SetActive(TextLevelAdd, inShowLevelAdd && tmpLevelAdd != 0);
            UIHelper.SetForceColor(TextLevelAdd, tmpLevelAdd < 0);
            // At max, the current level and slash are hidden and the max label reads "Max";
            // otherwise it shows the number of levels in the table.
            bool tmpIsMax = inInfo.IsMax(ListExp.Count);
            UIHelper.SetText(TextLevel, string.Format("{0}", inInfo.Level));
            UIHelper.SetForceColor(TextLevel, inShowLevelAdd && inInfo.Level > OriginInfo.Level);
            UIHelper.SetActive(TextLevel, !tmpIsMax);
            UIHelper.SetActive(LabelLevelSlash, !tmpIsMax);
            UIHelper.SetText(TextMaxLevel, tmpIsMax ? "Max" : string.Format("{0}", ListExp.Count));
            UIHelper.SetForceColor(TextMaxLevel, tmpIsMax);

            // Exp
            UIHelper.SetText(TextExp, string.Format(ExpUseComma ? "{0:N0}" : "{0}", inInfo.ShowExp));
            UIHelper.SetText(TextExpMaxExp, string.Format(ExpUseComma ? "{0:N0}/{1:N0}" : "{0}/{1}", inInfo.ShowExp, inInfo.LevelMaxExp));
            // Experience texts are hidden when the cap is 0 or less, as at the final level of the
            // test table.
            UIHelper.SetActive(TextExp, inInfo.LevelMaxExp > 0);
            UIHelper.SetActive(TextExpMaxExp, inInfo.LevelMaxExp > 0);
        }

        /// <summary>
        /// Kills the previous tween without completing it and resets the scale to 1. It then scales
        /// to inScale and back once (two yoyo loops). A missing object returns null, so the stored
        /// tweener is cleared.
        /// </summary>
        protected Tweener DoTween(MonoBehaviour inObject, Tweener inTweener, Vector3 inScale, float inDuration, Ease inEase)
        {
            if (inTweener != null)
            {
                inTweener.Pause();
                inTweener.Kill(false);
            }
            if (inObject == null)
            {
                return null;
            }
            inObject.transform.localScale = new Vector3(1f, 1f, 1f);
            return inObject.transform.DOScale(inScale, inDuration).SetEase(inEase).SetLoops(2, LoopType.Yoyo);
        }

        /// <summary>
        /// Walks the table and subtracts each level's requirement while the remaining experience
        /// covers it. With {100,200,300,400,500,0} and 350, it goes 350 to 250 to 50 and stops at
        /// level 3: LevelExp 50, cap 300, ShowExp 50. A null or empty table returns the Reset
        /// defaults with only AllExp set. A final 0 entry is always passed, so 1600 ends at level 6
        /// with LevelExp 100, cap 0 and ShowExp 0, and IsMax(6) is then true.
        /// </summary>
        public ClassLevelInfo MakeInfo(int inAllExp, List<int> inListExp)
        {
            // 初始整理結果
            var tmpInfo = new ClassLevelInfo();
            tmpInfo.Reset();
            tmpInfo.AllExp = inAllExp;

            if (inListExp == null ||
                inListExp.Count == 0)
            {
                return tmpInfo;
            }

            tmpInfo.LevelExp = inAllExp;
            for (int i = 0; i < inListExp.Count; ++i)
            {
                tmpInfo.LevelMaxExp = inListExp[i];
                tmpInfo.Index = i;
                tmpInfo.Level = i + 1;
                if (tmpInfo.LevelExp >= tmpInfo.LevelMaxExp)
                {
                    tmpInfo.LevelExp -= tmpInfo.LevelMaxExp;
                }
                else
                {
                    break;
                }
            }
            tmpInfo.ShowExp = Mathf.Clamp(tmpInfo.LevelExp, 0, tmpInfo.LevelMaxExp);

            return tmpInfo;
        }

        /// <summary>
        /// 設置現有值為指定值，並顯示結果
        /// </summary>
        public void TestSetValue(int inTargetExp, bool inShowChanged)
        {
            TestCheckListExp();
            SetAllExp(inTargetExp, inShowChanged);
        }

        /// <summary>
        /// 將現有值更新為指定值，並設置目標值，顯示變動
        /// </summary>
        public void TestUpdateValue(int inTargetExp, bool inShowChanged)
        {
            TestCheckListExp();
            UpdateAllExp(inTargetExp, inShowChanged);
        }

        public void TestUpdateAddValue(int inAddExp, bool inShowChanged)
        {
            TestCheckListExp();
            UpdateAddExp(inAddExp, inShowChanged);
        }

        /// <summary>
        /// Supplies a sample table only when none is set, so the test methods can run without Init.
        /// </summary>
        public void TestCheckListExp()
        {
            if (ListExp == null ||
                ListExp.Count == 0)
            {
                ListExp = new List<int>() { 100, 200, 300, 400, 500, 0 };
            }
        }

        // ------------------------------------
        // Subclass
        // ------------------------------------
        [System.Serializable]
        public struct ClassLevelInfo
        {
            public int Index;
            public int Level;
            public int LevelExp;
            public int AllExp;
            public int ShowExp;
            public int LevelMaxExp;

            public void Reset()
            {
                Index = 0;
                Level = 1;
                LevelExp = 0;
                AllExp = 0;
                ShowExp = 0;
                LevelMaxExp = 1;
            }

            /// <summary>
            /// Max means at or past the last level with the current level's requirement already
            /// met.
            /// </summary>
            public bool IsMax(int inMaxLevel)
            {
                return
                    Level >= inMaxLevel &&
                    !(LevelExp < LevelMaxExp);
            }
        }

        public struct UpdateParam
        {
            public int Level;
            public int FromExp;
            public int ToExp;
            public int MaxExp;
            public bool IsLevelChanged;
        }
	}
}
