/*
 * Loads one trigger description from a level file and then reacts to contact and input events on
 * the fixture it is attached to. createInstance reads every field in a fixed binary order; the
 * private constructor means instances only come from there. RunStatementsActions and initAction
 * are the entry points: they use isTriggered, isInputValid and getTriggerFilterBody to decide
 * whether an event counts, then call performTimedAction. performTimedAction either runs
 * performAction at once or, when a timer is set, fills a TimedSensorAction slot in the level.
 * performBehaviour applies a force to each body that reaches it while that body is not already in
 * m_behaviourList. The static fields are shared by every sensor instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using ELVEVIO;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    

    /// <summary>
    /// One sensor record: a filter on which bodies count, a continuous force behaviour, an input
    /// kind that must match the event, and an action with float and integer parameters whose
    /// meaning depends on the action.
    /// </summary>
    public class itlPhysicsSensor
    {
        /// <summary>
        /// Slot index where performTimedAction starts its search for a free timed action; shared by
        /// all sensors and moved forward to each free slot it finds, so later searches skip slots
        /// that were just filled.
        /// </summary>
        private static int iTimedSensorActionLastIndex = 0;
        /// <summary>
        /// Count of m_actionBodies, set near the start of performAction before the switch; being
        /// static it is shared by every instance and overwritten on each call.
        /// </summary>
        private static int iActionSize;
        /// <summary>
        /// Count of m_actionGraphics, set alongside iActionSize and likewise shared and overwritten
        /// on each performAction call.
        /// </summary>
        private static int iGraphicSize;

        /// <summary>
        /// Checked by getTriggerFilterBody; only TRIGGER_ON_NAME, TRIGGER_ON_ALL and
        /// TRIGGER_ON_NOT_NAME have a check there, so TRIGGER_ON_PLAYER and TRIGGER_ON_NONPLAYER
        /// pass any other body through.
        /// </summary>
        public enum FilterType
        {
            TRIGGER_ON_PLAYER,
            TRIGGER_ON_NONPLAYER,
            TRIGGER_ON_NAME,
            TRIGGER_ON_ALL,
            TRIGGER_ON_NOT_NAME
        };

        /// <summary>
        /// Read by performBehaviour; FORCE_NONE and LASER return before any force is computed, the
        /// rest push the body inside the sensor.
        /// </summary>
        public enum BehaviourType
        {
            FORCE_NONE,
            FORCE_DIRECTIONAL,
            FORCE_INWARD,
            FORCE_OUTWARD,
            LASER,
            FORCE_SLOWDOWN
        };

        /// <summary>
        /// Used both as the sensor's configured input (m_eInput) and as the kind of event passed to
        /// isInputValid and isTriggered; the configured value is cast from a file byte, so the
        /// order of members matches the stored numbers.
        /// </summary>
        public enum InputType
        {
            INPUT_NONE,
            INPUT_ENTER,
            INPUT_EXIT,
            INPUT_ENTER_AND_EXIT,
            INPUT_PRESS_DOWN,
            INPUT_PRESS_UP,
            INPUT_PRESS_DOWN_AND_UP,
            INPUT_ENTER_ONCE,
            INPUT_EXIT_ONCE,
            INPUT_SWIPE_THROUGH,
            INPUT_SHAKE,
            INPUT_ENTER_ACTIVE,//itlPhysicsSensor::INPUT_ENTER
            INPUT_EXIT_ACTIVE//itlPhysicsSensor::INPUT_EXIT
        };

        /// <summary>
        /// Values are fixed because the action is cast from a file byte; numbers with no member
        /// here (such as 20, 21 or 40) still cast, match no case and fall to the default branch of
        /// performAction, doing nothing.
        /// </summary>
        public enum ActionType
        {
            ACTION_NONE = 0,
            ACTION_TURN_ON_MOTOR = 1,
            ACTION_TURN_OFF_MOTOR = 2,
            ACTION_TOGGLE_MOTOR = 3,
            ACTION_SET_MOTOR_FORWARD = 4,
            ACTION_SET_MOTOR_REVERSE = 5,
            ACTION_TOGGLE_MOTOR_DIRECTION = 6,
            ACTION_REMOVE_BODY = 7,
            ACTION_SEPERATE_BODY = 8,
            ACTION_SET_VISIBLE = 9,
            ACTION_SET_INVISIBLE = 10,
            ACTION_TELEPORT_OTHER = 11,
            ACTION_LOAD_LEVEL = 12,
            ACTION_PLAY_SOUND = 13,
            ACTION_STOP_SOUND = 14,
            ACTION_FADE_MUSIC = 15,
            ACTION_TURN_OFF_SENSOR = 16,
            ACTION_TURN_ON_SENSOR = 17,
            ACTION_TOGGLE_SENSOR = 18,
            ACTION_SHOW_SCREEN = 19,
            ACTION_SLEEP_BODY = 22,
            ACTION_WAKE_UP_BODY = 23,
            ACTION_TURN_ON_PARTICLE_GENERATOR = 24,
            ACTION_TURN_OFF_PARTICLE_GENERATOR = 25,
            ACTION_TOGGLE_PARTICLE_GENERATOR = 26,
            ACTION_REGION_SLEEP_BODIES = 30,
            ACTION_REGION_WAKE_BODIES = 31,
            ACTION_REGION_REMOVE_BODIES = 32,
            ACTION_REMOVE_JOINTS_ON_BODY = 34,
            ACTION_SET_LAYER_PROPERTIES = 35,
            ACTION_SET_TEXTURE = 36,
            ACTION_SET_MATERIAL = 37,
            ACTION_CAMERA_SHAKE = 38,
            ACTION_TOGGLE_VISIBLITY = 39,
            ACTION_SET_VARIABLE = 41,
            ACTION_CHANGE_VARIABLE = 42,
            ACTION_TOGGLE_VARIABLE = 43,
            ACTION_SET_CAMERA_ZOOM = 44,
            ACTION_CAMERA_BOUNDS = 45,
            ACTION_DISPLAY_TEXT = 46,
            ACTION_CUSTOM_ACTION = 47,
            ACTION_SET_ALPHA = 48,
            ACTION_FADE_ALPHA = 49,
            ACTION_SET_VARIABLE_RANDOM = 50,
            ACTION_SET_FORCE = 51,
            ACTION_SET_CONTACT_FORCE = 52,
            ACTION_TIMER_START = 53,
            ACTION_TIMER_PAUSE = 54,
            ACTION_TIMER_STOP = 55,
            ACTION_TIMER_SET = 56,
            ACTION_TIMER_RESUME = 57,
            ACTION_CLEAR_TEXT = 58,
            ACTION_SET_FILTER_DATA = 59,
            ACTION_SET_SLINGSHOT_START = 60,
            ACTION_SLINGSHOT_FIRE = 61,
            ACTION_CAMERA_PAN_TO_BODY = 62,
            ACTION_CAMERA_PAN_TO_REGION = 63,
            ACTION_CAMERA_PAN_TO_ACTOR = 64,
            ACTION_MESSAGE_ACTOR = 65,
            ACTION_PLAY_MUSIC = 66,
            ACTION_STOP_MUSIC = 67,
            ACTION_ENABLE_INPUT = 68,
            ACTION_DISABLE_INPUT = 69,
            ACTION_TOGGLE_ALPHA = 70
        };
        /// <summary>
        /// Settable position of this sensor; this class stores it but does not read it.
        /// </summary>
        int m_iIndex;
        public int Index{
            get { return m_iIndex;}
            set { m_iIndex = value; }
        }
        /// <summary>
        /// Read only through Filter outside the class and by getTriggerFilterBody inside it.
        /// </summary>
        FilterType m_eFilter;
        public FilterType Filter
        {
            get { return m_eFilter; }
        }
        BehaviourType m_eBehaviour;
        InputType m_eInput;
        ActionType m_eAction;
        /// <summary>
        /// Behaviour parameters: for FORCE_DIRECTIONAL [0] and [1] are a unit direction after
        /// createInstance and [2] the strength; for the inward, outward and slowdown forces [0] is
        /// the strength.
        /// </summary>
        float[] m_pParams;
        /// <summary>
        /// Float action parameters, null when the file gives none; the meaning of each slot depends
        /// on m_eAction, and cases that read [0] or [1] without checking m_iNumActionParams rely on
        /// the level data supplying them.
        /// </summary>
        float[] m_pActionParams;
        /// <summary>
        /// Integer action parameters, null when the file gives none; ACTION_LOAD_LEVEL reads the
        /// level name from [0], and ACTION_SHOW_SCREEN and ACTION_CUSTOM_ACTION forward the whole
        /// array.
        /// </summary>
        uint[] m_pActionParamsInts;
        /// <summary>
        /// Hashed name compared with iOtherName in getTriggerFilterBody for the name-based filters.
        /// </summary>
        uint m_sTriggerBodyName;
        /// <summary>
        /// Hashed name used as the lookup key for action bodies and graphics, and also for regions,
        /// particle generators, timers and actors; the hashes of "other" and "self", and 0, select
        /// the contacting or sensor body when no body has this name.
        /// </summary>
        uint m_sActionBodyName;
        bool m_bStartOn;
        /// <summary>
        /// Length of m_pActionParams; most cases check it before indexing the array.
        /// </summary>
        uint m_iNumActionParams;
        uint m_iNumParams;
        uint m_iNumIntActionParams;
        /// <summary>
        /// When greater than zero the action is delayed through a TimedSensorAction with this value
        /// as its Duration; zero or less runs the action immediately.
        /// </summary>
        int m_iTimer;
        /// <summary>
        /// Scratch list reused by every performAction call: cleared and refilled at its start, so
        /// its contents are valid only during that call.
        /// </summary>
        List<Body> m_actionBodies;
        /// <summary>
        /// Graphics counterpart of m_actionBodies, cleared and refilled the same way on each
        /// performAction call.
        /// </summary>
        List<itlRenderObject> m_actionGraphics;

        /// <summary>
        /// Bodies that have already received this sensor's behaviour force; performBehaviour
        /// returns early for any body already here. Entries are only added in this class, and
        /// BehaviourList exposes the list to other code.
        /// </summary>
        List<Body> m_behaviourList;
        public List<Body> BehaviourList{
            get { return m_behaviourList;}
        }

        /// <summary>
        /// Private so that every instance comes from createInstance, which reads all fields from
        /// the file.
        /// </summary>
        private itlPhysicsSensor(){}
        ~itlPhysicsSensor()
        {
            itlUtil.SAFE_DELETE(m_pParams);
            itlUtil.SAFE_DELETE(m_pActionParams);
            itlUtil.SAFE_DELETE(m_pActionParamsInts);
            itlUtil.SAFE_DELETE(m_behaviourList);
        }

        /// <summary>
        /// Reads in this exact order: filter byte, behaviour byte, trigger name, action body name,
        /// timer, a short count of behaviour floats, input byte, action byte, a short count of
        /// action floats, then a short count of action ints; changing the order or a field width
        /// misreads every later field of the level file.
        /// </summary>
        public static itlPhysicsSensor createInstance(FileIO pFile)
        {
            itlPhysicsSensor pInst = new itlPhysicsSensor();
		    if(pInst == null ) {return null;}
            pInst.m_actionBodies = new List<Body>();
            pInst.m_actionGraphics = new List<itlRenderObject>();

		    pInst.m_eFilter = (FilterType) pFile.readByte();
		    pInst.m_eBehaviour = (BehaviourType) pFile.readByte();
		    pInst.m_sTriggerBodyName = pFile.readInt();
		    pInst.m_sActionBodyName = pFile.readInt();
            pInst.m_iTimer = (int) pFile.readInt();
		
		    uint iNumParams = pFile.readShort();
            pInst.m_iNumParams = iNumParams;
		    // The behaviour array is always allocated, even with zero length, unlike the two
		    // action arrays below, which stay null when their count is zero.
		    pInst.m_pParams = new float[iNumParams];

		    int i;
            for ( i = 0; i < iNumParams; i++ )
		    {
			    pInst.m_pParams[i] = pFile.readFloat();
		    }
		
		    //read action
		    pInst.m_eInput = (InputType) pFile.readByte();
		    pInst.m_eAction = (ActionType) pFile.readByte();
		
		    iNumParams = pFile.readShort();
            pInst.m_iNumActionParams = iNumParams;
            // With a count of zero m_pActionParams stays null, so any action case that indexes it
            // needs a nonzero count in the file.
            if (iNumParams != 0)
            {
                pInst.m_pActionParams = new float[iNumParams];
                for (i = 0; i < iNumParams; i++)
                {
                    pInst.m_pActionParams[i] = pFile.readFloat();
                }
            }

            iNumParams = pFile.readShort();
            pInst.m_iNumIntActionParams = iNumParams;
            if (iNumParams != 0)
            {
                pInst.m_pActionParamsInts = new uint[iNumParams];
                for (i = 0; i < iNumParams; i++)
                {
                    pInst.m_pActionParamsInts[i] = pFile.readInt();
                }
            }
		    // Starts empty; performBehaviour fills it as bodies receive the force.
		    pInst.m_behaviourList = new List<Body>();
		    // Normalising once at load means performBehaviour only scales by m_pParams[2]; for
		    // example a stored (3, 4) becomes (0.6, 0.8). This case reads [0] and [1], so a
		    // directional sensor needs at least two behaviour parameters.
		    if ( pInst.m_eBehaviour == BehaviourType.FORCE_DIRECTIONAL )
		    {
			    Vector2 vDir = new Vector2(pInst.m_pParams[0],pInst.m_pParams[1]);
			    vDir.Normalize();
			    pInst.m_pParams[0] = vDir.X;
			    pInst.m_pParams[1] = vDir.Y;
		    }
		
		    return pInst;
        }

        /// <summary>
        /// Carries out the configured action once: it resolves the target bodies and graphics by
        /// m_sActionBodyName through the level, falls back to the contacting or sensor body when
        /// none is found, and then switches on m_eAction. Called directly from performTimedAction
        /// when there is no timer.
        /// </summary>
        public void performAction( ContactState eState, Fixture pSensor, Fixture pOther, Contact pPoint, itlPhysicsLevel pLevel)
        {
            Body sensorBody = null;
	        if ( pSensor != null )
	        {
		        sensorBody = pSensor.GetBody();
	        }

	        Body pOtherBodies = null;
	        if ( pOther!= null )
	        {
		        pOtherBodies = pOther.GetBody();
	        }

	        // Returning before the lookups means a sensor with no action does not touch the
	        // level's body and graphic lists.
	        if ( m_eAction == ActionType.ACTION_NONE )
		        return;
            // The lists are member fields reused across calls, so they are cleared before the
            // level appends the current matches to them.
            m_actionBodies.Clear();
	        //get action bodies
	        pLevel.GetPhysicsBodies( m_sActionBodyName, ref m_actionBodies );
            m_actionGraphics.Clear();
	        //get graphics objects
	        pLevel.GetGraphicObjects( m_sActionBodyName, ref m_actionGraphics );

	        //check to see if any physicsbodies found
	        //revert back to default other or self bodies
	        itlPhysicsLayer pLayer;
	        // Fallback when no body carries the action name: the hash of "other" targets the
	        // contacting body, the hash of "self" or a name of 0 targets the sensor's own body. If
	        // the needed fixture is null the lists stay empty and the loops below do nothing.
	        if ( m_actionBodies.Count() == 0 )
	        {
		        //check to see if looking for other body
		        if ( m_sActionBodyName == elvevioHash.hashValue("other") )
		        {
			        //other was not asking for a specific body name
			        if ( pOtherBodies != null )
			        {
				        m_actionBodies.Add( pOtherBodies );
				        // Render objects for the fallback body are taken only from the physics
				        // layer, found through getPhysicsLayerIndex.
				        pLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];
				        pLayer.getRenderObjects( pOtherBodies, pOther, ref m_actionGraphics );
			        }

		        }
		        else if ( m_sActionBodyName == elvevioHash.hashValue("self") || m_sActionBodyName == 0 )
		        {
			        if ( sensorBody != null )
			        {
				        m_actionBodies.Add( sensorBody );
				        pLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];
				        pLayer.getRenderObjects( sensorBody, pSensor, ref m_actionGraphics );
			        }
		        }
	        }

	        //action performed when pOther touches the trigger sensor
	        JointEdge jl = null;
	        Joint pJoint = null;
	        Vector2 vJointMidPos = new Vector2(0,0);
	        Fixture pShape = null;
	        // Counts are taken once here, after all lookups and fallbacks, and bound the loops in
	        // the cases below.
	        iActionSize = m_actionBodies.Count();
            iGraphicSize = m_actionGraphics.Count();
	        int i = 0;
	
	        switch(m_eAction)
	        {
	        // Walks each body's joint edges; revolute and prismatic joints get their motor enabled
	        // and their speed set to action parameter [0], other joint types are left alone, and
	        // an edge with a null joint ends the walk. The body is then woken so a sleeping body
	        // reacts to the motor.
	        case ActionType.ACTION_TURN_ON_MOTOR:
                    for (i = 0; i < iActionSize; i++)
                    {
                        if (m_actionBodies[i] != null)
                        {
                            jl = m_actionBodies[i].GetJointList();
                            while (jl != null)
                            {
                                pJoint = jl.Joint;
                                if (pJoint != null)
                                {
                                    if (pJoint.JointType == JointType.Revolute)
                                    {
                                        RevoluteJoint pRevoluteJoint = (RevoluteJoint)pJoint;
                                        pRevoluteJoint.EnableMotor(true);
                                        pRevoluteJoint._motorSpeed = m_pActionParams[0];
                                    }
                                    else if (pJoint.JointType == JointType.Prismatic)
                                    {
                                        PrismaticJoint pPrismaticJoint = (PrismaticJoint)pJoint;
                                        pPrismaticJoint.EnableMotor(true);
                                        pPrismaticJoint._motorSpeed = m_pActionParams[0];
                                    }
                                    jl = jl.Next;
                                }
                                else
                                {
                                    jl = null;
                                }
                            }
                            m_actionBodies[i].SetAwake(true);
                        }
                    }
                    return;
	        // Disables the motor and zeroes its speed on revolute and prismatic joints; unlike the
	        // other motor cases this one does not wake the body.
	        case ActionType.ACTION_TURN_OFF_MOTOR:
                    for (i = 0; i < iActionSize; i++)
                    {
                        if (m_actionBodies[i] != null)
                        {
                            jl = m_actionBodies[i].GetJointList();
                            while (jl != null)
                            {
                                pJoint = jl.Joint;
                                if (pJoint != null)
                                {
                                    if (pJoint.JointType == JointType.Revolute)
                                    {
                                        RevoluteJoint pRevoluteJoint = (RevoluteJoint)pJoint;
                                        pRevoluteJoint.EnableMotor(false);
                                        pRevoluteJoint._motorSpeed = 0.0f;
                                    }
                                    else if (pJoint.JointType == JointType.Prismatic)
                                    {
                                        PrismaticJoint pPrismaticJoint = (PrismaticJoint)pJoint;
                                        pPrismaticJoint.EnableMotor(false);
                                        pPrismaticJoint._motorSpeed = 0.0f;
                                    }
                                    jl = jl.Next;
                                }
                                else
                                {
                                    jl = null;
                                }
                            }
                        }
                    }
                    return;
	        // Flips each motor's enabled state and reads it back: a motor that is now on gets
	        // speed parameter [0] and its body is woken, one that is now off gets speed 0.
	        case ActionType.ACTION_TOGGLE_MOTOR:
                    for (i = 0; i < iActionSize; i++)
                    {
                        if (m_actionBodies[i] != null)
                        {
                            jl = m_actionBodies[i].GetJointList();
                            while (jl != null)
                            {
                                pJoint = jl.Joint;
                                if (pJoint != null)
                                {
                                    if (pJoint.JointType == JointType.Revolute)
                                    {
                                        RevoluteJoint pRevoluteJoint = (RevoluteJoint)pJoint;
                                        pRevoluteJoint.EnableMotor(!pRevoluteJoint.IsMotorEnabled());

                                        if (pRevoluteJoint.IsMotorEnabled())
                                        {
                                            pRevoluteJoint._motorSpeed = m_pActionParams[0];
                                            m_actionBodies[i].SetAwake(true);
                                        }
                                        else
                                        {
                                            pRevoluteJoint._motorSpeed = 0.0f;
                                        }
                                    }
                                    else if (pJoint.JointType == JointType.Prismatic)
                                    {
                                        PrismaticJoint pPrismaticJoint = (PrismaticJoint)pJoint;
                                        pPrismaticJoint.EnableMotor(!pPrismaticJoint.IsMotorEnabled());
                                        if (pPrismaticJoint.IsMotorEnabled())
                                        {
                                            pPrismaticJoint._motorSpeed = m_pActionParams[0];
                                            m_actionBodies[i].SetAwake(true);
                                        }
                                        else
                                        {
                                            pPrismaticJoint._motorSpeed = 0.0f;
                                        }
                                    }
                                    jl = jl.Next;
                                }
                                else
                                {
                                    jl = null;
                                }
                            }
                        }
                        m_actionBodies[i].SetAwake(true);

                    }
                    return;
	        // Takes the absolute speed, keeping the magnitude: -3 becomes 3 and 3 stays 3. The
	        // motor's enabled state is not changed, and a speed of 0 stays 0.
	        case ActionType.ACTION_SET_MOTOR_FORWARD:
                    for (i = 0; i < iActionSize; i++)
                    {
                        if (m_actionBodies[i] != null)
                        {
                            jl = m_actionBodies[i].GetJointList();
                            while (jl != null)
                            {
                                pJoint = jl.Joint;
                                if (pJoint != null)
                                {
                                    if (pJoint.JointType == JointType.Revolute)
                                    {
                                        RevoluteJoint pRevoluteJoint = (RevoluteJoint)pJoint;
                                        pRevoluteJoint._motorSpeed = Math.Abs(pRevoluteJoint._motorSpeed);
                                    }
                                    else if (pJoint.JointType == JointType.Prismatic)
                                    {
                                        PrismaticJoint pPrismaticJoint = (PrismaticJoint)pJoint;
                                        pPrismaticJoint._motorSpeed = Math.Abs(pPrismaticJoint._motorSpeed);
                                    }
                                    jl = jl.Next;
                                }
                                else
                                {
                                    jl = null;
                                }
                            }
                            m_actionBodies[i].SetAwake(true);

                        }
                    }
                    return;
	        // Forces the speed negative with the same magnitude: 3 becomes -3 and -3 stays -3.
	        case ActionType.ACTION_SET_MOTOR_REVERSE:
                    for (i = 0; i < iActionSize; i++)
                    {
                        if (m_actionBodies[i] != null)
                        {
                            jl = m_actionBodies[i].GetJointList();
                            while (jl != null)
                            {
                                pJoint = jl.Joint;
                                if (pJoint != null)
                                {
                                    if (pJoint.JointType == JointType.Revolute)
                                    {
                                        RevoluteJoint pRevoluteJoint = (RevoluteJoint)pJoint;
                                        pRevoluteJoint._motorSpeed = -Math.Abs(pRevoluteJoint._motorSpeed);
                                    }
                                    else if (pJoint.JointType == JointType.Prismatic)
                                    {
                                        PrismaticJoint pPrismaticJoint = (PrismaticJoint)pJoint;
                                        pPrismaticJoint._motorSpeed = -Math.Abs(pPrismaticJoint._motorSpeed);
                                    }
                                    jl = jl.Next;
                                }
                                else
                                {
                                    jl = null;
                                }
                            }
                            m_actionBodies[i].SetAwake(true);
                        }
                    }
                    return;
	        // Negates the current speed, so 2 becomes -2 and -2 becomes 2; a speed of 0 is
	        // unchanged.
	        case ActionType.ACTION_TOGGLE_MOTOR_DIRECTION:
                    for (i = 0; i < iActionSize; i++)
                    {
                        if (m_actionBodies[i] != null)
                        {
                            jl = m_actionBodies[i].GetJointList();
                            while (jl != null)
                            {
                                pJoint = jl.Joint;
                                if (pJoint != null)
                                {
                                    if (pJoint.JointType == JointType.Revolute)
                                    {
                                        RevoluteJoint pRevoluteJoint = (RevoluteJoint)pJoint;
                                        pRevoluteJoint._motorSpeed = -pRevoluteJoint._motorSpeed;
                                    }
                                    else if (pJoint.JointType == JointType.Prismatic)
                                    {
                                        PrismaticJoint pPrismaticJoint = (PrismaticJoint)pJoint;
                                        pPrismaticJoint._motorSpeed = -pPrismaticJoint._motorSpeed;
                                    }
                                    jl = jl.Next;
                                }
                                else
                                {
                                    jl = null;
                                }
                            }
                            m_actionBodies[i].SetAwake(true);
                        }
                    }
                    return;
	        // Each action body is handed to the level's BoundaryViolated, the same path the level
	        // uses for its own removals.
	        case ActionType.ACTION_REMOVE_BODY:
                    for (i = 0; i < iActionSize; i++)
                    {
                        pLevel.BoundaryViolated(m_actionBodies[i]);
                    }
                    return;
	        case ActionType.ACTION_SET_VISIBLE:
		        // Iterates graphics from the last to the first; the count was fixed before the
		        // switch.
		        for(int j = iGraphicSize-1; j >= 0; j-- )
		        {
			        m_actionGraphics[j].CommandVisible();
		        }
		        return;
	        case ActionType.ACTION_SET_INVISIBLE:
		        for (int j = iGraphicSize-1; j >=0; j-- )
		        {
			        m_actionGraphics[j].CommandNotVisible();
		        }
		        return;
	        // Moves the contacting body to the world centre of a randomly chosen action body,
	        // keeping its angle. With no contacting fixture, a swipe-through sensor moves its own
	        // body instead.
	        case ActionType.ACTION_TELEPORT_OTHER:
		        if ( pOtherBodies == null )
		        {
			
			        if ( m_eInput == InputType.INPUT_SWIPE_THROUGH )
			        {
				        pOtherBodies = sensorBody;
			        }
		        }
		        if ( iActionSize > 0 && pOtherBodies != null)
		        {
			        // The random float is truncated to an int to pick an index into
			        // m_actionBodies.
			        int iIndex = (int)EngineManager.Instance.GetRandomNumber().fastRandFloat( 0, m_actionBodies.Count );
			        Vector2 vPosition = m_actionBodies[iIndex].GetWorldCenter();
			        pOtherBodies.SetTransform(vPosition, pOtherBodies.GetAngle() );
			        // A first parameter of exactly 1 also clears linear and angular velocity so
			        // the body arrives at rest.
			        if ( m_iNumActionParams >= 1 && m_pActionParams[0] == 1 )
			        {
				        pOtherBodies.SetAngularVelocity(0);
				        pOtherBodies.SetLinearVelocity( Vector2.Zero );
			        }
		        }
		
		        return;
	        // Integer parameter [0] is the level name and float parameter [0] equal to 1 marks the
	        // level as won; this case also reads the float array, so both counts need to be at
	        // least one.
	        case ActionType.ACTION_LOAD_LEVEL:
		        if ( m_iNumIntActionParams >= 1 )
		        {
			        uint iLevelName = m_pActionParamsInts[0];
			        bool bWinLevel = (int)(m_pActionParams[0])==1;
			
			        EngineManager.Instance.GetGameManager().EndLevel( iLevelName, bWinLevel, m_sActionBodyName, pLevel);
		        }
		        return;
	        // Splits each action body using parameter [0]; this case uses break rather than
	        // return, but nothing follows the switch, so the effect is the same.
	        case ActionType.ACTION_SEPERATE_BODY:
		        for( i = 0; i < iActionSize; i++ )
		        {
			        itlPhysicsBody.splitBody( pLevel, m_actionBodies[i], m_pActionParams[0] );
		        }
		        break;
	        case ActionType.ACTION_PLAY_SOUND:
                    // The sound index is checked against getNumSounds, so an out-of-range or
                    // negative index does nothing.
                    int iSoundIndex = (int)m_pActionParams[0];
                    if (iSoundIndex < 0 || iSoundIndex >= EngineManager.Instance.GetAudioManager().getNumSounds()) {
                        return;
                    }
                    EngineManager.Instance.GetAudioManager().PlaySound(iSoundIndex);
                    return;
	        case ActionType.ACTION_STOP_SOUND:
                    int iStopIndex = (int)m_pActionParams[0];
                    if (iStopIndex < 0 || iStopIndex >= EngineManager.Instance.GetAudioManager().getNumSounds())
                    {
                        return;
                    }
                    EngineManager.Instance.GetAudioManager().StopSound(iStopIndex);
                    return;
	        // Clears the Active flag on every fixture of each action body that has shape data;
	        // isTriggered, performTimedAction and RunStatementsActions all check that flag, so
	        // those fixtures stop firing until turned back on. Fixtures without user data are
	        // skipped.
	        case ActionType.ACTION_TURN_OFF_SENSOR:
                    if (iActionSize <= 0)
                    {
                        return;
                    }
                    pShape = null;
                    itlPhysicsShapeData pSensorData = null;
                    for (i = 0; i < iActionSize; i++)
                    {
                        pShape = m_actionBodies[i]._fixtureList;
                        while (pShape != null)
                        {
                                if (pShape.GetUserData() != null)
                            {
                                pSensorData = (itlPhysicsShapeData)pShape.GetUserData();
                                pSensorData.Active = false;
                            }
                            pShape = pShape.GetNext();
                        }
                    }
                    return;
	        // Sets the Active flag again on every fixture with shape data, so the sensors on those
	        // fixtures can fire once more.
	        case ActionType.ACTION_TURN_ON_SENSOR:
                    if (iActionSize <= 0)
                    {
                        return;
                    }
                    pShape = null;
                    itlPhysicsShapeData pSensorData2 = null;
                    for (i = 0; i < iActionSize; i++)
                    {
                        pShape = m_actionBodies[i]._fixtureList;
                        while (pShape != null)
                        {
                            if (pShape.GetUserData() != null)
                            {
                                pSensorData2 = (itlPhysicsShapeData)pShape.GetUserData();
                                pSensorData2.Active = true;
                            }
                            pShape = pShape.GetNext();
                        }
                    }
                    return;
	        // Flips each fixture's Active flag on its own, so fixtures that started in different
	        // states stay out of step.
	        case ActionType.ACTION_TOGGLE_SENSOR:
                    if (iActionSize <= 0)
                    {
                        return;
                    }
                    pShape = null;
                    itlPhysicsShapeData pSensorData3 = null;
                    for (i = 0; i < iActionSize; i++)
                    {
                        pShape = m_actionBodies[i]._fixtureList;
                        while (pShape != null)
                        {
                            if (pShape.GetUserData() != null)
                            {
                                pSensorData3 = (itlPhysicsShapeData)pShape.GetUserData();
                                pSensorData3.Active = !pSensorData3.Active;
                            }
                            pShape = pShape.GetNext();
                        }
                    }
                    return;
	        // The screen id comes from parameter [0] and is -1 when there are no float parameters;
	        // both parameter arrays and their counts are passed on unchanged.
	        case ActionType.ACTION_SHOW_SCREEN:
                    int iActionScreenName = -1;
                    if (m_iNumActionParams >= 1)
                    {
                        iActionScreenName = (int)m_pActionParams[0];
                    }
                    EngineManager.Instance.GetGameManager().ShowScreen(iActionScreenName, (int)m_iNumActionParams, m_pActionParams,   (int)m_iNumIntActionParams, m_pActionParamsInts);
                    return;
	        case ActionType.ACTION_FADE_MUSIC:
                    EngineManager.Instance.GetAudioManager().setFadeManual(true);  //make sure we do not play the backup
                    EngineManager.Instance.GetAudioManager().FadeMusic(-0.1f, 0);   //use elvevioAudio to fade out of the current music
                    return;
	        // Puts every action body to sleep; these loops have no null check on the bodies.
	        case ActionType.ACTION_SLEEP_BODY:
                    for (i = 0; i < iActionSize; i++)
                    {
                        m_actionBodies[i].SetAwake(false);
                    }
                    return;
	        case ActionType.ACTION_WAKE_UP_BODY:
                for (i = 0; i < iActionSize; i++)
                {
                    m_actionBodies[i].SetAwake(true);
                }
		        return;
	        // Particle generators are matched by name directly against m_sActionBodyName rather
	        // than through the action body lookup, and every generator with that name is switched.
	        case ActionType.ACTION_TURN_ON_PARTICLE_GENERATOR:
                List<itlPhysicsParticleGenerator> pGenList = pLevel.ParticleGenList;
                int iGenSize = pGenList.Count;
                itlPhysicsParticleGenerator pParticleGen;
                for (i = 0; i < iGenSize; i++)
                {
                    pParticleGen = pGenList[i];
                    if (pParticleGen.Name == m_sActionBodyName)
                    {
                        pParticleGen.Active = true;
                    }
                }
                return;
	        case ActionType.ACTION_TURN_OFF_PARTICLE_GENERATOR:
                List<itlPhysicsParticleGenerator> pGenListOff = pLevel.ParticleGenList;
                iGenSize = pGenListOff.Count;
                for (i = 0; i < iGenSize; i++)
                {
                    pParticleGen = pGenListOff[i];
                    if (pParticleGen.Name == m_sActionBodyName)
                    {
                        pParticleGen.Active = false;
                    }
                }
                return;
	        case ActionType.ACTION_TOGGLE_PARTICLE_GENERATOR:
                List<itlPhysicsParticleGenerator> pGenListToggle = pLevel.ParticleGenList;
                iGenSize = pGenListToggle.Count;
                for (i = 0; i < iGenSize; i++)
                {
                    pParticleGen = pGenListToggle[i];
                    if (pParticleGen.Name == m_sActionBodyName)
                    {
                        pParticleGen.Active = !pParticleGen.Active;
                    }
                }
                return;
	        // Regions are matched by name; null entries are skipped and every region with the name
	        // acts on the bodies it holds.
	        case ActionType.ACTION_REGION_SLEEP_BODIES:
		        for( i = 0; i < pLevel.ListOfRegions.Count; i++ )
		        {
			        itlPhysicsRegion pRegion = pLevel.ListOfRegions[i];
			        if ( pRegion!= null )
			        {
				        if ( pRegion.Name == m_sActionBodyName )
				        {
					        pRegion.sleepBodies( pLevel );
				        }
			        }
		        }
		        return;
	        case ActionType.ACTION_REGION_WAKE_BODIES:
		        for( i = 0; i < pLevel.ListOfRegions.Count; i++ )
		        {
			        itlPhysicsRegion pRegion = pLevel.ListOfRegions[i];
			        if ( pRegion != null )
			        {
				        if ( pRegion.Name == m_sActionBodyName )
				        {
					        pRegion.wakeBodies( pLevel );
				        }
			        }
		        }
		        return;
	        case ActionType.ACTION_REGION_REMOVE_BODIES:
		        for( i = 0; i < pLevel.ListOfRegions.Count; i++ )
		        {
			        itlPhysicsRegion pRegion = pLevel.ListOfRegions[i];
			        if ( pRegion != null )
			        {
				        if ( pRegion.Name == m_sActionBodyName )
				        {
					        pRegion.removeBodies( pLevel );
				        }
			        }
		        }
                return;
	        // Asks the level to remove every joint attached to each action body, following each
	        // body's joint edge list.
	        case ActionType.ACTION_REMOVE_JOINTS_ON_BODY:
                for (i = 0; i < iActionSize; i++)
                {
                    jl = m_actionBodies[i].GetJointList();
                    while (jl != null)
                    {
                        if (jl.Joint != null)
                        {
                            pLevel.RemoveJoint(jl.Joint);
                        }
                        jl = jl.Next;
                    }
                    jl = m_actionBodies[i].GetJointList();
                }
                return;
	        // Needs four parameters: layer index, layer type, and scroll speed X and Y. The index
	        // must be inside the layer list and must not be the physics layer, so the cast to
	        // itlGraphicLayer is only applied to other layers.
	        case ActionType.ACTION_SET_LAYER_PROPERTIES:
		        if ( m_iNumActionParams >= 4 )
		        {
			        int iLayerIndex = (int)m_pActionParams[0];
			        int iLayerType = (int)m_pActionParams[1];
			        float fLayerSpeedX = m_pActionParams[2];
			        float fLayerSpeedY = m_pActionParams[3];
			        if ( iLayerIndex > -1 && iLayerIndex < pLevel.m_pLayerList.Count && iLayerIndex != pLevel.getPhysicsLayerIndex() )
			        {
				        itlGraphicLayer gLayer = (itlGraphicLayer) pLevel.m_pLayerList[iLayerIndex];
				        if ( gLayer != null )
				        {
					        gLayer.Type = (itlGraphicLayer.eGraphicLayerType) iLayerType;
					        gLayer.Speed = new Vector2(fLayerSpeedX, fLayerSpeedY);
				        }
			        }
		        }
                return;
                
	        // Needs at least column and row; parameter [3] equal to 1 turns on flipping. Only quad
	        // render objects change texture, and column and row are cast to byte before being
	        // passed on.
	        case ActionType.ACTION_SET_TEXTURE:
		        if ( m_iNumActionParams >= 2 )
		        {
			        int iCol = (int)m_pActionParams[0];
			        int iRow = (int)m_pActionParams[1];
			        bool bFlip = false;
			        float fFlipDirection = 0.0f;
			        float fDuration = 0.0f;
			        if ( m_iNumActionParams >= 3 )
			        {
				        fFlipDirection = m_pActionParams[2];
			        }
	
			        if ( m_iNumActionParams >= 4 )
			        {
				        bFlip = (m_pActionParams[3] == 1.0f);
			        }
	
			        if ( m_iNumActionParams >= 5 )
			        {
				        fDuration = m_pActionParams[4];
			        }
                    for (i = iGraphicSize - 1; i >= 0; i--)
                    {
                        itlRenderObject.eRenderObjType myType = m_actionGraphics[i].GetRenderType();
                        if (myType == itlRenderObject.eRenderObjType.eRenderObjType_QUAD)
                        {
                            itlRenderQuad pRenderQuad = (itlRenderQuad)(m_actionGraphics[i]);
                            pRenderQuad.CommandModifyTexture((byte)iCol, (byte)iRow, bFlip);
                        }
                    }

                }
                return;
	        // Writes the material index from parameter [0] into every fixture whose shape data
	        // holds a different one. When a change happens the mouse joint is destroyed and the
	        // body is cloned at its own position through cloneBody.
	        case ActionType.ACTION_SET_MATERIAL:
		        if ( m_iNumActionParams >= 1 )
		        {
			        int iMaterial = (int)m_pActionParams[0];
                    int iOldMaterial = -1;
			        bool bRecomputeMass = false;
			        for( i = 0; i < iActionSize; i++ )
			        {
				        Body pBody = m_actionBodies[i];
				        for( pShape = pBody._fixtureList; pShape != null; pShape = pShape.GetNext() )
				        {
					        itlPhysicsShapeData pData = (itlPhysicsShapeData) pShape.GetUserData();
					        if ( pData != null )
					        {
						        iOldMaterial = pData.MaterialIndex;
						        if ( iOldMaterial != iMaterial )
						        {
							        if ( iMaterial != iOldMaterial )
							        {
								        bRecomputeMass = true;
								        pData.MaterialIndex = (byte)iMaterial;
							        }
						        }
					        }
				        }
				        pLevel.DestroyMouseJoint();
				        if ( bRecomputeMass )
				        {
					        itlPhysicsBody.cloneBody(pLevel, pBody.GetPosition(), pBody);
				        }
			        }

		        }
		        return;
	        // With fewer than two parameters the shake is requested with force 0 and duration 0.
	        case ActionType.ACTION_CAMERA_SHAKE:
		        float fShakeForce = 0.0f;
		        int iShakeDuration = 0;
		        if ( m_iNumActionParams >= 2 )
		        {
			        fShakeForce = m_pActionParams[0];
			        iShakeDuration = (int) m_pActionParams[1];
		        }
		        pLevel.GetCamera().setCameraShake( fShakeForce, iShakeDuration );
		        return;
	        // Each graphic flips its own visibility, so graphics that start in different states
	        // stay out of step.
	        case ActionType.ACTION_TOGGLE_VISIBLITY:
		        for(int j = iGraphicSize-1; j >= 0; j-- )
		        {
			        m_actionGraphics[j].CommandToggleVisible();
		        }
		        return;
            // Parameter [0] is an index into the level's variable list and [1] the new value; an
            // index outside the list is ignored.
            case ActionType.ACTION_SET_VARIABLE:
                int iSetVariableName = (int)m_pActionParams[0];
                float fSetVariableValue = m_pActionParams[1];
                if (iSetVariableName >= 0 && iSetVariableName < pLevel.ListOfVariables.Count)
                {
                    pLevel.ListOfVariables[iSetVariableName].Value = fSetVariableValue;
                }
                return;
	        // Adds rather than assigns: a variable holding 5 with a parameter of -2 ends at 3.
	        case ActionType.ACTION_CHANGE_VARIABLE:
                int iChangeVariableName = (int)m_pActionParams[0];
                float fChangeVariableValue = m_pActionParams[1];
                if (iChangeVariableName >= 0 && iChangeVariableName < pLevel.ListOfVariables.Count)
                {
                    pLevel.ListOfVariables[iChangeVariableName].Value += fChangeVariableValue;
                }
                return;
	        // Sets the zoom goal on the camera's current follow target rather than on the camera
	        // itself.
	        case ActionType.ACTION_SET_CAMERA_ZOOM:
		        float fZoom = m_pActionParams[0];
                pLevel.GetCamera().TargetToFollow.ZoomTarget = fZoom;
		        return;
	        // With a nonzero name, each region with that name sets the camera's world centre and
	        // size; the loop runs backwards, so if several match the lowest-index one is applied
	        // last and wins. A name of 0 resets the bounds to the whole level centred on the
	        // origin.
	        case ActionType.ACTION_CAMERA_BOUNDS:
                if (m_sActionBodyName != 0)
                {
                    for (i = pLevel.ListOfRegions.Count - 1; i >= 0; i--)
                    {
                        itlPhysicsRegion pRegion = pLevel.ListOfRegions[i];
                        if (pRegion != null)
                        {
                            if (pRegion.Name == m_sActionBodyName)
                            {
                                pLevel.GetCamera().WorldCenter = pRegion.Position;
                                pLevel.GetCamera().WorldSize = pRegion.Size;
                            }
                        }
                    }
                }
                else
                {
                    pLevel.GetCamera().WorldCenter = new Vector2(0.0f, 0.0f);
                    pLevel.GetCamera().WorldSize = new Vector2(pLevel.getWidth(), pLevel.getHeight());
                }
                return;
            case ActionType.ACTION_DISPLAY_TEXT:
                float fIndex = m_pActionParams[0];
                float fTextDuration = m_pActionParams[1];
                float fStyle = m_pActionParams[2];
                if (m_iNumActionParams >= 4)
                {
                    float fSize = m_pActionParams[3];
                }
                return;
	        // Hands both parameter arrays, both bodies and the contact to the game manager, which
	        // decides what the action means.
	        case ActionType.ACTION_CUSTOM_ACTION:
		        EngineManager.Instance.GetGameManager().CustomAction( (int) m_iNumActionParams, m_pActionParams, (int) m_iNumIntActionParams, m_pActionParamsInts, sensorBody, pOtherBodies, pPoint);
		        return;
	        // Applies parameter [0] as the alpha of every action graphic.
	        case ActionType.ACTION_SET_ALPHA:
		        if ( m_iNumActionParams > 0 )
		        {
			        float fNewAlpha = m_pActionParams[0];
			        for( i = m_actionGraphics.Count-1; i >= 0; i-- )
			        {
				        m_actionGraphics[i].SetAlpha( fNewAlpha );
			        }
		        }
		        return;
	        // Needs target alpha and duration; the duration is truncated to an int before being
	        // passed to FadeAlpha.
	        case ActionType.ACTION_FADE_ALPHA:
		        if ( m_iNumActionParams > 1 )
		        {
			        float fNewAlpha = m_pActionParams[0];
			        float fDuration = m_pActionParams[1];
			        for( i = iGraphicSize-1; i >= 0; i-- )
			        {
				        m_actionGraphics[i].FadeAlpha( fNewAlpha, (int)fDuration );
			        }
		        }
		        return;
	        // Needs exactly three parameters: variable index, minimum and maximum. When both
	        // bounds have a fractional part a float in that range is drawn; otherwise both are
	        // truncated and the integer path asks for fastRandFloat(min, max + 1) and truncates
	        // it. For example bounds 1 and 6 use fastRandFloat(1, 7), bounds 0.5 and 2.5 use the
	        // float path, and bounds 1.5 and 4 take the integer path with 1 and 4.
	        case ActionType.ACTION_SET_VARIABLE_RANDOM:
		       if ( m_iNumActionParams== 3 )
		       {
			        int iVariableName = (int) m_pActionParams[0];
			        float fMinRandom = m_pActionParams[1];
			        float fMaxRandom = m_pActionParams[2];
                    int iMinRandom = (int)m_pActionParams[1];
                    int iMaxRandom = (int)m_pActionParams[2];

			        if ( iVariableName > -1 && iVariableName < pLevel.ListOfVariables.Count )
			        {
                        float fValue = 0.0f;
                        if (fMinRandom != iMinRandom && fMaxRandom != iMaxRandom)
                        {
                            fValue = EngineManager.Instance.GetRandomNumber().fastRandFloat(fMinRandom, fMaxRandom);
                            
                        }
                        else
                        {
                            fValue = (int)EngineManager.Instance.GetRandomNumber().fastRandFloat(iMinRandom, iMaxRandom + 1);
                        }
				        pLevel.ListOfVariables[iVariableName].Value = fValue;
			        }

		        }
		        return;
	        // The parameters act like an acceleration: they are multiplied by each body's mass, so
	        // bodies of any mass get the same push. For example (0, 10) on a body of mass 2
	        // applies (0, 20) at its world centre.
	        case ActionType.ACTION_SET_FORCE:
		        if ( m_iNumActionParams >= 2 )
		        {
			        float fHorz = m_pActionParams[0];
			        float fVert = m_pActionParams[1];
			
			        //set all the actionbodies to have the force applied
			        for( i = 0; i < iActionSize; i++ )
			        {
				        Body pActionBody = m_actionBodies[i];
				        if ( pActionBody != null )
				        {
					        Vector2 vDir = new Vector2( fHorz, fVert);
					        vDir *= pActionBody.GetMass();
					        pActionBody.ApplyForce( vDir, pActionBody.GetWorldCenter() );
				        }
			        }
		        }
		        return;
	        // Uses the contact's world manifold normal scaled by parameter [0]. Box2D's normal
	        // points from fixture A to fixture B, so it is negated when the sensor is not fixture
	        // A, making the force point from the sensor toward the other body. It is then scaled
	        // by the other body's mass and needs the sensor, the other body and the contact all
	        // present.
	        case ActionType.ACTION_SET_CONTACT_FORCE:
		        if ( m_iNumActionParams >= 1 )
		        {
			        float fForce = m_pActionParams[0];
			        Vector2 vDir = Vector2.Zero;
			        if ( pPoint != null )
			        {
				        WorldManifold worldManifold;
				        pPoint.GetWorldManifold(out worldManifold);
				        vDir = worldManifold._normal;
			        }
			        vDir *= fForce;
			        if ( sensorBody != null && pOtherBodies != null && pPoint != null )
			        {
				        if ( pPoint._fixtureA != pSensor )
				        {
					        vDir = -vDir;
				        }
				       vDir *= pOtherBodies.GetMass();
				       pOtherBodies.ApplyForce( vDir, pOtherBodies.GetWorldCenter() );
			        }
		        }
		        return;
	        // Timers are looked up by the action name; a name with no timer is ignored. The stop,
	        // pause and resume cases below follow the same rule.
	        case ActionType.ACTION_TIMER_START:
                itlPhysicsActionTimer pStartTimer = pLevel.getActionTimer(m_sActionBodyName);
		        if ( pStartTimer != null)
		        {
			        pStartTimer.Start();
		        }
		        return;
	        case ActionType.ACTION_TIMER_PAUSE:
                    itlPhysicsActionTimer pPauseTimer = pLevel.getActionTimer(m_sActionBodyName);
                    if ( pPauseTimer != null)
		        {
			        pPauseTimer.Pause();
		        }
		        return;
	        case ActionType.ACTION_TIMER_STOP:
                    itlPhysicsActionTimer pStopTimer = pLevel.getActionTimer(m_sActionBodyName);
                    if ( pStopTimer != null)
		        {
			        pStopTimer.Stop();
		        }
		        return;
	        // Parameter [0] is the duration and [1] the iteration count; the duration is scaled by
	        // the level's TimerSpeedMult, so 10 with a multiplier of 0.5 becomes 5.
	        case ActionType.ACTION_TIMER_SET:
		        if ( m_iNumActionParams >= 2 )
		        {
			        //look up control timer based on name
                    itlPhysicsActionTimer pControlTimer = pLevel.getActionTimer(m_sActionBodyName);
			        if ( pControlTimer != null )
			        {
				        if ( pLevel.TimerSpeedMult != 1.0f )
				        {
					        pControlTimer.SetDuration((m_pActionParams[0]*pLevel.TimerSpeedMult));
				        }
				        else
				        {
					        pControlTimer.SetDuration(m_pActionParams[0]);
				        }
				        pControlTimer.SetIterations((int)m_pActionParams[1]);
			        }
		        }
		        return;
	        case ActionType.ACTION_TIMER_RESUME:
                    itlPhysicsActionTimer pResumeTimer = pLevel.getActionTimer(m_sActionBodyName);
                    if ( pResumeTimer!= null)
		        {
			        pResumeTimer.Resume();
		        }
		        return;
	        // Only values of exactly 0 or 1 are flipped; a variable holding any other value is
	        // left as it is.
	        case ActionType.ACTION_TOGGLE_VARIABLE:
		        int iToggleVariableName = (int) m_pActionParams[0];
		        if ( iToggleVariableName > -1 && iToggleVariableName < pLevel.ListOfVariables.Count )
		        {
			        float fValue = pLevel.ListOfVariables[iToggleVariableName].Value;
			        if ( fValue == 0.0f )
			        {
				        pLevel.ListOfVariables[iToggleVariableName].Value = 1.0f;
			        }
			        else if ( fValue == 1.0f )
			        {
				        pLevel.ListOfVariables[iToggleVariableName].Value = 0.0f;
			        }
		        }
                return;
	        // Category bits, group index and mask bits come from three parameters cast to UInt16,
	        // Int16 and UInt16; the filter is written into every fixture of each action body and
	        // each fixture is passed to the level's RefilterShape.
	        case ActionType.ACTION_SET_FILTER_DATA:
		        if ( m_iNumActionParams >= 3 )
		        {
			        UInt16 iCategoryBits = (UInt16)m_pActionParams[0];
			        Int16 iGroupIndex = (Int16) m_pActionParams[1];
			        UInt16 iMaskBits = (UInt16) m_pActionParams[2];
			
			        Body pActionBody = null;
			        Filter pFilter;
			        for( i = 0; i < iActionSize; i++ )
			        {
				        pActionBody = m_actionBodies[i];
                        for (pShape = pActionBody._fixtureList; pShape != null; pShape = pShape.GetNext())
				        {
					        pFilter.categoryBits = iCategoryBits;
					        pFilter.groupIndex = iGroupIndex;
					        pFilter.maskBits = iMaskBits;
					        pShape._filter = pFilter;

					        pLevel.RefilterShape(pShape);
                        }
			        }
		        }
		        return;
	        // Records the slingshot start position in the level; a later ACTION_SLINGSHOT_FIRE
	        // measures from it.
	        case ActionType.ACTION_SET_SLINGSHOT_START:
		        pLevel.setSlingshotStartPos();
		        return;
	        // The direction runs from the mouse-up point back to the recorded start and is scaled
	        // by parameter [0]; for example a start of (5, 5) and a release at (2, 1) give (3, 4)
	        // times the force. The force is applied at each body's position.
	        case ActionType.ACTION_SLINGSHOT_FIRE:
		        if ( m_iNumActionParams >= 1 )
		        {
			        float fSlingshotForce = m_pActionParams[0];
			        Vector2 vMouseUp = pLevel.getMouseUpPos();
			        Vector2 vSlingshotStart = pLevel.getSlingshotStartPos();
			        Vector2 vForceDirection =  vSlingshotStart - vMouseUp;
			        vForceDirection *= fSlingshotForce;

			
			        //set all the actionbodies to have the force applied
			        for( i = 0; i < iActionSize; i++ )
			        {
				        Body pActionBody = m_actionBodies[i];
				        if ( pActionBody != null )
				        {
					        vForceDirection *= pActionBody.GetMass();
					        pActionBody.ApplyForce( vForceDirection, pActionBody.GetPosition() );
				        }
			        }
		        }
		        return;
            // Needs a body and at least two parameters, which panToObj reads as the camera target;
            // the camera follows the first action body.
            case ActionType.ACTION_CAMERA_PAN_TO_BODY:
                if (iActionSize == 0 || m_iNumActionParams < 2)
                {
                    return;
                }
                itlBodyCamFollow pBodyCamFollow = itlBodyCamFollow.createInstance( null, pLevel );
                pBodyCamFollow.Body = m_actionBodies[0];
                panToObj(pLevel, pBodyCamFollow, null);
                return;
        // Only the first region with the action name is used; the region is passed on so panToObj
        // can fit the zoom to its size.
        case ActionType.ACTION_CAMERA_PAN_TO_REGION:
                if (m_iNumActionParams < 2)
                {
                    return;
                }
                for (i = 0; i < pLevel.ListOfRegions.Count; i++)
                {
                    itlPhysicsRegion pRegion = pLevel.ListOfRegions[i];
                    if (pRegion != null)
                    {
                        if (pRegion.Name == m_sActionBodyName)
                        {
                            itlDefaultCamFollow pCamFollow = itlDefaultCamFollow.createInstance( null, pLevel );
                            pCamFollow.Position = pRegion.Position;

                            panToObj(pLevel, pCamFollow, pRegion);
                            return;
                        }
                    }
                }

                return;
            // Needs at least one action body and two parameters, and the actor must exist under
            // the action name; the camera then follows that actor.
            case ActionType.ACTION_CAMERA_PAN_TO_ACTOR:
                if (iActionSize == 0 || m_iNumActionParams < 2)
                {
                    return;
                }
                itlAiActor pActor = pLevel.GetActorManager().GetActor(m_sActionBodyName);
                if (pActor == null)
                {
                    return;
                }
                itlActorCamFollow pActorCamFollow = itlActorCamFollow.createInstance(null, pLevel);
                pActorCamFollow.Actor = pActor;
                panToObj(pLevel, pActorCamFollow, null);
                return;
            // Passes the action body list and the float parameters to the game manager; nothing
            // happens with no action bodies.
            case ActionType.ACTION_MESSAGE_ACTOR:
                if (iActionSize == 0)
                {
                    return;
                }
                EngineManager.Instance.GetGameManager().MessageActor( ref m_actionBodies, iActionSize, m_pActionParams, (int)m_iNumActionParams, pLevel);
                return;
            case ActionType.ACTION_PLAY_MUSIC:
                if (m_iNumActionParams < 1)
                {
                    return;
                }
                EngineManager.Instance.GetAudioManager().PlayMusic((int)m_pActionParams[0]);
                return;
            case ActionType.ACTION_STOP_MUSIC:
                EngineManager.Instance.GetAudioManager().StopMusic();
                return;
            // Parameter [0] equal to 1 enables physics input and [1] equal to 1 enables HUD input;
            // any other value leaves that flag unchanged, so one action can switch just one of
            // them.
            case ActionType.ACTION_ENABLE_INPUT:
                if (m_iNumActionParams >= 1 && m_pActionParams[0] == 1.0f)
                {
                    PhysicsView.getInstance().PhysInput = true;
                }
                if (m_iNumActionParams >= 2 && m_pActionParams[1] == 1.0f)
                {
                    PhysicsView.getInstance().HudInput = true;
                }
                return;
            // Same parameter rule as ACTION_ENABLE_INPUT, but clears the flags.
            case ActionType.ACTION_DISABLE_INPUT:
               if (m_iNumActionParams >= 1 && m_pActionParams[0] == 1.0f)
               {
                   PhysicsView.getInstance().PhysInput = false;
               }
               if (m_iNumActionParams >= 2 && m_pActionParams[1] == 1.0f)
               {
                   PhysicsView.getInstance().HudInput = false;
               }
               return;
            // Swaps each graphic between two alpha values by exact float comparison; a graphic at
            // neither value is left unchanged.
            case ActionType.ACTION_TOGGLE_ALPHA:
                if (m_iNumActionParams >= 2)
                {
                    float fAlphaStart = m_pActionParams[0];
                    float fAlphaEnd = m_pActionParams[1];

                    for (i = m_actionGraphics.Count - 1; i >= 0; i--)
                    {
                        if (m_actionGraphics[i].GetAlpha() == fAlphaStart)
                        {
                            m_actionGraphics[i].SetAlpha(fAlphaEnd);
                        }
                        else if (m_actionGraphics[i].GetAlpha() == fAlphaEnd)
                        {
                            m_actionGraphics[i].SetAlpha(fAlphaStart);
                        }
                    }
                }
                return;
            // Clearing text has no effect in this method.
            case ActionType.ACTION_CLEAR_TEXT:
                return;
	        default:
                return;

	        }
        }

        /// <summary>
        /// Pushes a body that enters the sensor according to m_eBehaviour. Static bodies and a
        /// missing other fixture are ignored, and a body already in m_behaviourList returns at
        /// once, so each body gets the force one time until the list is emptied elsewhere.
        /// </summary>
        public void performBehaviour( Fixture pSensor, Fixture pOther, itlPhysicsLevel pLevel)
	    {
		    if ( m_eBehaviour == BehaviourType.FORCE_NONE || m_eBehaviour == BehaviourType.LASER )
			    return;
		    if ( pOther == null || pOther.GetBody()._type == BodyType.Static )
			    return;
		    Body pOtherBody = pOther.GetBody();
		
		    Body pTempBody = null;
		    int iSize = m_behaviourList.Count();
            int i = 0;
            for (i = 0; i < iSize; i++)
            {
                pTempBody = m_behaviourList[i];
                // Duplicate check by reference; a body already listed gets no further force from
                // this sensor.
                if (pTempBody == pOtherBody)
                {
                    return;
                }
            }

            // Added before the force is computed, so the body is recorded even for the cases below
            // that return without applying anything.
            m_behaviourList.Add(pOtherBody);
            Vector2 vForceDir;
		    float fModifier;
		    Body av = pSensor.GetBody();
		    AABB aabb;
		    // The sensor shape's bounding box under its body's transform gives the widths used for
		    // the distance bands below.
		    pSensor.GetShape().ComputeAABB(out aabb, ref av._xf);
		
		    float fWidth = aabb.upperBound.X - aabb.lowerBound.X;
		    float fHeight = aabb.lowerBound.Y - aabb.upperBound.Y;
		    switch(m_eBehaviour)
		    {
		    // The vector runs from the other body's centre to the sensor body's position and is
		    // not normalised, so the force also grows with distance. For a width of 8: |dx| up to
		    // 1 gives 1.0, |dx| between 1 and 2 gives 0.5, and larger values give 0.25, unless one
		    // of the Y tests matches first.
		    case BehaviourType.FORCE_INWARD:
			    vForceDir = av.GetPosition() - pOtherBody.GetWorldCenter();
			    fModifier = 1.0f;
			    if ( Math.Abs(vForceDir.X) <= fWidth*0.125f || Math.Abs(vForceDir.Y) <= fHeight*0.125f )
			    {
				    fModifier = 1.0f;
			    }
			    else if ( (Math.Abs(vForceDir.X) < fWidth*0.25f && Math.Abs(vForceDir.X) > fWidth*0.125f) || (Math.Abs(vForceDir.Y) < fHeight*0.25f && Math.Abs(vForceDir.Y) > fWidth*0.125f) )
			    {
				    fModifier = 0.5f;
			    }
			    else
			    {
				    fModifier = 0.25f;
			    }
			    vForceDir *= m_pParams[0]*fModifier;
			    vForceDir *= pOtherBody.GetMass();
			    pOtherBody.ApplyForce(vForceDir, pOtherBody.GetWorldCenter() );
			    return;
		    // Unit direction from createInstance times strength parameter [2], times mass, so
		    // every body gets the same acceleration.
		    case BehaviourType.FORCE_DIRECTIONAL:
			    vForceDir = new Vector2(m_pParams[0],m_pParams[1]);
			    vForceDir *= m_pParams[2];
			    vForceDir *= pOtherBody.GetMass();
			    pOtherBody.ApplyForce(vForceDir, pOtherBody.GetWorldCenter() );
			    return;
		    // Same bands and strength as FORCE_INWARD with the vector reversed, pointing from the
		    // sensor body out to the other body.
		    case BehaviourType.FORCE_OUTWARD:
			    vForceDir = pOtherBody.GetWorldCenter() - av.GetPosition();
			    fModifier = 1.0f;
			    if ( Math.Abs(vForceDir.X) <= fWidth*0.125f || Math.Abs(vForceDir.Y) <= fHeight*0.125f )
			    {
				    fModifier = 1.0f;
			    }
			    else if ( (Math.Abs(vForceDir.X) < fWidth*0.25f && Math.Abs(vForceDir.X) > fWidth*0.125f) || (Math.Abs(vForceDir.Y) < fHeight*0.25f && Math.Abs(vForceDir.Y) > fWidth*0.125f) )
			    {
				    fModifier = 0.5f;
			    }
			    else
			    {
				    fModifier = 0.25f;
			    }
			    vForceDir *= m_pParams[0]*fModifier;
			    vForceDir *= pOtherBody.GetMass();
			    pOtherBody.ApplyForce(vForceDir, pOtherBody.GetWorldCenter() );
			    return;
		    // Applies an impulse against the direction of travel of magnitude mass times parameter
		    // [0], skipped when the normalised velocity has no length, and reduces angular
		    // velocity by 1% on each call.
		    case BehaviourType.FORCE_SLOWDOWN:
			    Vector2 vLinearVelocity = pOtherBody.GetLinearVelocity();
			    vLinearVelocity.Normalize();
				if ( Math.Abs(vLinearVelocity.Length()) > 0.0f )
				{
				    vLinearVelocity = -vLinearVelocity;
				    vForceDir = vLinearVelocity;
				    vForceDir *= pOtherBody.GetMass();
				    vForceDir *= m_pParams[0];
				    pOtherBody.ApplyLinearImpulse(vForceDir, pOtherBody.GetWorldCenter());
                }
			    pOtherBody.SetAngularVelocity( pOtherBody.GetAngularVelocity()*0.99f );
			    
                return;
			
		    case BehaviourType.LASER:
			    return;
		
		    }
	    }

        public ActionType getActionType()
        {
            return m_eAction;
        }

        public InputType getInput()
        {
            return m_eInput;
        }

        /// <summary>
        /// Returns the other fixture's body when the filter accepts it and null when it rejects it;
        /// a null other fixture also yields null, which isTriggered treats as a failure even when
        /// the filter itself passed.
        /// </summary>
        public Body getTriggerFilterBody( Fixture pSensor, Fixture pOther, itlPhysicsLevel pLevel, uint iOtherName)
	    {
            if (pSensor == null)
            {
                return null;
            }

            Body pReturnBody = null;
		    if ( pOther != null )
		    {
		        pReturnBody = pOther.GetBody();
		    }
		
		    switch( m_eFilter )
		    {
		        case FilterType.TRIGGER_ON_NAME:
				    // A name of 0 never matches, so callers that pass 0 (as RunStatementsActions
				    // does for statement actions) never trigger name-filtered sensors.
				    if ( iOtherName == 0 || iOtherName != m_sTriggerBodyName )
					    return null;
			        break;
		        case FilterType.TRIGGER_ON_ALL:
				    // Other fixtures without user data are rejected.
				    if ( pOther != null && pOther.GetUserData() == null )
					    return null;
			        break;
		        case FilterType.TRIGGER_ON_NOT_NAME:
				    if ( pOther != null && iOtherName == m_sTriggerBodyName )
					    return null;
			        break;
		    }
		    return pReturnBody;
	    }

	    /// <summary>
	    /// Compares an incoming event kind with the configured input. ONCE inputs accept only their
	    /// plain event, combined inputs accept either half, the ACTIVE inputs accept themselves or
	    /// their plain event, and INPUT_NONE accepts any event because it has no case here.
	    /// </summary>
	    public bool isInputValid( InputType eInput)
	    {
		    switch( m_eInput )
		    {
		    case InputType.INPUT_ENTER_ONCE:
			        if ( eInput != InputType.INPUT_ENTER )
				        return false;
			        break;
		    case InputType.INPUT_EXIT_ONCE:
			        if ( eInput != InputType.INPUT_EXIT)
				        return false;
			        break;
            case InputType.INPUT_ENTER:
            case InputType.INPUT_EXIT:
            case InputType.INPUT_PRESS_DOWN:
            case InputType.INPUT_PRESS_UP:
			        if ( m_eInput != eInput )
				        return false;
			        break;
		    case InputType.INPUT_ENTER_AND_EXIT:
			        if ( InputType.INPUT_ENTER != eInput && InputType.INPUT_EXIT != eInput )
				        return false;
			        break;
		    case InputType.INPUT_PRESS_DOWN_AND_UP:
			        if ( InputType.INPUT_PRESS_DOWN != eInput && InputType.INPUT_PRESS_UP != eInput )
				        return false;
			        break;
		    case InputType.INPUT_SWIPE_THROUGH:
			        if ( InputType.INPUT_SWIPE_THROUGH != eInput )
				        return false;
			        break;
		    case InputType.INPUT_SHAKE:
			        if ( InputType.INPUT_SHAKE != eInput )
				        return false;
			        break;
		    case InputType.INPUT_ENTER_ACTIVE:
			        if ( eInput != m_eInput && eInput != InputType.INPUT_ENTER )
				        return false;
			        break;
		    case InputType.INPUT_EXIT_ACTIVE:
			        if ( eInput != m_eInput && eInput != InputType.INPUT_EXIT )
				        return false;
			        break;

		    }
		    return true;
	    }
	    /// <summary>
	    /// Checks in order: a sensor fixture must exist, its shape data (if any) must be Active,
	    /// the event must pass isInputValid, and for contact-type inputs the filter must yield a
	    /// body. Press, swipe and shake inputs skip the filter.
	    /// </summary>
	    public bool isTriggered( InputType eInput, Fixture pSensor, Fixture pOther, itlPhysicsLevel pLevel, uint iOtherName)
	    {

            if (pSensor == null)
            {
                return false;
            }
            itlPhysicsShapeData pSensorData = (itlPhysicsShapeData)pSensor.GetUserData();
            if (pSensorData != null)
            {
                if (!pSensorData.Active)
                {
                    return false;
                }
            }


		    if ( !isInputValid( eInput) )
			    return false;

		    switch( m_eInput )
		    {
		        case InputType.INPUT_NONE:
                case InputType.INPUT_ENTER:
                case InputType.INPUT_EXIT:
                case InputType.INPUT_ENTER_AND_EXIT:
			    case InputType.INPUT_ENTER_ONCE:
			    case InputType.INPUT_EXIT_ONCE:
				    if ( getTriggerFilterBody( pSensor, pOther, pLevel, iOtherName) == null )
					    return false;
				    break;
		        default:
				    break;
		    }
		    return true;
	    }

        /// <summary>
        /// iActionBit is one bit of the contact's TriggerBodyValid mask; it must be set, and the
        /// configured input must accept ENTER for an added contact, NONE for a persisted one and
        /// EXIT for a removed one. Since NONE is rejected by ENTER, EXIT and the press inputs,
        /// persisted contacts only reach the action for INPUT_NONE and the inputs with no case in
        /// isInputValid.
        /// </summary>
        public bool initAction( uint iActionBit, itlSensorContact sc, itlPhysicsLevel pLevel)
        {
            switch (sc.State)
            {
                case ContactState.e_contactAdded :
                    if (iActionBit != (iActionBit & sc.TriggerBodyValid) || !isInputValid(InputType.INPUT_ENTER))
                    {
                        return false;
                    }
                    break;
                case ContactState.e_contactPersisted :
                    if (iActionBit != (iActionBit & sc.TriggerBodyValid) || !isInputValid(InputType.INPUT_NONE))
                    {
                        return false;
                    }
                    break;
                case ContactState.e_contactRemoved :
                    if (iActionBit != (iActionBit & sc.TriggerBodyValid) || !isInputValid(InputType.INPUT_EXIT))
                    {
                        return false;
                    }
                    break;
            }
            // The action runs, immediately or timed, for every state except a persisted contact on
            // an ENTER_AND_EXIT sensor.
            if (sc.State != ContactState.e_contactPersisted || m_eInput != InputType.INPUT_ENTER_AND_EXIT)
            {
                performTimedAction(sc.State, sc.Sensor, sc.Other, sc, pLevel);
            }
            if (sc.Sensor.GetUserData() != null)
            {
                if (m_eInput == InputType.INPUT_ENTER_ONCE || m_eInput == InputType.INPUT_EXIT_ONCE)
                {
                    // The log base 2 of the single bit gives its position in the fixture's
                    // SensorList, for example bit 8 gives 3; writing -1 there makes
                    // RunStatementsActions skip it, so ONCE sensors fire a single time.
                    int iIndex = (int)Math.Log(iActionBit, 2);
                    if (iIndex < ((itlPhysicsShapeData)sc.Sensor.GetUserData()).SensorList.Count)
                    {
                        ((itlPhysicsShapeData)sc.Sensor.GetUserData()).SensorList[iIndex] = (short)-1;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the action now when m_iTimer is zero or less; otherwise it fills a timed action
        /// slot with this sensor, both fixtures, the contact state and m_iTimer as duration. An
        /// inactive sensor fixture returns before either path.
        /// </summary>
        public void performTimedAction( ContactState eState, Fixture pSensor, Fixture pOther, Contact pPoint, itlPhysicsLevel pLevel)
	    {
            itlPhysicsShapeData pData = null;
            if (pSensor != null)
            {
                pData = (itlPhysicsShapeData)pSensor.GetUserData();
            }
            if (pData != null)
            {
                if (!pData.Active) //if not a valid action, return, if no information, do the action
                {
                    return;
                }
            }
		    if ( m_iTimer > 0 )
		    {
			    //create a timed sensor action
			    TimedSensorAction pTAction = null;
			    // Circular search for an inactive slot starting at the shared last index; reaching
			    // the final slot sets i to -1 so the loop continues at 0, and that final slot is
			    // never examined. A search that started at 0 gives up on reaching the end, and one
			    // that comes back to the slot before its start gives up. For example with 4 slots
			    // and a start of 2, slots 2, 0 and 1 are examined.
			    for( int i = iTimedSensorActionLastIndex; i < itlSensorContactListener.k_maxSensorContacts; i++ )
			    {
				    if ( i+1 ==itlSensorContactListener.k_maxSensorContacts )
				    {
					    if ( iTimedSensorActionLastIndex == 0 )
					    {
						    return;
					    }
					    i = -1;
				    }
				    else
				    {
					    pTAction = pLevel.ListOfTimedSensorActions[i];
					    if ( !pTAction.Active )
					    {
						    iTimedSensorActionLastIndex = i;
						    break;
					    }
					    if ( i+1 == iTimedSensorActionLastIndex)
					    {
						    return;
					    }
				    }
			    }
			    // pTAction is null only when the loop body never read a slot; a new object is then
			    // made, and it goes only into the active list, not into ListOfTimedSensorActions.
			    if ( pTAction == null)
			    {
				    pTAction = new TimedSensorAction();
			    }
			    pTAction.Sensor = this;
			    pTAction.SensorShape = pSensor;
			    pTAction.OtherShape = pOther;
			    pTAction.ContactState = eState;
			    pTAction.Duration = m_iTimer;
			    pTAction.Active = true;
			    pLevel.ListOfTimedSensorActionsActive.Add(pTAction);

		    }
		    else//perform instant action
		    {
			    performAction( eState, pSensor, pOther, pPoint, pLevel);
		    }
	    }

        /// <summary>
        /// Fires every sensor that a fixture belongs to directly, passing iOtherName, then every
        /// action produced by the fixture's statements, passing a name of 0. pShape1 must be
        /// non-null because its user data is read at once; the method returns false only when that
        /// data is missing or inactive.
        /// </summary>
        public static bool RunStatementsActions(Fixture pShape1, Fixture pShape2, InputType eInput, itlPhysicsLevel pLevel, uint iOtherName)
        {
            itlPhysicsShapeData pData = (itlPhysicsShapeData)pShape1.GetUserData();
            if (pData == null)
            {
                return false;
            }
            if (!pData.Active)
            {
                return false;
            }

            //if current shape belongs to multiple senors, do all actions
            int iSensorSize = pData.SensorList.Count;
            for (int i = 0; i < iSensorSize; i++)
            {
                // Entries set to -1 by initAction, or outside the sensor list, are skipped.
                int iIndex = pData.SensorList[i];
                if (iIndex >= 0 && iIndex < pLevel.ListOfSensors.Count)
                {
                    itlPhysicsSensor pSensor = pLevel.ListOfSensors[iIndex];
                    if (pSensor.isTriggered(eInput, pShape1, pShape2, pLevel, iOtherName))
                    {
                        // Every action fired here is reported as an added contact with no Contact,
                        // so ACTION_SET_CONTACT_FORCE finds no contact and applies no force
                        // through this path.
                        pSensor.performTimedAction(ContactState.e_contactAdded, pShape1, pShape2, null, pLevel);
                    }
                }
            }
            //if the object that was triggered belonged to multiple statements, there is a list of actions
            //switch val for input value to rerieve the correct statements
            int iStatementSize = pData.StatementList.Count;
            int iActionSize = 0;
            for (int i = 0; i < iStatementSize; i++)
            {
                // The statement builds its list of sensor indices from the level's current
                // variable values, so the actions chosen change as variables change.
                List<short> pActionList = pLevel.ListOfStatements[pData.StatementList[i]].buildActionList(pLevel.m_variables); 
                iActionSize = pActionList.Count;
                for (int j = 0; j < iActionSize; j++)
                {
                    int iIndex = pActionList[j];
                    if (iIndex >= 0 && iIndex < pLevel.ListOfSensors.Count)
                    {
                        itlPhysicsSensor pSensor = pLevel.ListOfSensors[iIndex];
                        if (pSensor.isTriggered(eInput, pShape1, pShape2, pLevel, 0))
                        {
                            pSensor.performTimedAction(ContactState.e_contactAdded, pShape1, pShape2, null, pLevel);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Builds the camera move from the action parameters: [0] and [1] are the target X and Y,
        /// [2] the iteration count (0 if missing), [3] the follow speed, [4] and [5] an offset, and
        /// [6] the zoom. Callers check that at least two parameters exist before calling.
        /// </summary>
        public void panToObj(itlPhysicsLevel pLevel, itlDefaultCamFollow pCamFollow, itlPhysicsRegion pRegion)
        {
		    int iCameraX = (int)m_pActionParams[0];
		    int iCameraY = (int)m_pActionParams[1];
		    int iCameraIterations = 0;
		    if ( m_iNumActionParams >= 3 )
		    {
			    iCameraIterations = (int)m_pActionParams[2];
		    }

		    if ( m_iNumActionParams >= 4 )
		    {
			    pCamFollow.CameraSpeed = m_pActionParams[3];
		    }

		    if ( m_iNumActionParams >= 6 )
		    {
			    Vector2 vOffset = new Vector2(0.0f,0.0f);
			    vOffset.X = m_pActionParams[4];
			    vOffset.Y = m_pActionParams[5];
			
			    pCamFollow.Offset = vOffset;
		    }
		    else
		    {
			    // Without an explicit offset the new follow object keeps the offset of the current
			    // follow camera, so panning does not shift the framing.
			    pCamFollow.Offset = pLevel.GetFollowCamera().Offset;

		    }

		    if ( m_iNumActionParams >= 7 )
		    {
			    pCamFollow.ZoomTarget = m_pActionParams[6];
		    }
		    else
		    {
			    // With no explicit zoom and a region, the zoom is the larger of the
			    // region-to-screen size ratios so the whole region fits; for example a 1600 by 600
			    // region on an 800 by 480 screen gives 2.0 and 1.25, so 2.0 is used.
			    if ( pRegion != null )
			    {
				    float fWidthZoom = 1.0f;
				    float fHeightZoom = 1.0f;

				    fWidthZoom = pRegion.Size.X/MainApp.getInstance.getScreenWidth();
				    fHeightZoom = pRegion.Size.Y/MainApp.getInstance.getScreenHeight();



				    if ( fWidthZoom > fHeightZoom )
				    {
					    pCamFollow.ZoomTarget = fWidthZoom;
				    }
				    else
				    {
					    pCamFollow.ZoomTarget = fHeightZoom;
				    }
			    }
		    }
		    // The new follow object replaces the level's follow camera before the camera is given
		    // its target position and iteration count.
		    pLevel.setFollowCamera(pCamFollow);
            pLevel.GetCamera().setCameraTarget(iCameraX, iCameraY, iCameraIterations);
        }
    };
}
