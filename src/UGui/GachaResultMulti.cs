/*
 * Plays a multi-prize result row by row. Refresh splits the prize list with RowIconCount into
 * per-row lists and binds one GachaResultRow to each. Play walks every icon of every row in order,
 * starting each icon's reveal and waiting the spawn time before the next. SkipPlay only sets a
 * flag, so the walk continues without waiting, and the finished callback runs once after the last
 * icon either way.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Util;

namespace UGui
{
    public class GachaResultMulti : MonoBehaviour
    {
        public GachaResultRow ResultRowPrefab;
        public int RowIconCount;
        public GameObject Container;
        public Canvas PageCanvas;

        public List<OwnerKindData> Datas { get; protected set; }
        public List<List<OwnerKindData>> RowDatas { get; protected set; }
        public List<GachaResultRow> ResultRows { get; protected set; }

        private Coroutine _coroutine;
        private float _spawnSec;
        private bool _skip;

        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            // PageCanvas takes the parent's layer and sorting layer so its order is compared
            // against the parent; the rows are then sorted against PageCanvas.
            PageCanvas.gameObject.layer = inParentCanvas.gameObject.layer;
            PageCanvas.sortingLayerID = inParentCanvas.sortingLayerID;
            PageCanvas.sortingOrder = inSortOrder;

            if (ResultRows != null)
            {
                foreach (var row in ResultRows)
                {
                    row.Resort(PageCanvas, inSortOrder);
                }
            }
        }

        public void Refresh(List<OwnerKindData> inDatas, float inSpawnSec)
        {
            StopPlay();
            _skip = false;
            Datas = inDatas;
            _spawnSec = inSpawnSec;
            if (Datas == null)
                return;
            RowDatas = Datas.Split(RowIconCount);
            if (RowDatas == null)
                return;
            // Each row is refreshed before its Resort, because a row's Resort goes through the
            // icons that its Refresh creates.
            ResultRows = Container.GetComponentsInChildren<GachaResultRow>(ResultRowPrefab, RowDatas.Count);
            for (int i = 0; i < ResultRows.Count; i++)
            {
                ResultRows[i].Refresh(RowDatas[i], inSpawnSec);
                ResultRows[i].Resort(PageCanvas, PageCanvas.sortingOrder);
            }
        }

        public void Play(Action inFinished)
        {
            StopPlay();
            _coroutine = StartCoroutine(ProcessPlay(inFinished));
        }

        public void StopPlay()
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;
        }

        protected IEnumerator ProcessPlay(Action inFinished)
        {
            foreach (var row in ResultRows)
            {
                foreach (var icon in row.Icons)
                {
                    icon.Play();
                    // The walk also waits after the last icon. With 10 icons and a spawn time of
                    // 0.2, the callback comes about 2 seconds after Play.
                    if (!_skip)
                        yield return new WaitForSeconds(_spawnSec);
                }
            }
            if (inFinished != null)
                inFinished();
        }

        public void SkipPlay()
        {
            _skip = true;
        }
    }
}
