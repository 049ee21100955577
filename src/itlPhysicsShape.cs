using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Implode
{
	/// <summary>
	/// Static helpers that build fixture definitions from level data and test two fixtures for
	/// overlap.
	/// </summary>
	public class itlPhysicsShape
	{
		/// <summary>
		/// Only the static members are meant to be used, so no instance is ever created.
		/// </summary>
		private itlPhysicsShape()
		{
		}

		public static FixtureDef createPolygonDef(itlPhysicsLevel pLevel, int iVertexCount, FixedArray8<Vector2> pVertices, itlPhysicsShapeData pShapeData, float fScale, bool bCopyShapeData)
		{
			return createPolygonDef(pLevel, iVertexCount, pVertices, pShapeData, fScale, bCopyShapeData, Vector2.Zero);
		}

		/// <summary>
		/// Builds a polygon fixture definition. Each vertex is moved by vLocalOffset and then
		/// multiplied by fScale, in body space. Density, friction, restitution, the sensor flag
		/// and the collision filter come from the level material named by the shape data. The
		/// shape data becomes the fixture's user data: a copy of it when bCopyShapeData is set, so
		/// the caller may drop its own, otherwise the object itself.
		/// </summary>
		public static FixtureDef createPolygonDef(itlPhysicsLevel pLevel, int iVertexCount, FixedArray8<Vector2> pVertices, itlPhysicsShapeData pShapeData, float fScale, bool bCopyShapeData, Vector2 vLocalOffset)
		{
			Vector2[] pPoints = new Vector2[iVertexCount];
			for (int i = 0; i < iVertexCount; i++)
			{
				pPoints[i] = (pVertices[i] + vLocalOffset) * fScale;
			}

			PolygonShape pShape = new PolygonShape();
			pShape.Set(pPoints, iVertexCount);

			FixtureDef pDef = new FixtureDef();
			pDef.shape = pShape;

			setupFixtureDef(pLevel, pDef, (bCopyShapeData ? new itlPhysicsShapeData(pShapeData) : pShapeData));

			return pDef;
		}

		/// <summary>
		/// Copies the material named by the shape data into the definition and makes the shape
		/// data its user data.
		/// </summary>
		public static void setupFixtureDef(itlPhysicsLevel pLevel, FixtureDef pDef, itlPhysicsShapeData pShapeData)
		{
			itlPhysicsMaterial pMaterial = pLevel.getMaterial(pShapeData.MaterialIndex);

			pDef.density = pMaterial.Density;
			pDef.friction = pMaterial.Friction;
			pDef.restitution = pMaterial.Restitution;
			pDef.isSensor = pMaterial.IsSensor;
			pDef.filter.categoryBits = pMaterial.CategoryBits;
			pDef.filter.maskBits = pMaterial.MaskBits;
			pDef.filter.groupIndex = pMaterial.GroupIndex;
			pDef.userData = pShapeData;
		}

		/// <summary>
		/// Tests the two fixtures, in their bodies' current places, with the world's overlap test.
		/// When they overlap or touch it returns true with the manifold filled: _localNormal is the
		/// world-space unit normal pointing from shape A to shape B, and each point's Separation is
		/// the signed gap along it (negative for overlap), so moving A by normal * Separation
		/// brings the shapes to touching.
		/// </summary>
		public static bool isShapesCollided(ref Manifold manifold, Fixture pShapeA, Fixture pShapeB)
		{
			// The overlap test takes a circle paired with a polygon as its second shape, so that
			// pair is tested the other way round and the normal turned back.
			if (pShapeA.ShapeType == ShapeType.Circle && pShapeB.ShapeType == ShapeType.Polygon)
			{
				Collision.Collide(ref manifold, pShapeB, pShapeA);
				manifold._localNormal = -manifold._localNormal;
			}
			else
			{
				Collision.Collide(ref manifold, pShapeA, pShapeB);
			}

			return manifold._pointCount > 0;
		}
	}
}
