/*
 * Flies a pooled gift object from a start point to a target transform with an easing tween. It
 * then plays a hit effect at the arrival point, calls the caller's callback once and returns the
 * object to the pool.
 */
using System;
using DG.Tweening;
using Obrivel;
using UnityEngine;

namespace ZalviMex
{
	public class VFXDropGift : MonoBehaviour
	{
		public GameObject HitEffect;

		private Transform MyTransform;
		private Action Callback;

		void OnDestroy()
		{
			MyTransform = null;
			Callback = null;
		}
		void Awake()
		{
			MyTransform = transform;
		}

		public void Play(Vector3 inPos, Transform inDestTran, float duration, float delay, Action inCallback)
		{
			this.Callback = inCallback;
			// With no target the flight is skipped, and completion runs at the current position,
			// still firing the callback.
			if (inDestTran == null)
			{
				this.OnComplete();
				return;
			}
			this.MyTransform.position = inPos;
			this.MyTransform.DOMove(inDestTran.position, duration).SetDelay(delay).SetAutoKill().SetEase(Ease.InCubic).OnComplete(this.OnComplete);
		}

		void OnComplete()
		{
			//한번더 다른 이펙트가 필요함.
			Singleton<Obrivel.VisualEffectSingleton>.Instance.Play(this.HitEffect, this.MyTransform.position, Vector3.zero);

			if (this.Callback != null)
			{
				this.Callback();
				// The callback is cleared after the call, so a pooled reuse cannot fire a stale
				// one.
				this.Callback = null;
			}
			ObjectPoolManager.DestroyPooled(gameObject);
		}
	}
}
