/*
 * Holds stage and chapter UI references; Refresh does nothing.
 */
using UnityEngine;

public class BossBattlePage : MonoBehaviour
{
    public MainBattleStageUI MBStageUi;
    public MainBattleStageUI MBChapterUi;

    public void Refresh()
    {
    }
}
