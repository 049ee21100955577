/*
 * Tracks physics contacts that involve AI actors, keeping one pooled AiContact record per ordered
 * pair of fixtures. Add finds the AI actor on either fixture. It then either raises the count of a
 * matching record in the level's AiContactsActive list, or claims an inactive slot from
 * ListOfAiContacts and registers that record with the actor. Persist refreshes matching records
 * and passes them to their actors, and Remove lowers their counts. When both fixtures belong to AI
 * actors, each actor gets its own record with the roles reversed.
 */
using System;
using System.Collections.Generic;

using Box2D.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using EngineManager = Implode.EngineManager;

namespace Implode
{
	/// <summary>
	/// AI contact Class.
	/// </summary>
    public class AiContact
    {
        /// <summary>
        /// The Locked copies are set to the same fixtures in Init and are the pair that the
        /// listener's lookups compare against.
        /// </summary>
        private Fixture m_pActorShape;
        private Fixture m_pOtherShape;
		private Fixture m_pActorShapeLocked;
        private Fixture m_pOtherShapeLocked;
        private itlAiActor m_pActorSelf;
        private itlAiActor m_pActorOther;
		/// <summary>
		/// Init starts this at 1, each repeat Add of the same pair adds one, and each Remove
		/// subtracts one.
		/// </summary>
		private int m_iContactCount;
		private bool m_bActive;
		private Vector2 m_vNormal = new Vector2();
		private Vector2 m_vPosition = new Vector2();

		// access
        public Fixture ActorShape { get { return m_pActorShape; } } 
        public Fixture OtherShape { get { return m_pOtherShape; } }
		public Fixture ActorShapeLocked { get { return m_pActorShapeLocked; } } 
        public Fixture OtherShapeLocked { get { return m_pOtherShapeLocked; } }
        public itlAiActor ActorSelf { get { return m_pActorSelf; } }
        public itlAiActor ActorOther { get { return m_pActorOther; } }
		public int ContactCount {
			get { return m_iContactCount; }
			set { m_iContactCount = value; }
		}
		public bool Active {
			get { return m_bActive; }
			set { m_bActive = value; }
		}
	
		public AiContact()
		{
		}

        public AiContact(Fixture actor, Fixture other, itlAiActor actorSelf, itlAiActor actorOther, Contact point)
		{
			Init(actor, other, actorSelf, actorOther, point);
		}

        /// <summary>
        /// Claims this record for a new pair: it is marked active with a count of 1, and its
        /// position and normal are taken from the contact at once. InitPersist reads m_pActorShape,
        /// so it must run after the shapes are set.
        /// </summary>
        public void Init(Fixture actor, Fixture other, itlAiActor actorSelf, itlAiActor actorOther, Contact point)
		{
			m_pActorShape = actor;
			m_pOtherShape = other;
			m_pActorShapeLocked = actor;
			m_pOtherShapeLocked = other;
			m_pActorSelf = actorSelf;
			m_pActorOther = actorOther;
			m_bActive = true;
			m_iContactCount = 1;
			InitPersist(point);
		}

        /// <summary>
        /// The normal points from the body's world centre to the contact's first world point; if
        /// both match, normalizing gives no usable direction.
        /// </summary>
        public void InitPersist(Contact point)
		{
            // The stored position is the manifold's local point, while the normal below is built
            // in world space.
            m_vPosition = point._manifold._localPoint;
            WorldManifold worldManifold;
            point.GetWorldManifold(out worldManifold);
            m_vNormal = worldManifold._points[0] - m_pActorShape.GetBody().GetWorldCenter();
			m_vNormal.Normalize();
		}
    }

	/// <summary>
	/// AI contact listener.
	/// This is the contact management, using the engine's and Box2D's contact test.
	/// This is separate from the other contact listeners.
	/// </summary>
    public class itlAiContactListener : itlContactListener
    {
        /// <summary>
        /// This is where the next free-slot search starts. Being static, it is shared by every
        /// listener instance and starts at 0.
        /// </summary>
        static int iLastIndex;

        public void Add(Contact point)
        {
            itlPhysicsLevel l_level = (itlPhysicsLevel)m_pLevel;

			//  set actors
			Fixture pActorOne = point._fixtureA;
			Fixture pActorTwo = point._fixtureB;

			//  get the actors
            itlAiActor pAiActorOne = l_level.GetActorManager().GetActor(point._fixtureA.GetBody(), point._fixtureA);
            itlAiActor pAiActorTwo = l_level.GetActorManager().GetActor(point._fixtureB.GetBody(), point._fixtureB);

			//  exit on null
            if (null == pAiActorOne && null == pAiActorTwo)
            {
                return;
            }

			//  exit on sensor
			if( null!= pAiActorOne && (true == point._fixtureA.IsSensor()) || null != pAiActorTwo && (true == point._fixtureB.IsSensor()))
			{
				return;
			}
			
			//  switch (if needed)
            if (null == pAiActorOne && null != pAiActorTwo)
            {
                pActorOne = point._fixtureB;
                pActorTwo = point._fixtureA;
                pAiActorOne = pAiActorTwo;
                pAiActorTwo = null;
            }
			
			//  ckeck the existing contacts
            int nPrevContact = GetContact(pActorOne, pActorTwo);
            if (nPrevContact < 0)
            {
                nPrevContact = GetEmptyContact();
                AiContact pAiContact = l_level.ListOfAiContacts[nPrevContact];
                pAiContact.Init(pActorOne, pActorTwo, pAiActorOne, pAiActorTwo, point);
                l_level.AiContactsActive.Add(pAiContact);
                pAiActorOne.Add(pAiContact);
            }
            else
            {
                l_level.AiContactsActive[nPrevContact].ContactCount += 1;
            }
			
			//  if both contacts are actors
            if (null != pAiActorOne && null != pAiActorTwo)
            {
                nPrevContact = GetContact(pActorTwo, pActorOne);
                if (nPrevContact < 0)
                {
                    nPrevContact = GetEmptyContact();
                    AiContact pAiContact = l_level.ListOfAiContacts[nPrevContact];
                    pAiContact.Init(pActorTwo, pActorOne, pAiActorTwo, pAiActorOne, point);
                    l_level.AiContactsActive.Add(pAiContact);
                    pAiActorTwo.Add(pAiContact);
                }
                else
                {
                    l_level.AiContactsActive[nPrevContact].ContactCount += 1;
                }
            }
        }

        /// <summary>
        /// Box2D's fixture order may differ from the order stored in Add, so both orderings are
        /// looked up. For two actors, both records are refreshed and each actor receives its own.
        /// </summary>
        public void Persist(Contact point)
        {
            itlPhysicsLevel l_level = (itlPhysicsLevel)m_pLevel;
            List<AiContact> listActiveContacts = l_level.AiContactsActive;

			//  update the first collision shape (inverts if needed)
			int nUpdatedContact = GetContact(point._fixtureA, point._fixtureB);
			if( nUpdatedContact >= 0)
			{
				listActiveContacts[nUpdatedContact].InitPersist(point);
				listActiveContacts[nUpdatedContact].ActorSelf.Persist(listActiveContacts[nUpdatedContact]);
			}

			//  update the other collision shape (inverts if needed)
			nUpdatedContact = GetContact(point._fixtureB, point._fixtureA);
			if( nUpdatedContact >= 0)
			{
				listActiveContacts[nUpdatedContact].InitPersist(point);
				listActiveContacts[nUpdatedContact].ActorSelf.Persist(listActiveContacts[nUpdatedContact]);
			}
        }

        /// <summary>
        /// Only the counts change here; the records stay active and in AiContactsActive. Both
        /// orderings are tried for the same reason as in Persist.
        /// </summary>
        public void Remove(Contact point)
        {
            itlPhysicsLevel l_level = (itlPhysicsLevel)m_pLevel;
            // set actors
            Fixture pActorOne = point._fixtureA;
            Fixture pActorTwo = point._fixtureB;

			//  check the existing contacts and decriment the contact count
            int nPrevContact = GetContact(pActorOne, pActorTwo);
            if (nPrevContact >= 0)
            {
                AiContact pAiContact = l_level.AiContactsActive[nPrevContact];
                pAiContact.ContactCount -= 1;
            }

			//  check the existing contacts and decriment the contact count (reverse if needed)
            nPrevContact = GetContact(pActorTwo, pActorOne);
            if (nPrevContact >= 0)
            {
                AiContact pAiContact = l_level.AiContactsActive[nPrevContact];
                pAiContact.ContactCount -= 1;
            }
        }

        /// <summary>
        /// Finds the first active record whose locked shapes match by reference in this exact
        /// order, so (a, b) and (b, a) are different keys. Returns -1 when none matches.
        /// </summary>
        private int GetContact(Fixture actor, Fixture other)
        {
            itlPhysicsLevel l_level = (itlPhysicsLevel)m_pLevel;
			AiContact contact;

			//  this is getting ***updating*** the active contacts
			int iCount = l_level.AiContactsActive.Count;
			for (int i = 0; i < iCount; i++)
			{
				contact = l_level.AiContactsActive[i];
				if (contact.Active && contact.ActorShapeLocked == actor && contact.OtherShapeLocked == other)
				{
					return i;
				}
			}

            return -1;
        }



        /// <summary>
        /// Scans the pool for an inactive slot starting at iLastIndex, and stores the found index
        /// there so the next search resumes from it. For example, with iLastIndex 4 and slots 4 and
        /// 5 active, the scan returns 6 and sets iLastIndex to 6.
        /// </summary>
        private int GetEmptyContact()
        {
			itlPhysicsLevel l_level = (itlPhysicsLevel)m_pLevel;
			
            for (int i=iLastIndex; i < Level.k_maxContactPoints; i++)
            {
                // Reaching the last slot restarts the scan near the start of the pool, and -1 is
                // returned once the scan reaches the slot just before iLastIndex.
                if (i + 1 == Level.k_maxContactPoints)
                {
                    i = 0;
                }
                else
                {
                    if (i + 1 == iLastIndex)
                    {
                        return -1;
                    }
                    AiContact contact = l_level.ListOfAiContacts[i];
                    if (!contact.Active)
                    {
                        iLastIndex = i;
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
