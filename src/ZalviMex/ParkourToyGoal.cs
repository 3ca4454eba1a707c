/*
 * A toy that reports itself as a goal.
 */
using UnityEngine;

namespace ZalviMex
{
    public class ParkourToyGoal : ParkourToy
    {

        public override eParkourToyType GetToyType()
        {
            return eParkourToyType.Goal;
        }


    }

}
