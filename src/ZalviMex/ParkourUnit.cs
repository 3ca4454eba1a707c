/*
 * Forwards 2D trigger entries from colliders carrying a ParkourToy to registered listeners.
 */
using UnityEngine;

namespace ZalviMex
{
    public class ParkourUnit : MonoBehaviour
    {
        protected DelegateParkourToy EnterEvent;


        public void RegisterEnterEvent(DelegateParkourToy inEvent)
        {
            // A listener registered twice is called twice per entry.
            EnterEvent += inEvent;
        }


        public void UnRegisterEnterEvent(DelegateParkourToy inEvent)
        {
            EnterEvent -= inEvent;
        }


        void OnTriggerEnter2D(Collider2D other)
        {
            ParkourToy target = other.GetComponent<ParkourToy>();

            // Colliders without a ParkourToy are ignored.
            if (target == null)
            {
                return;
            }

            if (EnterEvent != null)
            {
                EnterEvent(target);
            }

        }



    }


}
