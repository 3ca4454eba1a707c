/*
 * On Start, records the active scene with the analytics singleton and starts background music
 * using the InfoSP.MusicGameBase track name.
 */
using Obrivel;
using UnityEngine;

namespace ZalviMex
{
    public class GameBaseMode : MonoBehaviour
    {
        private void Start()
        {
            Singleton<GoogleAnalyticsSingleton>.Instance.LogScreen();
            Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicGameBase);
        }

        private void RefreshDailyEvent()
        {
            if ((ManagerSave.Player.MissionClearTime - Util.DateTimeHelper.DateTimeNow).TotalSeconds < 0)
            {
            }
        }
    }
}
