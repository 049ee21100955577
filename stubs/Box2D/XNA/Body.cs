// Stand-in for the Box2D.XNA physics engine: rigid bodies (pose, velocities, forces, mass, sleep, lists).
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    public class BodyDef
    {
        public BodyType type;
        public Vector2 position;
        public float angle;
        public object userData;
        public bool fixedRotation;
        public bool bullet;
    }

    /// <summary>
    /// A body: its pose is _xf (origin and rotation), its mass centre _localCenter in body space.
    /// Static bodies never move; kinematic ones move by their velocity only; dynamic ones also feel
    /// gravity, forces and contacts. Contacts push a body out but never turn it.
    /// </summary>
    public class Body
    {
        internal BodyType _type;
        internal Transform _xf;
        internal float _angle;
        internal Vector2 _localCenter;
        internal Vector2 _linearVelocity;
        internal float _angularVelocity;
        internal Vector2 _force;
        internal float _mass;
        internal float _invMass;
        internal bool _awake;
        internal float _sleepTime;
        internal bool _fixedRotation;
        internal object _userData;

        internal World _world;
        internal Body _prev;
        internal Body _next;
        internal Fixture _fixtureList;
        internal JointEdge _jointList;
        internal ContactEdge _contactList;

        /// <summary>
        /// Scratch for the world's step: the body's group of touching dynamic bodies, and that
        /// group's awake flag and shortest rest time (both kept on the group's root body).
        /// </summary>
        internal Body _islandParent;
        internal bool _islandAwake;
        internal float _islandSleepTime;

        internal Body(World world, BodyDef def)
        {
            _world = world;
            _type = def.type;
            _fixedRotation = def.fixedRotation;
            _userData = def.userData;
            _awake = true;
            SetTransform(def.position, def.angle);
        }

        /// <summary>
        /// Adds a fixture at the head of the fixture list and recomputes the mass.
        /// </summary>
        public Fixture CreateFixture(FixtureDef def)
        {
            Fixture fixture = new Fixture(this, def, _world.NextProxyId());
            fixture._next = _fixtureList;
            _fixtureList = fixture;
            ResetMass();
            return fixture;
        }

        /// <summary>
        /// Dynamic bodies weigh density times area over their fixtures, centred on the area-weighted
        /// centroid; one with no weight gets a mass of 1. Static and kinematic bodies have mass 0.
        /// </summary>
        internal void ResetMass()
        {
            _mass = 0.0f;
            _invMass = 0.0f;
            _localCenter = Vector2.Zero;
            if (_type != BodyType.Dynamic)
            {
                return;
            }
            Vector2 center = Vector2.Zero;
            for (Fixture f = _fixtureList; f != null; f = f._next)
            {
                if (f._density == 0.0f)
                {
                    continue;
                }
                Vector2 fixtureCenter;
                float mass = f._shape.ComputeMass(f._density, out fixtureCenter);
                _mass += mass;
                center += mass * fixtureCenter;
            }
            if (_mass > 0.0f)
            {
                _localCenter = center / _mass;
            }
            else
            {
                _mass = 1.0f;
            }
            _invMass = 1.0f / _mass;
        }

        public Vector2 GetPosition()
        {
            return _xf.Position;
        }

        public float GetAngle()
        {
            return _angle;
        }

        public Vector2 GetWorldCenter()
        {
            return MathUtils.Multiply(ref _xf, _localCenter);
        }

        public Vector2 GetWorldPoint(Vector2 localPoint)
        {
            return MathUtils.Multiply(ref _xf, localPoint);
        }

        public Vector2 GetLocalPoint(Vector2 worldPoint)
        {
            return MathUtils.MultiplyT(ref _xf.R, worldPoint - _xf.Position);
        }

        /// <summary>
        /// Moves the origin to position at angle; queries see the new pose at once.
        /// </summary>
        public void SetTransform(Vector2 position, float angle)
        {
            _angle = angle;
            _xf.R.Set(angle);
            _xf.Position = position;
        }

        public Vector2 GetLinearVelocity()
        {
            return _linearVelocity;
        }

        public void SetLinearVelocity(Vector2 v)
        {
            if (_type == BodyType.Static)
            {
                return;
            }
            if (v != Vector2.Zero)
            {
                SetAwake(true);
            }
            _linearVelocity = v;
        }

        public float GetAngularVelocity()
        {
            return _angularVelocity;
        }

        public void SetAngularVelocity(float w)
        {
            if (_type == BodyType.Static || _fixedRotation)
            {
                return;
            }
            if (w != 0.0f)
            {
                SetAwake(true);
            }
            _angularVelocity = w;
        }

        /// <summary>
        /// Adds a force (acting through the mass centre) for the next step, and wakes the body.
        /// The world clears forces after each step.
        /// </summary>
        public void ApplyForce(Vector2 force, Vector2 point)
        {
            if (_type != BodyType.Dynamic)
            {
                return;
            }
            SetAwake(true);
            _force += force;
        }

        /// <summary>
        /// Changes the velocity at once by impulse / mass (through the mass centre), and wakes the body.
        /// </summary>
        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            if (_type != BodyType.Dynamic)
            {
                return;
            }
            SetAwake(true);
            _linearVelocity += _invMass * impulse;
        }

        public bool IsAwake()
        {
            return _awake;
        }

        /// <summary>
        /// Waking a sleeping body restarts its rest timer; putting to sleep also stops the body and
        /// drops its forces.
        /// </summary>
        public void SetAwake(bool flag)
        {
            if (flag)
            {
                if (!_awake)
                {
                    _awake = true;
                    _sleepTime = 0.0f;
                }
                return;
            }
            _awake = false;
            _sleepTime = 0.0f;
            _linearVelocity = Vector2.Zero;
            _angularVelocity = 0.0f;
            _force = Vector2.Zero;
        }

        public float GetMass()
        {
            return _mass;
        }

        public object GetUserData()
        {
            return _userData;
        }

        public void SetUserData(object data)
        {
            _userData = data;
        }

        public Body GetNext()
        {
            return _next;
        }

        public JointEdge GetJointList()
        {
            return _jointList;
        }

        public ContactEdge GetContactList()
        {
            return _contactList;
        }
    }
}
