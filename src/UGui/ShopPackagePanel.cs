/*
 * Holds a package product and a result callback. The buy button reports false and drops the
 * callback without closing, while the close button does the same and then closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Iap;
using ZalviMex;

namespace UGui
{
	/// <summary>
	/// 패키지 구매 팝업.
	/// </summary>
	public class ShopPackagePanel : BaseUiPanel
	{
		public const string	Name = "UGuiPrefabs/ShopPackagePanel";

		// 멤버 변수.
		private Action<bool> _resultCallback;

		// 프로퍼티.
		public ShopProduct Data
		{
			get;
			protected set;
		}

		// 팝업 정보 갱신.
		public void Refresh(ShopProduct inProduct, Action<bool> inResultCallback)
		{
			Data = inProduct;
			_resultCallback = inResultCallback;
		}

		// 버튼 클릭.
		// 구매.
		public void OnButtonBuyClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			if (_resultCallback != null)
			{
				_resultCallback(false);
			}

			// Clearing it makes each callback fire at most once.
			_resultCallback = null;
		}

		// 닫기.
		public void OnButtonCloseClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);

			if (_resultCallback != null)
			{
				_resultCallback(false);
			}

			_resultCallback = null;

			ClosePanel();
		}
	}
}
