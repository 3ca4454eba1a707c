/*
 * Drives a runner-game object that moves toward a set destination each frame. It returns to the
 * pool on arrival, or when DestroyMe is called with an optional effect. Subclasses report the toy
 * type through GetToyType.
 */
using UnityEngine;

using UnityEngine.UI;


namespace ZalviMex
{
    public class ParkourToy : MonoBehaviour
    {
        public const string layer = "UIVFX";

        public Image                    ImageToy;
        public float                    MySpeed;
        public GameObject               DestroyVfx;

        private Transform               MyTransform;
        /// <summary>
        /// This stays at Vector3.zero until SetDestination is called, so Update moves toward the
        /// world origin before then.
        /// </summary>
        private Vector3                 mVecDestination; //目的地


        public virtual eParkourToyType GetToyType()
        {
            return eParkourToyType.None;
        }

        void OnDestroy()
        {
            MyTransform = null;
        }


        void Awake()
        {
            MyTransform = this.transform;
            return;
        }


        void Update()
        {
            // The toy despawns once it comes within 0.5 units of its destination. Each step is
            // capped at the remaining distance, so a high speed lands on the target.
            float distance = Vector3.Distance(MyTransform.position, mVecDestination);

            if (distance <= 0.5f)
            {
                // Reaching the destination returns the toy to the pool without the destroy effect.
                DestroyMe(false);
                return;
            }

            Vector3 direction = (mVecDestination - MyTransform.position).normalized;
            
            Vector3 move = MyTransform.position + direction * Mathf.Min(MySpeed * Time.deltaTime, distance);

            MyTransform.position = move;
        }


        public void Refresh(string inIcon)
        {
            // This compares against the Image object's name, so loading is skipped only when that
            // name equals inIcon.
            if (ImageToy != null && ImageToy.name != inIcon)
            {
                string path = ManagerInfo.EventUnitPath + inIcon;
                ImageToy.sprite = UnityEngine.Resources.Load<Sprite>(path);
            }

        }


        public void SetDestination(Vector3 inTarget, float inSpeed)
        {
            mVecDestination = inTarget;
            MySpeed = inSpeed;
        }



        public void DestroyMe(bool bVfx = false)
        {
            if (bVfx && DestroyVfx != null)
            {
                // The effect spawns at the toy's current position and is re-sorted to the UIVFX
                // layer. This happens only when bVfx is true.
                GameObject goVfx = Obrivel.VisualEffectSingleton.Instance.Play(DestroyVfx, MyTransform.position, Vector3.zero, true);

                //特效的layer層跟事件buff相同
                UGui.CanvasControl.ParticleRendererResort(goVfx, gameObject.layer, ParkourToy.layer);
            }

            ObjectPoolManager.DestroyPooled(this.gameObject);
        }
    }

}
