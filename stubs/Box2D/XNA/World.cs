// Stand-in for the Box2D.XNA physics engine: the world (body list, queries, contacts, stepping).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// Holds the bodies (newest first) and steps them. A step integrates gravity, forces and velocities,
    /// reports touching fixtures to the contact listener, and pushes dynamic bodies out of what they
    /// touch without turning them. There is no joint solver: joints are only kept.
    /// </summary>
    public class World
    {
        /// <summary>
        /// Shapes this close count as touching; resting bodies sink this far into each other.
        /// </summary>
        internal const float LinearSlop = 0.005f;
        private const float Baumgarte = 0.2f;
        private const float MaxLinearCorrection = 0.2f;
        private const float VelocityThreshold = 1.0f;
        private const float TimeToSleep = 0.5f;
        private const float LinearSleepTolerance = 0.01f;
        private const float AngularSleepTolerance = 2.0f / 180.0f * MathHelper.Pi;

        private Body _bodyList;
        private bool _doSleep;
        private int _proxyCount;

        private List<Contact> _contacts = new List<Contact>();
        private Dictionary<long, Contact> _contactMap = new Dictionary<long, Contact>();
        private List<Fixture> _fixtures = new List<Fixture>();
        private List<Contact> _solverContacts = new List<Contact>();

        public World(Vector2 gravity, bool doSleep)
        {
            Gravity = gravity;
            _doSleep = doSleep;
            WarmStarting = true;
        }

        public Vector2 Gravity { get; set; }
        public bool WarmStarting { get; set; }
        /// <summary>
        /// Never read, so stepping here has no time-of-impact pass. The property also starts false,
        /// while Box2D's world starts with continuous physics on.
        /// </summary>
        public bool ContinuousPhysics { get; set; }
        public IDestructionListener DestructionListener { get; set; }
        public IContactListener ContactListener { get; set; }

        internal int NextProxyId()
        {
            return _proxyCount++;
        }

        public Body GetBodyList()
        {
            return _bodyList;
        }

        /// <summary>
        /// Adds a body at the head of the body list.
        /// </summary>
        public Body CreateBody(BodyDef def)
        {
            Body body = new Body(this, def);
            body._next = _bodyList;
            if (_bodyList != null)
            {
                _bodyList._prev = body;
            }
            _bodyList = body;
            return body;
        }

        /// <summary>
        /// Destroys the body's joints (each said goodbye to), ends its contacts, says goodbye to its
        /// fixtures and unlinks it.
        /// </summary>
        public void DestroyBody(Body body)
        {
            JointEdge je = body._jointList;
            while (je != null)
            {
                JointEdge next = je.Next;
                if (DestructionListener != null)
                {
                    DestructionListener.SayGoodbye(je.Joint);
                }
                DestroyJoint(je.Joint);
                je = next;
            }

            ContactEdge ce = body._contactList;
            while (ce != null)
            {
                ContactEdge next = ce.Next;
                DestroyContact(ce.Contact);
                ce = next;
            }

            // Fixtures stay on the destroyed body's list and are only said goodbye to. Box2D also
            // destroys them and empties the body's fixture list.
            for (Fixture f = body._fixtureList; f != null; f = f._next)
            {
                if (DestructionListener != null)
                {
                    DestructionListener.SayGoodbye(f);
                }
            }

            if (body._prev != null)
            {
                body._prev._next = body._next;
            }
            if (body._next != null)
            {
                body._next._prev = body._prev;
            }
            if (body == _bodyList)
            {
                _bodyList = body._next;
            }
            body._prev = null;
            body._next = null;
        }

        /// <summary>
        /// Builds the joint for the definition's type and puts it at the head of both bodies' joint lists.
        /// </summary>
        public Joint CreateJoint(JointDef def)
        {
            Joint joint;
            switch (def.type)
            {
                case JointType.Revolute:
                    joint = new RevoluteJoint((RevoluteJointDef)def);
                    break;
                case JointType.Prismatic:
                    joint = new PrismaticJoint((PrismaticJointDef)def);
                    break;
                // Only revolute and prismatic definitions get their own joint class. Every other
                // type, distance, pulley and gear included, becomes a plain Joint that keeps just
                // its type, bodies and collideConnected, whereas Box2D builds a class for each
                // type.
                default:
                    joint = new Joint(def);
                    break;
            }
            LinkEdge(joint._edgeA, joint, joint._bodyA, joint._bodyB);
            LinkEdge(joint._edgeB, joint, joint._bodyB, joint._bodyA);
            return joint;
        }

        private static void LinkEdge(JointEdge edge, Joint joint, Body body, Body other)
        {
            edge.Joint = joint;
            edge.Other = other;
            edge.Prev = null;
            edge.Next = body._jointList;
            if (body._jointList != null)
            {
                body._jointList.Prev = edge;
            }
            body._jointList = edge;
        }

        public void DestroyJoint(Joint joint)
        {
            UnlinkEdge(joint._edgeA, joint._bodyA);
            UnlinkEdge(joint._edgeB, joint._bodyB);
            joint._bodyA.SetAwake(true);
            joint._bodyB.SetAwake(true);
        }

        private static void UnlinkEdge(JointEdge edge, Body body)
        {
            if (edge.Prev != null)
            {
                edge.Prev.Next = edge.Next;
            }
            if (edge.Next != null)
            {
                edge.Next.Prev = edge.Prev;
            }
            if (edge == body._jointList)
            {
                body._jointList = edge.Next;
            }
            edge.Prev = null;
            edge.Next = null;
        }

        /// <summary>
        /// Calls callback with every fixture whose exact bounds overlap aabb, until it returns false.
        /// </summary>
        public void QueryAABB(Func<Fixture, bool> callback, ref AABB aabb)
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                for (Fixture f = b._fixtureList; f != null; f = f._next)
                {
                    AABB bounds;
                    // Exact bounds are recomputed for every fixture on each query, so a fixture is
                    // reported only when its true bounds overlap. Box2D's broad phase tests
                    // enlarged proxy bounds and can report near misses too.
                    f._shape.ComputeAABB(out bounds, ref b._xf);
                    if (AABB.TestOverlap(ref bounds, ref aabb) && !callback(f))
                    {
                        return;
                    }
                }
            }
        }

        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            if (dt > 0.0f)
            {
                for (Body b = _bodyList; b != null; b = b._next)
                {
                    if (b._type == BodyType.Dynamic && b._awake)
                    {
                        b._linearVelocity += dt * (Gravity + b._invMass * b._force);
                    }
                }
            }

            UpdateContacts();
            WakeIslands();

            if (dt > 0.0f)
            {
                SolveVelocities(velocityIterations);
                for (Body b = _bodyList; b != null; b = b._next)
                {
                    if (b._type != BodyType.Static && b._awake)
                    {
                        Vector2 center = b.GetWorldCenter() + dt * b._linearVelocity;
                        b._angle += dt * b._angularVelocity;
                        b._xf.R.Set(b._angle);
                        b._xf.Position = center - MathUtils.Multiply(ref b._xf.R, b._localCenter);
                    }
                }
                SolvePositions(positionIterations);
                if (_doSleep)
                {
                    Sleep(dt);
                }
            }

            for (Body b = _bodyList; b != null; b = b._next)
            {
                b._force = Vector2.Zero;
            }
        }

        /// <summary>
        /// Box2D's pair rules: another body, at least one dynamic, not joined without collideConnected,
        /// and the filters agree.
        /// </summary>
        private static bool ShouldCollide(Fixture fixtureA, Fixture fixtureB)
        {
            Body bodyA = fixtureA._body, bodyB = fixtureB._body;
            if (bodyA == bodyB || (bodyA._type != BodyType.Dynamic && bodyB._type != BodyType.Dynamic))
            {
                return false;
            }
            for (JointEdge je = bodyB._jointList; je != null; je = je.Next)
            {
                if (je.Other == bodyA && !je.Joint._collideConnected)
                {
                    return false;
                }
            }
            Filter a = fixtureA._filter, b = fixtureB._filter;
            if (a.groupIndex == b.groupIndex && a.groupIndex != 0)
            {
                return a.groupIndex > 0;
            }
            return (a.maskBits & b.categoryBits) != 0 && (a.categoryBits & b.maskBits) != 0;
        }

        private static bool IsActive(Body body)
        {
            return body._awake && body._type != BodyType.Static;
        }

        private static long PairKey(Fixture a, Fixture b)
        {
            return a._proxyId < b._proxyId ? ((long)a._proxyId << 32) | (uint)b._proxyId : ((long)b._proxyId << 32) | (uint)a._proxyId;
        }

        /// <summary>
        /// Refreshes the manifolds of the contacts with a moving body, ends those that parted or may no
        /// longer collide, and begins contacts for newly touching pairs.
        /// </summary>
        private void UpdateContacts()
        {
            for (int i = _contacts.Count - 1; i >= 0; --i)
            {
                Contact c = _contacts[i];
                if (!IsActive(c._fixtureA._body) && !IsActive(c._fixtureB._body))
                {
                    continue;
                }
                Manifold oldManifold = c._manifold;
                if (ShouldCollide(c._fixtureA, c._fixtureB))
                {
                    Collision.Collide(ref c._manifold, c._fixtureA, c._fixtureB);
                }
                else
                {
                    c._manifold._pointCount = 0;
                }
                if (c._manifold._pointCount == 0)
                {
                    DestroyContact(c);
                }
                else if (ContactListener != null && !c._fixtureA._isSensor && !c._fixtureB._isSensor)
                {
                    ContactListener.PreSolve(c, ref oldManifold);
                }
            }

            // New pairs: sweep the fixtures' bounds along x.
            _fixtures.Clear();
            for (Body b = _bodyList; b != null; b = b._next)
            {
                for (Fixture f = b._fixtureList; f != null; f = f._next)
                {
                    f._shape.ComputeAABB(out f._aabb, ref b._xf);
                    _fixtures.Add(f);
                }
            }
            _fixtures.Sort((f1, f2) => f1._aabb.lowerBound.X.CompareTo(f2._aabb.lowerBound.X));
            for (int i = 0; i < _fixtures.Count; ++i)
            {
                Fixture fi = _fixtures[i];
                for (int j = i + 1; j < _fixtures.Count && _fixtures[j]._aabb.lowerBound.X <= fi._aabb.upperBound.X; ++j)
                {
                    Fixture fj = _fixtures[j];
                    if (!AABB.TestOverlap(ref fi._aabb, ref fj._aabb) || (!IsActive(fi._body) && !IsActive(fj._body)) ||
                        _contactMap.ContainsKey(PairKey(fi, fj)) || !ShouldCollide(fi, fj))
                    {
                        continue;
                    }
                    // A circle meeting a polygon is fixture B.
                    bool swap = fi._shape.ShapeType == ShapeType.Circle && fj._shape.ShapeType == ShapeType.Polygon;
                    Contact c = new Contact(swap ? fj : fi, swap ? fi : fj);
                    Collision.Collide(ref c._manifold, c._fixtureA, c._fixtureB);
                    if (c._manifold._pointCount > 0)
                    {
                        CreateContact(c);
                    }
                }
            }
        }

        private void CreateContact(Contact c)
        {
            Body bodyA = c._fixtureA._body, bodyB = c._fixtureB._body;
            _contacts.Add(c);
            _contactMap.Add(PairKey(c._fixtureA, c._fixtureB), c);
            LinkNode(c._nodeA, c, bodyA, bodyB);
            LinkNode(c._nodeB, c, bodyB, bodyA);
            WakeMovable(bodyA);
            WakeMovable(bodyB);
            if (ContactListener != null)
            {
                ContactListener.BeginContact(c);
            }
        }

        private void DestroyContact(Contact c)
        {
            Body bodyA = c._fixtureA._body, bodyB = c._fixtureB._body;
            _contacts.Remove(c);
            _contactMap.Remove(PairKey(c._fixtureA, c._fixtureB));
            UnlinkNode(c._nodeA, bodyA);
            UnlinkNode(c._nodeB, bodyB);
            WakeMovable(bodyA);
            WakeMovable(bodyB);
            if (ContactListener != null)
            {
                ContactListener.EndContact(c);
            }
        }

        private static void WakeMovable(Body body)
        {
            if (body._type != BodyType.Static)
            {
                body.SetAwake(true);
            }
        }

        private static void LinkNode(ContactEdge node, Contact c, Body body, Body other)
        {
            node.Contact = c;
            node.Other = other;
            node.Prev = null;
            node.Next = body._contactList;
            if (body._contactList != null)
            {
                body._contactList.Prev = node;
            }
            body._contactList = node;
        }

        private static void UnlinkNode(ContactEdge node, Body body)
        {
            if (node.Prev != null)
            {
                node.Prev.Next = node.Next;
            }
            if (node.Next != null)
            {
                node.Next.Prev = node.Prev;
            }
            if (node == body._contactList)
            {
                body._contactList = node.Next;
            }
            node.Prev = null;
            node.Next = null;
        }

        /// <summary>
        /// Only dynamic bodies give way to contacts.
        /// </summary>
        private static float InverseMass(Body body)
        {
            return body._type == BodyType.Dynamic ? body._invMass : 0.0f;
        }

        private static bool IsSolid(Contact c)
        {
            return !c._fixtureA._isSensor && !c._fixtureB._isSensor;
        }

        private static Body FindIsland(Body body)
        {
            while (body._islandParent != body)
            {
                body._islandParent = body._islandParent._islandParent;
                body = body._islandParent;
            }
            return body;
        }

        /// <summary>
        /// Groups dynamic bodies that touch through solid contacts; a group with an awake body wakes whole.
        /// </summary>
        private void WakeIslands()
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                b._islandParent = b;
                b._islandAwake = false;
                b._islandSleepTime = float.MaxValue;
            }
            foreach (Contact c in _contacts)
            {
                Body bodyA = c._fixtureA._body, bodyB = c._fixtureB._body;
                // Joints never join bodies into one island here, unlike Box2D, where jointed
                // bodies also wake and sleep together.
                if (IsSolid(c) && bodyA._type == BodyType.Dynamic && bodyB._type == BodyType.Dynamic)
                {
                    FindIsland(bodyA)._islandParent = FindIsland(bodyB);
                }
            }
            for (Body b = _bodyList; b != null; b = b._next)
            {
                FindIsland(b)._islandAwake |= b._awake && b._type != BodyType.Static;
            }
            for (Body b = _bodyList; b != null; b = b._next)
            {
                if (b._type != BodyType.Static && FindIsland(b)._islandAwake)
                {
                    b.SetAwake(true);
                }
            }
        }

        /// <summary>
        /// Sequential impulses along each solid contact's normal (no closer approach, restitution above
        /// VelocityThreshold) with friction along the face; then each contact's impulse goes to PostSolve.
        /// Touching takes away a body's spin.
        /// </summary>
        private void SolveVelocities(int iterations)
        {
            _solverContacts.Clear();
            foreach (Contact c in _contacts)
            {
                Body bodyA = c._fixtureA._body, bodyB = c._fixtureB._body;
                if (!IsSolid(c) || (!IsActive(bodyA) && !IsActive(bodyB)))
                {
                    continue;
                }
                _solverContacts.Add(c);
                float restitution = Math.Max(c._fixtureA._restitution, c._fixtureB._restitution);
                // The stub treats the whole contact as one impulse along the manifold's normal
                // through the bodies' centres. Box2D solves each contact point on its own, with
                // torque.
                float approach = Vector2.Dot(bodyB._linearVelocity - bodyA._linearVelocity, c._manifold._localNormal);
                c._velocityBias = approach < -VelocityThreshold ? -restitution * approach : 0.0f;
                if (bodyA._type == BodyType.Dynamic)
                {
                    bodyA._angularVelocity = 0.0f;
                }
                if (bodyB._type == BodyType.Dynamic)
                {
                    bodyB._angularVelocity = 0.0f;
                }

                // Warm starting begins from the impulse the contact needed in the last step.
                if (!WarmStarting)
                {
                    c._normalImpulse = 0.0f;
                    c._tangentImpulse = 0.0f;
                }
                Vector2 normal = c._manifold._localNormal;
                Vector2 impulse = c._normalImpulse * normal + c._tangentImpulse * new Vector2(normal.Y, -normal.X);
                bodyA._linearVelocity -= InverseMass(bodyA) * impulse;
                bodyB._linearVelocity += InverseMass(bodyB) * impulse;
            }

            for (int it = 0; it < iterations; ++it)
            {
                foreach (Contact c in _solverContacts)
                {
                    Body bodyA = c._fixtureA._body, bodyB = c._fixtureB._body;
                    float invMassA = InverseMass(bodyA), invMassB = InverseMass(bodyB);
                    if (invMassA + invMassB == 0.0f)
                    {
                        continue;
                    }
                    Vector2 normal = c._manifold._localNormal;
                    Vector2 tangent = new Vector2(normal.Y, -normal.X);

                    float vn = Vector2.Dot(bodyB._linearVelocity - bodyA._linearVelocity, normal);
                    float total = Math.Max(c._normalImpulse - (vn - c._velocityBias) / (invMassA + invMassB), 0.0f);
                    Vector2 impulse = (total - c._normalImpulse) * normal;
                    c._normalImpulse = total;

                    float friction = (float)Math.Sqrt(c._fixtureA._friction * c._fixtureB._friction);
                    float vt = Vector2.Dot(bodyB._linearVelocity - bodyA._linearVelocity, tangent);
                    float maxFriction = friction * c._normalImpulse;
                    float totalT = MathHelper.Clamp(c._tangentImpulse - vt / (invMassA + invMassB), -maxFriction, maxFriction);
                    impulse += (totalT - c._tangentImpulse) * tangent;
                    c._tangentImpulse = totalT;

                    bodyA._linearVelocity -= invMassA * impulse;
                    bodyB._linearVelocity += invMassB * impulse;
                }
            }

            if (ContactListener == null)
            {
                return;
            }
            foreach (Contact c in _solverContacts)
            {
                ContactImpulse impulse = new ContactImpulse();
                // The contact's total impulse is split evenly over its points, while Box2D reports
                // the impulse each point took.
                for (int i = 0; i < c._manifold._pointCount; ++i)
                {
                    impulse.normalImpulses[i] = c._normalImpulse / c._manifold._pointCount;
                    impulse.tangentImpulses[i] = c._tangentImpulse / c._manifold._pointCount;
                }
                ContactListener.PostSolve(c, ref impulse);
            }
        }

        /// <summary>
        /// Pushes overlapping bodies apart along the normal, shared by inverse mass, until they sink no
        /// deeper than LinearSlop.
        /// </summary>
        private void SolvePositions(int iterations)
        {
            // Every iteration always runs, whereas Box2D stops early once the deepest overlap is
            // within a small multiple of LinearSlop. Box2D also corrects each point, while this
            // uses the deeper of the first two points for the whole contact.
            for (int it = 0; it < iterations; ++it)
            {
                foreach (Contact c in _solverContacts)
                {
                    Body bodyA = c._fixtureA._body, bodyB = c._fixtureB._body;
                    float invMassA = InverseMass(bodyA), invMassB = InverseMass(bodyB);
                    if (invMassA + invMassB == 0.0f)
                    {
                        continue;
                    }
                    Manifold manifold = new Manifold();
                    Collision.Collide(ref manifold, c._fixtureA, c._fixtureB);
                    if (manifold._pointCount == 0)
                    {
                        continue;
                    }
                    float separation = Math.Min(manifold._points[0].Separation, manifold._pointCount > 1 ? manifold._points[1].Separation : float.MaxValue);
                    float correction = MathHelper.Clamp(Baumgarte * (separation + LinearSlop), -MaxLinearCorrection, 0.0f);
                    Vector2 push = (-correction / (invMassA + invMassB)) * manifold._localNormal;
                    bodyA._xf.Position -= invMassA * push;
                    bodyB._xf.Position += invMassB * push;
                }
            }
        }

        /// <summary>
        /// A group of touching dynamic bodies sleeps once all of them have been still for TimeToSleep.
        /// </summary>
        private void Sleep(float dt)
        {
            for (Body b = _bodyList; b != null; b = b._next)
            {
                if (b._type == BodyType.Static || !b._awake)
                {
                    continue;
                }
                if (b._linearVelocity.LengthSquared() > LinearSleepTolerance * LinearSleepTolerance ||
                    b._angularVelocity * b._angularVelocity > AngularSleepTolerance * AngularSleepTolerance)
                {
                    b._sleepTime = 0.0f;
                }
                else
                {
                    b._sleepTime += dt;
                }
                Body island = FindIsland(b);
                island._islandSleepTime = Math.Min(island._islandSleepTime, b._sleepTime);
            }
            for (Body b = _bodyList; b != null; b = b._next)
            {
                if (b._type != BodyType.Static && b._awake && FindIsland(b)._islandSleepTime >= TimeToSleep)
                {
                    b.SetAwake(false);
                }
            }
        }
    }
}
