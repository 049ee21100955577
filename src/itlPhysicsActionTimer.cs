/*
 * Loads a repeating countdown timer from a level file and, each time it expires, fires timed
 * actions on level sensors. The sensors come from two places: indices stored directly in the
 * action list, and indices produced at expiry by evaluating the listed level statements against
 * the level's variables. Update must be called each frame with the elapsed time, and only counts
 * down while the state is running. Start, Pause, Resume and Stop move between the three states. An
 * iteration count of -1 makes the timer repeat without end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    /// <summary>
    /// Created only through createInstance, since the constructor is private.
    /// </summary>
    public class itlPhysicsActionTimer
    {
        /// <summary>
        /// createInstance casts a file byte straight to this enum, so member order sets the stored
        /// values: 0 running, 1 paused, 2 stopped.
        /// </summary>
        public enum ActionTimerState
        {
            ACTION_TIMER_RUNNING,
            ACTION_TIMER_PAUSED,
            ACTION_TIMER_STOPPED
        };

        public List<Int16> ActionList
        {
            get { return m_actionList; }
        }
        public List<Int16> StatementList
        {
            get { return m_statementList; }
        }
        public float Duration
        {
            get { return m_fDuration; }
        }
        public float CurrentDuration
        {
            get { return m_fCurrentDuration; }
        }
        public int Iterations
        {
            get { return m_iIterations; }
        }
        public UInt32 Name
        {
            get { return m_iName; }
        }
        public ActionTimerState State
        {
            get { return m_eState; }
        }


        ActionTimerState m_eState = ActionTimerState.ACTION_TIMER_STOPPED;


        itlPhysicsActionTimer()
        {
        }


        /// <summary>
        /// Reads fields in a fixed order that must match the file layout: action count and shorts,
        /// statement count and shorts, duration as an int, iteration byte, state byte, name int,
        /// then a bool. Each list count is one byte, so it holds at most 255 entries.
        /// </summary>
        public static itlPhysicsActionTimer createInstance(FileIO pFile)
        {
            itlPhysicsActionTimer instance = new itlPhysicsActionTimer();

            if (instance == null)
                return null;


            int numActions = (int)pFile.readByte();
            instance.m_actionList = new List<Int16>(numActions);
            for (int i = 0; i < numActions; i++)
            {
                instance.m_actionList.Add((Int16)pFile.readShort());
            }

            numActions = (int)pFile.readByte();
            instance.m_statementList = new List<Int16>(numActions);
            for (int i = 0; i < numActions; i++)
            {
                instance.m_statementList.Add((Int16)pFile.readShort());
            }

            instance.m_fDuration = (float)pFile.readInt();
            instance.m_iIterations = (int)pFile.readByte();
            // A stored 255 means unlimited repeats and becomes -1. Update never decrements -1, so
            // such a timer only stops through Stop.
            if (instance.m_iIterations == 255)
            {
                instance.m_iIterations = -1;
            }
            instance.m_eState = (ActionTimerState)pFile.readByte();
            instance.m_iName = pFile.readInt();
            // Current counters begin at their full values, so a timer stored as running counts
            // down right away without Start.
            instance.m_fCurrentDuration = instance.m_fDuration;
            instance.m_iCurrentIterations = instance.m_iIterations;
            instance.m_bSaved = pFile.readBool();

            return instance;
        }

        /// <summary>
        /// For example, with duration 3 and iterations 2, the first expiry fires the actions,
        /// leaves one iteration and reloads 3. The second expiry drops the count to 0, stops the
        /// timer and leaves the negative remainder in place.
        /// </summary>
        public void Update(float fElaspedTime, itlPhysicsLevel pLevel)
        {
            if (m_eState == ActionTimerState.ACTION_TIMER_RUNNING && (m_iCurrentIterations > 0 || m_iCurrentIterations == -1))
            {
                m_fCurrentDuration -= fElaspedTime;

                // Fires only once the time is strictly below zero. Any overshoot is dropped when
                // the duration reloads, not carried into the next cycle.
                if (m_fCurrentDuration < 0.0f)
                {
                    int currAction = -1;

                    int max = m_actionList.Count;
                    for (int i = 0; i < max; ++i)
                    {
                        currAction = m_actionList[i];
                        // Out-of-range sensor indices are skipped without error.
                        if (currAction > -1 && currAction < pLevel.getSensorCount())
                        {
                            pLevel.getSensor(currAction).performTimedAction(ContactState.e_contactAdded, null, null, null, pLevel);
                        }
                    }

                    int maxStatements = m_statementList.Count;
                    int maxActions = 0;
                    List<short> outActionList = null;
                    for (int i = 0; i < maxStatements; ++i)
                    {
                        int currStatement = m_statementList[i];
                        if (currStatement > -1 && currStatement < pLevel.ListOfStatements.Count)
                        {
                            // Statements are evaluated at each expiry, so the sensors fired can
                            // change with the current variable values.
                            outActionList = pLevel.ListOfStatements[currStatement].buildActionList(pLevel.m_variables);

                            currAction = -1;
                            maxActions = outActionList.Count;
                            for (int j = 0; j < maxActions; ++j)
                            {
                                currAction = outActionList[j];
                                if (currAction > -1 && currAction < pLevel.getSensorCount())
                                {
                                    pLevel.getSensor(currAction).performTimedAction(ContactState.e_contactAdded, null, null, null, pLevel);
                                }
                            }
                        }
                    }

                    if (m_iCurrentIterations > 0)
                        m_iCurrentIterations--;

                    if (m_iCurrentIterations == 0)
                        m_eState = ActionTimerState.ACTION_TIMER_STOPPED;

                    if (m_iCurrentIterations != 0)
                        m_fCurrentDuration = m_fDuration;
                }
            }
        }
        public void Start()
        {
            // Only a stopped timer resets its counters. Calling Start while paused or running does
            // nothing, so a paused timer must use Resume to keep its remaining time.
            if (m_eState == ActionTimerState.ACTION_TIMER_STOPPED)
            {
                m_fCurrentDuration = m_fDuration;
                m_iCurrentIterations = m_iIterations;
                m_eState = ActionTimerState.ACTION_TIMER_RUNNING;
            }
        }
        public void Pause()
        {
            if (m_eState == ActionTimerState.ACTION_TIMER_RUNNING)
                m_eState = ActionTimerState.ACTION_TIMER_PAUSED;
        }
        public void Resume()
        {
            if (m_eState == ActionTimerState.ACTION_TIMER_PAUSED)
                m_eState = ActionTimerState.ACTION_TIMER_RUNNING;
        }
        public void Stop()
        {
            m_eState = ActionTimerState.ACTION_TIMER_STOPPED;
        }
        /// <summary>
        /// Also restarts the current countdown from the new value.
        /// </summary>
        public void SetDuration(float fDuration)
        {
            m_fCurrentDuration = m_fDuration = fDuration;
        }
        /// <summary>
        /// Setting 0 while running leaves the state as running, but Update will then skip it.
        /// </summary>
        public void SetIterations(int iIterations)
        {
            m_iCurrentIterations = m_iIterations = iIterations;
        }

        List<Int16> m_actionList;
        List<Int16> m_statementList;
        float m_fDuration;
        float m_fCurrentDuration; // set this to the duration then update this guy
        int m_iIterations;
        int m_iCurrentIterations; // set this to the iterations then update this guy
        UInt32 m_iName;
        bool m_bSaved;
    }
}
