/*
 * Panel that presents a newly obtained character. Refresh loads its picture, name art and Spine
 * model, and hides the name and the close controls. AfterOpen plays the entrance sound and voice,
 * then loops the charge, first-skill and idle animations. The close controls appear after the
 * first loop; clicking continue stops the loop and closes, and AfterClose runs the stored callback
 * once. AddSortOrder stacks the canvas, the character renderer and the particles above the
 * previous order.
 */
using UGui;
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Util;
using System.Collections.Generic;

namespace ZalviMex
{
	public class PetIsComing : UGui.BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/PetIsComing";

		public GameObject Background;
		public GameObject CharacterRoot;
		public GameObject PetRoot;

		public SourceLoader CharacterLoader;
		public MeshRenderer CharacterRenderer;
		public SkeletonAnimation CharacterSkeletion;

		public UnityEngine.UI.Image ImageCharacter;
		public UnityEngine.UI.Image ImageName;

		public ParticleSystem Thunder;

		public UnityEngine.UI.Text TextName;
		public UnityEngine.UI.Text TextClose;
		public UnityEngine.UI.Button ButtonClose;

		private Action _closeCallback;

		private float WaitTimeSec = 0.3f;

		public unitCharacter Character { get; protected set; }

		protected override void ParticleRendererResort()
		{
		}

		public override void OnBackButtonClicked()
		{
		}

		public override int AddSortOrder(int inLastOrder)
		{
			// Each layer takes the next order. Starting from 10, the canvas gets 11, the character
			// 12 and the particles 13, and 13 is returned as the new last order.
			PanelCanvas.sortingOrder = inLastOrder = ++inLastOrder;

			CharacterRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
			CharacterRenderer.sortingOrder = inLastOrder = ++inLastOrder;

			inLastOrder += 1;
			ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem par in particles)
				UGui.CanvasControl.ParticleRendererResort(par.gameObject, PanelCanvas.gameObject.layer, PanelCanvas.sortingLayerName, inLastOrder);

			return inLastOrder;
		}

		public override void AfterOpen()
		{
			UIHelper.SetActive(TextName, true);
			StartCoroutine(ProcessPlay());
		}

		private IEnumerator ProcessPlay()
		{
			// 角色出場音效
			UIAudioHelper.Play(eAudioType.RewardCharacter);

			// 播放角色語音
			if (this.Character != null)
				unitCharacterHelper.PlayVoiceAppear(this.Character);

			// The first pass must finish before the close controls appear, so the whole sequence
			// plays at least once.
			yield return StartCoroutine(ProcessPlayOnce());
			UIHelper.SetActive(TextClose, true);
			UIHelper.SetActive(ButtonClose, true);
			// This loops until OnClickContinue stops it with StopAllCoroutines.
			while(true)
			{
				yield return StartCoroutine(ProcessPlayOnce());
			}
		}

		private IEnumerator ProcessPlayOnce()
		{
			yield return StartCoroutine(AnimatorHelper.WaitForSkeletionPlay(CharacterSkeletion, E_Anim.Charge.ToString()));
			// This uses the first skill's animation, so Refresh must set Character before the
			// panel opens.
			yield return StartCoroutine(AnimatorHelper.WaitForSkeletionPlay(CharacterSkeletion, Character.GetSkill(0).SkillAnim.ToString()));
			CharacterSkeletion.PlayAnim(E_Anim.Idle.ToString());

			yield return new WaitForSeconds(WaitTimeSec);
		}

		public void Refresh(unitCharacter inChar, Action inCloseCallback = null)
		{
			_closeCallback = inCloseCallback;
			Character = inChar;
			ManagerBundle.GameBundle.GetSpriteAsync(inChar.Picture, E_BundleKind.Characters, ImageCharacter);
			ManagerBundle.GameBundle.GetSpriteAsync(inChar.ArtName, E_BundleKind.ArtNickName, ImageName);

			UIHelper.SetText(TextName, inChar.Name);
			UIHelper.SetActive(TextName, false);

			UIHelper.SetActive(TextClose, false);
			UIHelper.SetActive(ButtonClose, false);

			ArtSources art = unitCharacterHelper.CosplayArtSource(Character);

			CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, art.Module.SpineName, art.Module.SkinName);

			// R與L區分
			Vector3 newLocalAngle = CharacterLoader.transform.localEulerAngles;
			// Module names containing "(R)" keep a Y angle of 0; all other names are turned 180
			// degrees.
			newLocalAngle.y = inChar.Module.sName.Contains("(R)") ? 0 : 180;
			CharacterLoader.transform.localEulerAngles = newLocalAngle;

			Vector3 newScale = CharacterLoader.transform.localScale;
			newScale.x = Mathf.Abs(newScale.x); //有其他轉向可用，確保這裡始終朝左。
			CharacterLoader.transform.localScale = newScale;

			CharacterSkeletion.PlayAnim(E_Anim.Idle.ToString());
		}

		public void OnClickContinue()
		{
			// Stopping the coroutines ends the endless animation loop before the panel closes.
			base.StopAllCoroutines();

			ClosePanel();

			UIAudioHelper.Play(eAudioType.RewardCharacterFlash);
		}

		public override void AfterClose()
		{
			// 呼叫回調函數
			if (_closeCallback != null)
				_closeCallback();
			// The callback is cleared so a later close cannot run it again.
			_closeCallback = null;
		}

	}
}
