/*
 * Reveals one gacha prize. Refresh binds the data and hides the icon and all three effects. Play
 * then runs a coroutine that shows the spawn effect for SpawnSec, swaps it for the icon and starts
 * either the normal or the rare glow. Refresh and Play both stop any playback still running, so an
 * icon can be reused without overlapping sequences.
 */
using UnityEngine;

using System.Collections;
using Util;

namespace UGui
{
    public class GachaResultIcon : MonoBehaviour
    {
        public GeneralIcon Icon;
        public ParticleSystem VfxNormalGlow;
        public ParticleSystem VfxRareGlow;
        public ParticleSystem VfxSpawn;
        public float SpawnSec;

        public int RareStar;

        private Coroutine _coroutine;

        public void Refresh(OwnerKindData inData)
        {
            StopPlay();
            // Character fragments use the Full layout; every other kind uses None.
            Icon.UseCase = inData.Kind == E_OwnerKind.CharacterFragment ? GeneralIcon.EUseCase.Full : GeneralIcon.EUseCase.None;
            Icon.Refresh(inData);
            UIHelper.SetActive(Icon, false);
            UIHelper.SetActive(VfxNormalGlow, false);
            UIHelper.SetActive(VfxRareGlow, false);
            UIHelper.SetActive(VfxSpawn, false);
        }

        public void Resort(Canvas inParentCanvas, int inSortOrder)
        {
            UIHelper.SetSort(VfxNormalGlow, inParentCanvas, inSortOrder);
            UIHelper.SetSort(VfxRareGlow, inParentCanvas, inSortOrder);
            UIHelper.SetSort(VfxSpawn, inParentCanvas, inSortOrder);
        }

        public void Play()
        {
            StopPlay();
            _coroutine = StartCoroutine(ProcessPlay());
        }

        protected void StopPlay()
        {
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;
        }

        protected IEnumerator ProcessPlay()
        {
            UIAudioHelper.Play(eAudioType.Reward);
            UIHelper.SetActive(VfxSpawn, true);
            if (VfxSpawn != null)
                VfxSpawn.Play();
            yield return new WaitForSeconds(SpawnSec);
            if (VfxSpawn != null)
                VfxSpawn.Pause();
            UIHelper.SetActive(VfxSpawn, false);
            UIHelper.SetActive(Icon, true);

            // A prize is rare when its Star is at least RareStar or its join type is Gold. With
            // RareStar 4, a 4-star icon is rare, while a 3-star icon is rare only if it is gold.
            bool isRare = Icon.Star >= RareStar || Icon.JoinType == eJoinType.Gold;
            UIHelper.SetActive(VfxNormalGlow, !isRare);
            UIHelper.SetActive(VfxRareGlow, isRare);
            if (isRare)
            {
                if (VfxRareGlow != null)
                    VfxRareGlow.Play();
            }
            else
            {
                if (VfxNormalGlow != null)
                    VfxNormalGlow.Play();
            }
        }
    }
}
