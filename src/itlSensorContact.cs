/*
 * Records one sensor overlap as a reusable slot that pairs a sensor fixture with the fixture it
 * touches. The sensor contact listener fills a slot with Init and counts it up and down as engine
 * contacts come and go; a newly built slot starts inactive. The locked fixtures keep the pair as
 * first seen, and the listener's GetSensorContact matches on them, while Other can be reassigned
 * later. The engine contact's fixtures and manifold are copied in so the stored point data follows
 * the engine's.
 */
using System;

using Box2D.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Implode
{
    public class itlSensorContact : Contact
    {
        public Vector2 m_contactPoint = Vector2.Zero;

        /// <summary>
        /// Fixture at time of entry notification
        /// </summary>
        private Fixture m_pSensorLocked;

        /// <summary>
        /// Fixture at time of entry notification
        /// </summary>
        private Fixture m_pOtherLocked;

        /// <summary>
        /// Live pair: Other can be reassigned through its setter, unlike the locked copies used for
        /// lookup.
        /// </summary>
        private Fixture m_pSensor;
        private Fixture m_pOther;

        /// <summary>
        /// Init sets e_contactAdded; the listener stops counting up a contact whose state is
        /// e_contactRemoved.
        /// </summary>
        private ContactState m_eState;

        /// <summary>
        /// Number of engine contacts joining this pair: Init starts it at 1, and the listener adds
        /// one per Add and subtracts one per Remove.
        /// </summary>
        private int m_iContactCount;
        /// <summary>
        /// Marks a slot in use; GetSensorContact skips inactive slots and GetEmptyContact hands
        /// them out.
        /// </summary>
        private bool m_bActive;
        private UInt32 m_iTriggerBodyValid;

        private UInt32 m_iOtherName;

        private bool m_bActiveEnter;
        private bool m_bActiveExit;

        public ContactState State
        {
            get { return m_eState; }
            set { m_eState = value; }
        }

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

        public Fixture SensorLocked
        {
            get { return m_pSensorLocked; }
        }

        public Fixture OtherLocked
        {
            get { return m_pOtherLocked; }
        }

        public Fixture Sensor
        {
            get { return m_pSensor; }
        }

        public Fixture Other
        {
            get { return m_pOther; }
            set { m_pOther = value; }
        }

        public UInt32 TriggerBodyValid
        {
            get { return m_iTriggerBodyValid; }
            set { m_iTriggerBodyValid = value; }
        }

        public UInt32 OtherName
        {
            get { return m_iOtherName; }
        }

        public bool ActiveEnter
        {
            get { return m_bActiveEnter; }
            set { m_bActiveEnter = value; }
        }

        public bool ActiveExit
        {
            get { return m_bActiveExit; }
            set { m_bActiveExit = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public itlSensorContact(Fixture fA, Fixture fB) : base(fA, fB)
        {
            // Init(null, null, null) resets every field, and the lines after override the in-use
            // values, so a new contact starts as a free, inactive slot with count 0.
            Init(null, null, null);

            m_iContactCount = 0;
            m_bActive = false;
            m_bActiveEnter = false;
            m_bActiveExit = false;
        }

        /// <summary>
        /// pOther's body must carry itlPhysicsBodyData as user data, since its Name is read through
        /// a cast; pPoint may be null, which leaves the base fixtures and manifold unchanged.
        /// </summary>
        public void Init(Fixture pSensor, Fixture pOther, Contact pPoint)
        {
            m_pSensor = pSensor;
            m_pOther = pOther;

            m_pSensorLocked = pSensor;
            m_pOtherLocked = pOther;

            m_eState = ContactState.e_contactAdded;
            m_iContactCount = 1;
            m_bActive = true;

            m_iOtherName = 0;

            m_bActiveEnter = false;
            m_bActiveExit = false;

            if (pOther != null)
            {
                m_iOtherName = ((itlPhysicsBodyData)pOther.GetBody().GetUserData()).Name;
            }

            m_iTriggerBodyValid = 0;

            if (pPoint != null)
                copy(pPoint);
        }

        /// <summary>
        /// Takes the engine contact's fixture references and manifold; the listener's Result
        /// refreshes the manifold again later.
        /// </summary>
        private void copy(Contact pPoint)
        {
            _fixtureA = pPoint._fixtureA;
            _fixtureB = pPoint._fixtureB;

            _manifold = pPoint._manifold;
        }
    }
}
