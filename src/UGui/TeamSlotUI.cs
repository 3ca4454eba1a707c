/*
 * Draws one team slot: a character portrait with level, feature, mood and property icons, its
 * equipment with level and quality icon, a leader marker and focus effects. Refresh(unitCharacter,
 * bool) stores the leader flag and the character, then Refresh() creates any missing focus objects
 * and redraws. With no character it shows the empty image and stops after hiding the property
 * icons. Focus toggles all three focus objects together, and ReSort passes those already created
 * to the canvas sorting helper.
 */
using UnityEngine;

namespace UGui
{
	public class TeamSlotUI : MonoBehaviour
	{
		public GameObject EmptyFocusPrefab;
		public GameObject CharacterFocusPrefab;
		public GameObject EquipFocusPrefab;

		[HideInInspector]
		public GameObject EmptyFocus;
		[HideInInspector]
		public GameObject CharacterFocus;
		[HideInInspector]
		public GameObject EquipFocus;

		public EnumIcon CharacterProperty;
		public EnumIcon EquipProperty;

		public UnityEngine.UI.Image ImageCharacter;
		public UnityEngine.UI.Text TextCharacterLevel;
		/// <summary>
		/// 神獸
		/// </summary>
		public EnumIcon FeatureIcon;
		public EnumIcon PropertyIcon;
		/// <summary>
		/// 情緒
		/// </summary>
		public EnumIcon MoodIcon;
		/// <summary>
		/// 質變
		/// </summary>
		public EnumIcon EquipRandomQualityIcon;
		
		

		public UnityEngine.UI.Image ImageEquip;
		public UnityEngine.UI.Text TextEquipLevel;
		public UnityEngine.UI.Text TextEquipEmpty;

		public UnityEngine.UI.Image ImageLeader;

		public UnityEngine.UI.Image ImageEmpty;
		
		public UnityEngine.UI.Button ButtonLeader;

		public int Index { get; set; }

		public bool Equiped { get; protected set; }

		public bool Leader
		{
			get { return ImageLeader.GetActive(); }
			set
			{
				// The leader button shows only for a non-leader slot that holds a character.
				ButtonLeader.SetActive(!value && Data != null);
				ImageLeader.SetActive(value);
			}
		}

		/// <summary>
		/// 這個角色在包包內的識別
		/// </summary>
		public unitCharacter Data { get; protected set; }

		/// <summary>
		/// 是否在注視
		/// </summary>
		private bool _focus;

		/// <summary>
		/// 是否在注視
		/// </summary>
		public bool Focus
		{
			get { return _focus; }
			set
			{
				_focus = value;
				UIHelper.SetActive(EmptyFocus, _focus);
				UIHelper.SetActive(CharacterFocus, _focus);
				UIHelper.SetActive(EquipFocus, _focus);
			}
		}

		public void Refresh(unitCharacter inData, bool inLeader = false)
		{
			// Leader is set before Data, so its setter sees the previous character; Refresh()
			// re-applies the button state with the new one.
			Leader = inLeader;
			Data = inData;
			Refresh();
		}

		public void Refresh()
		{
			LoadFocusObject();

			bool isHaveData = Data != null;
			// Equiped needs a character whose Equip is not null or empty according to
			// unitEquip.IsNullOrEmpty.
			Equiped = isHaveData && !unitEquip.IsNullOrEmpty(Data.Equip);

			// Both property icons are reset to index 0 first, so an empty slot never keeps a
			// previous character's property.
			UIHelper.SetEnum(CharacterProperty, 0);
			UIHelper.SetEnum(EquipProperty, 0);
			
			ButtonLeader.SetActive(!Leader && isHaveData);

			ImageEmpty.SetActive(!isHaveData);
			
			CharacterProperty.SetActive(isHaveData);
			EquipProperty.SetActive(isHaveData);

			//繪製屬性
			if (!isHaveData)
			{
				return;
			}

			ManagerBundle.GameBundle.GetSpriteAsync(Data.Icon, E_BundleKind.Icon_Characters, ImageCharacter);
			ManagerBundle.GameBundle.GetSpriteAsync(Data.Equip.Icon, E_BundleKind.Icon_Equips, ImageEquip);
			
			UIHelper.SetEnum(FeatureIcon, (int)Data.Feature);
			UIHelper.SetEnum(MoodIcon, (int)Data.Mood);
			UIHelper.SetEnum(PropertyIcon, (int)Data.Property);
			TextCharacterLevel.SetText(string.Format("Lv.{0}", Data.Level));
			
			UIHelper.SetEnum(CharacterProperty, (int) Data.Property);
			UIHelper.SetEnum(EquipProperty, (int) Data.Property);
			TextEquipLevel.SetText("Lv" + Data.Equip.Level);

			TextEquipLevel.SetActive(Equiped);
			TextEquipEmpty.SetActive(!Equiped);
			
			//繪製質變
			EquipRandomQualityIcon.SetActive(Equiped && Data.Equip.RandomQuality > 0);
			if (Equiped)
			{
				UIHelper.SetEnum(EquipRandomQualityIcon, Data.Equip.RandomQuality);
			}
		}

		/// <summary>
		/// Each focus object is created once from its prefab, when the prefab is set. It is
		/// parented without keeping its world position and placed at the parent's origin with a
		/// local z of -1. Later calls reuse it.
		/// </summary>
		protected void LoadFocusObject()
		{
			if (EmptyFocus == null && EmptyFocusPrefab != null)
			{
				EmptyFocus = GameObject.Instantiate(EmptyFocusPrefab) as GameObject;

				EmptyFocus.transform.SetParent(ImageEmpty.transform, false);

				EmptyFocus.transform.localPosition = new Vector3(0, 0, -1f);
			}

			if (CharacterFocus == null && CharacterFocusPrefab != null)
			{
				CharacterFocus = GameObject.Instantiate(CharacterFocusPrefab) as GameObject;

				CharacterFocus.transform.SetParent(CharacterProperty.transform, false);

				CharacterFocus.transform.localPosition = new Vector3(0, 0, -1f);
			}

			if (EquipFocus == null && EquipFocusPrefab != null)
			{
				EquipFocus = GameObject.Instantiate(EquipFocusPrefab) as GameObject;

				EquipFocus.transform.SetParent(EquipProperty.transform, false);

				EquipFocus.transform.localPosition = new Vector3(0, 0, -1f);
			}
		}

		public void ReSort(Canvas inCanvas)
		{
			if (EmptyFocus != null)
			{
				CanvasControl.ParticleRendererResort(EmptyFocus, inCanvas);
			}

			if (CharacterFocus != null)
			{
				CanvasControl.ParticleRendererResort(CharacterFocus, inCanvas);
			}

			if (EquipFocus != null)
			{
				CanvasControl.ParticleRendererResort(EquipFocus, inCanvas);
			}
		}
	}
}
