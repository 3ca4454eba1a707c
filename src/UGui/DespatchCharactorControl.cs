/*
 * Loads the characters for a list of ids into spine objects, one per CharacterMove slot, and plays
 * named animations on a bitmask-chosen subset of them. Refresh must run before any Play method,
 * because PlayAnim indexes DespatchCharactors by slot position. Refresh also clears FinishAnim,
 * and SetFinishAnim sets it to mark the end of a show sequence that DespatchShowPanel waits on.
 */
using System.Collections.Generic;
using ZalviMex;
using UnityEngine;

namespace UGui
{
	/// <summary>
	/// 其他設定 - 支線角色控制
	/// </summary>
	public class DespatchCharactorControl : MonoBehaviour
	{
		#region Property
		public bool FinishAnim { get; protected set; }
		public class DespatchCharactor
		{
			public SourceLoader CharacterLoader;
			public MeshRenderer CharacterRenderer;
			public SkeletonAnimation CharacterSkeletion;
			public unitCharacter UnitCharacter;
			public GameObject Character;
			public FloatTextCache FloatTextCache;

			/// <summary>
			/// Uses the player's saved character when the id is owned, and otherwise builds a new
			/// unitCharacter from the id so that unowned characters can still be shown. It points
			/// the loader at the cosplay spine data and skin, then forces the x scale positive so a
			/// reused object is never left mirrored.
			/// </summary>
			public DespatchCharactor(int inCharacterId, GameObject inCharacter)
			{
				UnitCharacter = ManagerSave.Player.FindCharacter(inCharacterId);
				
				if(UnitCharacter == null)
				{
					UnitCharacter = new unitCharacter();
					UnitCharacter.SetData(inCharacterId);
				}
				
				Character = inCharacter;
				CharacterLoader = Character.GetComponent<SourceLoader>();
				CharacterRenderer = Character.GetComponent<MeshRenderer>();
				CharacterSkeletion = Character.GetComponent<SkeletonAnimation>();
				
				ArtSources source = unitCharacterHelper.CosplayArtSource(UnitCharacter);
				CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, source.Module.SpineName, source.Module.SkinName);
				
				Vector3 scale = CharacterLoader.transform.localScale;
				scale.x = Mathf.Abs(scale.x);
				CharacterLoader.transform.localScale = scale;
			}
		}

		public List<DespatchCharactor> DespatchCharactors = new List<DespatchCharactor>();
		#endregion

		#region 物件欄位
		public Transform[] CharacterMove;
		public GameObject Character;
		#endregion

		#region public method

		public void Refresh(List<int> inCharacterIds)
		{
			DespatchCharactors.Clear();
			// Only as many characters as there are slots are shown. For example, 5 ids with 3
			// slots gives nCount 3, and the last two ids are ignored.
			int nCount = (inCharacterIds.Count < CharacterMove.Length) ? inCharacterIds.Count : CharacterMove.Length;

			int i = 0;
			for(; i<nCount; i++)
			{
				DespatchCharactor despatch;

				// Slot 0 always uses the Character template. Later slots reuse the slot's first
				// child if it has one, and otherwise clone slot 0's object, which is already in
				// DespatchCharactors at that point.
				if(i == 0)
				{
					despatch = new DespatchCharactor(inCharacterIds[i], Character);
				}
				else
				{
					despatch = new DespatchCharactor(inCharacterIds[i], CharacterMove[i].childCount == 0 ? Instantiate(DespatchCharactors[0].Character) : CharacterMove[i].GetChild(0).gameObject);
				}

				// Passing false keeps the object's local transform, so it snaps into the slot's
				// position.
				despatch.Character.transform.SetParent(CharacterMove[i], false);
				DespatchCharactors.Add(despatch);

				UIHelper.SetActive(CharacterMove[i], true);
			}

			// Carries on from where the first loop stopped and hides every slot that got no
			// character.
			for(; i<CharacterMove.Length; i++)
			{
				UIHelper.SetActive(CharacterMove[i], false);
			}

			FinishAnim = false;
		}

		public void SetFinishAnim()
		{
			FinishAnim = true;
		}

		/// <summary>
		/// Bits 1, 2 and 4 of inInt select slots 0, 1 and 2, so 5 plays on slots 0 and 2. Only the
		/// first three slots can be chosen. Slots hidden by Refresh are skipped, so bits for
		/// unfilled slots do nothing.
		/// </summary>
		private void PlayAnim(int inInt, E_Anim inAnim)
		{
			List<DespatchCharactor> despatchCharactors = new List<DespatchCharactor>();
			if((inInt & 1) == 1 && UIHelper.GetActive(CharacterMove[0].gameObject))
				despatchCharactors.Add(DespatchCharactors[0]);
			if((inInt & 2) == 2 && UIHelper.GetActive(CharacterMove[1].gameObject))
				despatchCharactors.Add(DespatchCharactors[1]);
			if((inInt & 4) == 4 && UIHelper.GetActive(CharacterMove[2].gameObject))
				despatchCharactors.Add(DespatchCharactors[2]);

			foreach(var despatchCharactor in despatchCharactors)
			{
				// Cats play Daze2 in place of Daze1.
				if(inAnim == E_Anim.Daze1 && despatchCharactor.UnitCharacter.CreatureType == eCreatureType.Cat)
				{
					despatchCharactor.CharacterSkeletion.PlayAnim(E_Anim.Daze2.ToString(), 1.0f, false);
				}
				else
				{
					// Only Run, Walk and Weak loop; every other animation plays once.
					despatchCharactor.CharacterSkeletion.PlayAnim(inAnim.ToString(), 1.0f, inAnim == E_Anim.Run || inAnim == E_Anim.Walk || inAnim == E_Anim.Weak);
				}

				// The voice is chosen from the requested animation, even when a cat was switched
				// to Daze2.
				unitCharacterHelper.PlayVoiceByAnimation(despatchCharactor.UnitCharacter, inAnim);
			}
		}

		public void PlayWalk(int inInt)
		{
			PlayAnim(inInt, E_Anim.Walk);
		}

		public void PlayRun(int inInt)
		{
			PlayAnim(inInt, E_Anim.Run);
		}

		public void PlayDaze(int inInt)
		{
			PlayAnim(inInt, E_Anim.Daze1);
		}

		public void PlaySit(int inInt)
		{
			PlayAnim(inInt, E_Anim.Sit);
		}

		public void PlaySkill2(int inInt)
		{
			PlayAnim(inInt, E_Anim.Skill_02);
		}

		public void PlayWin(int inInt)
		{
			PlayAnim(inInt, E_Anim.Win);
		}


		public void PlayBuff(int inInt)
		{
			PlayAnim(inInt, E_Anim.Buff);
		}

		public void PlayWeak(int inInt)
		{
			PlayAnim(inInt, E_Anim.Weak);
		}

		public void PlayIdle(int inInt)
		{
			PlayAnim(inInt, E_Anim.Idle);
		}
		#endregion
	}
}
