/*
 * Holds per-fixture game data for physics shapes: a material index, detectable and active flags, a
 * depth, a unique id, and lists of sensor and statement indices that affect the shape. IsButton
 * asks whether any of those sensors, reached directly or through the actions of linked statements,
 * is triggered by a press-type input on a given fixture.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{

    public class itlPhysicsShapeData
    {
        private byte m_iMaterialIndex;
        private bool m_bDetectable;
        private bool m_bActive = true;
        private System.Collections.Generic.List<short> m_sensorList;  //list of sensors effecting this object
        private System.Collections.Generic.List<short> m_statementList;  //list of statements effecting this object
        private int m_iDepth;
        private uint m_iUniqueId;

        public byte MaterialIndex
        {
            get { return m_iMaterialIndex; }
            set { m_iMaterialIndex = value; }
        }

        public bool Active
        {
            get { return m_bActive; }
            set { m_bActive = value; }
        }

        public bool Detectable
        {
            get { return m_bDetectable; }
            set { m_bDetectable = value; }
        }

        public System.Collections.Generic.List<short> SensorList
        {
            get { return m_sensorList; }
        }
        public System.Collections.Generic.List<short> StatementList
        {
            get { return m_statementList; }
        }


        public int Depth
        {
            get { return m_iDepth; }
            set { m_iDepth = value; }
        }

        public uint UniqueId
        {
            get { return m_iUniqueId; }
            set { m_iUniqueId = value; }
        }

        public itlPhysicsShapeData()
        {
            m_sensorList = new System.Collections.Generic.List<short>();
            m_statementList = new System.Collections.Generic.List<short>();
        }

        /// <summary>
        /// Shares the source's sensor and statement list objects instead of copying them, so adding
        /// to either list changes both shapes. Detectable is not copied and stays false, and
        /// UniqueId is reset to 0.
        /// </summary>
        public itlPhysicsShapeData(itlPhysicsShapeData pCopy)
        {
            m_iMaterialIndex = pCopy.m_iMaterialIndex;
            m_iDepth = pCopy.m_iDepth;
            m_bActive = pCopy.m_bActive;
            m_sensorList = pCopy.m_sensorList;  //list of sensors effecting this object
            m_statementList = pCopy.m_statementList;  //list of statements effecting this object
            m_iUniqueId = 0;
        }

        /// <summary>
        /// Returns true at the first match, and false when both lists are empty.
        /// </summary>
        public bool IsButton(itlPhysicsLevel pLevel, Fixture pSensorShape)
        {
            int iNumSensors = m_sensorList.Count;
            int iCurrentSensor = 0;
            for (iCurrentSensor = 0; iCurrentSensor < iNumSensors; ++iCurrentSensor )
            {
                // An entry of -1 means no sensor and is skipped; other entries go straight to
                // getSensor with no range check here.
                if ( m_sensorList[iCurrentSensor] != -1 )
                {
                    itlPhysicsSensor pSensor = pLevel.getSensor(m_sensorList[iCurrentSensor]);
                    // Any of the three press types counts, and the null and 0 arguments are passed
                    // the same way on both paths.
                    if (pSensor.isTriggered(itlPhysicsSensor.InputType.INPUT_PRESS_DOWN, pSensorShape, null, pLevel, 0) ||
                        pSensor.isTriggered(itlPhysicsSensor.InputType.INPUT_PRESS_UP, pSensorShape, null, pLevel, 0) ||
                        pSensor.isTriggered(itlPhysicsSensor.InputType.INPUT_PRESS_DOWN_AND_UP, pSensorShape, null, pLevel, 0))
                    {
                        return true;
                    }
                }
            }

            int iNumStatements = m_statementList.Count;
            int iNumActions = 0;
            for ( int i = 0; i < iNumStatements; ++i )
            {

                // Each statement index selects from ListOfStatements, and its action list is built
                // against the level's current variables, so the result can change as those
                // variables change.
                System.Collections.Generic.List<short> pActionList = pLevel.ListOfStatements[m_statementList[i]].buildActionList(pLevel.ListOfVariables);
                iNumActions = pActionList.Count;
                for (int j = 0; j < iNumActions; ++j)
                {
                    int iActionSensor = pActionList[j];
                    
                    // Action entries outside 0 to ListOfSensors.Count - 1 are ignored rather than
                    // looked up; with 3 sensors, an entry of 3 or -1 is skipped.
                    if (iActionSensor >= 0 && iActionSensor < pLevel.ListOfSensors.Count )
                    {
                        itlPhysicsSensor pSensor = pLevel.ListOfSensors[iActionSensor];
                        if (pSensor.isTriggered(itlPhysicsSensor.InputType.INPUT_PRESS_DOWN, pSensorShape, null, pLevel, 0) ||
                            pSensor.isTriggered(itlPhysicsSensor.InputType.INPUT_PRESS_UP, pSensorShape, null, pLevel, 0) ||
                            pSensor.isTriggered(itlPhysicsSensor.InputType.INPUT_PRESS_DOWN_AND_UP, pSensorShape, null, pLevel, 0))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }

}
