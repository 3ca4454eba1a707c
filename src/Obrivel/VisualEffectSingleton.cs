using UnityEngine;

namespace Obrivel
{
    /// <summary>
    /// Spawns one-shot visual effects in the world.
    /// </summary>
    public class VisualEffectSingleton : Singleton<VisualEffectSingleton>
    {
        /// <summary>
        /// Makes a copy of the effect prefab at inPosition turned by inEulerAngles. The copy
        /// plays its particles and removes itself when they end (PlayVfxObject).
        /// </summary>
        public GameObject Play(GameObject inPrefab, Vector3 inPosition, Vector3 inEulerAngles)
        {
            if (inPrefab == null)
            {
                return null;
            }

            GameObject effect = Instantiate(inPrefab);
            effect.transform.position = inPosition;
            effect.transform.eulerAngles = inEulerAngles;
            if (effect.GetComponent<PlayVfxObject>() == null)
            {
                effect.AddComponent<PlayVfxObject>();
            }
            return effect;
        }

        /// <summary>
        /// Like Play(inPrefab, inPosition, inEulerAngles); with inUsePool the copy comes from (and
        /// goes back to) ObjectPoolManager.
        /// </summary>
        public GameObject Play(GameObject inPrefab, Vector3 inPosition, Vector3 inEulerAngles, bool inUsePool)
        {
            if (inPrefab == null || !inUsePool)
            {
                return Play(inPrefab, inPosition, inEulerAngles);
            }

            GameObject effect = ObjectPoolManager.CreatePooled(inPrefab, inPosition, Quaternion.Euler(inEulerAngles));
            if (effect.GetComponent<PlayVfxObject>() == null)
            {
                effect.AddComponent<PlayVfxObject>();
            }
            return effect;
        }

        /// <summary>
        /// The effect prefab unturned at inPosition.
        /// </summary>
        public GameObject Play(GameObject inPrefab, Vector3 inPosition)
        {
            return Play(inPrefab, inPosition, Vector3.zero);
        }

        /// <summary>
        /// The effect prefab Resources/inName at inPosition. With inUsePool the copy comes from
        /// (and goes back to) ObjectPoolManager; a positive inLifeTime replaces the particles'
        /// duration as the time before it is removed.
        /// </summary>
        public GameObject Play(string inName, Vector3 inPosition, Vector3 inEulerAngles, bool inUsePool, float inLifeTime = 0f)
        {
            GameObject prefab = Resources.Load<GameObject>(inName);
            if (prefab == null)
            {
                return null;
            }

            GameObject effect = inUsePool ? ObjectPoolManager.CreatePooled(prefab, inPosition, Quaternion.Euler(inEulerAngles)) : Play(prefab, inPosition, inEulerAngles);
            PlayVfxObject player = effect.GetComponent<PlayVfxObject>();
            if (player == null)
            {
                player = effect.AddComponent<PlayVfxObject>();
            }
            if (inLifeTime > 0f)
            {
                player.SetLifeTime(inLifeTime);
            }
            return effect;
        }
    }
}
