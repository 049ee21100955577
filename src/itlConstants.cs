/*
 * Holds shared angle constants in radians together with precomputed sines and cosines for
 * multiples of 30 degrees, letting callers use fixed values instead of trig calls.
 */
using Microsoft.Xna.Framework;

namespace Implode
{
    public static class itlConstants
    {
        public const double M_PI = 3.141592653589793;
        public const double M_PI_2 = 1.5707963267948966;
        public const double M_PI_4 = 0.7853981633974483;
        public const float RADIANS_OF_90_DEG = (float)(M_PI/2.0);
        public const float RADIANS_OF_180_DEG = (float)M_PI;
        public const float RADIANS_OF_45_DEG = (float)(M_PI/4.0f);
        public const float PI_MULT_2 = (float)(M_PI*2.0f);
        public const float RADIANS_OF_NEG_90_DEG = (-RADIANS_OF_90_DEG);
        /// <summary>
        /// Computed as 2π divided by six, about 1.0471976; the 30, 150 and 120 degree values are
        /// built from it.
        /// </summary>
        public const float RADIANS_OF_60_DEG = (float)(PI_MULT_2/6.0f);
        public const float RADIANS_OF_30_DEG = (float)RADIANS_OF_60_DEG/2.0f;
        /// <summary>
        /// 150° is taken as 180° minus 30°, about 2.6179939.
        /// </summary>
        public const float RADIANS_OF_150_DEG = (RADIANS_OF_180_DEG - RADIANS_OF_30_DEG);
        public const float RADIANS_OF_120_DEG = RADIANS_OF_60_DEG*2.0f;

        // Sine and Cosine B{associated with 60, 30, and 120 degrees radians}
        public const float COS_RADIANS_OF_60_DEG = 0.5f;
        /// <summary>
        /// √3/2 ≈ 0.8660254 is the sine of 60° and the cosine of 30°, while cos 60° and sin 30° are
        /// exactly 0.5.
        /// </summary>
        public const float SIN_RADIANS_OF_60_DEG = 0.8660254f;
        public const float COS_NEG_RADIANS_OF_60_DEG = COS_RADIANS_OF_60_DEG;
        public const float SIN_NEG_RADIANS_OF_60_DEG = -SIN_RADIANS_OF_60_DEG;

        public const float COS_RADIANS_OF_30_DEG = 0.8660254f;
        public const float SIN_RADIANS_OF_30_DEG = 0.5f;
        public const float COS_NEG_RADIANS_OF_30_DEG = COS_RADIANS_OF_30_DEG;
        public const float SIN_NEG_RADIANS_OF_30_DEG = -SIN_RADIANS_OF_30_DEG;

        /// <summary>
        /// Values for 120° and 150° follow from symmetry: cos(180°−x) = −cos x and sin(180°−x) =
        /// sin x, so cos 150° = −√3/2 and sin 150° = 0.5.
        /// </summary>
        public const float COS_RADIANS_OF_120_DEG = -COS_RADIANS_OF_60_DEG;
        public const float SIN_RADIANS_OF_120_DEG = SIN_RADIANS_OF_60_DEG;
        public const float COS_NEG_RADIANS_OF_120_DEG = -COS_RADIANS_OF_60_DEG;
        public const float SIN_NEG_RADIANS_OF_120_DEG = -SIN_RADIANS_OF_60_DEG;

        public const float COS_RADIANS_OF_150_DEG = -SIN_RADIANS_OF_60_DEG;
        public const float SIN_RADIANS_OF_150_DEG = SIN_RADIANS_OF_30_DEG;
        public const float COS_NEG_RADIANS_OF_150_DEG = -SIN_RADIANS_OF_60_DEG;
        public const float SIN_NEG_RADIANS_OF_150_DEG = -SIN_RADIANS_OF_30_DEG;
    }
}
