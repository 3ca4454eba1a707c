/*
 * One item slot's view, driven by index from UIItemController. It shows the count, a cooldown fill
 * mask, property sprites and a fading description hint, and plays DOTween shake and press-scale
 * animations plus tap and use particles. The transform is cached in Awake and used by the tweens
 * and GetTransform.
 */
using DG.Tweening;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
	public class UIItemUnit : MonoBehaviour
	{
		public Image BackImage;
		public Image ButtonImage;
		public Image ItemImage;
		public Text CountText;
		public Image MaskImage;
		public Button ButtonBtn;
		public VFXTextItem TextItem;
		public GameObject SimpleHintObject;
		public Text SimpleHint;
		public Image HintBackImage;
		public RectTransform HintBackTran;
		public ParticleSystem TapParticle;
		public ParticleSystem UseParticle;

		Transform MyTransform;

		Tweener PunchTweener;
		Tweener ScaleTweener;
		Tweener HintTextFadeTween;
		Tweener HintBgFadeTween;

		void OnDestroy()
		{
			PunchTweener = null;
			ScaleTweener = null;
		}

		void Awake()
		{
			MyTransform = transform;
		}

		public Transform GetTransform()
		{
			return MyTransform;
		}

		public void SetCount(int count)
		{
			// The count is clamped to 0–999, and zero shows blank text, so empty slots have no
			// number.
			count = Mathf.Clamp(count, 0, 999);
			if (count==0)
			{
				this.CountText.text = string.Empty;
			}
			else
			{
				
				this.CountText.text = count.ToString();
			}
		}

		public void SetCD(float inCurrent, float inTotal)
		{
			if (inTotal == 0)
			{
				// 쿨도 없으면 사용쿨도 없다
				this.MaskImage.fillAmount = 0;
				return;
			}
			// The mask shows the remaining fraction. For example, 2 s elapsed of 8 gives 0.75, and
			// once elapsed reaches the total it gives 0.
			this.MaskImage.fillAmount = Mathf.Clamp01(1 - inCurrent / inTotal);
		}

		public void SetCdColor(Color inColor)
		{
			if (this.MaskImage == null) return;
			this.MaskImage.color = inColor;
		}

		public void PlayPunch()
		{
			// Running tweens are completed first, so they snap to their end scale and position
			// before the new shake. The shake offset is random, up to 10 on x and 6 on y.
			if (ScaleTweener != null) ScaleTweener.Complete();
			if (PunchTweener != null) PunchTweener.Complete();

			Vector3 worldVector = new Vector3(10 * Random.Range(-1f, 1f), 6 * Random.Range(-1f, 1f), 0);
			float duration = 0.3f;
			int vibration = 15;

			PunchTweener = this.MyTransform.DOPunchPosition(worldVector, duration, vibration)
				.SetAutoKill()
				.SetEase(Ease.InOutBack);
		}

		public void PlayClick()
		{
			// Two yoyo loops shrink to 0.9 and return to the start scale.
			if (ScaleTweener != null) ScaleTweener.Complete();

			Vector3 scale = new Vector3(0.90f, 0.90f, 1f);
			float duration = 0.2f;

			ScaleTweener = this.MyTransform.DOScale(scale, duration)
				.SetLoops(2, LoopType.Yoyo)
				.SetAutoKill()
				.SetEase(Ease.InOutQuart);
		}

		public void PlayClick(bool bClick)
		{
			// The old tween is killed without completing, so the new tween starts from the current
			// scale. true presses to 0.9 and false returns to 1.
			if (ScaleTweener != null)
			{
				ScaleTweener.Pause();
				DOTween.Kill(ScaleTweener, false);
			}

			Vector3 scale = bClick ? Vector3.one * 0.90f : Vector3.one;
			float duration = 0.2f;

			ScaleTweener = this.MyTransform.DOScale(scale, duration)
				.SetAutoKill()
				.SetEase(Ease.InOutQuad);
		}

		public void PlayText(string inString, float inTime)
		{
			this.TextItem.PlayText(inString, inTime, this.MyTransform.position);
		}

		public void SetMaskFillAmount(float now, float total)
		{
			// A zero total is treated as 1. For example, now 1 with total 0 gives a full mask.
			if (total == 0) total = 1;

			float amount = now / total;
			amount = Mathf.Clamp01(amount);

			MaskImage.fillAmount = amount;
		}

		public void ShowSimpleHint(bool bShow, float delay = 0)
		{
			float alpha = bShow ? 1f : 0f;
			float time = 0.2f;

			// Running fades are killed so the newest call wins. Each new fade starts from the
			// current alpha after the delay.
			if (HintTextFadeTween != null)
			{
				HintTextFadeTween.Pause();
				DOTween.Kill(HintTextFadeTween, false);
			}
			if (HintBgFadeTween != null)
			{
				HintBgFadeTween.Pause();
				DOTween.Kill(HintBgFadeTween, false);
			}
			HintTextFadeTween = this.SimpleHint.DOFade(alpha, time).SetDelay(delay).SetEase(Ease.OutCubic).SetAutoKill(true);
			HintBgFadeTween = this.HintBackImage.DOFade(alpha, time).SetDelay(delay).SetEase(Ease.OutCubic)
				.SetAutoKill();
		}

		public void SimpleHintEnable(bool bActive)
		{
			if (this.SimpleHintObject == null) return;
			this.SimpleHintObject.SetActive(bActive);
		}

		public void SetSimpleHintText(string inText)
		{
			if (SimpleHint == null)
				return;

			if (string.IsNullOrEmpty(inText))
			{
				SimpleHint.text = "???????";
			}
			else
			{
				SimpleHint.text = inText;
			}
		}

		public bool IsSimpleHintShowing()
		{
			// The 0.5 alpha threshold makes a half-finished fade-in count as showing.
			return this.SimpleHint.color.a > 0.5f ? true : false;
		}
		public void PlayTapVfx()
		{
			if (TapParticle != null)
			{
				TapParticle.Play();
			}
		}

		//외형이 안보이게 하지만, 버튼으로 활성화 되어있기 때문에.. 
		public void ShowItem(bool bShow)
		{
			// Hiding clears the sprite and count text. Showing restores neither, so SetItemImage
			// and SetCount must follow.
			if (!bShow)
			{
				this.ItemImage.sprite = null;
				this.SetCount(0);
			}

			this.SimpleHintEnable(bShow);
			UGui.UIHelper.SetActive(this.ItemImage, bShow);
			UGui.UIHelper.SetActive(this.BackImage, bShow);
		}

		public void ActiveUnit(bool bActive)
		{
			this.gameObject.SetActive(bActive);
		}

		public void PlayUseableVfx(bool bShow)
		{
			if (UseParticle == null)
				return;
			if (bShow)
				UseParticle.Play();
			else
				UseParticle.Stop();
		}

		public void SetUseParticleActive(bool bActive)
		{
			UIHelper.SetActive(this.UseParticle, bActive);
		}
	}
}
