// Stand-in for the Box2D.XNA physics engine: contacts, manifolds, listeners and the shape overlap tests.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public interface IContactListener
    {
        void BeginContact(Contact contact);
        void EndContact(Contact contact);
        void PreSolve(Contact contact, ref Manifold oldManifold);
        void PostSolve(Contact contact, ref ContactImpulse impulse);
    }

    public interface IDestructionListener
    {
        void SayGoodbye(Joint joint);
        void SayGoodbye(Fixture fixture);
    }

    /// <summary>
    /// Contact identity (the stand-in keeps none).
    /// </summary>
    public struct ContactID
    {
    }

    public struct ManifoldPoint
    {
        /// <summary>
        /// The contact point in world coordinates, midway between the two surfaces.
        /// </summary>
        public Vector2 LocalPoint;

        /// <summary>
        /// The signed gap between the shapes at this point along the normal; negative when they overlap.
        /// </summary>
        public float Separation;
    }

    /// <summary>
    /// Where two shapes touch. The stand-in keeps everything in world coordinates: _localNormal is the
    /// unit normal pointing from fixture A to fixture B, _localPoint a point on the reference face.
    /// </summary>
    public struct Manifold
    {
        internal FixedArray2<ManifoldPoint> _points;
        internal Vector2 _localNormal;
        internal Vector2 _localPoint;
        internal int _pointCount;
    }

    public struct WorldManifold
    {
        internal Vector2 _normal;
        internal FixedArray2<Vector2> _points;
    }

    /// <summary>
    /// The impulses the world used at each manifold point in one step.
    /// </summary>
    public struct ContactImpulse
    {
        public FixedArray2<float> normalImpulses;
        public FixedArray2<float> tangentImpulses;
    }

    /// <summary>
    /// Two touching fixtures. The world makes one when their shapes first touch (BeginContact) and
    /// drops it when they part or one of the bodies is destroyed (EndContact).
    /// </summary>
    public class Contact
    {
        internal Fixture _fixtureA;
        internal Fixture _fixtureB;
        internal Manifold _manifold;

        internal ContactEdge _nodeA = new ContactEdge();
        internal ContactEdge _nodeB = new ContactEdge();

        /// <summary>
        /// Scratch for the world's solver.
        /// </summary>
        internal float _normalImpulse;
        internal float _tangentImpulse;
        internal float _velocityBias;

        public Contact(Fixture fixtureA, Fixture fixtureB)
        {
            _fixtureA = fixtureA;
            _fixtureB = fixtureB;
        }

        /// <summary>
        /// The manifold's normal and points, in world coordinates.
        /// </summary>
        public void GetWorldManifold(out WorldManifold worldManifold)
        {
            worldManifold = new WorldManifold();
            worldManifold._normal = _manifold._localNormal;
            for (int i = 0; i < _manifold._pointCount; ++i)
            {
                worldManifold._points[i] = _manifold._points[i].LocalPoint;
            }
        }
    }

    /// <summary>
    /// Exact overlap tests between shapes placed by transforms. Each fills a manifold whose normal
    /// points from the first shape to the second; the point count is 0 when the gap exceeds
    /// World.LinearSlop.
    /// </summary>
    internal static class Collision
    {
        private static Vector2[] s_vertsA = new Vector2[8], s_normsA = new Vector2[8];
        private static Vector2[] s_vertsB = new Vector2[8], s_normsB = new Vector2[8];

        /// <summary>
        /// Fills manifold for the fixtures where their bodies are now. A circle paired with a polygon
        /// must be fixture B.
        /// </summary>
        internal static void Collide(ref Manifold manifold, Fixture fixtureA, Fixture fixtureB)
        {
            Shape a = fixtureA._shape, b = fixtureB._shape;
            if (a.ShapeType == ShapeType.Polygon && b.ShapeType == ShapeType.Polygon)
            {
                CollidePolygons(ref manifold, (PolygonShape)a, ref fixtureA._body._xf, (PolygonShape)b, ref fixtureB._body._xf);
            }
            else if (a.ShapeType == ShapeType.Polygon)
            {
                CollidePolygonAndCircle(ref manifold, (PolygonShape)a, ref fixtureA._body._xf, (CircleShape)b, ref fixtureB._body._xf);
            }
            else
            {
                CollideCircles(ref manifold, (CircleShape)a, ref fixtureA._body._xf, (CircleShape)b, ref fixtureB._body._xf);
            }
        }

        internal static void CollideCircles(ref Manifold manifold, CircleShape circleA, ref Transform xfA, CircleShape circleB, ref Transform xfB)
        {
            manifold = new Manifold();
            Vector2 centerA = MathUtils.Multiply(ref xfA, circleA._p);
            Vector2 centerB = MathUtils.Multiply(ref xfB, circleB._p);
            Vector2 d = centerB - centerA;
            float distance = d.Length();
            float separation = distance - circleA._radius - circleB._radius;
            if (separation > World.LinearSlop)
            {
                return;
            }
            Vector2 normal = distance > 1.0e-6f ? d / distance : new Vector2(0.0f, 1.0f);
            manifold._localNormal = normal;
            manifold._localPoint = centerA + circleA._radius * normal;
            AddPoint(ref manifold, 0.5f * (centerA + circleA._radius * normal + centerB - circleB._radius * normal), separation);
        }

        internal static void CollidePolygonAndCircle(ref Manifold manifold, PolygonShape polygon, ref Transform xfA, CircleShape circle, ref Transform xfB)
        {
            manifold = new Manifold();
            int count = ToWorld(polygon, ref xfA, s_vertsA, s_normsA);
            Vector2 center = MathUtils.Multiply(ref xfB, circle._p);
            float radius = circle._radius;

            // The face the centre is farthest outside of (or least inside of).
            int edge = 0;
            float faceDistance = float.MinValue;
            for (int i = 0; i < count; ++i)
            {
                float s = Vector2.Dot(s_normsA[i], center - s_vertsA[i]);
                if (s > faceDistance)
                {
                    faceDistance = s;
                    edge = i;
                }
            }
            if (faceDistance - radius > World.LinearSlop)
            {
                return;
            }

            Vector2 v1 = s_vertsA[edge], v2 = s_vertsA[(edge + 1) % count];
            Vector2 normal = s_normsA[edge];
            Vector2 surface = center - faceDistance * normal;
            float separation = faceDistance - radius;
            if (faceDistance > 0.0f)
            {
                // Outside the face: the nearest polygon point may be a corner.
                Vector2 nearest;
                if (Vector2.Dot(center - v1, v2 - v1) <= 0.0f)
                {
                    nearest = v1;
                }
                else if (Vector2.Dot(center - v2, v1 - v2) <= 0.0f)
                {
                    nearest = v2;
                }
                else
                {
                    nearest = surface;
                }
                Vector2 d = center - nearest;
                separation = d.Length() - radius;
                if (separation > World.LinearSlop)
                {
                    return;
                }
                if (d.LengthSquared() > 1.0e-12f)
                {
                    normal = MathUtils.Normalized(d);
                }
                surface = nearest;
            }
            manifold._localNormal = normal;
            manifold._localPoint = v1;
            AddPoint(ref manifold, 0.5f * (surface + center - radius * normal), separation);
        }

        internal static void CollidePolygons(ref Manifold manifold, PolygonShape polyA, ref Transform xfA, PolygonShape polyB, ref Transform xfB)
        {
            manifold = new Manifold();
            int countA = ToWorld(polyA, ref xfA, s_vertsA, s_normsA);
            int countB = ToWorld(polyB, ref xfB, s_vertsB, s_normsB);

            // Separating axis test over both polygons' face normals.
            int edgeA, edgeB;
            float separationA = MaxSeparation(s_vertsA, s_normsA, countA, s_vertsB, countB, out edgeA);
            if (separationA > World.LinearSlop)
            {
                return;
            }
            float separationB = MaxSeparation(s_vertsB, s_normsB, countB, s_vertsA, countA, out edgeB);
            if (separationB > World.LinearSlop)
            {
                return;
            }

            // The reference face is the one with the least overlap (A's unless B's is clearly less).
            bool flip = separationB > separationA + 0.1f * World.LinearSlop;
            Vector2[] refVerts = flip ? s_vertsB : s_vertsA, incVerts = flip ? s_vertsA : s_vertsB;
            Vector2[] incNorms = flip ? s_normsA : s_normsB;
            int refCount = flip ? countB : countA, incCount = flip ? countA : countB;
            int edge = flip ? edgeB : edgeA;
            Vector2 normal = flip ? s_normsB[edgeB] : s_normsA[edgeA];
            Vector2 v1 = refVerts[edge], v2 = refVerts[(edge + 1) % refCount];

            // The incident face faces most against the reference normal.
            int incident = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incCount; ++i)
            {
                float dot = Vector2.Dot(normal, incNorms[i]);
                if (dot < minDot)
                {
                    minDot = dot;
                    incident = i;
                }
            }

            // Clip the incident face to the reference face's extent along its tangent.
            Vector2 p1 = incVerts[incident], p2 = incVerts[(incident + 1) % incCount];
            Vector2 tangent = MathUtils.Normalized(v2 - v1);
            if (!Clip(ref p1, ref p2, -tangent, -Vector2.Dot(tangent, v1)) || !Clip(ref p1, ref p2, tangent, Vector2.Dot(tangent, v2)))
            {
                return;
            }

            manifold._localNormal = flip ? -normal : normal;
            manifold._localPoint = 0.5f * (v1 + v2);
            AddClipPoint(ref manifold, p1, v1, normal);
            AddClipPoint(ref manifold, p2, v1, normal);
        }

        /// <summary>
        /// Transforms a polygon's vertices and normals into the given arrays; returns the vertex count.
        /// </summary>
        private static int ToWorld(PolygonShape polygon, ref Transform xf, Vector2[] verts, Vector2[] norms)
        {
            for (int i = 0; i < polygon._vertexCount; ++i)
            {
                verts[i] = MathUtils.Multiply(ref xf, polygon._vertices[i]);
                norms[i] = MathUtils.Multiply(ref xf.R, polygon._normals[i]);
            }
            return polygon._vertexCount;
        }

        /// <summary>
        /// The largest gap, over the faces of polygon 1, between a face and the nearest vertex of polygon 2.
        /// </summary>
        private static float MaxSeparation(Vector2[] verts1, Vector2[] norms1, int count1, Vector2[] verts2, int count2, out int edge)
        {
            edge = 0;
            float maxSeparation = float.MinValue;
            for (int i = 0; i < count1; ++i)
            {
                float minDistance = float.MaxValue;
                for (int j = 0; j < count2; ++j)
                {
                    minDistance = Math.Min(minDistance, Vector2.Dot(norms1[i], verts2[j] - verts1[i]));
                }
                if (minDistance > maxSeparation)
                {
                    maxSeparation = minDistance;
                    edge = i;
                }
            }
            return maxSeparation;
        }

        /// <summary>
        /// Keeps the part of segment p1-p2 where dot(n, x) is at most offset; false when none is left.
        /// </summary>
        private static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 n, float offset)
        {
            float d1 = Vector2.Dot(n, p1) - offset, d2 = Vector2.Dot(n, p2) - offset;
            if (d1 > 0.0f && d2 > 0.0f)
            {
                return false;
            }
            if (d1 > 0.0f)
            {
                p1 = p1 + (d1 / (d1 - d2)) * (p2 - p1);
            }
            else if (d2 > 0.0f)
            {
                p2 = p2 + (d2 / (d2 - d1)) * (p1 - p2);
            }
            return true;
        }

        private static void AddClipPoint(ref Manifold manifold, Vector2 p, Vector2 facePoint, Vector2 normal)
        {
            float separation = Vector2.Dot(normal, p - facePoint);
            if (separation <= World.LinearSlop)
            {
                AddPoint(ref manifold, p - 0.5f * separation * normal, separation);
            }
        }

        private static void AddPoint(ref Manifold manifold, Vector2 point, float separation)
        {
            ManifoldPoint mp = new ManifoldPoint();
            mp.LocalPoint = point;
            mp.Separation = separation;
            manifold._points[manifold._pointCount] = mp;
            manifold._pointCount++;
        }
    }
}
