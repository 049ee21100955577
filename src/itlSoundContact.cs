/*
 * Extends a Box2D contact with the fields needed to track sound for that contact: a contact state,
 * a count, an active flag and a played-sound flag. Init puts the contact in the just-added state
 * with count 1, active, and no sound played. It can also copy the fixtures and manifold of another
 * contact.
 */
using Microsoft.Xna.Framework;

using Box2D.XNA;

namespace Implode
{
    public class itlSoundContact : Contact
    {
        private ContactState m_eState;
        private int m_iContactCount;
        private bool m_bActive;
        private bool m_bPlayedSound;

        // Accessors
        public int ContactCount
        {
            get { return m_iContactCount; }
            set { m_iContactCount = value; }
        }

        public bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public bool PlayedSound
        {
            get { return m_bPlayedSound; }
            set { m_bPlayedSound = value; }
        }

        public ContactState State
        {
            get { return m_eState; }
            set { m_eState = value; }
        }

        // Inherited
        public itlSoundContact( Fixture A, Fixture B ) : base( A, B )
        {
            // Init sets the count to 1 and marks the contact active, but the next lines override
            // both. A newly built contact therefore starts inactive with count 0, while its state
            // stays e_contactAdded.
            Init( null );
            m_iContactCount = 0;
            m_bActive = false;
            m_bPlayedSound = false;
        }

        public void Init( Contact pPoint )
        {
            m_eState = ContactState.e_contactAdded;
            m_iContactCount = 1;
            m_bActive = true;
            m_bPlayedSound = false;

            if(pPoint != null)
            {
                copy(pPoint);
            }
        }

        public void copy( Contact pPoint )
        {
            // Copies the fixture and manifold fields of pPoint. Other Contact fields are left as
            // they are.
            this._fixtureA = pPoint._fixtureA;
            this._fixtureB = pPoint._fixtureB;
            this._manifold = pPoint._manifold;
        }
    }
}
