// Stand-in for the Box2D.XNA physics engine: 2-D math value types (rotation, transform, box, segment, fixed arrays).
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    /// <summary>
    /// A 2x2 rotation matrix stored by columns.
    /// </summary>
    public struct Mat22
    {
        internal Vector2 col1;
        internal Vector2 col2;

        public Mat22(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            col1 = new Vector2(c, s);
            col2 = new Vector2(-s, c);
        }

        /// <summary>
        /// Makes this the rotation by angle (radians, counter-clockwise).
        /// </summary>
        public void Set(float angle)
        {
            this = new Mat22(angle);
        }
    }

    /// <summary>
    /// A position and a rotation: maps body-local points to world points.
    /// </summary>
    public struct Transform
    {
        public Vector2 Position;
        public Mat22 R;

        public Transform(Vector2 position, ref Mat22 r)
        {
            Position = position;
            R = r;
        }
    }

    public static class MathUtils
    {
        /// <summary>
        /// The world point of the local point v: T.Position + T.R * v.
        /// </summary>
        public static Vector2 Multiply(ref Transform T, Vector2 v)
        {
            return T.Position + Multiply(ref T.R, v);
        }

        /// <summary>
        /// A * v (rotates v by A).
        /// </summary>
        public static Vector2 Multiply(ref Mat22 A, Vector2 v)
        {
            return new Vector2(A.col1.X * v.X + A.col2.X * v.Y, A.col1.Y * v.X + A.col2.Y * v.Y);
        }

        /// <summary>
        /// transpose(A) * v (rotates v back by A).
        /// </summary>
        public static Vector2 MultiplyT(ref Mat22 A, Vector2 v)
        {
            return new Vector2(Vector2.Dot(v, A.col1), Vector2.Dot(v, A.col2));
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// v scaled to length 1; a zero vector stays zero.
        /// </summary>
        internal static Vector2 Normalized(Vector2 v)
        {
            float length = v.Length();
            return length > 1.0e-9f ? v / length : Vector2.Zero;
        }
    }

    /// <summary>
    /// An axis-aligned bounding box.
    /// </summary>
    public struct AABB
    {
        public Vector2 lowerBound;
        public Vector2 upperBound;

        /// <summary>
        /// True when the boxes overlap or touch.
        /// </summary>
        public static bool TestOverlap(ref AABB a, ref AABB b)
        {
            return a.lowerBound.X <= b.upperBound.X && b.lowerBound.X <= a.upperBound.X &&
                   a.lowerBound.Y <= b.upperBound.Y && b.lowerBound.Y <= a.upperBound.Y;
        }
    }

    /// <summary>
    /// A line segment from P1 to P2 (used for segment tests against shapes).
    /// </summary>
    public struct Segment
    {
        public Vector2 P1;
        public Vector2 P2;
    }

    /// <summary>
    /// Two values held inline.
    /// </summary>
    public struct FixedArray2<T>
    {
        private T _value0;
        private T _value1;

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _value0;
                    case 1: return _value1;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: _value0 = value; break;
                    case 1: _value1 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// Eight values held inline (the polygon vertex limit). Converts to a new T[8] holding a copy.
    /// </summary>
    public struct FixedArray8<T>
    {
        private T _value0, _value1, _value2, _value3, _value4, _value5, _value6, _value7;

        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _value0;
                    case 1: return _value1;
                    case 2: return _value2;
                    case 3: return _value3;
                    case 4: return _value4;
                    case 5: return _value5;
                    case 6: return _value6;
                    case 7: return _value7;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: _value0 = value; break;
                    case 1: _value1 = value; break;
                    case 2: _value2 = value; break;
                    case 3: _value3 = value; break;
                    case 4: _value4 = value; break;
                    case 5: _value5 = value; break;
                    case 6: _value6 = value; break;
                    case 7: _value7 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static implicit operator T[](FixedArray8<T> array)
        {
            return new T[] { array._value0, array._value1, array._value2, array._value3,
                             array._value4, array._value5, array._value6, array._value7 };
        }
    }
}
