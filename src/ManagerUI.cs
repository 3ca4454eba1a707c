using UnityEngine;

/// <summary>
/// The event map's own UI (outside the panel canvas); GameUI is the one of the loaded scene.
/// </summary>
public class ManagerUI : MonoBehaviour
{
    public static ManagerUI GameUI;

    public ChapterTitlePanel ChapterTitlePanel;

    void Awake()
    {
        GameUI = this;
    }

    void OnDestroy()
    {
        if (GameUI == this)
        {
            GameUI = null;
        }
    }
}
