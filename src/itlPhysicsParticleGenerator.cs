/*
 * Loads a particle emitter from a FileIO stream and spawns physics particles from it over time.
 * createInstance reads the emission settings, a template physics body, render objects and AI
 * actors in a fixed order. It then takes the template's Box2D body out of the level maps and the
 * world, so only the wrapper is kept as a source for clones. Update advances the clock, flags
 * particles past their lifetime through BoundaryViolated, and emits new particles from elapsed
 * time times rate. When the cap is reached it may recycle the oldest particle instead.
 * CreateParticle clones the body and copies every render object and actor onto the fixture at its
 * stored index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Implode
{
	public class itlPhysicsParticleGenerator
	{
		static float m_fParticleRadius = 1.5f;

		/// <summary>
		/// Each base value has a matching Var field; a value is drawn with fastRandFloat between
		/// base minus Var and base plus Var.
		/// </summary>
		float m_fScale;
		float m_fScaleVar;
		/// <summary>
		/// Caps both the number of live particles and the number emitted in one Update; it is read
		/// as a single byte.
		/// </summary>
		int m_iAmount;
		/// <summary>
		/// Particles per millisecond of elapsed generator time, because m_iTime counts
		/// milliseconds.
		/// </summary>
		float m_fRate;
		float m_fRateInv;

		//particle life time, set to 0 for indefinitely 
		int m_iLifeTime;

		float m_fAngularVelocity;
		float m_fAngularVelocityVar;
		float m_fLinearVelocity;
		float m_fLinearVelocityVar;

		float m_fEmitAngle;
		float m_fEmitAngleVar;

		uint m_sName;

		/// <summary>
		/// Centre of the spawn area; a non-static emitter with a reference body overwrites it with
		/// that body's position on each Update.
		/// </summary>
		Vector2 m_vPos = new Vector2(0.0f, 0.0f);
		Vector2 m_vPosVar = new Vector2(0.0f, 0.0f);

		/// <summary>
		/// Body the emitter follows when m_bIsStatic is false; stays null when the file's index is
		/// out of range.
		/// </summary>
		Body m_pRefPosBody;

		/// <summary>
		/// Template whose Box2D body is destroyed at load; it still supplies the shape count, the
		/// rotation flag and the source for clonePhysicsBody.
		/// </summary>
		itlPhysicsBody m_pBody;
		itlPhysicsLevel m_pLevel;

		bool m_bReplaceParticle = true;
		bool m_bActive = true;
		bool m_bIsStatic = true;

		/// <summary>
		/// Ordered oldest first, because new and recycled particles are appended and MoveParticle
		/// takes index 0.
		/// </summary>
		List<itlPhysicsParticleData> m_pListOfParticles;

		/// <summary>
		/// Entry i is the fixture position, counted from the head of a cloned body's fixture list,
		/// for actor i.
		/// </summary>
		List<int> m_lActorShapeIndex;
		List<itlAiActor> m_pListOfActors;

		List<int> m_lRenderObjShapeIndex;
		List<itlRenderObject> m_pListOfRenderObjects;

		/// <summary>
		/// Milliseconds accumulated from the physics time step on each Update.
		/// </summary>
		int m_iTime;
		/// <summary>
		/// Clock value of the last emission; Update compares it with m_iTime to work out how many
		/// particles are due.
		/// </summary>
		int m_iLastAddTime;

		public itlPhysicsBody PhysBody
		{
			get
			{
				return m_pBody;
			}
		}

		public uint Name
		{
			get
			{
				return m_sName;
			}
		}

		public List<itlPhysicsParticleData> Particles
		{
			get
			{
				return m_pListOfParticles;
			}
		}

		public bool Active
		{
			get
			{
				return m_bActive;
			}

			set
			{
				// Resetting the last emission time on activation stops the time spent inactive
				// from counting, which would otherwise emit up to m_iAmount particles at once.
				m_bActive = value;
				if (m_bActive)
				{
					m_iLastAddTime = m_iTime;
				}
			}
		}

		protected itlPhysicsParticleGenerator()
		{
			m_sName = 0;
			m_pBody = null;
			m_pLevel = null;
			m_pRefPosBody = null;
		}

		~itlPhysicsParticleGenerator()
		{
			int iListSize;
			int iListCounter;

			iListSize = m_pListOfRenderObjects.Count;

			for (iListCounter = 0; iListCounter < iListSize; iListCounter++)
			{
				itlUtil.SAFE_DELETE(m_pListOfRenderObjects[iListCounter]);
			}
			itlUtil.SAFE_DELETE(m_pListOfRenderObjects);

			iListSize = m_pListOfActors.Count;

			for (iListCounter = 0; iListCounter < iListSize; iListCounter++)
			{
				itlUtil.SAFE_DELETE(m_pListOfActors[iListCounter]);
			}
			itlUtil.SAFE_DELETE(m_pListOfActors);

			itlUtil.SAFE_DELETE(m_pListOfParticles);
			itlUtil.SAFE_DELETE(m_pBody);

			itlUtil.SAFE_DELETE(m_lActorShapeIndex);
			itlUtil.SAFE_DELETE(m_lRenderObjShapeIndex);

			m_pLevel = null;
		}

		public static itlPhysicsParticleGenerator createInstance(
			FileIO pFile, 
			itlPhysicsLevel pLevel, 
			itlPhysicsLibrary pLibrary)
		{
			itlPhysicsParticleGenerator pGenerator = new itlPhysicsParticleGenerator();
			if (pGenerator == null)
			{
				return null;
			}

			// These reads must stay in this exact order and match the file layout, or every later
			// field is misread.
			pGenerator.m_sName = pFile.readInt();
			pGenerator.m_bActive = pFile.readBool();

			pGenerator.m_vPos.X = pFile.readFloat();
			pGenerator.m_vPos.Y = pFile.readFloat();
			pGenerator.m_vPosVar.X = pFile.readFloat();
			pGenerator.m_vPosVar.Y = pFile.readFloat();
			pGenerator.m_fScale = pFile.readFloat();
			pGenerator.m_fScaleVar = pFile.readFloat();

			pGenerator.m_iAmount = pFile.readByte();
			pGenerator.m_fRate = pFile.readFloat();

			pGenerator.m_iLifeTime = (int)pFile.readInt();

			pGenerator.m_fAngularVelocity = pFile.readFloat();
			pGenerator.m_fAngularVelocityVar = pFile.readFloat();
			pGenerator.m_fLinearVelocity = pFile.readFloat();
			pGenerator.m_fLinearVelocityVar = pFile.readFloat();

			pGenerator.m_fEmitAngle = pFile.readFloat();
			pGenerator.m_fEmitAngleVar = pFile.readFloat();

			pGenerator.m_bReplaceParticle = pFile.readBool();
			pGenerator.m_bIsStatic = pFile.readBool();

			// An index of -1 or one past the body list leaves the emitter at its fixed position.
			int iIndex = (int)pFile.readInt();
			if ((iIndex >= 0) && (iIndex < pLevel.ListOfBodies.Count))
			{
				pGenerator.m_pRefPosBody = pLevel.GetBody(iIndex);
			}

			pGenerator.m_pListOfParticles = new List<itlPhysicsParticleData>();
			pGenerator.m_pListOfActors = new List<itlAiActor>();
			pGenerator.m_pListOfRenderObjects = new List<itlRenderObject>();
			pGenerator.m_lActorShapeIndex = new List<int>();
			pGenerator.m_lRenderObjShapeIndex = new List<int>();

			pGenerator.m_pBody = itlPhysicsBody.createInstance(pFile, pLevel, pLibrary, true);
			// The template body was registered when it was created. It is removed from the body
			// maps, and each fixture from the shape map, before DestroyBody, because the fixtures
			// are reached through the body. setBody(null) then leaves only the wrapper as a clone
			// source.
			pLevel.DeleteFromMap(pGenerator.m_pBody.Body);
			pLevel.DeleteFromUniqueBodyMap(pGenerator.m_pBody.Body);

			for (Fixture pFixture = pGenerator.m_pBody.Body._fixtureList; pFixture != null; pFixture = pFixture.GetNext())
			{
				pLevel.DeleteFromUniqueShapeMap(pFixture);
			}

			pLevel.World.DestroyBody(pGenerator.m_pBody.Body);

			pGenerator.m_pBody.setBody(null);

			pGenerator.m_pLevel = pLevel;

			int iRenderObjCount = pFile.readShort();
			for (int iCounter = 0; iCounter < iRenderObjCount; iCounter++)
			{
				itlRenderObject.eRenderObjType eType = (itlRenderObject.eRenderObjType)pFile.readInt();

				switch (eType)
				{
					case itlRenderObject.eRenderObjType.eRenderObjType_NONE:
					{
						break;
					}

					case itlRenderObject.eRenderObjType.eRenderObjType_QUAD:
					{
						pGenerator.m_pListOfRenderObjects.Add((itlRenderObject)itlRenderQuad.createInstance(pFile, pLevel));
						break;
					}
				}

				// The shape index is read for every entry, including basic types that add no
				// object, to stay in step with the file; it is kept only for entries that add one.
				int iShapeIndex = (int)pFile.readInt();
				if (eType == itlRenderObject.eRenderObjType.eRenderObjType_QUAD)
				{
					pGenerator.m_lRenderObjShapeIndex.Add(iShapeIndex);
				}
			}

			int iActorCount = pFile.readShort();

			for (int iCounter = 0; iCounter < iActorCount; iCounter++)
			{
                byte iActorType = pFile.readByte();

				// AddAiActor may return null, and the null is still stored so the actor list and
				// the shape-index list stay aligned.
				itlAiActor pActor = EngineManager.Instance.GetGameManager().AddAiActor(iActorType, pLevel);

				if (pActor != null)
				{
					pActor.Load(pFile, pLevel);
				}

				pGenerator.m_pListOfActors.Add(pActor);
				pGenerator.m_lActorShapeIndex.Add((int)pFile.readInt());
			}

			return pGenerator;
		}

		public void Update()
		{
			// Time advances, and particles still expire below, even while the emitter is inactive.
			m_iTime += (int)PhysicsView.getInstance().getTimeStepMS(); 

			// A lifetime of 0 turns expiry off. Example: lifetime 3000 with a particle stamped at
			// 1000 expires once m_iTime reaches 4000.
			if ((m_iLifeTime > 0) && (m_pListOfParticles.Count > 0))
			{
				int iCount = m_pListOfParticles.Count;

				for (int iCounter = 0; iCounter < iCount; iCounter++)
				{
					itlPhysicsParticleData pParticle = m_pListOfParticles[iCounter];

					if ((m_iTime - pParticle.Time) >= m_iLifeTime)
					{
						m_pLevel.BoundaryViolated(pParticle.Body);
					}
				}
			}

			if (!m_bActive)
			{
				return;
			}

			if (!m_bIsStatic && (m_pRefPosBody != null))
			{
				m_vPos = m_pRefPosBody.GetPosition();
			}

			// Example: rate 0.02 and 120 ms since the last add gives 2.4, which truncates to 2. At
			// 40 ms the result is 0, so m_iLastAddTime stays put and time keeps building up.
			int iToCreate = (int)((float)(m_iTime - m_iLastAddTime) * m_fRate);

			if (iToCreate > 0)
			{
				iToCreate = Math.Min(m_iAmount, iToCreate);

				for (int iCounter = 0; iCounter < iToCreate; iCounter++)
				{
					// When the list is full and replacement is off, the slot is skipped, but
					// m_iLastAddTime still advances.
					if (m_pListOfParticles.Count >= m_iAmount)
					{
						if (m_bReplaceParticle)
						{
							MoveParticle();
						}
					}
					else
					{
						CreateParticle();
					}
				}

				m_iLastAddTime = m_iTime;
			}
		}

		public void Render()
		{
		}

		/// <summary>
		/// Linear search that drops the first particle holding the body and reports whether one was
		/// found; the body itself is left alone.
		/// </summary>
		public bool RemoveBody(Body b)
		{
			int iCount = m_pListOfParticles.Count;

			for (int iCounter = 0; iCounter < iCount; iCounter++)
			{
				itlPhysicsParticleData pParticle = m_pListOfParticles[iCounter];

				if (pParticle.Body == b)
				{
					m_pListOfParticles.Remove(pParticle);
					return true;
				}
			}

			return false;
		}

		void CreateParticle()
		{
			Vector2 pPos = GetPosition();
			float fAngle = GetEmitAngle();
			// Only a single-shape template gets a random scale; a multi-shape body is cloned at
			// scale 1.
			float fScale = ((m_pBody.getShapeCount() > 1) ? 1.0f : GetScaleFactor());

			Body pClonedBody = itlPhysicsBody.clonePhysicsBody(
				m_pLevel,
				pPos,
				fScale,
				m_pBody);

			if (!m_pBody.getIsRotationAllowed())
			{
				pClonedBody.SetAngularVelocity(0.0f);
			}
			else
			{
				pClonedBody.SetAngularVelocity(GetAngularVelocity());
			}

			Vector2 pLinearVelocity = GetLinearVelocity(fAngle);
			pClonedBody.SetLinearVelocity(pLinearVelocity);

			m_pListOfParticles.Add(new itlPhysicsParticleData(m_iTime, pClonedBody));

			int iShapeCount;
			int iCounter;
			int iRenderObjectIndex;

			iShapeCount = 0;
			iRenderObjectIndex = 0;
			Fixture pShape = null;
			int iRenderObjCount = m_pListOfRenderObjects.Count;

			for (iCounter = 0; iCounter < iRenderObjCount; iCounter++)
			{
				itlRenderObject pRenderObject = m_pListOfRenderObjects[iCounter];
				itlRenderObject pNewRenderObject = (itlRenderObject)pRenderObject.Copy();

				// Copies go into the level's physics layer and get the same scale as the cloned
				// body.
				m_pLevel.m_pLayerList[m_pLevel.getPhysicsLayerIndex()].AddRenderObject(pNewRenderObject, m_pLevel);
				pNewRenderObject.Layer = m_pLevel.getPhysicsLayerIndex();
				pNewRenderObject.CommandScale(fScale);
				pNewRenderObject.UpdateBucket();

				iShapeCount = 0;
				pShape = pClonedBody._fixtureList;

				// Walks to the fixture at the stored position, so index 2 gives the third fixture;
				// an index past the end leaves pShape null.
				for (; ((iShapeCount != m_lRenderObjShapeIndex[iRenderObjectIndex]) && (pShape != null)); iShapeCount++)
				{
					pShape = pShape.GetNext();
				}

				pNewRenderObject.CommandAttachShape(pShape);

				iRenderObjectIndex++;
			}

			iRenderObjectIndex = 0;
			int iActorCount = m_pListOfActors.Count;

			for (int iCounter2 = 0; iCounter2 < iActorCount; iCounter2++)
			{
				itlAiActor pActor = m_pListOfActors[iCounter2];
				if (pActor == null)
				{
					// A null actor slot still advances the index, which keeps later actors matched
					// to their own shape indices.
					iRenderObjectIndex++;
					continue;
				}
				itlAiActor pNewActor = (itlAiActor)pActor.Copy();

				m_pLevel.GetActorManager().RegisterActor(pNewActor, true);
				pNewActor.RegisterInternalAi(m_pLevel.GetActorManager());

				iShapeCount = 0;
				pShape = pClonedBody._fixtureList;

				for (; ((iShapeCount != m_lActorShapeIndex[iRenderObjectIndex]) && (pShape != null)); iShapeCount++)
				{
					pShape = pShape.GetNext();
				}

				pNewActor.CommandAttachShape(pShape);

				iRenderObjectIndex++;
			}
		}

		/// <summary>
		/// Recycles the oldest particle by moving it to the back of the list. The struct is a copy,
		/// so the new Time only sticks because the copy is added back. Its render objects and
		/// actors stay attached to the reused body.
		/// </summary>
		void MoveParticle()
		{
			itlPhysicsParticleData pParticle = m_pListOfParticles[0];
			pParticle.Time = m_iTime;

			m_pListOfParticles.RemoveAt(0);

			Vector2 pPos = GetPosition();
			float fAngle = GetEmitAngle();
			// The emit angle also becomes the body's rotation.
			pParticle.Body.SetTransform(pPos, fAngle);

			pParticle.Body.SetAngularVelocity(GetAngularVelocity());

			Vector2 pLinearVelocity = GetLinearVelocity(fAngle);
			pParticle.Body.SetLinearVelocity(pLinearVelocity);

			m_pListOfParticles.Add(pParticle);
		}

		/// <summary>
		/// X and Y are drawn independently, so the spawn area is a rectangle of half-size m_vPosVar
		/// around m_vPos.
		/// </summary>
		Vector2 GetPosition()
		{
			Vector2 pVector = new Vector2();

			pVector.X = EngineManager.Instance.GetRandomNumber().fastRandFloat(
				(m_vPos.X - m_vPosVar.X),
				(m_vPos.X + m_vPosVar.X));

			pVector.Y = EngineManager.Instance.GetRandomNumber().fastRandFloat(
				(m_vPos.Y - m_vPosVar.Y),
				(m_vPos.Y + m_vPosVar.Y));

			return pVector;
		}

		float GetScaleFactor()
		{
			float fScale = EngineManager.Instance.GetRandomNumber().fastRandFloat(
				(m_fScale - m_fScaleVar),
				(m_fScale + m_fScaleVar));

			// Example: scale 0.3 with variance 0.4 can draw 0.05, which is raised to 0.1.
			if (fScale < 0.1f)
			{
				return 0.1f;
			}

			return fScale;
		}

		float GetEmitAngle()
		{
			float fAngle = m_fEmitAngle;

			if (!m_bIsStatic && (m_pRefPosBody != null))
			{
				// A following emitter adds the reference body's angle, so particles leave in the
				// direction relative to that body.
				fAngle += m_pRefPosBody.GetAngle();
			}

			return EngineManager.Instance.GetRandomNumber().fastRandFloat(
				(fAngle - m_fEmitAngleVar),
				(fAngle + m_fEmitAngleVar));
		}

		float GetAngularVelocity()
		{
			return EngineManager.Instance.GetRandomNumber().fastRandFloat(
				(m_fAngularVelocity - m_fAngularVelocityVar),
				(m_fAngularVelocity + m_fAngularVelocityVar));
		}

		Vector2 GetLinearVelocity(float fAngle)
		{
			float fVelocity = EngineManager.Instance.GetRandomNumber().fastRandFloat(
				(m_fLinearVelocity - m_fLinearVelocityVar),
				(m_fLinearVelocity + m_fLinearVelocityVar));

			// Converts speed and angle in radians to a vector; for example, speed 10 at angle π/2
			// gives about (0, 10).
			return new Vector2()
			{
				X = fVelocity * (float)System.Math.Cos(fAngle),
				Y = fVelocity * (float)System.Math.Sin(fAngle)
			};
		}
	}
}
