/*
 * Keeps per-session caches on a scene object reached through the static Temp, which is set in
 * Awake. EventCache stores its scenery name and flag in the way SaveTo selects. In PlayerPrefs
 * mode it turns itself into a string under "eventCache". In Native_with_encrypt mode, existence
 * and clearing use the file eventCache.bytes in persistentDataPath. Server and Native modes report
 * no cache. baseElement is a serialisable record with a composite search key.
 */
using UnityEngine;
[System.Serializable]
public struct baseElement{
    public string UUID;
    public int DataID;
    public E_OwnerKind Kind;
    public int CheckValue;
    public string SearchID
    {
        get
        {
            // Example: if Kind's integer value is 2 and DataID is 15, SearchID is "2-15".
            string result = string.Format("{0}-{1}", ((int)Kind).ToString(), DataID);
            return result;
        }
    }
    public void Init()
    {
        UUID = string.Empty;
        DataID = 0;
        Kind = E_OwnerKind.None;
        CheckValue = 0;
    }
}
[System.Serializable]
public struct EventCache
{
    public string SceneryName;
    public bool FlagGot;
    public void Init()
    {
        SceneryName = string.Empty;
        FlagGot = false;
    }
    public void Set(string _sceneryName)
    {
        Debug.Log("EventCache Set _sceneryName:" + _sceneryName);
        // Init runs first, so FlagGot is reset to false before the new scenery name is saved.
        Init();
        SceneryName = _sceneryName;
        SaveCache();
    }
    public void SaveCache()
    {
        // Only PlayerPrefs mode writes anything here; every other mode leaves storage unchanged.
        switch (ManagerTempInfo.Temp.SaveTo)
        {
            case ManagerTempInfo.SaveMode.PlayerPrefs:
                string cacheString = buhoCryptography.ObjectToBinary(this);
                PlayerPrefs.SetString("eventCache", cacheString);
                break;
            case ManagerTempInfo.SaveMode.Native_with_encrypt:
                break;
            default:
            case ManagerTempInfo.SaveMode.Server:
            case ManagerTempInfo.SaveMode.Native:
                break;
        }
    }
    public bool LoadCache()
    {
        //Load cache
        bool ret = CacheExist();
        if (ret)
        {
            string cacheString = string.Empty;
            switch (ManagerTempInfo.Temp.SaveTo)
            {
                default:
                case ManagerTempInfo.SaveMode.Server:
                    break;
                case ManagerTempInfo.SaveMode.PlayerPrefs:
                    cacheString = PlayerPrefs.GetString("eventCache");
                    break;
                case ManagerTempInfo.SaveMode.Native_with_encrypt:
                    break;
            }
            EventCache cache = (EventCache)buhoCryptography.BinaryToObject(cacheString);
            // Because EventCache is a struct, this replaces the whole value; called on
            // ManagerTempInfo.Temp.EventCache, it updates that field.
            this = cache;
        }
        // The return value tells whether a cache existed; with none, the current values are kept.
        return ret;
    }
    public bool CacheExist()
    {
        string cachePath = Application.persistentDataPath + "/eventCache.bytes";
        bool ret = false;
        // Server, Native and unknown modes always report no cache.
        switch (ManagerTempInfo.Temp.SaveTo)
        {
            default:
            case ManagerTempInfo.SaveMode.Server:
                break;
            case ManagerTempInfo.SaveMode.PlayerPrefs:
                ret = PlayerPrefs.HasKey("eventCache");
                break;
            case ManagerTempInfo.SaveMode.Native_with_encrypt:
                ret = System.IO.File.Exists(cachePath);
                break;
        }
        return ret;
    }
    /// <summary>
    /// Clears the cache.
    /// </summary>
    public void ClearCache()
    {
        // Does nothing when no cache exists, so it is harmless to call repeatedly.
        if (!CacheExist()) return;

        switch (ManagerTempInfo.Temp.SaveTo)
        {
            default:
            case ManagerTempInfo.SaveMode.Server:
                break;
            case ManagerTempInfo.SaveMode.PlayerPrefs:
                PlayerPrefs.DeleteKey("eventCache");
                break;
            case ManagerTempInfo.SaveMode.Native_with_encrypt:
                string cachePath = Application.persistentDataPath + "/eventCache.bytes";
                System.IO.File.Delete(cachePath);
                break;
        }
    }
}
public class ManagerTempInfo : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, and the last instance to wake wins; EventCache methods read SaveTo through it,
    /// so they need it set.
    /// </summary>
    public static ManagerTempInfo Temp;

    public enum SaveMode{
        Server,
        PlayerPrefs,
        Native,
        Native_with_encrypt
    }

    //  cache models-------------------
    //event  cache
    public EventCache EventCache = new EventCache();
    //battle  cache
    public NewBattleCache NewBattleCache = new NewBattleCache();

    // save modes
    public SaveMode SaveTo = SaveMode.PlayerPrefs;

    void Awake()
    {
        Temp = this;
    }
}
