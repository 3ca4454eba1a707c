/*
 * Advances the particle system each frame by unscaled time, with children and without restarting,
 * so its effect keeps playing while Time.timeScale is 0.
 */
using UnityEngine;

namespace ZalviMex
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleAutoSimulate : MonoBehaviour {

        private ParticleSystem MyVfx;

        void OnDestroy()
        {
            MyVfx = null;
        }

        void Awake()
        {
            MyVfx = GetComponent<ParticleSystem>();
        }

        void Update()
        {
            MyVfx.Simulate(Time.unscaledDeltaTime, true, false);
        }

    }
}
