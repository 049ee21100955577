// Stand-in for the Box2D.XNA physics engine: joints and their definitions (stored and listed, not enforced).
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Level files store the joint type as a byte, so the numbers are fixed.
    /// </summary>
    public enum JointType
    {
        Unknown,
        Revolute,
        Prismatic,
        Distance,
        Pulley,
        Mouse,
        Gear,
        Line,
        Weld,
        Friction,
        MaxDistance,
    }

    /// <summary>
    /// Links a body to one joint; each body keeps its own doubly linked list of these, newest first.
    /// </summary>
    public class JointEdge
    {
        public Body Other;
        public Joint Joint;
        public JointEdge Prev;
        public JointEdge Next;
    }

    /// <summary>
    /// A joint between two bodies. The stand-in keeps the joint's data; it does not hold the bodies
    /// together. Bodies joined without collideConnected do not collide.
    /// </summary>
    public class Joint
    {
        internal JointType _type;
        internal Body _bodyA;
        internal Body _bodyB;
        internal bool _collideConnected;
        internal JointEdge _edgeA = new JointEdge();
        internal JointEdge _edgeB = new JointEdge();

        internal Joint(JointDef def)
        {
            _type = def.type;
            _bodyA = def.bodyA;
            _bodyB = def.bodyB;
            _collideConnected = def.collideConnected;
        }

        public JointType JointType
        {
            get { return _type; }
        }
    }

    public class RevoluteJoint : Joint
    {
        internal bool _enableMotor;
        internal float _motorSpeed;

        internal RevoluteJoint(RevoluteJointDef def) : base(def)
        {
            _enableMotor = def.enableMotor;
            _motorSpeed = def.motorSpeed;
        }

        public void EnableMotor(bool flag)
        {
            _bodyA.SetAwake(true);
            _bodyB.SetAwake(true);
            _enableMotor = flag;
        }

        public bool IsMotorEnabled()
        {
            return _enableMotor;
        }
    }

    public class PrismaticJoint : Joint
    {
        internal bool _enableMotor;
        internal float _motorSpeed;

        internal PrismaticJoint(PrismaticJointDef def) : base(def)
        {
            _enableMotor = def.enableMotor;
            _motorSpeed = def.motorSpeed;
        }

        public void EnableMotor(bool flag)
        {
            _bodyA.SetAwake(true);
            _bodyB.SetAwake(true);
            _enableMotor = flag;
        }

        public bool IsMotorEnabled()
        {
            return _enableMotor;
        }
    }

    /// <summary>
    /// A drag joint; it has no definition here, so the world never builds one.
    /// </summary>
    public class MouseJoint : Joint
    {
        internal Vector2 _target;

        internal MouseJoint(JointDef def) : base(def)
        {
        }

        public void SetTarget(Vector2 target)
        {
            _target = target;
        }
    }

    public class RevoluteJointDef : JointDef
    {
        public bool enableLimit;
        public float lowerAngle;
        public float upperAngle;
        public bool enableMotor;
        public float motorSpeed;
        public float maxMotorTorque;

        public RevoluteJointDef()
        {
            type = JointType.Revolute;
        }

        /// <summary>
        /// Joins the bodies at the world point anchor (the stand-in keeps only the bodies).
        /// </summary>
        public void Initialize(Body b1, Body b2, Vector2 anchor)
        {
            bodyA = b1;
            bodyB = b2;
        }
    }

    public class PrismaticJointDef : JointDef
    {
        public Vector2 localAnchorA;
        public Vector2 localAnchorB;
        public bool enableLimit;
        public float lowerTranslation;
        public float upperTranslation;
        public bool enableMotor;
        public float motorSpeed;
        public float maxMotorForce;

        public PrismaticJointDef()
        {
            type = JointType.Prismatic;
        }

        /// <summary>
        /// Joins the bodies at the world point anchor, stored in each body's local space, sliding
        /// along axis (the stand-in does not keep the axis).
        /// </summary>
        public void Initialize(Body b1, Body b2, Vector2 anchor, Vector2 axis)
        {
            bodyA = b1;
            bodyB = b2;
            localAnchorA = b1.GetLocalPoint(anchor);
            localAnchorB = b2.GetLocalPoint(anchor);
        }
    }

    public class DistanceJointDef : JointDef
    {
        public float frequencyHz;
        public float dampingRatio;

        public DistanceJointDef()
        {
            type = JointType.Distance;
        }

        /// <summary>
        /// Joins the world points anchor1 on b1 and anchor2 on b2 (the stand-in keeps only the bodies).
        /// </summary>
        public void Initialize(Body b1, Body b2, Vector2 anchor1, Vector2 anchor2)
        {
            bodyA = b1;
            bodyB = b2;
        }
    }

    public class PulleyJointDef : JointDef
    {
        public PulleyJointDef()
        {
            type = JointType.Pulley;
        }

        /// <summary>
        /// Hangs b1 at anchor1 from groundAnchor1 and b2 at anchor2 from groundAnchor2 (the stand-in
        /// keeps only the bodies).
        /// </summary>
        public void Initialize(Body b1, Body b2, Vector2 groundAnchor1, Vector2 groundAnchor2, Vector2 anchor1, Vector2 anchor2, float ratio)
        {
            bodyA = b1;
            bodyB = b2;
        }
    }

    public class GearJointDef : JointDef
    {
        public Joint joint1;
        public Joint joint2;
        public float ratio;

        public GearJointDef()
        {
            type = JointType.Gear;
            ratio = 1.0f;
        }
    }
}
