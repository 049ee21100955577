using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Joint definitions are used to construct joints.
    /// </summary>
    public class JointDef
    {
        public JointDef() 
        { 
            # if (!(WINDOWS_PHONE || WINDOWS_PHONE70 || WIN8))
            type = JointType.Unknown; userData = null;
            bodyA = null; bodyB = null; collideConnected = false;
            #endif
        }

        /// <summary>
        /// The joint type is set automatically for concrete joint types.
        /// </summary>
        internal JointType type;
        
        /// <summary>
        /// Use this to attach application specific data to your joints.
        /// </summary>
        public object userData;
        /// <summary>
        /// The first attached body.
        /// </summary>
        public Body bodyA;
        /// <summary>
        /// The second attached body.
        /// </summary>
        public Body bodyB;
        /// <summary>
        /// Set this flag to true if the attached bodies should collide.
        /// </summary>
        public bool collideConnected;
    }

}
