/*
 * Provides static geometry helpers over Box2D types. They build an axis-aligned box from two
 * corner points and test box-in-box and point-in-box containment. They also cast a segment against
 * one fixture's shape in its body's transform to get a hit point and normal, and turn a direction
 * vector into a signed angle from the positive X axis. The helpers share no state and can be
 * called in any order.
 */
using System;

using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace Implode
{
    public class itlPhysicsCommon
    {
        /// <summary>
        /// Create a bounding box out of 2 world points
        /// </summary>
        public static AABB createBoundingBox(Vector2 startPoint, Vector2 endPoint)
        {
            AABB boundingBox = new AABB();

            // Each axis is sorted on its own, so the corners may come in any order; for (5,1) and
            // (2,4) the box is lower (2,1), upper (5,4).
            if (startPoint.X > endPoint.X)
            {
                boundingBox.lowerBound.X = endPoint.X;
                boundingBox.upperBound.X = startPoint.X;
            }
            else
            {
                boundingBox.lowerBound.X = startPoint.X;
                boundingBox.upperBound.X = endPoint.X;
            }

            if (startPoint.Y > endPoint.Y)
            {
                boundingBox.lowerBound.Y = endPoint.Y;
                boundingBox.upperBound.Y = startPoint.Y;
            }
            else
            {
                boundingBox.lowerBound.Y = startPoint.Y;
                boundingBox.upperBound.Y = endPoint.Y;
            }

            return boundingBox;
        }

        /// <summary>
        /// Check if AABB is within another AABB
        /// </summary>
        public static bool TestInside(AABB a, AABB b)
        {
            // Bounds are inclusive, so a box identical to b counts as inside it.
            if (a.lowerBound.X >= b.lowerBound.X && a.upperBound.X <= b.upperBound.X &&
                a.lowerBound.Y >= b.lowerBound.Y && a.upperBound.Y <= b.upperBound.Y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if point inside AABB
        /// </summary>
        public static bool TestInside(Vector2 a, AABB b)
        {
            // Comparisons are strict, so a point lying exactly on an edge of b is reported as
            // outside.
            if (a.X > b.lowerBound.X && a.X < b.upperBound.X &&
                a.Y > b.lowerBound.Y && a.Y < b.upperBound.Y)
            {
                return true;
            }

            return false;
        }

        public static bool TestSegment(Fixture pShape, Vector2 vStartPoint, Vector2 vEndPoint, ref Vector2 vNormal,
                                        ref Vector2 vContactPoint, float maxLambda)
        {
            Segment input = new Segment();

            input.P1 = vStartPoint;
            input.P2 = vEndPoint;

            float fraction = 0.0f;

            Body m_pBody = pShape.GetBody();
            Shape m_pShape = pShape.GetShape();

            // The shape is tested in its body's current transform; fraction tells how far from P1
            // to P2 the hit lies, and vNormal is assigned by the call whether or not it hits.
            if (m_pShape.TestSegment(ref m_pBody._xf, out fraction, out vNormal, ref input, maxLambda) == true)
            {
                // The contact point interpolates between the endpoints: P1 (0,0), P2 (10,0) and
                // fraction 0.3 give (3,0).
                vContactPoint.X = (1.0f - fraction) * input.P1.X + fraction * input.P2.X;
                vContactPoint.Y = (1.0f - fraction) * input.P1.Y + fraction * input.P2.Y;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the angle of normal from the positive X axis in radians, in -π..π, negative when
        /// the Y component is below zero; normal should be unit length for this to be its angle,
        /// and an X component outside -1..1 makes Math.Acos return NaN.
        /// </summary>
        public static float RadAngleVecRight(Vector2 normal)
        {
            Vector2 forward = new Vector2(0.0f, 1.0f);
            Vector2 right = new Vector2(1.0f, 0.0f);

            float forwardDot = Vector2.Dot(normal, forward);
            float rightDot = Vector2.Dot(normal, right);

            float Arccos = (float)(Math.Acos(rightDot));

            //Left
            if (forwardDot < 0.0f)
            {
                // Example: normal (0,-1) gives acos(0) = π/2 and a negative forward dot, so the
                // result is -π/2.
                return -Arccos;
            }
            return Arccos;
        }

        /// <summary>
        /// Works the same way as TestSegment: a hit writes the interpolated contact point and
        /// returns true.
        /// </summary>
        public static bool RayCastSingle(Fixture pShape, Vector2 vStartPoint, Vector2 vEndPoint, ref Vector2 vNormal, 
                                            ref Vector2 vContactPoint, float maxLambda)
        {

            Segment input = new Segment();

            input.P1 = vStartPoint;
            input.P2 = vEndPoint;

            float fraction = 0.0f;
            

            Body m_pBody = pShape.GetBody();
            Shape m_pShape = pShape.GetShape();

            if (m_pShape.TestSegment(ref m_pBody._xf, out fraction, out vNormal, ref input, maxLambda) == true)
            {
                vContactPoint.X = (1.0f - fraction) * input.P1.X + fraction * input.P2.X;
                vContactPoint.Y = (1.0f - fraction) * input.P1.Y + fraction * input.P2.Y;
                return true;
            }

            return false;
        }
    }
}
