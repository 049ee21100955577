using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// A max distance joint definition is used to construct a max distance joint.
    /// </summary>
    public class MaxDistanceJointDef : JointDef
    {
        /// <summary>
        /// The local anchor point relative to body1's origin.
        /// </summary>
        public Vector2 localAnchorA;

        /// <summary>
        /// The local anchor point relative to body2's origin.
        /// </summary>
        public Vector2 localAnchorB;

        /// <summary>
        /// The length this joint attempts to maintain between points.
        /// </summary>
        public float length;

        /// <summary>
        /// The mass-spring-damper frequency in Hertz, this can be 0.
        /// A higher value will yield a more rigid bridge, which is a 0-value yields an absense of spring dampening.
        /// </summary>
        public float frequencyHz;

        /// <summary>
        /// The damping ratio. 0 = no damping, 1 = critical damping.
        /// </summary>
        public float dampingRatio;

        /// <summary>
        /// Initialized to default values.
        /// </summary>
        public MaxDistanceJointDef()
        {
            // This type tag tells the world which joint to build from this definition.
            type = JointType.MaxDistance;
            localAnchorA = new Vector2(0.0f, 0.0f);
            localAnchorB = new Vector2(0.0f, 0.0f);
            // The default length of 1 stays in place until Initialize supplies a real maximum.
            length = 1.0f;
            frequencyHz = 0.0f;
            dampingRatio = 0.0f;
        }

        /**
         * Set this joint to connect two bodies using anchor points and a max length.
         */
        /// <summary>
        /// Initializes the specified B1.
        /// </summary>
        /// <param name="b1">The B1.</param>
        /// <param name="b2">The B2.</param>
        /// <param name="anchor1">The anchor1.</param>
        /// <param name="anchor2">The anchor2.</param>
        /// <param name="maxlength">The maximum length.</param>
        public void Initialize(Body b1, Body b2, Vector2 anchor1, Vector2 anchor2, float maxlength)
        {
            bodyA = b1;
            bodyB = b2;
            // World anchors are converted with each body's pose at call time, so the bodies must
            // already be placed.
            localAnchorA = bodyA.GetLocalPoint(anchor1);
            localAnchorB = bodyB.GetLocalPoint(anchor2);
            // The length comes from the argument and is not measured between the anchors. For
            // example, anchors 3 apart with maxlength 5 still store a length of 5.
            length = maxlength;
        }
    }
}
