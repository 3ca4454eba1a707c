/*
 * Plays a pooled particle effect each time its object is enabled, then returns the object to the
 * pool. The wait is the particle system's duration, or 1 second without one, unless SetLifeTime
 * overrides it.
 */
using UnityEngine;
using System.Collections;

namespace Obrivel
{
    public class PlayVfxObject : MonoBehaviour
    {
        private ParticleSystem      MyParticle;
        private float               duration = 1f;


        void Awake()
        {
            MyParticle = GetComponentInChildren<ParticleSystem>();

            if (MyParticle != null)
            {
                duration = MyParticle.duration;
            }
        }


        void OnEnable()
        {
            StartCoroutine(PlayRoutine());
        }


        IEnumerator PlayRoutine()
        {
            if(MyParticle != null)
            {
                MyParticle.Play();
            }

            // Waiting one frame lets a SetLifeTime call made in the same frame as activation take
            // effect before the timed wait reads duration.
            yield return null;
            yield return new WaitForSeconds(duration);

            DestroyMe();
        }


        void DestroyMe()
        {
            ObjectPoolManager.DestroyPooled(this.gameObject);
        }


        /// <summary>
        /// The value persists across pool reuse, because Awake runs only once.
        /// </summary>
        public void SetLifeTime(float inTime)
        {
            duration = inTime;
        }


    }
}
