/*
 * Lays out one ShopGoodIcon per good of a product inside Container, refreshing each one and
 * renaming it after the prefab plus its index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
	/// <summary>
	/// 굿즈 리스트.
	/// </summary>
	public class ShopGoodIconList : MonoBehaviour
	{
		// 인스펙터.
		public ShopGoodIcon IconPrefab;
		public GameObject Container;
		
		// 프로퍼티
		public List<ShopGoodIcon>  Icons
		{
			get;
			protected set;
		}

		public ShopProduct Data
		{
			get;
			protected set;
		}

		// 멤버 변수.
		private string _prefabName = string.Empty;

		// 굿즈 리스트 갱신.
		public void Refresh(ShopProduct inProduct)
		{
			if (string.IsNullOrEmpty(_prefabName) == true)
			{
				// The prefab name is cached on the first Refresh. With a prefab named Good, the
				// third icon becomes Good_2.
				_prefabName = IconPrefab.name;
			}

			Data = inProduct;
			Icons = Container.GetComponentsInChildren<ShopGoodIcon>(IconPrefab, Data.Goods.Count);

			for (int i = 0; i < Data.Goods.Count; ++i)
			{
				ShopGoodIcon icon = Icons[i];
				ShopGood good = Data.Goods[i];

				icon.Refresh(good);
				icon.name = string.Format("{0}_{1}", _prefabName, i);
			}
		}
	}
}
