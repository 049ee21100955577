using System.Linq;

using Box2D.XNA;

using Microsoft.Xna.Framework;

namespace Implode
{
    /// <summary>
    /// Keeps one pooled itlSoundContact per touching fixture pair and asks the game manager for a
    /// hit sound once per pair, with the pair's first solver impulse as the contact force.
    /// </summary>
    public class itlSoundContactListener : itlContactListener
    {
        //Size of the pool of sound contacts held by the level; a touch that finds the pool full
        //makes no sound.
        public static int k_maxSoundContacts = Level.k_maxContactPoints >> 2;

        //Variable to store last contact index to improve performance of contacts retrieval
        private static int iLastIndex = 0;

        public itlSoundContactListener() : base()
        {

        }

        public void Add(Contact point)
        {
            itlSoundContact rContact = GetSoundContact(point._fixtureA, point._fixtureB);

            if (rContact == null)
            {
                rContact = GetEmptyContact();

                if (rContact != null)
                {
                    rContact.Init(point);

                    ((itlPhysicsLevel)m_pLevel).ListOfSoundContactsActive.Add(rContact);
                }
            }
            else
            {
                rContact.ContactCount += 1;
            }
        }

        public void Remove(Contact point)
        {
            itlSoundContact rContact = GetSoundContact(point._fixtureA, point._fixtureB);

            if (rContact != null)
            {
                rContact.ContactCount -= 1;

                // Once the last touch of the pair ends, the slot is released; the level drops it
                // from the active list on its next step.
                if (rContact.ContactCount <= 0)
                {
                    rContact.State = ContactState.e_contactRemoved;
                    rContact.Active = false;
                }
            }
        }

        /// <summary>
        /// The force passed on is the sum of the normal impulses at the contact's manifold points
        /// in this step. Only the first result of a pair is sounded; later results only mark it
        /// persisted.
        /// </summary>
        public void Result(Contact point, ref ContactImpulse impulse)
        {
            itlSoundContact rContact = GetSoundContact(point._fixtureA, point._fixtureB);

            if (rContact == null)
            {
                return;
            }

            rContact.copy(point);

            if (rContact.PlayedSound == false)
            {
                float fForce = 0.0f;
                for (int i = 0; i < point._manifold._pointCount; i++)
                {
                    fForce += impulse.normalImpulses[i];
                }

                rContact.PlayedSound = true;

                EngineManager.Instance.GetGameManager().soundContact(fForce, point._fixtureA.GetShape(), point._fixtureB.GetShape());
            }

            rContact.State = ContactState.e_contactPersisted;
        }

        private itlSoundContact GetSoundContact(Fixture pShape1, Fixture pShape2)
        {
            itlSoundContact rCur;

            int iMax = ((itlPhysicsLevel)m_pLevel).ListOfSoundContactsActive.Count;

            for (int i = 0; i < iMax; i++)
            {
                rCur = ((itlPhysicsLevel)m_pLevel).ListOfSoundContactsActive[i];

                if (rCur.Active == true)
                {
                    if (rCur._fixtureA == pShape1 && rCur._fixtureB == pShape2)
                    {
                        return rCur;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches the pool for an inactive slot in a circle, starting at the slot found last
        /// time. It returns null when the pool is full.
        /// </summary>
        private itlSoundContact GetEmptyContact()
        {
            int iCount = k_maxSoundContacts;

            for (int i = 0; i < iCount; i++)
            {
                int iIndex = (iLastIndex + i) % iCount;

                itlSoundContact rCur = ((itlPhysicsLevel)m_pLevel).ListOfSoundContacts[iIndex];

                if (rCur.Active == false)
                {
                    iLastIndex = iIndex;
                    return rCur;
                }
            }

            return null;
        }
    }
}
