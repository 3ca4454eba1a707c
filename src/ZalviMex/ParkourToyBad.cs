/*
 * A toy that reports itself as bad stuff.
 */
using UnityEngine;

namespace ZalviMex
{
    public class ParkourToyBad : ParkourToy
    {

        public override eParkourToyType GetToyType()
        {
            return eParkourToyType.BadStuff;
        }



    }

}
