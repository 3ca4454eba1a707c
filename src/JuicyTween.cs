/*
 * Repeatedly plays a DOTween scale pulse on Target, which falls back to this object's transform.
 * While the component is enabled, Play runs one second after enabling and then every IntervalSec
 * seconds. Each run kills any running tween, resets the scale to one and yoyos toward Scale over
 * Duration, Loop times. Disabling the component cancels the repetition.
 */
using DG.Tweening;
using UnityEngine;

// Tween Library
// http://dotween.demigiant.com/documentation.php

public class JuicyTween : MonoBehaviour
{
	public Transform Target;

	public Vector3 Scale;

	public Ease EaseMode;

	public float Duration;

	public float IntervalSec;

	public int Loop;

	private Tweener _tween;

	void Awake(){
		if(Target == null) Target = gameObject.transform;
	}

	void OnEnable(){
		InvokeRepeating("Play", 1f, IntervalSec );
	}

	void OnDisable(){
		if(IsInvoking("Play")){
			CancelInvoke("Play");
		}
	}

	private void Play ()
	{
		if( _tween != null) _tween.Kill(false);

		Target.localScale = new Vector3(1f, 1f, 1f);
		_tween = Target
			.DOScale(Scale, Duration)
			.SetEase(EaseMode)
			.SetLoops(Loop, LoopType.Yoyo);
	}
}
