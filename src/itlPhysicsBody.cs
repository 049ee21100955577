using System;
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Implode
{
	/// <summary>
	/// A physics body of a level: reads a BODY record from the level file, creates the Box2D body
	/// and its fixtures, and holds the body. Its static members create, set up, clone and split
	/// bodies during play.
	/// </summary>
	public class itlPhysicsBody
	{
		Body m_pBody;
		BodyDef m_pBodyDef;
		itlPhysicsBodyData m_pBodyData;
		int m_iShapeCount;

		// Fixture definitions in file order, kept only for a template body so that
		// clonePhysicsBody can build copies after the template's own body is gone.
		List<FixtureDef> m_pListOfFixtureDefs;

		public Body Body
		{
			get { return m_pBody; }
		}

		protected itlPhysicsBody()
		{
			m_pBody = null;
			m_pBodyDef = null;
			m_pBodyData = null;
			m_iShapeCount = 0;
			m_pListOfFixtureDefs = null;
		}

		public void setBody(Body pBody)
		{
			m_pBody = pBody;
		}

		public int getShapeCount()
		{
			return m_iShapeCount;
		}

		public bool getIsRotationAllowed()
		{
			return !m_pBodyDef.fixedRotation;
		}

		public static itlPhysicsBody createInstance(FileIO pFile, itlPhysicsLevel pLevel, itlPhysicsLibrary pLibrary)
		{
			return createInstance(pFile, pLevel, pLibrary, false);
		}

		/// <summary>
		/// Reads one BODY record (FileIO: integers big-endian, floats 4-byte IEEE little-endian):
		///   u8  bodyType        0 static, 1 kinematic, 2 dynamic
		///   f32 positionX, f32 positionY   world position of the body origin
		///   f32 angle           radians
		///   u32 name            ELVEVIO.elvevioHash.hashValue of the body's name (e.g. "vip"), 0 for
		///                       none
		///   u8  fixedRotation   1 = the body keeps its angle, any other value = it may turn
		///   u16 fixtureCount
		///   fixtureCount FIXTURE records:
		///     u8  materialIndex   index into the level's MATERIAL list; the material gives
		///                         density, friction, restitution, the sensor flag and the filter
		///     u8  sensorCount,    sensorCount x i16 sensor index (into the SENSOR list)
		///     u8  statementCount, statementCount x i16 statement index (into the STATEMENT list)
		///     u8  shapeType       0 circle, 1 polygon
		///     circle:  f32 centerX, f32 centerY, f32 radius                  (body space)
		///     polygon: u8 vertexCount (3 to 8), vertexCount x (f32 x, f32 y) (body space,
		///              convex, counter-clockwise)
		/// A body's index is its position among the BODY records of the layer, and a fixture's
		/// shape index (render objects, particle generators) is its position among the body's
		/// FIXTURE records. Unique body and shape ids are given by the level in load order.
		/// bTemplate keeps the fixture definitions for clonePhysicsBody.
		/// </summary>
		public static itlPhysicsBody createInstance(FileIO pFile, itlPhysicsLevel pLevel, itlPhysicsLibrary pLibrary, bool bTemplate)
		{
			itlPhysicsBody pPhysicsBody = new itlPhysicsBody();
			if (pPhysicsBody == null)
			{
				return null;
			}

			BodyDef pDef = new BodyDef();
			pDef.type = (BodyType)pFile.readByte();

			Vector2 vPosition = new Vector2();
			vPosition.X = pFile.readFloat();
			vPosition.Y = pFile.readFloat();
			float fAngle = pFile.readFloat();

			uint iName = pFile.readInt();
			pDef.fixedRotation = pFile.readBool();

			pPhysicsBody.m_pBodyDef = pDef;
			pPhysicsBody.m_pBody = CreateBody(pLevel, ref pDef, vPosition, fAngle);

			pPhysicsBody.m_iShapeCount = pFile.readShort();
			if (bTemplate)
			{
				pPhysicsBody.m_pListOfFixtureDefs = new List<FixtureDef>(pPhysicsBody.m_iShapeCount);
			}

			// Fixtures are created in file order; the body list puts each new fixture at its
			// head, so the last fixture read comes first in _fixtureList.
			for (int i = 0; i < pPhysicsBody.m_iShapeCount; i++)
			{
				FixtureDef pFixtureDef = loadFixture(pFile, pLevel);

				addFixture(pLevel, pPhysicsBody.m_pBody, pFixtureDef);

				if (bTemplate)
				{
					pPhysicsBody.m_pListOfFixtureDefs.Add(pFixtureDef);
				}
			}

			pPhysicsBody.m_pBodyData = itlPhysicsBodyData.createInstance(pPhysicsBody, iName);
			pPhysicsBody.m_pBodyData.UniqueId = pLevel.getUniqueId();

			SetupBody(pLevel, pPhysicsBody.m_pBody, Vector2.Zero, 0.0f, pPhysicsBody.m_pBodyData, false);

			return pPhysicsBody;
		}

		/// <summary>
		/// Reads one FIXTURE record (see createInstance) into a fixture definition whose user data
		/// is a new itlPhysicsShapeData.
		/// </summary>
		static FixtureDef loadFixture(FileIO pFile, itlPhysicsLevel pLevel)
		{
			itlPhysicsShapeData pShapeData = new itlPhysicsShapeData();
			pShapeData.MaterialIndex = pFile.readByte();

			int iCount = pFile.readByte();
			for (int i = 0; i < iCount; i++)
			{
				pShapeData.SensorList.Add((short)pFile.readShort());
			}

			iCount = pFile.readByte();
			for (int i = 0; i < iCount; i++)
			{
				pShapeData.StatementList.Add((short)pFile.readShort());
			}

			ShapeType eShapeType = (ShapeType)pFile.readByte();
			if (eShapeType == ShapeType.Circle)
			{
				CircleShape pCircle = new CircleShape();
				pCircle._p.X = pFile.readFloat();
				pCircle._p.Y = pFile.readFloat();
				pCircle._radius = pFile.readFloat();

				FixtureDef pDef = new FixtureDef();
				pDef.shape = pCircle;
				itlPhysicsShape.setupFixtureDef(pLevel, pDef, pShapeData);
				return pDef;
			}

			int iVertexCount = pFile.readByte();
			FixedArray8<Vector2> pVertices = new FixedArray8<Vector2>();
			for (int i = 0; i < iVertexCount; i++)
			{
				pVertices[i] = new Vector2(pFile.readFloat(), pFile.readFloat());
			}

			return itlPhysicsShape.createPolygonDef(pLevel, iVertexCount, pVertices, pShapeData, 1.0f, false);
		}

		/// <summary>
		/// Creates the fixture and gives its shape data a new unique shape id in the level's map.
		/// </summary>
		static Fixture addFixture(itlPhysicsLevel pLevel, Body pBody, FixtureDef pDef)
		{
			Fixture pFixture = pBody.CreateFixture(pDef);

			((itlPhysicsShapeData)pFixture.GetUserData()).UniqueId = pLevel.getShapeUniqueId();
			pLevel.AddToUniqueShapeToMap(pFixture);

			return pFixture;
		}

		/// <summary>
		/// Creates a body in the level's world from the definition placed at vPosition and fAngle.
		/// </summary>
		public static Body CreateBody(itlPhysicsLevel pLevel, ref BodyDef pDef, Vector2 vPosition, float fAngle)
		{
			pDef.position = vPosition;
			pDef.angle = fAngle;

			return pLevel.CreateBody(pDef);
		}

		/// <summary>
		/// Gives a body with all its fixtures its user data and velocities and enters it in the
		/// level's name and id maps. With bNewBody the body is one made during play: it gets a
		/// copy of pData with the same name, a new unique id and no owning itlPhysicsBody, so the
		/// caller keeps pData. Otherwise pData itself becomes the user data.
		/// </summary>
		public static void SetupBody(itlPhysicsLevel pLevel, Body pBody, Vector2 vLinearVelocity, float fAngularVelocity, itlPhysicsBodyData pData, bool bNewBody)
		{
			itlPhysicsBodyData pBodyData = pData;

			if (bNewBody)
			{
				pBodyData = itlPhysicsBodyData.createInstance(null, pData.Name);
				pBodyData.UniqueId = pLevel.getUniqueId();
			}

			pBody.SetUserData(pBodyData);
			pBody.SetLinearVelocity(vLinearVelocity);
			pBody.SetAngularVelocity(fAngularVelocity);

			pLevel.AddToMap(pBody);
			pLevel.AddToUniqueBodyToMap(pBody);
		}

		/// <summary>
		/// Builds a new body from a template's definitions at vPosition with the template's angle,
		/// every shape scaled by fScale about the body origin. Each fixture gets a copy of the
		/// template's shape data, and the body a copy of its body data with a new id.
		/// </summary>
		public static Body clonePhysicsBody(itlPhysicsLevel pLevel, Vector2 vPosition, float fScale, itlPhysicsBody pPhysicsBody)
		{
			BodyDef pDef = new BodyDef();
			pDef.type = pPhysicsBody.m_pBodyDef.type;
			pDef.fixedRotation = pPhysicsBody.m_pBodyDef.fixedRotation;

			Body pBody = CreateBody(pLevel, ref pDef, vPosition, pPhysicsBody.m_pBodyDef.angle);

			int iCount = pPhysicsBody.m_pListOfFixtureDefs.Count;
			for (int i = 0; i < iCount; i++)
			{
				FixtureDef pTemplateDef = pPhysicsBody.m_pListOfFixtureDefs[i];
				itlPhysicsShapeData pShapeData = (itlPhysicsShapeData)pTemplateDef.userData;
				FixtureDef pFixtureDef = null;

				if (pTemplateDef.shape.ShapeType == ShapeType.Polygon)
				{
					PolygonShape pPolygon = (PolygonShape)pTemplateDef.shape;
					pFixtureDef = itlPhysicsShape.createPolygonDef(pLevel, pPolygon._vertexCount, pPolygon._vertices, pShapeData, fScale, true);
				}
				else
				{
					CircleShape pTemplateCircle = (CircleShape)pTemplateDef.shape;
					CircleShape pCircle = new CircleShape();
					pCircle._p = pTemplateCircle._p * fScale;
					pCircle._radius = pTemplateCircle._radius * fScale;

					pFixtureDef = new FixtureDef();
					pFixtureDef.shape = pCircle;
					itlPhysicsShape.setupFixtureDef(pLevel, pFixtureDef, new itlPhysicsShapeData(pShapeData));
				}

				addFixture(pLevel, pBody, pFixtureDef);
			}

			SetupBody(pLevel, pBody, Vector2.Zero, 0.0f, pPhysicsBody.m_pBodyData, true);

			return pBody;
		}

		/// <summary>
		/// Rebuilds the body at vPosition with its angle and velocities, so that mass and
		/// fixture properties are computed again from the fixtures' current materials. The new
		/// body takes over the fixtures' shape data, render objects and actors, and the body's
		/// name, id and owner; the old body is handed to the level for removal. Joints on the old
		/// body go with it.
		/// </summary>
		public static void cloneBody(itlPhysicsLevel pLevel, Vector2 vPosition, Body pBody)
		{
			itlPhysicsBodyData pData = (itlPhysicsBodyData)pBody.GetUserData();

			BodyDef pDef = getBodyDef(pBody);
			Body pNewBody = CreateBody(pLevel, ref pDef, vPosition, pBody.GetAngle());

			List<Fixture> pFixtures = getFixtures(pBody);
			int iCount = pFixtures.Count;
			for (int i = 0; i < iCount; i++)
			{
				moveFixture(pLevel, pBody, pFixtures[i], pNewBody);
			}

			// The old body keeps a copy of its data without the owner, so its removal leaves the
			// owner and the map entries with the new body.
			itlPhysicsBodyData pOldData = itlPhysicsBodyData.createInstance(null, pData.Name);
			pOldData.UniqueId = pData.UniqueId;
			pBody.SetUserData(pOldData);

			SetupBody(pLevel, pNewBody, pBody.GetLinearVelocity(), pBody.GetAngularVelocity(), pData, false);

			if (pData.Body != null)
			{
				pData.Body.setBody(pNewBody);
			}

			pLevel.BoundaryViolated(pBody);
		}

		/// <summary>
		/// Splits the body into one body per fixture, each in the same place with the body's
		/// velocities plus fSpeed along the direction from the body's centre of mass to the
		/// piece's centre of mass. The pieces are new bodies with the body's name; the old body is
		/// handed to the level for removal.
		/// </summary>
		public static void splitBody(itlPhysicsLevel pLevel, Body pBody, float fSpeed)
		{
			itlPhysicsBodyData pData = (itlPhysicsBodyData)pBody.GetUserData();
			Vector2 vCenter = pBody.GetWorldCenter();

			List<Fixture> pFixtures = getFixtures(pBody);
			int iCount = pFixtures.Count;
			for (int i = 0; i < iCount; i++)
			{
				BodyDef pDef = getBodyDef(pBody);
				Body pPiece = CreateBody(pLevel, ref pDef, pBody.GetPosition(), pBody.GetAngle());

				moveFixture(pLevel, pBody, pFixtures[i], pPiece);

				Vector2 vDirection = pPiece.GetWorldCenter() - vCenter;
				if (vDirection != Vector2.Zero)
				{
					vDirection.Normalize();
				}

				SetupBody(pLevel, pPiece, pBody.GetLinearVelocity() + vDirection * fSpeed, pBody.GetAngularVelocity(), pData, true);
			}

			pLevel.BoundaryViolated(pBody);
		}

		/// <summary>
		/// A definition with the body's type, and the fixed rotation of the body's owner if it has
		/// one.
		/// </summary>
		static BodyDef getBodyDef(Body pBody)
		{
			BodyDef pDef = new BodyDef();
			pDef.type = pBody._type;

			itlPhysicsBodyData pData = (itlPhysicsBodyData)pBody.GetUserData();
			if (pData != null && pData.Body != null)
			{
				pDef.fixedRotation = pData.Body.m_pBodyDef.fixedRotation;
			}

			return pDef;
		}

		/// <summary>
		/// The body's fixtures in creation order (the reverse of _fixtureList).
		/// </summary>
		static List<Fixture> getFixtures(Body pBody)
		{
			List<Fixture> pFixtures = new List<Fixture>();
			for (Fixture pFixture = pBody._fixtureList; pFixture != null; pFixture = pFixture.GetNext())
			{
				pFixtures.Insert(0, pFixture);
			}
			return pFixtures;
		}

		/// <summary>
		/// Creates a copy of the fixture on pNewBody with the properties of its current material
		/// and moves its shape data (and unique shape id), render objects and actor over to it.
		/// </summary>
		static Fixture moveFixture(itlPhysicsLevel pLevel, Body pOldBody, Fixture pOldFixture, Body pNewBody)
		{
			FixtureDef pDef = new FixtureDef();
			pDef.shape = pOldFixture.GetShape();
			itlPhysicsShape.setupFixtureDef(pLevel, pDef, (itlPhysicsShapeData)pOldFixture.GetUserData());

			Fixture pNewFixture = pNewBody.CreateFixture(pDef);
			pLevel.AddToUniqueShapeToMap(pNewFixture);

			List<itlRenderObject> pRenderList = new List<itlRenderObject>();
			pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].getRenderObjects(pOldBody, pOldFixture, ref pRenderList);
			int iCount = pRenderList.Count;
			for (int i = 0; i < iCount; i++)
			{
				pRenderList[i].CommandAttachShape(pNewFixture);
			}

			itlAiActor pActor = pLevel.GetActorManager().GetActor(pOldBody, pOldFixture);
			if (pActor != null)
			{
				pActor.CommandAttachShape(pNewFixture);
			}

			return pNewFixture;
		}
	}
}
