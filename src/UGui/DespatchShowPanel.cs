/*
 * Plays a dispatch cut scene. Refresh stops any running sequence, picks a random street
 * background, stores the action and close callback, and starts ProcessShow. That coroutine waits
 * 0.4s, places the characters, re-sorts rendering, plays the Animator state named after Action,
 * and waits for a skip or for FinishAnim. For every action except Start, it then shows a localized
 * result text and waits AutoCloseTime. Finally it hides the slots and closes, handing over the
 * stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Util;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
	/// <summary>
	/// UI - DespatchShowPanel
	/// </summary>
	public class DespatchShowPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/DespatchShowPanel";
		
		/// <summary>
		/// Each value's name is used both as an Animator state name and as the suffix of a
		/// localization key, so renaming a value affects both.
		/// </summary>
		public enum DespatchType
		{
			Start,
			Success,
			BigSuccess,
			Fail
		}

		public DespatchType Action {get; protected set;}

		#region 物件宣告
		/// <summary>
		/// 角色控制
		/// </summary>
		public DespatchCharactorControl CharactorControl;

		/// <summary>
		/// 背景圖片
		/// </summary>
		public Image ImageBg;

		/// <summary>
		/// ImageBackground
		/// </summary>
		public ImageBackground Background;

		public float WeakTime;

		public float AutoCloseTime;

		protected ImageBackground[] Streets;

		/// <summary>
		/// 離開(左下)
		/// </summary>
		public Button ButtonClose;

		/// <summary>
		/// 速度(右上)
		/// </summary>
		public Button ButtonSpeed;

		/// <summary>
		/// 略過(右上)
		/// </summary>
		public Button ButtonSkip;

		public Canvas CutSceneCanvas;

		public FloatTextCache FloatTextCache;
		#endregion

		#region 變數
		protected System.Action _closeCallback;

		private Coroutine _coroutine;

		public Animator CharacterAnimator;
		#endregion

		#region private method
		private void Awake()
		{
			// Includes inactive children, since all backgrounds except the chosen one are hidden.
			Streets = GetComponentsInChildren<ImageBackground>(true);
		}

		protected override void ParticleRendererResort()
		{
		}

		/// <summary>
		/// 對panel的物件做sortorder
		/// 然後取得最後一個的編號回傳
		/// </summary>
		/// <returns>The sort order.</returns>
		/// <param name="inLastOrder">In last order.</param>
		public override int AddSortOrder(int inLastOrder)
		{
			// Order is canvas, then each character renderer on the canvas's layer, then the
			// cut-scene canvas on top. For example, 10 with two characters gives 11, 12, 13 and
			// 14, and returns 14.
			PanelCanvas.sortingOrder = ++inLastOrder;
			foreach(var despatchCharactor in CharactorControl.DespatchCharactors)
			{
				despatchCharactor.CharacterRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
				despatchCharactor.CharacterRenderer.sortingOrder = ++inLastOrder;
			}

			CutSceneCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
			CutSceneCanvas.sortingOrder = ++inLastOrder;

			return inLastOrder;
		}

		public void Refresh(List<int> inCharacterIds, DespatchType inAction, System.Action inCloseCallback)
		{
			if(_coroutine != null)
			{
				StopCoroutine(_coroutine);
			}
			_coroutine = null;

			RandomStreet();

			Action = inAction;
			_closeCallback = inCloseCallback;
			_coroutine = StartCoroutine(ProcessShow(inCharacterIds));
		}

		private void RandomStreet()
		{
			// Hides every street and stores a random one as Background; ProcessShow is what
			// activates it. With no streets, the current Background is kept.
			if(Streets == null || Streets.Length == 0) return;

			int nIdx = UnityEngine.Random.Range(0, Streets.Length);

			for(int i=0; i<Streets.Length; i++)
			{
				Streets[i].gameObject.SetActive(false);
			}

			Background = Streets[nIdx];
		}

		/// <summary>
		/// 顯示物件過程
		/// </summary>
		/// <param name="inCharacterIds">角色編號</param>
		private IEnumerator ProcessShow(List<int> inCharacterIds)
		{
			UIHelper.SetActive(ButtonSkip, true);
			UIHelper.SetActive(ButtonSpeed, false);
			UIHelper.SetActive(ButtonClose, false);

			UIHelper.SetActive(ImageBg, true);
			UIHelper.SetActive(Background, true);

			_skip = false;

			yield return new WaitForSeconds(0.4f);

			CharactorControl.Refresh(inCharacterIds);
			// Runs after CharactorControl.Refresh so the renderers of the newly placed characters
			// get sorted.
			AddSortOrder(PanelCanvas.sortingOrder);
			CharacterAnimator.Play(Action.ToString());

			// Checks once per frame until Skip is pressed or the animation reports it has
			// finished.
			while(!_skip && !CharactorControl.FinishAnim)
			{
				yield return new WaitForEndOfFrame();
			}

			if(Action != DespatchType.Start)
			{
				FloatTextCache.ShowText(LocalizeManager.Instance.GetMessage("DespatchShowPanel_"+Action.ToString()));
				yield return new WaitForSeconds(AutoCloseTime);
			}

			for(int i=0; i<CharactorControl.CharacterMove.Length; i++)
			{
				UIHelper.SetActive(CharactorControl.CharacterMove[i], false);
			}

			OnButtonCloseClicked();
		}

		/// <summary>
		/// 按下關閉按鈕
		/// </summary>
		public void OnButtonCloseClicked()
		{
			StopCoroutine(_coroutine);
			UIHelper.SetActive(ButtonClose, false);
			ClosePanel(_closeCallback);
		}

		public void OnButtonSpeedClicked()
		{
		}

		public void OnButtonSkipClicked()
		{
			// Skip only ends the wait loop; the result text and auto-close delay still follow.
			UIHelper.SetActive(ButtonSkip, false);
			_skip = true;
		}

		/// <summary>
		/// Reset to false at the start of each ProcessShow.
		/// </summary>
		private bool _skip;
		#endregion
	}
}
