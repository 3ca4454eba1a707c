using UnityEngine;
using UGui;

/// <summary>
/// One announcement in a list. An announcement is open (unread, counted on the dock's badge)
/// until its row has been shown once; the read ones are kept in PlayerPrefs.
/// </summary>
public class GeneralAnnounceInfo : BaseChildComponent
{
    public const string ReadKeyFormat = "AnnounceRead_{0}";

    public static bool CheckAnnounceOpen(int inAnnounceId)
    {
        return PlayerPrefs.GetInt(string.Format(ReadKeyFormat, inAnnounceId), 0) == 0;
    }

    public override void OnRefresh()
    {
        AnnounceTableData announce = Data as AnnounceTableData;
        if (announce == null)
        {
            return;
        }
        PlayerPrefs.SetInt(string.Format(ReadKeyFormat, announce.Id), 1);
        PlayerPrefs.Save();
    }
}
