using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of often-made prefabs: DestroyPooled hides a copy for the next CreatePooled
/// of the same prefab instead of destroying it.
/// </summary>
public static class ObjectPoolManager
{
    // Hidden copies waiting for reuse, by prefab.
    private static readonly Dictionary<GameObject, Stack<GameObject>> _pools = new Dictionary<GameObject, Stack<GameObject>>();

    // The prefab of each copy made here.
    private static readonly Dictionary<GameObject, GameObject> _prefabOfCopy = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// A hidden copy of inPrefab, or a new one, placed at inPosition with inRotation and active.
    /// </summary>
    public static GameObject CreatePooled(GameObject inPrefab, Vector3 inPosition, Quaternion inRotation)
    {
        if (inPrefab == null)
        {
            return null;
        }

        GameObject copy = null;
        Stack<GameObject> pool;
        if (_pools.TryGetValue(inPrefab, out pool))
        {
            while (copy == null && pool.Count > 0)
            {
                GameObject waiting = pool.Pop();
                // Copies destroyed meanwhile (a scene load) are dropped.
                if (waiting != null)
                {
                    copy = waiting;
                }
            }
        }

        if (copy == null)
        {
            copy = Object.Instantiate(inPrefab);
            _prefabOfCopy[copy] = inPrefab;
        }

        copy.transform.position = inPosition;
        copy.transform.rotation = inRotation;
        copy.SetActive(true);
        return copy;
    }

    /// <summary>
    /// Hides a copy made by CreatePooled for reuse; any other object is destroyed.
    /// </summary>
    public static void DestroyPooled(GameObject inObject)
    {
        if (inObject == null)
        {
            return;
        }

        GameObject prefab;
        if (!_prefabOfCopy.TryGetValue(inObject, out prefab))
        {
            Object.Destroy(inObject);
            return;
        }

        inObject.SetActive(false);
        Stack<GameObject> pool;
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<GameObject>();
            _pools[prefab] = pool;
        }
        if (!pool.Contains(inObject))
        {
            pool.Push(inObject);
        }
    }
}
