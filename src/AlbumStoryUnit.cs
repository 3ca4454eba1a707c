using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// One story of an album chapter: the event's name, a "next" marker that links it to the story
/// after it, and a focus mark for the latest story the player has reached.
/// </summary>
public class AlbumStoryUnit : MonoBehaviour
{
    public Text TextName;
    public GameObject NextMark;
    public GameObject FocusMark;

    /// <summary>
    /// The event the story belongs to.
    /// </summary>
    public int EventId { get; protected set; }

    /// <summary>
    /// Shows story inEventId. The opening section is always shown; any other story only once
    /// the player has done its event.
    /// </summary>
    public void Refresh(int inEventId, bool inIsBegining)
    {
        EventId = inEventId;
        baseEvent _event = ManagerData.GameData.GetEvent(inEventId);
        UIHelper.SetText(TextName, Util.EventHelper.GetName(_event));
        UIHelper.SetActive(this, inIsBegining || ManagerSave.Flags.ChcekEvent(inEventId));
    }

    public void ShowNext(bool inShow)
    {
        UIHelper.SetActive(NextMark, inShow);
    }

    public void SetFocus(bool inFocus)
    {
        UIHelper.SetActive(FocusMark, inFocus);
    }
}
