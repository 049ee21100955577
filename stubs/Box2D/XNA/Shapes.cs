// Stand-in for the Box2D.XNA physics engine: shapes with exact geometry (bounds, point and segment tests, mass).
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum ShapeType
    {
        Circle,
        Polygon,
    }

    /// <summary>
    /// A shape in body-local coordinates. A fixture holds its own copy.
    /// </summary>
    public abstract class Shape
    {
        public ShapeType ShapeType { get; internal set; }

        /// <summary>
        /// The circle radius (0 for polygons).
        /// </summary>
        internal float _radius;

        public abstract Shape Clone();

        /// <summary>
        /// The exact world bounds of the shape placed by xf.
        /// </summary>
        public abstract void ComputeAABB(out AABB aabb, ref Transform xf);

        /// <summary>
        /// True when the world point p lies inside the shape placed by xf (the outline counts as inside).
        /// </summary>
        public abstract bool TestPoint(ref Transform xf, Vector2 p);

        /// <summary>
        /// True when the segment P1 + lambda * (P2 - P1), lambda in [0, maxLambda], enters the shape from
        /// outside; lambda is the entry point and normal the world normal of the face it enters through.
        /// A segment that starts inside or misses gives false.
        /// </summary>
        public abstract bool TestSegment(ref Transform xf, out float lambda, out Vector2 normal, ref Segment segment, float maxLambda);

        /// <summary>
        /// The mass for the density (density times area) and the local centre of that mass.
        /// </summary>
        internal abstract float ComputeMass(float density, out Vector2 center);
    }

    /// <summary>
    /// A convex polygon of up to 8 vertices, counter-clockwise, with outward edge normals.
    /// </summary>
    public class PolygonShape : Shape
    {
        internal FixedArray8<Vector2> _vertices;
        internal FixedArray8<Vector2> _normals;
        internal Vector2 _centroid;
        internal int _vertexCount;

        public PolygonShape()
        {
            ShapeType = ShapeType.Polygon;
        }

        public int GetVertexCount()
        {
            return _vertexCount;
        }

        /// <summary>
        /// The copy shares nothing with this shape: the vertex arrays are values.
        /// </summary>
        public override Shape Clone()
        {
            return (PolygonShape)MemberwiseClone();
        }

        /// <summary>
        /// A box centred on the origin: vertices (-hx,-hy), (hx,-hy), (hx,hy), (-hx,hy).
        /// </summary>
        public void SetAsBox(float hx, float hy)
        {
            _vertexCount = 4;
            _vertices[0] = new Vector2(-hx, -hy);
            _vertices[1] = new Vector2(hx, -hy);
            _vertices[2] = new Vector2(hx, hy);
            _vertices[3] = new Vector2(-hx, hy);
            _normals[0] = new Vector2(0.0f, -1.0f);
            _normals[1] = new Vector2(1.0f, 0.0f);
            _normals[2] = new Vector2(0.0f, 1.0f);
            _normals[3] = new Vector2(-1.0f, 0.0f);
            _centroid = Vector2.Zero;
        }

        /// <summary>
        /// Takes the first count vertices as given (counter-clockwise), and computes the outward edge
        /// normals and the area centroid.
        /// </summary>
        public void Set(Vector2[] vertices, int count)
        {
            _vertexCount = count;
            for (int i = 0; i < count; ++i)
            {
                _vertices[i] = vertices[i];
            }
            for (int i = 0; i < count; ++i)
            {
                Vector2 edge = _vertices[(i + 1) % count] - _vertices[i];
                _normals[i] = MathUtils.Normalized(new Vector2(edge.Y, -edge.X));
            }
            _centroid = ComputeCentroid(ref _vertices, count);
        }

        /// <summary>
        /// The area centroid of the polygon; the mean of the vertices when it has no area.
        /// </summary>
        public static Vector2 ComputeCentroid(ref FixedArray8<Vector2> vs, int count)
        {
            Vector2 origin = vs[0];
            Vector2 sum = Vector2.Zero;
            Vector2 mean = Vector2.Zero;
            float area = 0.0f;
            for (int i = 0; i < count; ++i)
            {
                Vector2 a = vs[i] - origin;
                Vector2 b = vs[(i + 1) % count] - origin;
                float cross = MathUtils.Cross(a, b);
                area += cross;
                sum += cross * (a + b);
                mean += vs[i];
            }
            if (Math.Abs(area) < 1.0e-12f)
            {
                return count > 0 ? mean / count : Vector2.Zero;
            }
            return origin + sum / (3.0f * area);
        }

        internal float Area()
        {
            float area = 0.0f;
            for (int i = 0; i < _vertexCount; ++i)
            {
                area += MathUtils.Cross(_vertices[i], _vertices[(i + 1) % _vertexCount]);
            }
            return 0.5f * area;
        }

        public override void ComputeAABB(out AABB aabb, ref Transform xf)
        {
            Vector2 lower = MathUtils.Multiply(ref xf, _vertices[0]);
            Vector2 upper = lower;
            for (int i = 1; i < _vertexCount; ++i)
            {
                Vector2 v = MathUtils.Multiply(ref xf, _vertices[i]);
                lower = Vector2.Min(lower, v);
                upper = Vector2.Max(upper, v);
            }
            aabb.lowerBound = lower;
            aabb.upperBound = upper;
        }

        public override bool TestPoint(ref Transform xf, Vector2 p)
        {
            Vector2 local = MathUtils.MultiplyT(ref xf.R, p - xf.Position);
            for (int i = 0; i < _vertexCount; ++i)
            {
                if (Vector2.Dot(_normals[i], local - _vertices[i]) > 0.0f)
                {
                    return false;
                }
            }
            return true;
        }

        public override bool TestSegment(ref Transform xf, out float lambda, out Vector2 normal, ref Segment segment, float maxLambda)
        {
            lambda = 0.0f;
            normal = Vector2.Zero;

            // The segment is clipped by each edge's half-plane in local space; [lower, upper] is what stays inside.
            Vector2 p1 = MathUtils.MultiplyT(ref xf.R, segment.P1 - xf.Position);
            Vector2 d = MathUtils.MultiplyT(ref xf.R, segment.P2 - segment.P1);
            float lower = 0.0f, upper = maxLambda;
            int entryEdge = -1;

            for (int i = 0; i < _vertexCount; ++i)
            {
                // Inside the edge's half-plane where distance (below) - lambda * rate >= 0.
                float distance = Vector2.Dot(_normals[i], _vertices[i] - p1);
                float rate = Vector2.Dot(_normals[i], d);
                if (rate == 0.0f)
                {
                    if (distance < 0.0f)
                    {
                        return false;
                    }
                }
                else if (rate < 0.0f)
                {
                    if (distance < lower * rate)
                    {
                        lower = distance / rate;
                        entryEdge = i;
                    }
                }
                else if (distance < upper * rate)
                {
                    upper = distance / rate;
                }
                if (upper < lower)
                {
                    return false;
                }
            }

            if (entryEdge < 0)
            {
                return false;
            }
            lambda = lower;
            normal = MathUtils.Multiply(ref xf.R, _normals[entryEdge]);
            return true;
        }

        internal override float ComputeMass(float density, out Vector2 center)
        {
            center = _centroid;
            return density * Math.Abs(Area());
        }
    }

    /// <summary>
    /// A circle of radius _radius about the local point _p.
    /// </summary>
    public class CircleShape : Shape
    {
        internal Vector2 _p;

        public CircleShape()
        {
            ShapeType = ShapeType.Circle;
        }

        public override Shape Clone()
        {
            return (CircleShape)MemberwiseClone();
        }

        public override void ComputeAABB(out AABB aabb, ref Transform xf)
        {
            Vector2 center = MathUtils.Multiply(ref xf, _p);
            aabb.lowerBound = center - new Vector2(_radius, _radius);
            aabb.upperBound = center + new Vector2(_radius, _radius);
        }

        public override bool TestPoint(ref Transform xf, Vector2 p)
        {
            return Vector2.DistanceSquared(MathUtils.Multiply(ref xf, _p), p) <= _radius * _radius;
        }

        public override bool TestSegment(ref Transform xf, out float lambda, out Vector2 normal, ref Segment segment, float maxLambda)
        {
            lambda = 0.0f;
            normal = Vector2.Zero;

            // Solves |s + t d| = radius for the smaller root t, with s the start relative to the centre.
            Vector2 s = segment.P1 - MathUtils.Multiply(ref xf, _p);
            Vector2 d = segment.P2 - segment.P1;
            float c = s.LengthSquared() - _radius * _radius;
            float dd = d.LengthSquared();
            if (c < 0.0f || dd == 0.0f)
            {
                return false;
            }
            float b = Vector2.Dot(s, d);
            float discriminant = b * b - dd * c;
            if (discriminant < 0.0f)
            {
                return false;
            }
            float t = -(b + (float)Math.Sqrt(discriminant)) / dd;
            if (t < 0.0f || t > maxLambda)
            {
                return false;
            }
            lambda = t;
            normal = MathUtils.Normalized(s + t * d);
            return true;
        }

        internal override float ComputeMass(float density, out Vector2 center)
        {
            center = _p;
            return density * MathHelper.Pi * _radius * _radius;
        }
    }
}
