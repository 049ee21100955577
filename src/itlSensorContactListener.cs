using System.Linq;

using Box2D.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Implode
{
    public class itlSensorContactListener : itlContactListener
    {
        //This is the absolute maximum number of simultaneous sensor collions that the game allows. 
        //Currently the sensor collisions are quite memory intensive - please set this vlue to the maximum 
        //being used in levels to avoid out of memory  errors
        public static int k_maxSensorContacts = Level.k_maxContactPoints >> 2;

        //Variable to store last contact index to improve performance of contacts retrieval
        private static int iLastIndex = 0;

        public itlSensorContactListener() : base()
        {

        }

        public void Add(Contact point)
        {
            Fixture TriggerShape1 = point._fixtureA;
            Fixture otherShape = point._fixtureB;

            bool bShape1Sensor = false;
            bool bShape2Sensor = false;

            TriggerObjects(point._fixtureA, point._fixtureB, out bShape1Sensor, out bShape2Sensor);

            //None of the interactions relate to sensors
            if (bShape1Sensor == false && bShape2Sensor == false)
            {
                return;
            }

            //Check if point1 is from a trigger - if so then add
            if (bShape1Sensor == false)
            {
                if (bShape2Sensor == true)
                {
                    TriggerShape1 = point._fixtureB;
                    otherShape = point._fixtureA;
                }
            }

            //Link body to slot in list of sensors
            itlSensorContact rContact = GetSensorContact(TriggerShape1, otherShape);

            if (rContact == null)
            {
                rContact = GetEmptyContact();

                if (rContact != null)
                {
                    rContact.Init(TriggerShape1, otherShape, point);

                    ((itlPhysicsLevel)m_pLevel).ListOfSensorContactsActive.Add(rContact);
                }
            }
            else
            {
                // A pair already marked removed is not counted again; its count is left as it is.
                if (rContact.State != ContactState.e_contactRemoved)
                {
                    rContact.ContactCount += 1;
                }
            }

            //Test for reverse case
            if (bShape1Sensor == true && bShape2Sensor == true)
            {
                rContact = GetSensorContact(otherShape, TriggerShape1);

                if (rContact == null)
                {
                    rContact = GetEmptyContact();

                    if (rContact != null)
                    {
                        rContact.Init(otherShape, TriggerShape1, point);

                        ((itlPhysicsLevel)m_pLevel).ListOfSensorContactsActive.Add(rContact);
                    }
                }
                else
                {
                    if (rContact.State != ContactState.e_contactRemoved)
                    {
                        rContact.ContactCount += 1;
                    }
                }
            }
        }

        public void Remove(Contact point)
        {
            Fixture TriggerShape1 = point._fixtureA;
            Fixture otherShape = point._fixtureB;

            bool bShape1Sensor = false;
            bool bShape2Sensor = false;

            TriggerObjects(point._fixtureA, point._fixtureB, out bShape1Sensor, out bShape2Sensor);

            //None of the interactions relate to sensors
            if (bShape1Sensor == false && bShape2Sensor == false)
            {
                return;
            }

            //Check if point1 is from a trigger
            if (bShape1Sensor == false)
            {
                if (bShape2Sensor == true)
                {
                    TriggerShape1 = point._fixtureB;
                    otherShape = point._fixtureA;
                }
            }

            //Link body to slot in list of sensors
            itlSensorContact rContact = GetSensorContact(TriggerShape1, otherShape);

            if (rContact != null)
            {
                // ContactCount can drop to zero here; releasing the slot is left to whoever reads
                // the count.
                rContact.ContactCount -= 1;
            }

            //Test for reverse case
            if (bShape1Sensor == true && bShape2Sensor == true)
            {
                rContact = GetSensorContact(otherShape, TriggerShape1);

                if (rContact != null)
                {
                    rContact.ContactCount -= 1;
                }
            }

        }

        public void Result(Contact point, ref ContactImpulse impulse)
        {
            Fixture shape1 = point._fixtureA;
            Fixture shape2 = point._fixtureB;

            // A pair stored in the order (A, B) is looked up first; otherwise a pair that was stored
            // swapped because B was the sensor is used.
            itlSensorContact rContact = GetSensorContact(shape1, shape2) ?? GetSensorContact(shape2, shape1);

            if (rContact != null)
            {
                rContact._manifold = point._manifold;          
            }
        }

        public void TriggerObjects(Fixture Shape1, Fixture Shape2, out bool bShape1Sensor, out bool bShape2Sensor)
        {
            if (Shape1.GetUserData() != null)
            {
                // A fixture counts as a trigger when its shape data has any sensors or statements.
                // Non-null user data is expected to be itlPhysicsShapeData.
                if (((itlPhysicsShapeData)Shape1.GetUserData()).SensorList.Count != 0 || ((itlPhysicsShapeData)Shape1.GetUserData()).StatementList.Count != 0)
                {
                    bShape1Sensor = true;
                }
                else
                {
                    bShape1Sensor = false;
                }
            }
            else
            {
                bShape1Sensor = false;
            }

            if (Shape2.GetUserData() != null)
            {
                if (((itlPhysicsShapeData)Shape2.GetUserData()).SensorList.Count != 0 || ((itlPhysicsShapeData)Shape2.GetUserData()).StatementList.Count != 0)
                {
                    bShape2Sensor = true;
                }
                else
                {
                    bShape2Sensor = false;
                }
            }
            else
            {
                bShape2Sensor = false;
            }
        }

        private itlSensorContact GetSensorContact(Fixture pSensor, Fixture pOther)
        {
            itlSensorContact rCur;

            int iMax = ((itlPhysicsLevel)m_pLevel).ListOfSensorContactsActive.Count;

            for (int i = 0; i < iMax; i++)
            {
                rCur = ((itlPhysicsLevel)m_pLevel).ListOfSensorContactsActive[i];

                // Inactive slots are skipped even if their fixtures still match.
                if (rCur.Active == true)
                {
                    if (rCur.SensorLocked == pSensor && rCur.OtherLocked == pOther)
                    {
                        return rCur;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Searches the pool for an inactive slot in a circle, starting at the slot found last
        /// time. It returns null when the pool is full, and that contact is then dropped.
        /// </summary>
        private itlSensorContact GetEmptyContact()
        {
            //loop from previous index only
            for (int i = iLastIndex; i < k_maxSensorContacts; i++)
            {
                //If end of array, go to top
                if (i + 1 == k_maxSensorContacts)
                {
                    // The last slot is never handed out. The scan goes on at slot 0, unless it
                    // started there and so has seen every slot.
                    if (iLastIndex == 0)
                    {
                        return null;
                    }
                    i = -1;
                }
                else
                {
                    itlSensorContact rCur = ((itlPhysicsLevel)m_pLevel).ListOfSensorContacts[i];

                    if (rCur.Active == false)
                    {
                        iLastIndex = i;
                        return rCur;
                    }

                    //Ensure that array is looped fully, so stop at last position change
                    if (i + 1 == iLastIndex)
                    {
                        //Exit
                        return null;
                    }
                }
            }

            return null;
        }
    }
}
