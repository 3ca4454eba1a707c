/*
 * Holds one row of result icons. Refresh stops any running play, stores the row's prizes and binds
 * one GachaResultIcon to each, and Resort passes a canvas and sort order on to every icon.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Util;

namespace UGui
{
    public class GachaResultRow : MonoBehaviour
    {
        public GachaResultIcon ResultIconPrefab;
        public GameObject Container;

        public List<OwnerKindData> Datas { get; protected set; }
        public List<GachaResultIcon> Icons { get; protected set; }

        private Coroutine _coroutine;

        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            // Icons is set only by a Refresh with non-null data, so Resort must come after such a
            // Refresh.
            foreach (var icon in Icons)
            {
                icon.Resort(inParentCanvas, inSortOrder);
            }
        }

        public void Refresh(List<OwnerKindData> inDatas, float inSpawnSec)
        {
            StopPlay();
            Datas = inDatas;
            if (Datas == null)
                return;
            Icons = Container.GetComponentsInChildren<GachaResultIcon>(ResultIconPrefab, Datas.Count);
            for (int i = 0; i < Icons.Count; i++)
            {
                Icons[i].Refresh(Datas[i]);
            }
        }

        public void StopPlay()
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }
}
