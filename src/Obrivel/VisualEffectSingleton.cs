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
    }
}
