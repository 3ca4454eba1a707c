/*
 * Holds one pet-team slot's character and shows its icon only when a character is set. Focus has
 * no field of its own; it reads and writes the highlight image's active state.
 */
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class PetTeamSlotUI : MonoBehaviour
	{
		public int Index { get; set; }

		/// <summary>
		/// 這個角色在包包內的識別
		/// </summary>
		public unitCharacter Data { get; protected set; }

		/// <summary>
		/// 背景圖
		/// </summary>
		public Image ImageSlot;

		/// <summary>
		/// icon
		/// </summary>
		public CharacterIcon Icon;
		
		/// <summary>
		/// 聚焦
		/// </summary>
		public Image ImageFocus;

		public bool Focus
		{
			get { return ImageFocus.GetActive(); }
			set
			{
				ImageFocus.SetActive(value);
			}
		}

		public void Refresh(unitCharacter inData)
		{
			Data = inData;
			if (Data == null)
			{
				Icon.SetActive(false);
			}
			else
			{
				Icon.SetActive(true);
				Icon.Refresh(Data);
			}
		}
	}
}
