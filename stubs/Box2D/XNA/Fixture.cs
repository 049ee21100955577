// Stand-in for the Box2D.XNA physics engine: fixtures (a shape with material, filter and user data on a body).
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Collision filtering: two fixtures of one non-zero group collide when the group is positive and
    /// never when it is negative; otherwise each one's mask must hold the other's category.
    /// </summary>
    public struct Filter
    {
        public ushort categoryBits;
        public ushort maskBits;
        public short groupIndex;
    }

    public class FixtureDef
    {
        public FixtureDef()
        {
            friction = 0.2f;
            filter.categoryBits = 0x0001;
            filter.maskBits = 0xFFFF;
        }

        /// <summary>
        /// The fixture gets its own copy of this shape.
        /// </summary>
        public Shape shape;
        public object userData;
        public float friction;
        public float restitution;
        public float density;
        public bool isSensor;
        public Filter filter;
    }

    public class Fixture
    {
        internal Body _body;
        internal Shape _shape;
        internal Fixture _next;
        internal object _userData;
        internal Filter _filter;
        internal float _density;
        internal float _friction;
        internal float _restitution;
        internal bool _isSensor;

        /// <summary>
        /// The creation number, unique within the world; it keys the fixture's contacts.
        /// </summary>
        internal int _proxyId;

        /// <summary>
        /// World bounds, refreshed by the world when it looks for contacts.
        /// </summary>
        internal AABB _aabb;

        internal Fixture(Body body, FixtureDef def, int proxyId)
        {
            _body = body;
            _shape = def.shape.Clone();
            _userData = def.userData;
            _filter = def.filter;
            _density = def.density;
            _friction = def.friction;
            _restitution = def.restitution;
            _isSensor = def.isSensor;
            _proxyId = proxyId;
        }

        public ShapeType ShapeType
        {
            get { return _shape.ShapeType; }
        }

        public Body GetBody()
        {
            return _body;
        }

        public Fixture GetNext()
        {
            return _next;
        }

        public Shape GetShape()
        {
            return _shape;
        }

        public object GetUserData()
        {
            return _userData;
        }

        public void SetUserData(object data)
        {
            _userData = data;
        }

        public bool IsSensor()
        {
            return _isSensor;
        }

        /// <summary>
        /// True when the world point p lies inside the shape where the body is now.
        /// </summary>
        public bool TestPoint(Vector2 p)
        {
            return _shape.TestPoint(ref _body._xf, p);
        }
    }
}
