/*
 * Tuning for one runner phase, with entries indexed by phase status: speeds, animation scales, toy
 * share and phase-length fraction.
 */
using System;

namespace ZalviMex
{
    [Serializable]
    public class ParkourSpeedSetting
	{       
        public float BgSpeed;
        public float ToySpeed;
        public float RunningTimeScale;
        public float JumpTimeScale;
        public float ToyAmount;
        public float StatusRate;
        public float StatusExtra;
	}
}
