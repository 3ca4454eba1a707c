/*
 * Shows a floating number for damage, heal or miss. Play sets text, color and critical or heal
 * icon, then runs move, scale and fade tweens whose durations are divided by the battle speed. A
 * lifetime coroutine returns the object to the pool, and lifeId lets only the timer of the latest
 * Play do so.
 */
using System.Collections;
using DG.Tweening;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
	public class VFXHitHUD : MonoBehaviour
	{
		/// <summary>
		/// Shown for zero damage and zero heal respectively.
		/// </summary>
		public static string MissString = "MISS";
		public static string NoHealString = "0";

		public float LifeTime = 1.5f;

		public float ScaleTime = 1f;
		public float ScaleSize = 1.33f;

		public float MoveOffset = 100;

		public Text MyText;

		public Ease FadeEase;
		public Ease MoveEase;

		public Color HealColor;
		public Color DamageColor;
		public Color CriticalColor;
		public Color MissColor;

		public Image CriticalImage;
		public Image HealImage;

		Transform MyTransform;

		Tweener alphaTween;
		Tweener moveTween;
		Tweener scaleTween;
		Tweener outlineTween;
		Tweener critiTween;
		Tweener healTween;

		[HideInInspector]
		public Color OutlineColor;
		private Outline MyOutline;
		private bool InitOutline = false;
		/// <summary>
		/// Counts Play calls. Zero means Play never ran, which is what Start checks.
		/// </summary>
		private int lifeId = 0;

		void OnDestroy()
		{
			this.alphaTween = null;
			this.moveTween = null;
			this.scaleTween = null;
			this.outlineTween = null;
			this.critiTween = null;
			this.healTween = null;
		}

		void Awake()
		{
			this.MyText = GetComponentInChildren<Text>();
			this.MyTransform = transform;
			if (!InitOutline)
			{
				InitOutline = true;
				this.MyOutline = GetComponentInChildren<Outline>();
				// The outline's starting color is saved once so each Play can restore it after the
				// previous fade.
				OutlineColor = this.MyOutline.effectColor;
			}
		}
		
		/// <summary>
		/// The lifetime timer from Start applies only if Play was never called. Play restarts it.
		/// </summary>
		IEnumerator Start()
		{
			yield return new WaitForSeconds(this.LifeTime);
			if (this.lifeId == 0) this.DestroyMe();
		}

		private IEnumerator LifeTimer(int id)
		{
			yield return new WaitForSeconds(this.LifeTime);
			// Timers from earlier plays see a newer id and do nothing. For example, after two
			// plays the ids are 1 and 2, and timer 1 ends without destroying. The wait is the full
			// LifeTime, not divided by speed.
			if (id == this.lifeId) this.DestroyMe();
		}

		public void Play(Vector3 inPos
			, int inValue, bool bCritical = false, bool bHeal = false)
		{
			// Completing snaps earlier tweens to their end values before the restart. The icon
			// tweens are killed instead, keeping their current alpha until reset below.
			if (this.alphaTween != null) this.alphaTween.Complete();
			if (this.scaleTween != null) this.scaleTween.Complete();
			if (this.moveTween != null) this.moveTween.Complete();
			if (this.outlineTween != null) this.outlineTween.Complete();
			if (this.critiTween != null) DOTween.Kill(this.critiTween);
			if (this.healTween != null) DOTween.Kill(this.healTween);

			this.lifeId++;
			StartCoroutine(this.LifeTimer(this.lifeId));

			float timeData = BattleHelper.GetNowSpeed;
			// For example, LifeTime 1.5 at speed 2 gives 0.75 s tweens.
			float totalTime = (this.LifeTime / timeData);

			this.MyTransform.position = inPos;
			this.MyTransform.localScale = Vector3.one;

			// A zero value is never critical, so a miss or a zero heal shows no icon.
			bCritical = bCritical && inValue != 0;

			UIHelper.SetActive(this.CriticalImage, bCritical && (bHeal == false));
			UIHelper.SetActive(this.HealImage, bCritical && (bHeal == true));

			// Heals use the critical or heal color. Nonzero damage uses the critical or damage
			// color, and zero damage uses the miss color.
			UIHelper.SetColor(this.MyText, (bHeal == true) ? (bCritical ? this.CriticalColor : this.HealColor) : (inValue != 0 ? (bCritical ? this.CriticalColor : this.DamageColor) : this.MissColor));
			UIHelper.SetText(this.MyText, inValue != 0 ? Mathf.Abs(inValue).ToString() : (bHeal ? NoHealString : MissString));

			// Relative mode makes the text rise MoveOffset above inPos.
			this.moveTween = this.MyTransform.DOLocalMoveY(this.MoveOffset, totalTime).SetAutoKill().SetRelative().SetEase(this.MoveEase);
			this.scaleTween = this.MyTransform.DOScale(this.ScaleSize, this.ScaleTime / timeData)
				.SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo).SetAutoKill();
			this.alphaTween = this.MyText.DOFade(0, totalTime).SetAutoKill().SetEase(this.FadeEase);

			// The outline color is restored first because the previous play faded it to zero.
			this.MyOutline.effectColor = this.OutlineColor;
			this.outlineTween = this.MyOutline.DOFade(0, totalTime).SetAutoKill().SetEase(this.FadeEase);

			if (bCritical)
			{
				if (bHeal == false)
				{
					UIHelper.SetColor(CriticalImage, Color.white);

					this.critiTween = this.CriticalImage.DOFade(0, totalTime).SetAutoKill().SetEase(this.FadeEase);
				}
				else
				{
					UIHelper.SetColor(HealImage, Color.white);

					this.healTween = this.HealImage.DOFade(0, totalTime).SetAutoKill().SetEase(this.FadeEase);
				}
			}
		}

		void DestroyMe()
		{
			ObjectPoolManager.DestroyPooled(this.gameObject);
		}
	}
}
