/*
 * Switches the character album between its pet and enemy sub-pages. Refresh activates the chosen
 * page, sets both tab icons and refreshes only the active page. The first Refresh also starts a
 * decorative DOTween rotation on PuzzleTran that re-arms itself on every completion. The tab
 * handlers ignore clicks on the tab already shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UGui
{
    public class AlbumCharacterPage : MonoBehaviour
    {
        #region Variable
        protected eAlbumCharacterPage CurrentPage = eAlbumCharacterPage.Pet;
        #endregion

        public AlbumCharPetPage PetPage;
        public AlbumCharEnemyPage EnemyPage;

        public EnumIcon PetEnum;
        public EnumIcon EnemyEnum;

        public float PuzzleTime;
        public Transform PuzzleTran;

        private Tweener PuzzleTween = null;

        #region Monobehavior Methods
        void OnDestroy()
        {
            PuzzleTween = null;
        }
        #endregion

        #region Public Methods
        public void Refresh(eAlbumCharacterPage inType)
        {
            CurrentPage = inType;

            // Show & Hide Menu Bar
            UIHelper.SetActive(PetPage, CurrentPage == eAlbumCharacterPage.Pet);
            UIHelper.SetActive(EnemyPage, CurrentPage == eAlbumCharacterPage.Enemy);

            // Enum value 1 marks the selected tab and 0 the other.
            UIHelper.SetEnum(PetEnum, CurrentPage == eAlbumCharacterPage.Pet ? 1 : 0);
            UIHelper.SetEnum(EnemyEnum, CurrentPage == eAlbumCharacterPage.Enemy ? 1 : 0);

            // 啟動遊戲介面
            switch (CurrentPage)
            { 
                case eAlbumCharacterPage.Enemy:
                    EnemyPage.Refresh();
                    break;
                case eAlbumCharacterPage.Pet:
                default:
                    PetPage.Refresh();
                    break;
            }

            // After the first start, OnComplete keeps replacing PuzzleTween, so it is not null
            // again. Later refreshes do not start a second loop.
            if(PuzzleTween == null)
            {
                PlayPuzzle();
            }
        }

        public void OnPetClick()
        {
            if (CurrentPage == eAlbumCharacterPage.Pet) { return; }
            UIAudioHelper.Play(eAudioType.Select);
            Refresh(eAlbumCharacterPage.Pet);
        }

        public void OnEnemyClick()
        {
            if (CurrentPage == eAlbumCharacterPage.Enemy) { return; }
            UIAudioHelper.Play(eAudioType.Select);
            Refresh(eAlbumCharacterPage.Enemy);
        }

        #endregion

        #region Private Methods
        void PlayPuzzle()
        {
            // With no PuzzleTran, PuzzleTween stays null, and every Refresh calls this again with
            // no effect.
            if (PuzzleTran != null)
            {
                // The sign is chosen at random, then multiplied by 300–400 degrees; for example -1
                // × 350 turns by -350 on Z. FastBeyond360 lets the turn exceed a full circle.
                PuzzleTween = PuzzleTran.DOLocalRotate(
                    new Vector3(0, 0, (Random.Range(0, 2) > 0 ? 1 : -1 ) * Random.Range(300f, 400f) ), 
                    PuzzleTime, 
                    RotateMode.FastBeyond360);
                PuzzleTween.SetEase(Ease.InSine);
                // Each turn, including the first, waits 5 seconds before it starts.
                PuzzleTween.SetDelay(5);
                // Relative makes the angle add to the current rotation, so successive turns
                // accumulate instead of resetting.
                PuzzleTween.SetRelative(true);
                PuzzleTween.OnComplete( PlayPuzzle );
                PuzzleTween.SetAutoKill(true);
            }
        }
        #endregion
    }
}
