/*
 * Keeps one list of event group data per event id in a static dictionary shared across the
 * program. GetData returns the cached list when present. On a miss it logs a warning and builds
 * the list by instantiating the prefab "event/Event_<id>" from Resources. It then copies the name,
 * event ids and current index of each EventObj under it, and destroys the instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UGui;

public class EventGroupCache
{
    public static Dictionary<string, List<EventGroupData>> CacheDatas = new Dictionary<string, List<EventGroupData>>();

    public static List<EventGroupData> GetData(string inEventId)
    {
        List<EventGroupData> output;
        if (CacheDatas.TryGetValue(inEventId, out output))
        {
            return output;
        }

        Debug.LogWarning("Get Event group cache failed: " + inEventId);
        output = LoadFromPrefab(inEventId);

        // The list is stored even when it is empty because no prefab was found, so each id warns
        // and loads only once.
        CacheDatas.Add(inEventId, output);
        return output;
    }

    public static List<EventGroupData> LoadFromPrefab(string inEventId)
    {
        List<EventGroupData> output = new List<EventGroupData>();
        GameObject prefab = Resources.Load<GameObject>("event/Event_" + inEventId);
        if (prefab == null)
        {
            // A missing prefab yields an empty list rather than null, so callers can iterate the
            // result directly.
            return output;
        }

        GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        if (go == null)
        {
            return output;
        }

        EventObj[] eventObjs = go.GetComponentsInChildren<EventObj>();
        foreach (EventObj eventObj in eventObjs)
        {
            EventGroupData data = new EventGroupData()
            {
                Name = eventObj.name,
                EventIDs = eventObj.EventIDs,
                CurEventIndex = eventObj.CurEventIndex
            };

            output.Add(data);
        }

        // The instance only exists to read its components, so it is destroyed once the data has
        // been copied out.
        GameObject.Destroy(go);
        return output;
    }
}
