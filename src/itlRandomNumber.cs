using System;

namespace Implode
{
    public class itlRandomNumber
    {
        private int m_iSeed;
        public itlRandomNumber()
        {
            this.m_iSeed = (int)DateTime.Now.Ticks;
        }

        // this one is super fast, and random enough for representation work.
        public int fastRandInt()
	    {
		    // Linear congruential step; the int arithmetic wraps on overflow without error in the
		    // default unchecked context.
		    this.m_iSeed = (int)this.m_iSeed * 1103515245 + 12345;
		    // Math.Abs throws OverflowException for int.MinValue, so that seed maps to int.MaxValue.
		    return this.m_iSeed == int.MinValue ? int.MaxValue : Math.Abs(this.m_iSeed);
	    }

        // random float at high speed!
        public float fastRandFloat()
	    {
		    // Values fall in about [1, 2), not [0, 1).
		    return (float)this.fastRandInt() / 2147483648.0f + 1.0f;
	    }

        // define the range for your random floats
        public float fastRandFloat(float low, float high)
	    {
		    // Maps into roughly [low, high), since the scaled value stays below 1.
		    return (float)this.fastRandInt() / 2147483648.0f * (high - low) + low;
	    }
    }
}
