/*
 * Sets up a Box2D world for a level and routes touch input into it, holding up to four touches at
 * once in fixed slots. The constructor builds the world with downward gravity and points the
 * destruction, contact, sensor and sound listeners back at this level. MouseDown claims a slot for
 * a touch id and records the pressed fixture. MouseMove drives that slot's mouse joint, and
 * MouseUp frees the slot, destroys its joint and records the released fixture. Fixture lookups
 * query the world with a box around the point, clamped to ±m_fWidth and ±m_fHeight, using
 * m_tempAABB and m_tempShapeList as shared scratch space. Subclasses supply materials and sensors
 * and may extend Step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

namespace Implode
{
    public abstract class Level : IDisposable
    {
        /// <summary>
        /// Capacity of m_points; m_pointCount goes back to zero on each Step.
        /// </summary>
        public static int k_maxContactPoints = 1024;
        /// <summary>
        /// Cap on fixtures gathered per AABB query; it also sizes m_tempShapeList, so the query
        /// callbacks stop storing at this count.
        /// </summary>
        public const int MAX_SHAPE_QUERY = 50;
        /// <summary>
        /// Number of touches tracked at once; every per-touch array is indexed by a slot from 0 to
        /// MAX_TOUCHES-1.
        /// </summary>
        public const int MAX_TOUCHES = 4;
        /// <summary>
        /// These are static and shared across levels; each Level constructor replaces both
        /// listeners and binds them to the newest level.
        /// </summary>
        public static itlSensorContactListener SensorContactListener = new itlSensorContactListener();
        public static itlSoundContactListener SoundContactListener = new itlSoundContactListener();

        public Level(float width, float height)
        {
            // World bounds are centred on the origin, so width 40 and height 30 give (-20,-15) to
            // (20,15).
            m_worldAABB.lowerBound = new Vector2(-(width / 2.0f), -(height / 2.0f));
            m_worldAABB.upperBound = new Vector2(width / 2.0f, height / 2.0f);

            Vector2 gravity = new Vector2(0.0f, -10.0f);
            bool doSleep = true;
            // doSleep lets Box2D put resting bodies to sleep.
            m_world = new World(gravity, doSleep);

            m_pointCount = 0;

            m_iCurTouch = 0;
            m_bMouseDown = false;
            // A touch id of -1 marks a free slot, which addTouchId and getTouchIdIndex rely on.
            for (int i = 0; i < MAX_TOUCHES; i++)
            {                              
                m_iTouchIds[i] = -1;
                m_bKeyUpOnSensor[i] = false;
                m_bKeyDownOnSensor[i] = false;
                m_vMouseDownPos[i] = new Vector2(0.0f, 0.0f);
                m_vMouseUpPos[i] = new Vector2(0.0f, 0.0f);
                m_pSelectedShapePressDown[i] = null;
                m_pSelectedShapePressUp[i] = null;
                m_mouseJoint[i] = null;
            }

            m_destructionListener = new itlDestructionListener();
            m_contactListener = new itlContactListener();
            Level.SensorContactListener = new itlSensorContactListener();
            Level.SoundContactListener = new itlSoundContactListener();

            // Listeners call back into this level through m_pLevel, so they are bound before being
            // handed to the world.
            m_destructionListener.m_pLevel = this;
            m_contactListener.m_pLevel = this;
            Level.SensorContactListener.m_pLevel = this;
            Level.SoundContactListener.m_pLevel = this;

            // Only the destruction and general contact listeners are registered on the world here;
            // the sensor and sound listeners are not.
            m_world.DestructionListener = m_destructionListener;
            m_world.ContactListener = m_contactListener;

            m_doubleTapTimer = 0.0f;
            m_tappedOnce = false;
            m_cameraFrozen = false;
        }

        public MouseJoint[] MouseJoint { get { return m_mouseJoint; } }
        public World World { get { return m_world; } }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool state)
        {
            // Only the reference to the world is dropped; no bodies or joints are destroyed here.
            if (state)
            {
                if (m_world != null)
                {
                    m_world = null;
                }
            }
        }

        // Abstract function declaration for external access of level properties.
        public abstract itlPhysicsMaterial getMaterial(int iIndex);
        public abstract itlPhysicsSensor getSensor(int iIndex);      

        public virtual void Step(itlSettings settings)
        {
            // Converts a rate to seconds, so 60 Hz gives about 0.0167; a rate of zero or less
            // yields a zero step.
            float timeStep = settings.Hz > 0.0f ? 1.0f / settings.Hz : 0.0f;

           
            // While paused, a pending single-step request is cleared, and otherwise the step time
            // is zeroed; the world itself is stepped only when Pause is false.
            if (settings.Pause)
            {
                if (settings.SingleStep == 1)
                {
                    settings.SingleStep = 0;
                }
                else
                {
                    timeStep = 0.0f;
                }
            }

            m_world.WarmStarting = settings.EnableWarmStarting > 0;
            m_world.ContinuousPhysics = settings.EnableTOI > 0;

            // Contact points gathered by the listeners are counted from zero again for each step.
            m_pointCount = 0;

            if (settings.Pause == false )
            {
                m_world.Step(timeStep, settings.VelocityIterations, settings.PositionIterations);
            }
        }

        public void SetGravity(Vector2 gravity)
        {
            m_world.Gravity = gravity;
        }

        public Vector2 GetGravity()
        {
            return new Vector2(0, 0);
        }

        public virtual void Keyboard(byte key)
        {
        }

        public virtual void JointDestroyed(Joint joint)
        {
        }

        public virtual void BoundaryViolated(Body body)
        {
        }

        public virtual void MouseUp(Vector2 p, TouchLocation iTouchId)
        {
            // The slot is looked up before the id is released, so this touch's joint and per-slot
            // arrays can still be reached afterwards.
            int iTID = getTouchIdIndex(iTouchId);

            removeTouchId(iTouchId);

            if (iTID == -1)
                return;

            // The drag joint is removed even when input is disabled, so a released touch does not
            // leave a body attached.
            if (m_mouseJoint[iTID] != null)
            {
                m_world.DestroyJoint(m_mouseJoint[iTID]);
                m_mouseJoint[iTID] = null;
            }

            if (PhysicsView.getInstance().DisableInput)
            {
                return;
            }

            m_bMouseDown = false;

            // Release position and fixture are stored per slot; with a button under the point,
            // m_bKeyUpOnSensor is set and is not cleared here.
            m_vMouseUpPos[iTID] = new Vector2(p.X, p.Y);

            bool bIsButton = false;
            m_pSelectedShapePressUp[iTID] = GetShape(p, out bIsButton);


            if (m_pSelectedShapePressUp[iTID] != null)
            {
                if (bIsButton == true)
                {
                    m_bKeyUpOnSensor[iTID] = true;
                }
            }
        }

        /// <summary>
        /// Only moves the target of an existing mouse joint; touches with no slot or no joint are
        /// ignored.
        /// </summary>
        public virtual void MouseMove(Vector2 p, TouchLocation iTouchId) 
        {
            int iTID = getTouchIdIndex(iTouchId);

            if (iTID == -1)
                return;

            if (m_mouseJoint[iTID] != null)
            {
                m_mouseJoint[iTID].SetTarget(p);
            }
        }

        public virtual bool MouseDown(itlSettings pSettings, Vector2 p, TouchLocation iTouchId) 
        {
            bool bRetVal = false;

            // Claims the first free slot; with all four slots taken, the press is dropped and
            // false is returned.
            int iTID = addTouchId(iTouchId);

            if (iTID == -1)
                return false;

            // Early returns from here on leave the slot claimed until MouseUp or ResetInput frees
            // it.
            if (m_mouseJoint[iTID] != null)
            {
                return false;
            }

            if (PhysicsView.getInstance().DisableInput)
            {
                return false;
            }

            m_bMouseDown = true;       

            m_vMouseDownPos[iTID] = new Vector2(p.X, p.Y);
            
            m_pSelectedShapePressDown[iTID] = null;

            bool bIsButton = false;            
            // Picks with a 1.5 unit box; the method returns true only when the pressed fixture
            // counts as a button.
            m_pSelectedShapePressDown[iTID] = GetShape(p, out bIsButton);                      
                       
            if (m_pSelectedShapePressDown[iTID] != null)
            {
                if (bIsButton == true)
                {
                    m_bKeyDownOnSensor[iTID] = true;
                    bRetVal = true;
                }
                             
            }

            return bRetVal;
        }

        /// <summary>
        /// Frees the touch slot but leaves its joint and recorded press state as they are.
        /// </summary>
        public void ResetInput(TouchLocation iTouchId)
        {
            removeTouchId(iTouchId);
        }

        public virtual void incrementTapTimer(float value)
        {
            // Adds elapsed time for double-tap timing; nothing here resets m_doubleTapTimer.
            m_doubleTapTimer += value;
        }

        public virtual void DestroyMouseJoint()
        {
            // Acts on slot m_iCurTouch, which the constructor sets to 0.
            if (m_mouseJoint[m_iCurTouch] != null)
            {
                m_world.DestroyJoint(m_mouseJoint[m_iCurTouch]);
                m_mouseJoint[m_iCurTouch] = null;
            }
        }

        public Body GetBody(Vector2 p) 
        {
            return GetBody(p, false);
        }

        /// <summary>
        /// With bIgnoreStatic set, fixtures on static bodies are skipped, so only non-static bodies
        /// can be returned.
        /// </summary>
        public Body GetBody(Vector2 p, bool bIgnoreStatic)
        {
            bool bIsButton = false;
            Fixture shape = GetShape(p, out bIsButton, bIgnoreStatic);

            if (shape != null)
            {
                return shape.GetBody();
            }
            return null;
        }

        public Fixture GetShape(Vector2 p) 
        {
            Vector2 d;

            // A 0.001 box around p serves as a point pick: the first fixture that actually
            // contains p is returned, and the search stops after 50 fixtures that overlap the box
            // but miss p.
            Vector2 dTest = new Vector2(0.001f, 0.001f);
            d = dTest;
            // Each edge is clamped to -m_fWidth..m_fWidth and -m_fHeight..m_fHeight; with m_fWidth
            // 20, a point at x = 19.9995 gets an upper bound of 20 instead of 20.0005.
            m_tempAABB.lowerBound.X = p.X - d.X;
            if (m_tempAABB.lowerBound.X < -1.0f * m_fWidth)
                m_tempAABB.lowerBound.X = -1.0f * m_fWidth;

            m_tempAABB.lowerBound.Y = p.Y - d.Y;
            if (m_tempAABB.lowerBound.Y < -1.0f * m_fHeight)
                m_tempAABB.lowerBound.Y = -1.0f * m_fHeight;

            m_tempAABB.upperBound.X = p.X + d.X;
            if (m_tempAABB.upperBound.X > m_fWidth)
                m_tempAABB.upperBound.X = m_fWidth;

            m_tempAABB.upperBound.Y = p.Y + d.Y;
            if (m_tempAABB.upperBound.Y > m_fHeight)
                m_tempAABB.upperBound.Y = m_fHeight;

            int count = 0;
            Fixture fixture = null;

            m_world.QueryAABB(found =>
            {
                if (count < MAX_SHAPE_QUERY)
                {
                    Body body = found.GetBody(); 
                    bool inside = found.TestPoint(p);

                    if (inside)
                    {
                        fixture = found;
                        // Returning false ends the world query at the first fixture that contains
                        // p.
                        return false;
                    }
                    count++;
                    return true;

                }
                return false;
            },ref m_tempAABB);

            return fixture;
        }

        public Fixture GetShape(Vector2 p, out bool bIsButton) 
        { 
            return GetShape(p, out bIsButton, false);
        }

        public Fixture GetShape(Vector2 p, out bool bIsButton, bool bIgnoreStatic)
        {
            Fixture retVal = null;

            Vector2 d = new Vector2();            

            // A looser pick for touches: up to 50 fixtures whose bounds overlap a box reaching 1.5
            // units on each side of p are gathered, then checked in query order.
            d = new Vector2(1.5f, 1.5f);           
            m_tempAABB.lowerBound.X = p.X - d.X;
            if (m_tempAABB.lowerBound.X < -1.0f * m_fWidth)
                m_tempAABB.lowerBound.X = -1.0f * m_fWidth;

            m_tempAABB.lowerBound.Y = p.Y - d.Y;
            if (m_tempAABB.lowerBound.Y < -1.0f * m_fHeight)
                m_tempAABB.lowerBound.Y = -1.0f * m_fHeight;

            m_tempAABB.upperBound.X = p.X + d.X;
            if (m_tempAABB.upperBound.X > m_fWidth)
                m_tempAABB.upperBound.X = m_fWidth;

            m_tempAABB.upperBound.Y = p.Y + d.Y;
            if (m_tempAABB.upperBound.Y > m_fHeight)
                m_tempAABB.upperBound.Y = m_fHeight;

            int k_maxCount = MAX_SHAPE_QUERY;
            int count = 0;
            // The callback stores overlaps into the shared m_tempShapeList until the 50-entry cap,
            // then returns false to stop the query.
            m_world.QueryAABB(fixture =>
            {
                if (count < k_maxCount)
                {
                    m_tempShapeList[count] = fixture;
                    count++;
                    return true;
                }
                return false;
            }, ref m_tempAABB);

            // The four segments trace the box edges: the left side upward, the top rightward, the
            // right side downward and the bottom leftward.
            Segment s1, s2, s3, s4;

            s1 = new Segment();
            s1.P1 = m_tempAABB.lowerBound;
            s1.P2 = new Vector2(m_tempAABB.lowerBound.X, m_tempAABB.upperBound.Y);

            s2 = new Segment();
            s2.P1 = new Vector2(m_tempAABB.lowerBound.X, m_tempAABB.upperBound.Y);
            s2.P2 = m_tempAABB.upperBound;

            s3 = new Segment();
            s3.P1 = m_tempAABB.upperBound;
            s3.P2 = new Vector2(m_tempAABB.upperBound.X, m_tempAABB.lowerBound.Y);

            s4 = new Segment();
            s4.P1 = new Vector2(m_tempAABB.upperBound.X, m_tempAABB.lowerBound.Y);
            s4.P2 = m_tempAABB.lowerBound;

            float dist = 0.0f;
            Vector2 hit;
            Body body = null;
            for (int i = 0; i < count; i++) 
            {
                body = m_tempShapeList[i].GetBody();
                if (bIgnoreStatic == false || body._type != BodyType.Static)
                {
                    // A fixture containing p is returned as a button only when its user data's
                    // IsButton says so; the casts need the user data to be itlPhysicsShapeData and
                    // this level to be an itlPhysicsLevel.
                    bool bIsHit = m_tempShapeList[i].TestPoint(p);
                    if (bIsHit == true)
                    {
                        if (m_tempShapeList[i].GetUserData() != null && ((itlPhysicsShapeData)m_tempShapeList[i].GetUserData()).IsButton((itlPhysicsLevel)this, m_tempShapeList[i]) == true)
                        {                            
                            bIsButton = true;
                            return m_tempShapeList[i];
                        }                        
                    }

                    // Failing that, a fixture with user data is returned as a non-button when any
                    // box edge crosses its shape. For p=(0,0) the edges are those of the square
                    // (-1.5,-1.5)-(1.5,1.5). A fixture that no edge crosses is skipped, even if it
                    // contains p but is not a button.
                    if (m_tempShapeList[i].GetUserData() != null)
                    {
                        // TestSegment with a max fraction of 1.0 tests the whole edge against the
                        // shape placed by the body transform _xf.
                        if (m_tempShapeList[i].GetShape().TestSegment(ref body._xf, out dist, out hit, ref s1, 1.0f)
                            || m_tempShapeList[i].GetShape().TestSegment(ref body._xf, out dist, out hit, ref s2, 1.0f)
                            || m_tempShapeList[i].GetShape().TestSegment(ref body._xf, out dist, out hit, ref s3, 1.0f)
                            || m_tempShapeList[i].GetShape().TestSegment(ref body._xf, out dist, out hit, ref s4, 1.0f))
                        {
                            retVal = m_tempShapeList[i];
                            bIsButton = false;
                            return retVal;
                        }
                    }
                }
            }

            // Reached when no stored fixture qualifies, including when the query found none.
            bIsButton = false;
            return null;
        }

        public int GetShapes(Vector2 p, ref List<Fixture> pListOfShapes) 
        {
            // The list is cleared first, so the returned count equals its new length.
            pListOfShapes.Clear();

            Vector2 d = new Vector2();

            // Up to 50 fixtures are gathered whose bounding boxes overlap a box reaching 3 units
            // on each side of p; no point or edge test follows, so results can lie near p and not
            // on it.
            d = new Vector2(3.0f, 3.0f);
            m_tempAABB.lowerBound.X = p.X - d.X;
            if (m_tempAABB.lowerBound.X < -1.0f * m_fWidth)
                m_tempAABB.lowerBound.X = -1.0f * m_fWidth;
            
            m_tempAABB.lowerBound.Y = p.Y - d.Y;
            if (m_tempAABB.lowerBound.Y < -1.0f * m_fHeight)
                m_tempAABB.lowerBound.Y = -1.0f * m_fHeight;

            m_tempAABB.upperBound.X = p.X + d.X;
            if (m_tempAABB.upperBound.X > m_fWidth)
                m_tempAABB.upperBound.X = m_fWidth;

            m_tempAABB.upperBound.Y = p.Y + d.Y;
            if (m_tempAABB.upperBound.Y > m_fHeight)
                m_tempAABB.upperBound.Y = m_fHeight;

            int k_maxCount = MAX_SHAPE_QUERY;
            int count = 0;
            m_world.QueryAABB(fixture =>
            {
                if (count < k_maxCount)
                {
                    m_tempShapeList[count] = fixture;
                    count++;
                    return true;
                }
                return false;
            }, ref m_tempAABB);

            for (int i = 0; i < count; i++) 
            {
                pListOfShapes.Add(m_tempShapeList[i]);
            }

            return count;
        }

        /// <summary>
        /// iMaxShapes must not exceed MAX_SHAPE_QUERY, because results are staged in
        /// m_tempShapeList; boundBox is used as given, with no clamping.
        /// </summary>
        public int GetShapes(AABB boundBox, ref List<Fixture> pListOfShapes, int iMaxShapes) 
        {
            int count = 0;
            pListOfShapes.Clear();

            count = 0;
            m_world.QueryAABB(fixture =>
            {
                if (count < iMaxShapes)
                {
                    m_tempShapeList[count] = fixture;
                    count++;
                    return true;
                }
                return false;
            }, ref boundBox);
            
            for (int i = 0; i < count; i++) 
            {
                pListOfShapes.Add(m_tempShapeList[i]);
            }

            return count;
        }

        public AABB getWorldAABB()
        {
            return m_worldAABB;
        }

        protected int getTouchIdIndex(TouchLocation iTouchId)
        {
            // A linear search over the slots; -1 means this touch id holds no slot.
            for (int i = 0; i < Level.MAX_TOUCHES; ++i)
            {
                if (m_iTouchIds[i] == iTouchId.Id)
                    return i;
            }
            return -1;
        }

        protected int addTouchId(TouchLocation iTouchId)
        {
            // The id is written into the first slot still marked -1; slots are reused in that
            // order once freed.
            for (int i = 0; i < Level.MAX_TOUCHES; ++i)
            {
                if (m_iTouchIds[i] == -1)
                {
                    m_iTouchIds[i] = iTouchId.Id;
                    return i;
                }
            }
            return -1;
        }

        private void removeTouchId(TouchLocation iTouchId)
        {
            // Unknown ids are ignored, so releasing a touch twice does no harm.
            int iTID = getTouchIdIndex(iTouchId);

            // id not found
            if (iTID == -1)
                return;
            
            m_iTouchIds[iTID] = -1;
        }

        protected World m_world;
        protected int m_pointCount;
        /// <summary>
        /// Buffer for contact points, sized by k_maxContactPoints.
        /// </summary>
        protected itlContactPoint[] m_points = new itlContactPoint[k_maxContactPoints];

        protected AABB m_worldAABB = new AABB();
        protected itlDestructionListener m_destructionListener;
        protected itlContactListener m_contactListener;
        /// <summary>
        /// Per-touch state; each array is indexed by the slot that addTouchId returns.
        /// </summary>
        protected MouseJoint[] m_mouseJoint = new MouseJoint[MAX_TOUCHES];
        protected Fixture[] m_pSelectedShapePressDown = new Fixture[MAX_TOUCHES];
        protected Fixture[] m_pSelectedShapePressUp = new Fixture[MAX_TOUCHES];
        protected bool[] m_bKeyDownOnSensor = new bool[MAX_TOUCHES];
        protected bool[] m_bKeyUpOnSensor = new bool[MAX_TOUCHES];
        protected Vector2[] m_vMouseDownPos = new Vector2[MAX_TOUCHES];
        protected Vector2[] m_vMouseUpPos = new Vector2[MAX_TOUCHES];
        /// <summary>
        /// Clamp limits for the query boxes in the GetShape and GetShapes overloads.
        /// </summary>
        protected float m_fWidth;
        protected float m_fHeight;
        protected int m_iCurTouch;
        protected bool m_bMouseDown;
        protected int[] m_iTouchIds = new int[MAX_TOUCHES];

        /// <summary>
        /// Together with m_tappedOnce, this holds the double-tap state; the constructor starts both
        /// at zero or false.
        /// </summary>
        protected float m_doubleTapTimer;
        protected bool  m_tappedOnce;

        /// <summary>
        /// Scratch space shared by the query methods; each call overwrites it, so results must be
        /// copied out before the next query.
        /// </summary>
        protected AABB m_tempAABB = new AABB();
        protected Fixture[] m_tempShapeList = new Fixture[MAX_SHAPE_QUERY];

        protected bool m_cameraFrozen;

    };
}
