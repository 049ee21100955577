/*
 * A placeable demolition bomb actor whose placement, countdown, blast and return to stock run
 * through a small state machine built from nested state classes. ORIENTATE messages snap the bomb
 * onto a four-vertex, stickable polygon under it. ATTACH then fixes the bomb to that shape or
 * sends it back to stock, and COUNTDOWN starts the timer that leads through the detonate state to
 * the apply-force state. Update refreshes the bomb's world position from its body each step and
 * then runs the current state's Execute. Render draws the placed sprite, arrow or explosion
 * according to that same state.
 */
namespace Implode
{
    using System;
    using System.Collections.Generic;
    using Box2D.XNA;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// The fields named Old hold the last successful snap so useOldSnappedShape can restore it.
    /// m_vSize is 2 by 3 when upright and 3 by 2 when lying along a wide box, and several methods
    /// test its X against 3 to tell which.
    /// </summary>
    public class dcAiBomb : itlAiActor, IDisposable
    {
        // Member variables
        private float m_fForceAmt;

        /// <summary>
        /// Controllers are shared with copies of this bomb, and normal bombs use the same
        /// controller for placement and explosion. Each bomb's own playback position lives in the
        /// matching ControllerData objects below.
        /// </summary>
        private itlAnimationController m_pMainAnimController;
        private itlAnimationController m_pExplosionAnimController;
        private itlAnimationController m_pArrowAnimController;
        private itlAnimationControllerData m_pMainAnimControllerData;
        private itlAnimationControllerData m_pExplosionAnimControllerData;
        private itlAnimationControllerData m_pArrowAnimControllerData;

        /// <summary>
        /// Milliseconds left before a counting bomb detonates, read from the level file. The
        /// countdown state subtracts the physics step from it each update, and Init uses it to skip
        /// a normal bomb's animation ahead.
        /// </summary>
        private int m_iCountdownTimer;

        /// <summary>
        /// Bodies gathered around the blast, reused and cleared by the detonate and apply-force
        /// states. Load, the typed factory and the copy constructor create this list; the private
        /// constructor does not.
        /// </summary>
        private List<Body> m_lBodies;
        /// <summary>
        /// Holds up to five fixtures returned by the ORIENTATE area query and is cleared after each
        /// use.
        /// </summary>
        private List<Fixture> m_pListOfShapes;
        /// <summary>
        /// Angle of the body the bomb is hovering over while snapped but not attached. Render uses
        /// it when the bomb has no body of its own, and it is 0 when nothing is snapped.
        /// </summary>
        private float m_fBodyOverAngle;
        /// <summary>
        /// True while an ORIENTATE hit has chosen a shape that ATTACH has not yet fixed the bomb
        /// to. While it is set, m_vSnappedPos replaces m_vCenter for drawing.
        /// </summary>
        private bool m_bSnappedToBody;
        private Vector2 m_vSize;
        private Vector2 m_vSnappedPos;

        /// <summary>
        /// Stock position the bomb flies back to. getSavePosition reports it while the bomb is on
        /// its way back.
        /// </summary>
        private Vector2 m_vStartPos;
        private Fixture m_pSnappedShape;
        private eBombType m_eBombType;
        /// <summary>
        /// Set once the blast force has been applied so the apply-force state pushes only one time.
        /// A black hole keeps pulling until m_iForceTime runs out before this is set.
        /// </summary>
        private bool m_bForceApplied;
        /// <summary>
        /// Extra milliseconds a delay bomb waits inside the detonate state. While it is above zero,
        /// the placed sprite keeps being drawn and animated.
        /// </summary>
        private int m_iDelayTime;
        /// <summary>
        /// Milliseconds a black hole keeps pulling. Both the typed factory and Load set 500 for
        /// that type.
        /// </summary>
        private int m_iForceTime;
        private float m_fOldBodyAngle;
        /// <summary>
        /// Holds the body angle seen at the previous render and the angle last drawn. A counting
        /// delay bomb adds the body's turn since then to the last drawn angle.
        /// </summary>
        private float m_fRenderAngle;
        /// <summary>
        /// Margin in world units added on every side of the bomb's size when gathering bodies for
        /// the blast.
        /// </summary>
        private float m_fRadiusForce = 2f;
        /// <summary>
        /// Unit direction of the flight back to the bomb button; m_vReturnPos below is that
        /// flight's target in view coordinates.
        /// </summary>
        private Vector2 m_vReturnDir;
        private Vector2 m_vReturnPos;
        /// <summary>
        /// The value 255 marks no animation, and the typed factory only activates ids other than
        /// 255.
        /// </summary>
        private byte m_iMainAnim = 255;
        private byte m_iExplodeAnim = 255;
        private byte m_iArrowAnim = 255;
        /// <summary>
        /// Four corners stored as x,y pairs in the order top-left, top-right, bottom-right,
        /// bottom-left, filled by calcWorldVerts.
        /// </summary>
        private float[] m_worldVerts = new float[8];
        /// <summary>
        /// Copy of the last successful ORIENTATE snap, cleared by ATTACH.
        /// </summary>
        private Fixture m_pOldSnappedShape;
        private Vector2 m_vOldSnappedPos;
        private float m_fOldBodyOverAngle;
        private Vector2 m_vOldSize;
        private Vector2 m_vOldSnapOffset;
        /// <summary>
        /// Set by setLoadedOffset. The next ATTACH with a snapped shape uses m_vLoadedOffset in
        /// place of the computed offset and then clears this flag.
        /// </summary>
        private bool m_bLoadingPosition;
        private Vector2 m_vLoadedOffset;
        /// <summary>
        /// Marks a bomb that accepted COUNTDOWN while it had a body. Once the game's detonate state
        /// leaves NONE, Update and Render skip every bomb without this flag.
        /// </summary>
        private bool m_bDetonate;
        /// <summary>
        /// Colour multiplier for the placed sprite: 0.5 dims a bomb with no body and no snap, and 1
        /// is used otherwise.
        /// </summary>
        private float m_fSaturation = 1f;
        /// <summary>
        /// Scratch values reused across calls by Update, ORIENTATE and calcWorldVerts.
        /// </summary>
        private Vector2 m_vTempLocalCentre = Vector2.Zero;
        private Mat22 m_tempRotateMat = new Mat22(0f);
        private Transform m_xForm;
        private AABB m_tempAABB = default(AABB);
        private Segment m_tempSegment = default(Segment);
        private Vector2 m_vTempVert = Vector2.Zero;

        /// <summary>
        /// State ids passed to setEvent and IsState. IDLE to RETURN_TO_STOCK are 0 to 4, the same
        /// order in which dcTransitionTable adds its states.
        /// </summary>
        enum dcEvents
        {
            BOMB_STATE_NONE = -1,
            BOMB_STATE_IDLE = 0,
            BOMB_STATE_COUNTDOWN,
            BOMB_STATE_DETONATE,
            BOMB_STATE_APPLY_FORCE,
            BOMB_STATE_RETURN_TO_STOCK,
        }

        /// <summary>
        /// BOMB_RETURN_SPEED and BOMB_RETURN_MIN_SQR_DIST carry the values the return state writes
        /// as literals: a step of 5 units and a squared stop distance of 25, which is 5 units.
        /// </summary>
        enum eConstants
        {
            BOMB_NORMAL_TIME = 0,
            BOMB_RETURN_SPEED = 5,
            BOMB_RETURN_MIN_SQR_DIST = 25,
        }

        /// <summary>
        /// Load reads the bomb type as an int and casts it to this enum, so the numeric order of
        /// these values is part of the level file layout.
        /// </summary>
        public enum eBombType
        {
            BOMB_TYPE_NONE = -1,
            BOMB_TYPE_NORMAL,
            BOMB_TYPE_BLAST,
            BOMB_TYPE_DIR_UP,
            BOMB_TYPE_DIR_DOWN,
            BOMB_TYPE_DIR_LEFT,
            BOMB_TYPE_DIR_RIGHT,
            BOMB_TYPE_DELAY_1,
            BOMB_TYPE_DELAY_3,
            BOMB_TYPE_DELAY_5,
            BOMB_TYPE_BLACKHOLE,
            BOMB_TYPE_COUNT,
        }

        /// <summary>
        /// Sets only the shared defaults. Callers go through a factory or Load, which create the
        /// body list and transition table that this constructor leaves null.
        /// </summary>
        private dcAiBomb()
        {
            this.m_vSize = new Vector2(2f, 3f);
            this.m_vOldSize = this.m_vSize;
            this.m_vSnappedPos = new Vector2(0f, 0f);
            this.m_vOldSnappedPos = new Vector2(0f, 0f);
            this.m_vOldSnapOffset = new Vector2(0f, 0f);
            this.m_vStartPos = new Vector2(0f, 0f);
            this.m_vReturnDir = new Vector2(0f, 0f);
            this.m_vReturnPos = new Vector2(0f, 0f);
            this.m_vLoadedOffset = new Vector2(0f, 0f);

            m_iRenderOrder = itlAiActor.eRenderOrder.RENDER_FRONT;

            this.m_pListOfShapes = new List<Fixture>(5);

            this.m_xForm = new Transform(Vector2.Zero, ref m_tempRotateMat);
        }

        /// <summary>
        /// Used by Copy. Tuning values, type, stock position and animation ids come from the
        /// source, while runtime and snap state, the state machine and controller data start fresh.
        /// The controllers themselves are shared references.
        /// </summary>
        protected dcAiBomb(dcAiBomb copy)
            : base(copy)
        {
            this.m_lBodies = new List<Body>();
            this.m_pListOfShapes = new List<Fixture>(5);
            this.m_pTransitionTable = dcTransitionTable.createInstance();
            // Event 0 is BOMB_STATE_IDLE.
            this.setEvent(0);

            this.m_xForm = new Transform(Vector2.Zero, ref m_tempRotMat);
            this.m_pSnappedShape = null;
            this.m_bForceApplied = false;
            this.m_fBodyOverAngle = 0f;
            this.m_fSaturation = 1f;
            this.m_bSnappedToBody = false;
            this.m_vSize = new Vector2(2f, 3f);
            this.m_vSnappedPos = new Vector2(0f, 0f);
            this.m_vReturnDir = new Vector2(0f, 0f);
            this.m_vReturnPos = new Vector2(0f, 0f);
            this.m_vLoadedOffset = new Vector2(0f, 0f);
            this.m_iDelayTime = copy.m_iDelayTime;
            this.m_iForceTime = copy.m_iForceTime;
            this.m_fOldBodyAngle = 0f;
            this.m_fRenderAngle = 0f;
            this.m_bLoadingPosition = false;
            this.m_bDetonate = false;

            this.m_tempSegment.P1 = Vector2.Zero;
            this.m_tempSegment.P2 = Vector2.Zero;

            this.m_vStartPos = copy.m_vStartPos;

            m_iRenderOrder = itlAiActor.eRenderOrder.RENDER_FRONT;

            this.m_fRadiusForce = copy.m_fRadiusForce;
            this.m_fForceAmt = copy.m_fForceAmt;
            this.m_iCountdownTimer = copy.m_iCountdownTimer;
            this.m_eBombType = copy.m_eBombType;

            this.m_iMainAnim = copy.m_iMainAnim;
            this.m_iExplodeAnim = copy.m_iExplodeAnim;
            this.m_iArrowAnim = copy.m_iArrowAnim;

            this.m_pMainAnimController = copy.m_pMainAnimController;
            this.m_pExplosionAnimController = copy.m_pExplosionAnimController;
            this.m_pArrowAnimController = copy.m_pArrowAnimController;

            if (this.m_pMainAnimController != null)
            {
                // Fresh controller data is requested from each shared controller and pointed at
                // the source's animation id.
                this.m_pMainAnimControllerData = this.m_pMainAnimController.ControllerData(0f);
                this.m_pMainAnimControllerData.SetActiveAnimation(this.m_iMainAnim);
            }

            if (this.m_pExplosionAnimController != null)
            {
                this.m_pExplosionAnimControllerData = this.m_pExplosionAnimController.ControllerData(0f);
                this.m_pExplosionAnimControllerData.SetActiveAnimation(this.m_iExplodeAnim);
            }

            if (this.m_pArrowAnimController != null)
            {
                this.m_pArrowAnimControllerData = this.m_pArrowAnimController.ControllerData(0f);
                this.m_pArrowAnimControllerData.SetActiveAnimation(this.m_iArrowAnim);
            }

            // Init rewinds the frames and, for a normal bomb, skips the animation ahead by the
            // countdown.
            Init();
        }

        /// <summary>
        /// The actor manager calls this on the game thread when it removes the bomb.
        /// </summary>
        public void Dispose()
        {
            // A delay bomb removed while still counting is counted as detonated, provided the
            // round has completed, so the tally can still finish.
            if (this.isDelay() && this.m_iDelayTime > 0)
            {
                if (this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_DETONATE, this.m_pCurState) || this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_COUNTDOWN, this.m_pCurState))
                {
                    if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE)
                    {
                        syveTiaManager.getInstance().GetCommon().updateBombDetonatedCount(true);
                    }
                }
            }

            // The lists are cleared and dropped, while the shared controllers are left untouched.
            this.m_pMainAnimControllerData = null;
            this.m_pExplosionAnimControllerData = null;
            this.m_pArrowAnimControllerData = null;
            this.m_lBodies.Clear();
            this.m_lBodies = null;
            this.m_pListOfShapes.Clear();
            this.m_pListOfShapes = null;
            this.m_worldVerts = null;
        }

        /// <summary>
        /// Bare factory used before Load. The returned bomb has no body list or state machine until
        /// Load runs.
        /// </summary>
        public static dcAiBomb createInstance()
        {
            dcAiBomb instance = new dcAiBomb();
            if (instance == null)
            {
                return null;
            }
            return instance;
        }

        /// <summary>
        /// Builds a ready-to-place bomb of the given type, with its tuning and sprites set in code
        /// rather than read from a file. The bomb starts idle at the stock position (0, -40).
        /// </summary>
        public static dcAiBomb createInstance(dcAiBomb.eBombType iType)
        {
            dcAiBomb instance = new dcAiBomb();
            if (instance == null)
            {
                return null;
            }

            instance.m_lBodies = new List<Body>();
            instance.m_pTransitionTable = dcTransitionTable.createInstance();
            instance.setEvent(0);
            instance.LoadDefault();

            instance.m_vStartPos = new Vector2(0f, -40f);
            instance.m_vCenter = instance.m_vStartPos;

            instance.m_eBombType = iType;

            instance.m_fRadiusForce = 2f;
            // The bomb is not on a body yet, so Update takes neither position nor angle from one.
            instance.m_bUseBodyPosition = false;
            instance.m_bUseAngleFromBody = false;

            // Per-type tuning. Delay times are milliseconds consumed by the detonate state, and
            // directional bombs also get an arrow sprite. BOMB_TYPE_NONE and BOMB_TYPE_COUNT leave
            // the force at zero and set no controllers.
            switch (iType)
            {
                case eBombType.BOMB_TYPE_NORMAL:
                    // Normal and blast bombs scale the raw distance vector, so the force they
                    // apply grows with a body's distance from the bomb.
                    instance.m_fForceAmt = 50f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION);
                    break;
                case eBombType.BOMB_TYPE_BLAST:
                    instance.m_fForceAmt = 200.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBBLAST];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_B_BOMB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_2_BB_EXP);
                    break;
                case eBombType.BOMB_TYPE_DIR_UP:
                    instance.m_fForceAmt = 500.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIREXPLOSION];
                    instance.m_pArrowAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_EXPLOSION);
                    instance.m_iArrowAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_ARROW_UP);
                    break;
                case eBombType.BOMB_TYPE_DIR_DOWN:
                    instance.m_fForceAmt = 500.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIREXPLOSION];
                    instance.m_pArrowAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_EXPLOSION);
                    instance.m_iArrowAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_ARROW_D);
                    break;
                case eBombType.BOMB_TYPE_DIR_LEFT:
                    instance.m_fForceAmt = 500.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIREXPLOSION];
                    instance.m_pArrowAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_EXPLOSION);
                    instance.m_iArrowAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_ARROW_L);
                    break;
                case eBombType.BOMB_TYPE_DIR_RIGHT:
                    instance.m_fForceAmt = 500.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIREXPLOSION];
                    instance.m_pArrowAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DIRBOMBS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_EXPLOSION);
                    instance.m_iArrowAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_ARROW_R);
                    break;
                // Waits 1000 ms after the countdown before blasting; DELAY_3 and DELAY_5 wait 3000
                // and 5000 ms.
                case eBombType.BOMB_TYPE_DELAY_1:
                    instance.m_iDelayTime = 1000;
                    instance.m_fForceAmt = 400.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DELAYBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION);
                    break;
                case eBombType.BOMB_TYPE_DELAY_3:
                    instance.m_iDelayTime = 3000;
                    instance.m_fForceAmt = 400.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DELAYBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION);
                    break;
                case eBombType.BOMB_TYPE_DELAY_5:
                    instance.m_iDelayTime = 5000;
                    instance.m_fForceAmt = 400.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DELAYBOMBS];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION);
                    break;
                // A black hole pulls bodies inward for 500 ms over a wider margin of 10 units.
                case eBombType.BOMB_TYPE_BLACKHOLE:
                    instance.m_iForceTime = 500;
                    instance.m_fForceAmt = 200.0f;
                    instance.m_fRadiusForce = 10.0f;
                    instance.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_U6_BHBOMB];
                    instance.m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_U6_BHEXPLOSION];
                    instance.m_iMainAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_10_BHB_PLACED);
                    instance.m_iExplodeAnim = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_10_BH_EXPL);
                    break;
            }

            // An id of 255 leaves the controller data's default animation active.
            if (instance.m_pMainAnimController != null)
            {
                instance.m_pMainAnimControllerData = instance.m_pMainAnimController.ControllerData(0f);
                if (instance.m_iMainAnim != 255)
                {
                    instance.m_pMainAnimControllerData.SetActiveAnimation(instance.m_iMainAnim);
                }
            }

            if (instance.m_pExplosionAnimController != null)
            {
                instance.m_pExplosionAnimControllerData = instance.m_pExplosionAnimController.ControllerData(0f);
                if (instance.m_iExplodeAnim != 255)
                {
                    instance.m_pExplosionAnimControllerData.SetActiveAnimation(instance.m_iExplodeAnim);
                }
            }

            if (instance.m_pArrowAnimController != null)
            {
                instance.m_pArrowAnimControllerData = instance.m_pArrowAnimController.ControllerData(0f);
                if (instance.m_iArrowAnim != 255)
                {
                    instance.m_pArrowAnimControllerData.SetActiveAnimation(instance.m_iArrowAnim);
                }
            }

            // Runs after the controller data exists, because Init rewinds it.
            instance.Init();
            return instance;
        }

        /// <summary>
        /// Reads the bomb's tuning from a level file after the base actor data, and the read order
        /// below is the file layout. Controller indices below zero mean no controller. Animation
        /// ids are stored as ints but kept as bytes.
        /// </summary>
        public override void Load(FileIO pFile, itlPhysicsLevel pLevel)
        {
            base.Load(pFile, pLevel);

            // The loaded centre becomes the stock position that returns and save positions go back
            // to.
            m_vStartPos = m_vCenter;

            m_lBodies = new List<Body>();
            m_pTransitionTable = dcTransitionTable.createInstance();

            m_fRadiusForce = pFile.readFloat();

            m_iCountdownTimer = (int)pFile.readInt();

            m_eBombType = (eBombType)pFile.readInt();
            m_fForceAmt = pFile.readFloat();
            m_iDelayTime = (int)pFile.readInt();
            // The black hole's pull time is not stored in the file.
            if (m_eBombType == eBombType.BOMB_TYPE_BLACKHOLE)
            {
                m_iForceTime = 500;
            }

            int mainAnimController = (int)pFile.readInt();
            int explosionAnimController = (int)pFile.readInt();
            int arrowAnimController = (int)pFile.readInt();

            if (mainAnimController >= 0)
            {
                m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[mainAnimController];
                m_pMainAnimControllerData = m_pMainAnimController.ControllerData(0f);
            }

            if (explosionAnimController >= 0)
            {
                m_pExplosionAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[explosionAnimController];
                m_pExplosionAnimControllerData = m_pExplosionAnimController.ControllerData(0f);
            }

            if (arrowAnimController >= 0)
            {
                m_pArrowAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[arrowAnimController];
                m_pArrowAnimControllerData = m_pArrowAnimController.ControllerData(0f);
            }

            // Each animation id is read even when its controller index was negative, so the number
            // of fields read stays fixed.
            m_iMainAnim = (byte)pFile.readInt();
            if (m_pMainAnimController != null)
            {
                m_pMainAnimControllerData.SetActiveAnimation(m_iMainAnim);
            }

            m_iExplodeAnim = (byte)pFile.readInt();
            if (m_pExplosionAnimController != null)
            {
                m_pExplosionAnimControllerData.SetActiveAnimation(m_iExplodeAnim);
            }

            m_iArrowAnim = (byte)pFile.readInt();
            if (m_pArrowAnimController != null)
            {
                m_pArrowAnimControllerData.SetActiveAnimation(m_iArrowAnim);
            }

            // A loaded bomb always starts idle.
            setEvent((int)dcEvents.BOMB_STATE_IDLE);
        }

        /// <summary>
        /// Goes through the copy constructor, so the result shares controllers with this bomb but
        /// not its runtime state.
        /// </summary>
        public override object Copy()
        {
            return new dcAiBomb(this);
        }

        /// <summary>
        /// Bombs keep no contacts; the detonate state reads its body's contact list directly.
        /// </summary>
        public override bool Add(AiContact contact)
        {
            return false;
        }

        public override bool Remove(AiContact contact)
        {
            return false;
        }

        /// <summary>
        /// Returns the same receiver type that ORIENTATE passes to GetActorsFromType when it looks
        /// for other bombs.
        /// </summary>
        public override int GetType()
        {
            return (int)dcMessageTypes.ReceiverTypes.RT_BOMB;
        }

        public eBombType GetBombType()
        {
            return this.m_eBombType;
        }

        /// <summary>
        /// While snapped, the bomb shows at the snap point on the shape rather than at its own
        /// centre.
        /// </summary>
        public Vector2 getDisplayPosition()
        {
            if (m_bSnappedToBody)
            {
                return this.m_vSnappedPos;
            }
            return m_vCenter;
        }

        /// <summary>
        /// A bomb flying back to stock reports its stock position, not the point it has reached
        /// mid-flight.
        /// </summary>
        public Vector2 getSavePosition()
        {
            if (this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_RETURN_TO_STOCK, this.m_pCurState))
            {
                return this.m_vStartPos;
            }

            return this.GetPosition();
        }

        /// <summary>
        /// Bombs register no internal AI with the manager.
        /// </summary>
        public override void RegisterInternalAi(itlAiActorManager manager)
        {
        }

        public override void RegisterInternalAiLoad(itlAiActorManager manager)
        {
        }

        public override void UnRegisterInternalAi(itlAiActorManager manager)
        {
        }

        public override bool DeleteOnBoundViolation()
        {
            return true;
        }

        /// <summary>
        /// Always true, so the apply-force state removes the actor once the explosion animation
        /// ends.
        /// </summary>
        public bool DeleteOnExplosion()
        {
            return true;
        }

        public override float SelectionRadius()
        {
            return 4.0f;
        }

        /// <summary>
        /// Per-step update that refreshes the centre from the attached body, dims a free bomb and
        /// advances the placed animations. It then runs the current state's Execute, so each state
        /// sees this step's position.
        /// </summary>
        public override void Update()
        {
            // Once a detonation sequence has started, only bombs that accepted COUNTDOWN keep
            // updating.
            if ((syveTiaManager.getInstance().DetonateState != syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE) && !this.m_bDetonate)
            {
                return;
            }

            if (m_bFadeAlpha)
            {
                UpdateAlpha();
            }

            if ((this.m_pBody == null) && !this.m_bSnappedToBody)
            {
                this.m_fSaturation = 0.5f;
            }
            else
            {
                this.m_fSaturation = 1f;
            }

            // With a shape and m_bUseBodyPosition unset, the centre follows the shape's own
            // centre. That is the circle's local centre or the polygon's centroid, mapped to world
            // space.
            if ((this.m_pShape != null) && !m_bUseBodyPosition)
            {
                m_vTempLocalCentre.X = 0f;
                m_vTempLocalCentre.Y = 0f;

                if (m_pShape.ShapeType == ShapeType.Circle)
                {
                    m_vTempLocalCentre = ((CircleShape)m_pShape.GetShape())._p;
                }
                else if (m_pShape.ShapeType == ShapeType.Polygon)
                {
                    m_vTempLocalCentre = ((PolygonShape)m_pShape.GetShape())._centroid;
                }

                m_vCenter = m_pBody.GetWorldPoint(m_vTempLocalCentre);

                // The offset is in body-local axes, so it is rotated by the body angle first. For
                // example, an offset of (0, 2) on a body turned 90 degrees adds (-2, 0).
                if ((this.m_vOffset.X != 0f) || (this.m_vOffset.Y != 0f))
                {
                    m_tempRotMat.Set(this.m_pBody.GetAngle());
                    m_vCenter += MathUtils.Multiply(ref m_tempRotMat, m_vOffset);
                }

                if (m_bUseAngleFromBody)
                {
                    // The previous angle is kept so Render can work out how far the body turned
                    // since the last step.
                    m_fOldBodyAngle = m_fAngleFromObject;
                    m_fAngleFromObject = m_pBody.GetAngle();
                }
            }
            else if ((this.m_pBody != null))
            {
                // Without a usable shape, the body's world centre is used instead.
                m_vCenter = this.m_pBody.GetWorldCenter();

                if ((this.m_vOffset.X != 0f) || (this.m_vOffset.Y != 0f))
                {
                    m_tempRotMat.Set(this.m_pBody.GetAngle());
                    m_vCenter += MathUtils.Multiply(ref m_tempRotMat, m_vOffset);
                }

                if (m_bUseAngleFromBody)
                {
                    m_fOldBodyAngle = m_fAngleFromObject;
                    m_fAngleFromObject = m_pBody.GetAngle();
                }
            }

            // The placed sprite and arrow animate until the blast. A delay bomb that is still
            // waiting keeps animating through the detonate state.
            if (this.m_pMainAnimController != null)
            {
                if ((!this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_DETONATE, this.m_pCurState) && !this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_APPLY_FORCE, this.m_pCurState)) || (this.isDelay() && this.m_iDelayTime > 0))
                {
                    this.m_pMainAnimController.Update(ref this.m_pMainAnimControllerData, (int)PhysicsView.getInstance().getTimeStepMS(), false);
                    if (this.m_pArrowAnimController != null)
                    {
                        this.m_pArrowAnimController.Update(ref this.m_pArrowAnimControllerData, (int)PhysicsView.getInstance().getTimeStepMS(), false);
                    }
                }
            }

            // State logic runs last, after the position has been refreshed.
            if (this.m_pCurState != null)
            {
                this.m_pCurState.Execute(this);
            }
        }

        /// <summary>
        /// Draws the placed bomb and arrow until the blast, then the explosion until its animation
        /// finishes. The sprite angle depends on whether the bomb is attached, snapped, lying
        /// sideways or a counting delay bomb.
        /// </summary>
        public override void Render()
        {
            if ((syveTiaManager.getInstance().DetonateState != syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE) && !this.m_bDetonate)
            {
                return;
            }

            base.Render();

            float angle = 0f;

            // An attached bomb uses its body's angle. A free or snapped bomb uses the angle of the
            // body under it, which is 0 when nothing is snapped.
            if (m_pBody != null)
            {
                angle = m_fAngleFromObject;
            }
            else
            {
                angle = m_fBodyOverAngle;
            }

            // Uses the same test as Update: the placed sprite is drawn until the blast, except
            // while a delay bomb is still waiting.
            if ((!this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_DETONATE, this.m_pCurState) && !this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_APPLY_FORCE, this.m_pCurState)) || (this.isDelay() && this.m_iDelayTime > 0))
            {
                if (this.m_pArrowAnimController != null)
                {
                    // The arrow is drawn unrotated, 2 units from the bomb in its push direction.
                    Vector2 pos = m_vCenter;

                    if (m_bSnappedToBody)
                    {
                        pos = m_vSnappedPos;
                    }

                    switch (m_eBombType)
                    {
                        case eBombType.BOMB_TYPE_DIR_LEFT:
                            pos.X -= 2f;
                            this.m_pArrowAnimController.Render(true, pos, 0f, this.m_fSaturation, this.m_fSaturation, this.m_fSaturation, ref m_pArrowAnimControllerData, m_fCurrentAlpha);
                            break;
                        case eBombType.BOMB_TYPE_DIR_RIGHT:
                            pos.X += 2f;
                            this.m_pArrowAnimController.Render(true, pos, 0f, this.m_fSaturation, this.m_fSaturation, this.m_fSaturation, ref m_pArrowAnimControllerData, m_fCurrentAlpha);
                            break;
                        case eBombType.BOMB_TYPE_DIR_DOWN:
                            pos.Y -= 2f;
                            this.m_pArrowAnimController.Render(true, pos, 0f, this.m_fSaturation, this.m_fSaturation, this.m_fSaturation, ref m_pArrowAnimControllerData, m_fCurrentAlpha);
                            break;
                        case eBombType.BOMB_TYPE_DIR_UP:
                            pos.Y += 2f;
                            this.m_pArrowAnimController.Render(true, pos, 0f, this.m_fSaturation, this.m_fSaturation, this.m_fSaturation, ref m_pArrowAnimControllerData, m_fCurrentAlpha);
                            break;
                        default:
                            break;
                    }
                }

                if (this.m_pMainAnimController != null)
                {
                    // A 3 by 2 bomb lies along a wide box, so its sprite is turned a quarter turn.
                    if (this.m_vSize.X == 3f)
                    {
                        angle += (float)Math.PI / 2f;
                    }

                    // An angle within 0.05 of plus or minus pi draws the same as upright, so it is
                    // reset to 0.
                    if (GameManager.AlmostEquals(Math.Abs(angle), MathHelper.Pi, 0.05f))
                    {
                        angle = 0f;
                    }

                    // A counting delay bomb draws at its last drawn angle plus how far the body
                    // turned since then. The sprite thus keeps turning with the body without the
                    // folding done below.
                    if (this.isDelay() && (this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_DETONATE, this.m_pCurState) || this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_COUNTDOWN, this.m_pCurState)))
                    {
                        float angleDiff = (m_fAngleFromObject - m_fOldBodyAngle);
                        angle = (m_fRenderAngle + angleDiff);
                    }
                    else
                    {
                        // Otherwise, angles past a quarter turn are folded back by pi so the
                        // sprite is not drawn upside down. For example, 2.0 becomes about -1.14,
                        // while 1.57 is left alone.
                        if (!GameManager.AlmostEquals(Math.Abs(angle), (float)Math.PI / 2f, 0.05f))
                        {
                            if (angle > Math.PI / 2f)
                            {
                                angle -= (float)Math.PI;
                            }
                        }
                    }

                    // Stored for the delay-bomb branch on the next call.
                    m_fOldBodyAngle = m_fAngleFromObject;
                    m_fRenderAngle = angle;

                    if (this.m_bSnappedToBody)
                    {
                        // The sprite angle is negated when drawn.
                        this.m_pMainAnimController.Render(true, this.m_vSnappedPos, -angle, this.m_fSaturation, this.m_fSaturation, this.m_fSaturation, ref this.m_pMainAnimControllerData, m_fCurrentAlpha);
                    }
                    else
                    {
                        this.m_pMainAnimController.Render(true, this.m_vCenter, -angle, this.m_fSaturation, this.m_fSaturation, this.m_fSaturation, ref this.m_pMainAnimControllerData, m_fCurrentAlpha);
                    }
                }
            }
            else if (this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_DETONATE, this.m_pCurState) || this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_APPLY_FORCE, this.m_pCurState))
            {
                // The explosion is drawn only while its animation is running. After that nothing
                // is drawn for this bomb, even before it is removed.
                if ((this.m_pExplosionAnimControllerData != null) && !this.m_pExplosionAnimControllerData.DoneAnimation())
                {
                    // Directional explosions are turned to face their push direction: up is 0,
                    // down is pi, and left and right are a quarter turn each way. Other types use
                    // the raw body or hover angle.
                    switch (m_eBombType)
                    {
                        case eBombType.BOMB_TYPE_DIR_LEFT:
                            this.m_pExplosionAnimController.Render(true, this.m_vCenter, -(float)Math.PI / 2f, 1f, 1f, 1f, ref this.m_pExplosionAnimControllerData, m_fCurrentAlpha);
                            break;
                        case eBombType.BOMB_TYPE_DIR_RIGHT:
                            this.m_pExplosionAnimController.Render(true, this.m_vCenter, (float)Math.PI / 2f, 1f, 1f, 1f, ref this.m_pExplosionAnimControllerData, m_fCurrentAlpha);
                            break;
                        case eBombType.BOMB_TYPE_DIR_DOWN:
                            this.m_pExplosionAnimController.Render(true, this.m_vCenter, (float)Math.PI, 1f, 1f, 1f, ref this.m_pExplosionAnimControllerData, m_fCurrentAlpha);
                            break;
                        case eBombType.BOMB_TYPE_DIR_UP:
                            this.m_pExplosionAnimController.Render(true, this.m_vCenter, 0f, 1f, 1f, 1f, ref this.m_pExplosionAnimControllerData, m_fCurrentAlpha);
                            break;
                        default:
                            this.m_pExplosionAnimController.Render(true, this.m_vCenter, angle, 1f, 1f, 1f, ref this.m_pExplosionAnimControllerData, m_fCurrentAlpha);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rewinds the explosion and arrow animations. For a normal bomb it also sets the placed
        /// animation so that it ends when the countdown does.
        /// </summary>
        public void Init()
        {
            if ((this.m_pMainAnimController != null) && (this.m_eBombType == eBombType.BOMB_TYPE_NORMAL))
            {
                this.m_pMainAnimControllerData.setFrame(0);
                this.m_pMainAnimControllerData.setFrameDuration(0);
                elvevioAnimationLibrary lib = EngineManager.Instance.GetAnimationLibrary();
                // A single-frame animation has nothing to skip. Returning here also leaves the
                // explosion and arrow frames as they were.
                if (lib.getFrameCount(this.m_pMainAnimController.GetSetId(), (byte)this.m_pMainAnimControllerData.ActiveAnimation()) <= 1)
                {
                    return;
                }

                // For example, a 3000 ms placed animation with a 1000 ms countdown skips 2001 ms,
                // leaving the last 999 ms to play during the countdown. A countdown at least as
                // long as the animation skips nothing.
                int duration = this.m_pMainAnimController.TotalDuration(this.m_pMainAnimControllerData) - this.m_iCountdownTimer;
                if (duration > 0)
                {
                    this.m_pMainAnimController.SkipUpdate(ref m_pMainAnimControllerData, false, duration + 1);
                }
            }

            if (this.m_pExplosionAnimController != null)
            {
                this.m_pExplosionAnimControllerData.setFrame(0);
                this.m_pExplosionAnimControllerData.setFrameDuration(0);
            }

            if (this.m_pArrowAnimController != null)
            {
                this.m_pArrowAnimControllerData.setFrame(0);
                this.m_pArrowAnimControllerData.setFrameDuration(0);
            }
        }

        /// <summary>
        /// True only for the three delay types, which wait out m_iDelayTime inside the detonate
        /// state.
        /// </summary>
        public bool isDelay()
        {
            switch (this.m_eBombType)
            {
                case eBombType.BOMB_TYPE_DELAY_1:
                case eBombType.BOMB_TYPE_DELAY_3:
                case eBombType.BOMB_TYPE_DELAY_5:
                    return true;
                default:
                    return false;
            }
        }

        public bool isIdleState()
        {
            return this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_IDLE, this.m_pCurState);
        }

        public bool isReturningToStock()
        {
            return this.m_pTransitionTable.IsState((int)dcEvents.BOMB_STATE_RETURN_TO_STOCK, this.m_pCurState);
        }

        /// <summary>
        /// Puts the bomb straight back at its stock position in idle, skipping the flight back.
        /// </summary>
        public void returnToIdleState()
        {
            this.m_vReturnDir = new Vector2(0f, 0f);
            this.m_vReturnPos = new Vector2(0f, 0f);
            this.m_vCenter = this.m_vStartPos;
            this.setEvent((int)dcEvents.BOMB_STATE_IDLE);
        }

        /// <summary>
        /// Does nothing unless the bomb is on a body.
        /// </summary>
        public void removeFromFrame()
        {
            this.removeFromFrame(false);
        }

        /// <summary>
        /// Takes the bomb off its body, returns it to the stock count and sends it flying back.
        /// With bIgnoreNullBody set, a bomb with no body goes the same way.
        /// </summary>
        public void removeFromFrame(bool bIgnoreNullBody)
        {
            if (this.m_pBody == null && !bIgnoreNullBody)
            {
                return;
            }

            this.CommandDetachShape();
            syveTiaManager.getInstance().GetCommon().incrementBombCount(m_eBombType);

            m_vSize.X = 2f;
            m_vSize.Y = 3f;
            m_vOffset = Vector2.Zero;
            m_fBodyOverAngle = 0f;
            this.setEvent((int)dcEvents.BOMB_STATE_RETURN_TO_STOCK);
            m_bSnappedToBody = false;
            this.m_vSnappedPos = new Vector2(0f, 0f);
            this.m_pSnappedShape = null;

            // In touch placement, the bomb stock is checked again each time a bomb comes back or
            // is attached.
            if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
            {
                syveTiaManager.getInstance().GetCommon().checkBombStock();
            }
        }

        /// <summary>
        /// Restores the last successful snap if one is remembered. For a polygon, the bomb centre
        /// must also lie within 3 units of the polygon's centroid (squared distance 9). For
        /// example, being 2 and 2 units away gives 8 and restores the snap.
        /// </summary>
        public void useOldSnappedShape()
        {
            if (this.m_pOldSnappedShape == null)
            {
                return;
            }

            if (this.m_pOldSnappedShape.GetShape().ShapeType == ShapeType.Polygon)
            {
                PolygonShape ps = (PolygonShape)this.m_pOldSnappedShape.GetShape();
                Vector2 centre = this.m_pOldSnappedShape.GetBody().GetWorldPoint(ps._centroid);
                float dx = Math.Abs(this.m_vCenter.X - centre.X);
                float dy = Math.Abs(this.m_vCenter.Y - centre.Y);
                float fDist = (dx * dx) + (dy * dy);
                if (fDist > 9f)
                {
                    return;
                }
            }

            this.m_vSnappedPos = this.m_vOldSnappedPos;
            this.m_fBodyOverAngle = this.m_fOldBodyOverAngle;
            this.m_pSnappedShape = this.m_pOldSnappedShape;
            this.m_vSize = this.m_vOldSize;
            this.m_vOffset = this.m_vOldSnapOffset;
        }

        /// <summary>
        /// Stores an offset for the next ATTACH to use in place of the computed one.
        /// </summary>
        public void setLoadedOffset(float x, float y)
        {
            this.m_vLoadedOffset.X = x;
            this.m_vLoadedOffset.Y = y;
            this.m_bLoadingPosition = true;
        }

        /// <summary>
        /// DETONATE skips the countdown, DETACH frees the bomb from its body at the default size,
        /// and ATTACH commits or abandons a snap. COUNTDOWN starts the timed blast, and ORIENTATE
        /// searches for a shape to snap to. Other messages go to the base actor.
        /// </summary>
        public override bool HandleMessage(itlAiMessage pMsg)
        {
            switch (pMsg.Message)
            {
                case (int)dcMessageTypes.General.DETONATE:
                    this.setEvent((int)dcEvents.BOMB_STATE_DETONATE);
                    return true;
                case (int)dcMessageTypes.General.DETACH:
                    // Restores the default upright 2 by 3 size with no offset, but keeps the
                    // current state and position.
                    this.CommandDetachShape();
                    m_vSize.X = 2f;
                    m_vSize.Y = 3f;
                    m_vOffset = Vector2.Zero;
                    return true;
                case (int)dcMessageTypes.General.ATTACH:

                    // Commits the snap found by ORIENTATE. The bomb is attached with the snap
                    // offset, takes the body's angle and moves to the snap point. Snap state is
                    // then cleared because the bomb now follows its body.
                    if (this.m_pSnappedShape != null)
                    {
                        if (this.m_bLoadingPosition)
                        {
                            m_vOffset = this.m_vLoadedOffset;
                        }

                        CommandAttachShape(this.m_pSnappedShape);
                        if (m_pBody != null)
                        {
                            m_fAngleFromObject = m_pBody.GetAngle();
                        }
                        m_vCenter = m_vSnappedPos;
                        this.m_pSnappedShape = null;
                        m_bSnappedToBody = false;
                        this.m_fBodyOverAngle = 0f;
                        syveTiaManager.getInstance().soundMenuBack2();

                        if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                        {
                            syveTiaManager.getInstance().GetCommon().checkBombStock();
                        }
                    }
                    else
                    {
                        // With no snap, the bomb was dropped away from any usable shape, so it
                        // goes back into stock, flies back and plays the miss sound.
                        syveTiaManager.getInstance().GetCommon().incrementBombCount(this.m_eBombType);
                        m_vSize.X = 2f;
                        m_vSize.Y = 3f;
                        m_vOffset = Vector2.Zero;
                        this.m_fBodyOverAngle = 0f;
                        this.setEvent((int)dcEvents.BOMB_STATE_RETURN_TO_STOCK);
                        m_bSnappedToBody = false;
                        this.m_vSnappedPos = new Vector2(0f, 0f);
                        this.m_pSnappedShape = null;
                        EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_BOMB_MISS);

                        if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                        {
                            syveTiaManager.getInstance().GetCommon().checkBombStock();
                        }
                    }

                    // Either way the remembered snap is used up, so useOldSnappedShape does
                    // nothing until the next ORIENTATE hit.
                    this.m_vOldSnappedPos = new Vector2(0f, 0f);
                    this.m_vOldSnapOffset = new Vector2(0f, 0f);
                    this.m_fOldBodyOverAngle = 0f;
                    this.m_pOldSnappedShape = null;
                    this.m_bLoadingPosition = false;
                    return true;

                case (int)dcMessageTypes.General.COUNTDOWN:
                    // Only attached bombs count down, and m_bDetonate keeps them updating and
                    // drawing while the detonation sequence hides the others. An unattached bomb
                    // goes back to its stock position and is counted as detonated at once.
                    if (this.m_pBody != null)
                    {
                        this.m_bDetonate = true;
                        this.setEvent((int)dcEvents.BOMB_STATE_COUNTDOWN);
                    }
                    else
                    {
                        this.m_vCenter = this.m_vStartPos;
                        this.m_bDetonate = false;
                        this.setEvent((int)dcEvents.BOMB_STATE_IDLE);
                        syveTiaManager.getInstance().GetCommon().updateBombDetonatedCount(this.isDelay());
                    }

                    return true;

                // Looks for a box shape under the bomb and, if it is stickable and carries no
                // bomb, works out the bomb's size, angle and clamped offset on it. Every failure
                // leaves the bomb unsnapped at the default 2 by 3 size.
                case (int)dcMessageTypes.General.ORIENTATE:

                    itlPhysicsLevel level = PhysicsView.getInstance().m_pCurrentLevel;

                    // Each ORIENTATE starts from an unsnapped default bomb, so a failed search
                    // drops any earlier snap.
                    m_vSize.X = 2f;
                    m_vSize.Y = 3f;
                    m_vOffset = Vector2.Zero;
                    this.m_fBodyOverAngle = 0f;
                    this.m_bSnappedToBody = false;
                    this.m_vSnappedPos = new Vector2(0f, 0f);
                    this.m_pSnappedShape = null;

                    // The search area is the default 2 by 3 bomb around its centre. For example, a
                    // centre of (10, 20) gives an area from (9, 18.5) to (11, 21.5).
                    float dx = this.m_vSize.X / 2f;
                    float dy = this.m_vSize.Y / 2f;

                    m_tempAABB.lowerBound = new Vector2(m_vCenter.X - dx, m_vCenter.Y - dy);
                    m_tempAABB.upperBound = new Vector2(m_vCenter.X + dx, m_vCenter.Y + dy);

                    Fixture fs = null;
                    PolygonShape ps = null;
                    FixedArray8<Vector2> vertices = default(FixedArray8<Vector2>);
                    bool bFoundSquareShape = false;
                    bool bExactMatchFound = false;

                    // A four-vertex polygon directly under the centre counts as an exact match and
                    // needs no edge test.
                    fs = level.GetShape(this.m_vCenter);
                    if (fs != null && fs.ShapeType == ShapeType.Polygon)
                    {
                        ps = (PolygonShape)fs.GetShape();
                        if (ps.GetVertexCount() == 4)
                        {
                            vertices = ps._vertices;
                            bFoundSquareShape = true;
                            bExactMatchFound = true;
                        }
                    }

                    if (!bFoundSquareShape)
                    {
                        // Otherwise the first four-vertex polygon among up to five shapes
                        // overlapping the area is taken, though it is not yet known to touch the
                        // bomb.
                        level.GetShapes(m_tempAABB, ref m_pListOfShapes, 5);
                        for (int i = 0, size = this.m_pListOfShapes.Count; i < size; ++i)
                        {
                            fs = m_pListOfShapes[i];
                            if (fs.ShapeType == ShapeType.Polygon)
                            {
                                ps = (PolygonShape)fs.GetShape();
                                if (ps.GetVertexCount() == 4)
                                {
                                    vertices = ps._vertices;
                                    bFoundSquareShape = true;
                                    break;
                                }
                            }
                        }
                        this.m_pListOfShapes.Clear();
                    }

                    if (fs == null || !bFoundSquareShape)
                    {
                        m_vSize.X = 2f;
                        m_vSize.Y = 3f;
                        m_vOffset = Vector2.Zero;
                        this.m_fBodyOverAngle = 0f;
                        this.m_bSnappedToBody = false;
                        this.m_vSnappedPos = new Vector2(0f, 0f);
                        this.m_pSnappedShape = null;
                        return true;
                    }

                    Body body = fs.GetBody();

                    // Shapes whose material is not stickable refuse bombs.
                    itlPhysicsShapeData data = (itlPhysicsShapeData)fs.GetUserData();
                    if (!level.getMaterial(data.MaterialIndex).IsStickable)
                    {
                        m_vSize.X = 2f;
                        m_vSize.Y = 3f;
                        m_vOffset = Vector2.Zero;
                        this.m_fBodyOverAngle = 0f;
                        this.m_bSnappedToBody = false;
                        this.m_vSnappedPos = new Vector2(0f, 0f);
                        this.m_pSnappedShape = null;
                        return true;
                    }

                    // A body already held by any bomb in the level's bomb list cannot take
                    // another.
                    List<itlAiActor> pBombList = level.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);

                    if (pBombList != null)
                    {
                        for (int i = 0, size = pBombList.Count; i < size; ++i)
                        {
                            if (pBombList[i].GetBody() == body)
                            {
                                m_vSize.X = 2f;
                                m_vSize.Y = 3f;
                                m_vOffset = Vector2.Zero;
                                this.m_fBodyOverAngle = 0f;
                                this.m_bSnappedToBody = false;
                                this.m_vSnappedPos = new Vector2(0f, 0f);
                                this.m_pSnappedShape = null;
                                return true;
                            }
                        }
                    }

                    // Box width and height come from the local vertices, which assumes vertices 1
                    // and 2 share an x and vertices 2 and 3 share a y.
                    float xMax = Math.Abs(vertices[2].X - vertices[3].X);
                    float yMax = Math.Abs(vertices[2].Y - vertices[1].Y);

                    // For a shape found by the area query, the bomb's own unrotated edges built by
                    // calcWorldVerts are tested against the shape, and any hit counts as a match.
                    // The passes at o = 0, 2 and 4 take consecutive corners, and the last pass
                    // pairs corner 3 with corner 1.
                    if (!bExactMatchFound)
                    {
                        float lambda = 0;
                        Vector2 vNormal = new Vector2(0f, 0f);

                        calcWorldVerts(0f);
                        for (int o = 0; o < 8; o += 2)
                        {
                            if (o < 5)
                            {
                                this.m_tempSegment.P1 = new Vector2(m_worldVerts[o], m_worldVerts[o + 1]);
                                this.m_tempSegment.P2 = new Vector2(m_worldVerts[o + 2], m_worldVerts[o + 3]);
                            }
                            else
                            {
                                this.m_tempSegment.P1 = new Vector2(m_worldVerts[6], m_worldVerts[7]);
                                this.m_tempSegment.P2 = new Vector2(m_worldVerts[2], m_worldVerts[3]);
                            }

                            if (fs.GetShape().TestSegment(ref body._xf, out lambda, out vNormal, ref this.m_tempSegment, 1f))
                            {
                                bExactMatchFound = true;
                                break;
                            }
                        }
                    }

                    if ((bExactMatchFound))
                    {
                        // The bomb lies along the box's longer side: 2 by 3 for a tall or square
                        // box, and 3 by 2 for a wide one.
                        if (yMax >= xMax)
                        {
                            m_vSize.X = 2f;
                            m_vSize.Y = 3f;
                        }
                        else
                        {
                            m_vSize.X = 3f;
                            m_vSize.Y = 2f;
                        }

                        dx = this.m_vSize.X / 2f;
                        dy = this.m_vSize.Y / 2f;

                        float yBodyBoxDiff = yMax / 2f;
                        float xBodyBoxDiff = xMax / 2f;

                        // The body's angle is kept for drawing, and the snap point starts at the
                        // box centroid in world space.
                        this.m_fBodyOverAngle = body.GetAngle();
                        this.m_bSnappedToBody = true;
                        this.m_pSnappedShape = fs;
                        this.m_vSnappedPos = body.GetWorldPoint(ps._centroid);

                        // Gives the bomb centre relative to the box centroid, in body-local axes.
                        Vector2 posDiff = body.GetLocalPoint(m_vCenter) - ps._centroid;

                        // The offset is kept only along the long axis and clamped so the bomb
                        // stays inside the box. For example, a 2 by 10 box gives a limit of 5 -
                        // 1.5 = 3.5, so a local offset of 4.2 becomes 3.5 and -1 stays -1.
                        float yMaxDiff = yBodyBoxDiff - dy;
                        float xMaxDiff = xBodyBoxDiff - dx;
                        if (yMax >= xMax)
                        {
                            this.m_vOffset.X = 0f;
                            this.m_vOffset.Y = posDiff.Y;
                            if (Math.Abs(this.m_vOffset.Y) > yMaxDiff)
                            {
                                if (this.m_vOffset.Y < 0f)
                                {
                                    this.m_vOffset.Y = -yMaxDiff;
                                }
                                else
                                {
                                    this.m_vOffset.Y = yMaxDiff;
                                }
                            }
                        }
                        else
                        {
                            this.m_vOffset.X = posDiff.X;
                            this.m_vOffset.Y = 0f;
                            if (Math.Abs(this.m_vOffset.X) > xMaxDiff)
                            {
                                if (this.m_vOffset.X < 0f)
                                {
                                    this.m_vOffset.X = -xMaxDiff;
                                }
                                else
                                {
                                    this.m_vOffset.X = xMaxDiff;
                                }
                            }
                        }

                        // The clamped offset is rotated into world space before it moves the snap
                        // point.
                        if ((this.m_vOffset.X != 0f) || (this.m_vOffset.Y != 0f))
                        {
                            Mat22 rotMat = new Mat22(body.GetAngle());
                            this.m_vSnappedPos += MathUtils.Multiply(ref rotMat, m_vOffset);
                        }

                        // Remembered so useOldSnappedShape can restore this snap.
                        this.m_vOldSnappedPos = this.m_vSnappedPos;
                        this.m_fOldBodyOverAngle = this.m_fBodyOverAngle;
                        this.m_pOldSnappedShape = this.m_pSnappedShape;
                        this.m_vOldSize = this.m_vSize;
                        this.m_vOldSnapOffset = this.m_vOffset;
                    }
                    else
                    {
                        // The found shape does not cross the bomb's edges, so no snap is made.
                        m_vSize.X = 2f;
                        m_vSize.Y = 3f;
                        m_vOffset = Vector2.Zero;
                        this.m_fBodyOverAngle = 0f;
                        this.m_bSnappedToBody = false;
                        this.m_vSnappedPos = new Vector2(0f, 0f);
                        this.m_pSnappedShape = null;
                    }
                    return true;
                default:
                    return base.HandleMessage(pMsg);
            }
        }

        /// <summary>
        /// Fills m_worldVerts with the bomb's four corners, rotated by fAngle around the snap point
        /// when snapped or around the centre otherwise. For example, a 2 by 3 bomb at (10, 20) with
        /// angle 0 gives (9, 21.5), (11, 21.5), (11, 18.5) and (9, 18.5).
        /// </summary>
        private void calcWorldVerts(float fAngle)
        {
            if (this.m_bSnappedToBody)
            {
                this.m_xForm.Position = this.m_vSnappedPos;
            }
            else
            {
                this.m_xForm.Position = m_vCenter;
            }

            this.m_xForm.R.Set(fAngle);

            Vector2 v = Vector2.Zero;
            float dx = this.m_vSize.X / 2f;
            float dy = this.m_vSize.Y / 2f;

            v = MathUtils.Multiply(ref this.m_xForm, new Vector2(-dx, dy));
            m_worldVerts[0] = v.X;
            m_worldVerts[1] = v.Y;

            v = MathUtils.Multiply(ref this.m_xForm, new Vector2(dx, dy));
            m_worldVerts[2] = v.X;
            m_worldVerts[3] = v.Y;

            v = MathUtils.Multiply(ref this.m_xForm, new Vector2(dx, -dy));
            m_worldVerts[4] = v.X;
            m_worldVerts[5] = v.Y;

            v = MathUtils.Multiply(ref this.m_xForm, new Vector2(-dx, -dy));
            m_worldVerts[6] = v.X;
            m_worldVerts[7] = v.Y;
        }

        /// <summary>
        /// State table for bombs, with each bomb getting its own instance from createInstance.
        /// </summary>
        private class dcTransitionTable : itlAiStateTransitionTable
        {
            public dcTransitionTable()
            {
            }

            /// <summary>
            /// Calls init before returning, because init fills the table.
            /// </summary>
            public static new dcAiBomb.dcTransitionTable createInstance()
            {
                dcAiBomb.dcTransitionTable instance = new dcAiBomb.dcTransitionTable();
                if (instance == null)
                {
                    return null;
                }
                instance.init();
                return instance;
            }

            protected override void init()
            {
                base.init();
                // This order matches dcEvents, from IDLE (0) to RETURN_TO_STOCK (4).
                this.m_pTable.Add(new dcAiStateIdle());
                this.m_pTable.Add(new dcAiStateCountdown());
                this.m_pTable.Add(new dcAiStateDetonate());
                this.m_pTable.Add(new dcAiStateApplyForce());
                this.m_pTable.Add(new dcAiStateReturn());
            }
        }

        /// <summary>
        /// Idle state keeps the placed and arrow animations set to the bomb's ids and rewound.
        /// </summary>
        private class dcAiStateIdle : itlAiState
        {
            public dcAiStateIdle()
            {
            }

            public override void Enter(itlAiActor pActor)
            {
            }

            public override void Execute(itlAiActor pActor)
            {
                dcAiBomb o = (dcAiBomb)pActor;

                if (o != null)
                {
                    if (o.m_pArrowAnimControllerData != null)
                    {
                        // Setting animation 0 and then the bomb's id, followed by Init, rewinds
                        // the sprites on every update. An idle bomb therefore shows its starting
                        // frames, or for a normal bomb the frame that matches its countdown.
                        o.m_pArrowAnimControllerData.SetActiveAnimation(0);
                        o.m_pArrowAnimControllerData.SetActiveAnimation(o.m_iArrowAnim);
                    }

                    if (o.m_pMainAnimControllerData != null)
                    {
                        o.m_pMainAnimControllerData.SetActiveAnimation(0);
                        o.m_pMainAnimControllerData.SetActiveAnimation(o.m_iMainAnim);
                        o.Init();
                    }
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        /// <summary>
        /// Counts m_iCountdownTimer down by the physics step each update, then moves to the
        /// detonate state.
        /// </summary>
        private class dcAiStateCountdown : itlAiState
        {
            public dcAiStateCountdown()
            {
            }

            public override void Enter(itlAiActor pActor)
            {
            }

            public override void Execute(itlAiActor pActor)
            {
                dcAiBomb o = (dcAiBomb)pActor;

                if (o != null)
                {
                    // Once the timer runs out, the placed animation gets one more step in the same
                    // call that switches to detonate. For example, 1000 ms at a 16 ms step takes
                    // 63 decrements to reach -8, and the next update detonates.
                    if (o.m_iCountdownTimer <= 0)
                    {
                        if (o.m_pMainAnimController != null)
                        {
                            o.m_pMainAnimController.Update(ref o.m_pMainAnimControllerData, (int)PhysicsView.getInstance().getTimeStepMS(), false);
                        }
                    }

                    if (o.m_iCountdownTimer > 0)
                    {
                        o.m_iCountdownTimer -= (int)PhysicsView.getInstance().getTimeStepMS();
                    }
                    else
                    {
                        o.setEvent((int)dcEvents.BOMB_STATE_DETONATE);
                    }
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        /// <summary>
        /// Detonate state waits out any delay, cuts the bomb's area out of its body, scores the
        /// bodies nearby and hands over to apply-force.
        /// </summary>
        private class dcAiStateDetonate : itlAiState
        {
            /// <summary>
            /// Scratch box reused by each Execute.
            /// </summary>
            AABB m_tempBoundBox = default(AABB);

            public dcAiStateDetonate()
            {
            }

            /// <summary>
            /// Selects the explosion animation and unhides it so Render can play it.
            /// </summary>
            public override void Enter(itlAiActor pActor)
            {
                dcAiBomb o = (dcAiBomb)pActor;
                if (o != null)
                {
                    if (o.m_pExplosionAnimControllerData != null)
                    {
                        o.m_pExplosionAnimControllerData.SetActiveAnimation(o.m_iExplodeAnim);
                        o.m_pExplosionAnimControllerData.setHideAnimation(false);
                    }
                }
            }

            public override void Execute(itlAiActor pActor)
            {
                dcAiBomb dcAiBombActor = (dcAiBomb)pActor;

                if (dcAiBombActor != null)
                {
                    dcCommon common = syveTiaManager.getInstance().GetCommon();

                    // A delay bomb with a body spends its delay here, returning before any blast
                    // work. Once the delay is used up, the detonate sound plays only while the
                    // shared flag in the common object is unset, which it then sets.
                    if (dcAiBombActor.isDelay() && dcAiBombActor.m_pBody != null)
                    {
                        if (dcAiBombActor.m_iDelayTime > 0)
                        {
                            dcAiBombActor.m_iDelayTime -= (int)PhysicsView.getInstance().getTimeStepMS();
                            return;
                        }
                        else if (!common.DelaySoundPlayed)
                        {
                            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_NORMAL);
                            common.DelaySoundPlayed = true;
                        }
                    }

                    itlPhysicsLevel level = PhysicsView.getInstance().m_pCurrentLevel;

                    // A bomb without a body skips the cut and scoring, but still moves on to
                    // apply-force and is counted.
                    if (dcAiBombActor.m_pBody != null)
                    {
                        // Contact bodies with non-zero mass are gathered first. The list is
                        // cleared again before the area query below refills it.
                        dcAiBombActor.m_lBodies.Clear();
                        ContactEdge contact;
                        for (contact = dcAiBombActor.m_pBody.GetContactList(); contact != null; contact = contact.Next)
                        {
                            if (contact.Other.GetMass() != 0f)
                            {
                                dcAiBombActor.m_lBodies.Add(contact.Other);
                            }
                        }

                        // Sets the size of the cut, trimming a side of 3 to 2.5, so a 2 by 3 bomb
                        // cuts a 2 by 2.5 area.
                        float dx = dcAiBombActor.m_vSize.X;
                        float dy = dcAiBombActor.m_vSize.Y;
                        if (dx == 3f)
                        {
                            dx = 2.5f;
                        }
                        if (dy == 3f)
                        {
                            dy = 2.5f;
                        }

                        Body body = dcAiBombActor.m_pBody;
                        // The bomb leaves its body before the body is cut. A black hole, or a cut
                        // that bombSubtraction reports as failed, sends the whole body to
                        // BoundaryViolated instead.
                        dcAiBombActor.CommandDetachShape(dcAiBombActor.m_pShape);
                        if (dcAiBombActor.m_eBombType == dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE || !common.bombSubtraction(level, body, dx, dy, dcAiBombActor.m_vOffset, syveTiaManager.getInstance().ListOfRenderObjects))
                        {
                            level.BoundaryViolated(body);
                        }

                        // The blast area is the bomb size plus m_fRadiusForce on every side of the
                        // centre. For example, a 2 by 3 bomb with radius 2 at (0, 0) covers (-4,
                        // -5) to (4, 5).
                        this.m_tempBoundBox.lowerBound.X = dcAiBombActor.m_vCenter.X - dcAiBombActor.m_vSize.X - dcAiBombActor.m_fRadiusForce;
                        this.m_tempBoundBox.lowerBound.Y = dcAiBombActor.m_vCenter.Y - dcAiBombActor.m_vSize.Y - dcAiBombActor.m_fRadiusForce;
                        this.m_tempBoundBox.upperBound.X = dcAiBombActor.m_vCenter.X + dcAiBombActor.m_vSize.X + dcAiBombActor.m_fRadiusForce;
                        this.m_tempBoundBox.upperBound.Y = dcAiBombActor.m_vCenter.Y + dcAiBombActor.m_vSize.Y + dcAiBombActor.m_fRadiusForce;

                        dcAiBombActor.m_lBodies.Clear();
                        level.getBodies(this.m_tempBoundBox, ref dcAiBombActor.m_lBodies);

                        // Points for the bodies in that area are shown 7 units right of and 5
                        // units above the bomb, except during a replay.
                        if (!syveTiaManager.getInstance().ReplayImplosion)
                        {
                            int nPlayerPoints = common.calculateFramePoints(dcAiBombActor.m_lBodies);
                            syveTiaManager.getInstance().GetHudView().setPointsText(dcAiBombActor.m_vCenter.X + 7f, dcAiBombActor.m_vCenter.Y + 5f, "+" + nPlayerPoints);
                        }

                    }
                    // go to ApplyForce
                    dcAiBombActor.setEvent((int)dcEvents.BOMB_STATE_APPLY_FORCE);
                    // This count update runs for every bomb that reaches this point, with or
                    // without a body.
                    common.updateBombDetonatedCount(dcAiBombActor.isDelay());
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        /// <summary>
        /// Apply-force state plays the explosion and, once the game's detonate state is complete,
        /// pushes or pulls the bodies around the bomb. When the explosion animation ends, the bomb
        /// is removed.
        /// </summary>
        private class dcAiStateApplyForce : itlAiState
        {
            AABB m_tempBoundBox = default(AABB);

            public dcAiStateApplyForce()
            {
            }

            public override void Enter(itlAiActor pActor)
            {
            }

            public override void Execute(itlAiActor pActor)
            {
                dcAiBomb o = (dcAiBomb)pActor;

                if (o != null)
                {
                    // With no explosion controller the animation counts as done at once.
                    bool animDone = true;

                    if (o.m_pExplosionAnimController != null)
                    {
                        o.m_pExplosionAnimController.Update(ref o.m_pExplosionAnimControllerData, (int)PhysicsView.getInstance().getTimeStepMS(), false);
                        animDone = o.m_pExplosionAnimControllerData.DoneAnimation();
                    }

                    itlPhysicsLevel level = PhysicsView.getInstance().m_pCurrentLevel;

                    // Force waits until the whole detonation is complete and is applied once, over
                    // the same area the detonate state used.
                    if ((syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE) && !o.m_bForceApplied)
                    {
                        m_tempBoundBox.lowerBound.X = o.m_vCenter.X - o.m_vSize.X - o.m_fRadiusForce;
                        m_tempBoundBox.lowerBound.Y = o.m_vCenter.Y - o.m_vSize.Y - o.m_fRadiusForce;
                        m_tempBoundBox.upperBound.X = o.m_vCenter.X + o.m_vSize.X + o.m_fRadiusForce;
                        m_tempBoundBox.upperBound.Y = o.m_vCenter.Y + o.m_vSize.Y + o.m_fRadiusForce;

                        o.m_lBodies.Clear();
                        level.getBodies(m_tempBoundBox, ref o.m_lBodies);

                        Body body = null;
                        Vector2 direction = Vector2.Zero;
                        float angle = 0f;
                        float deg = 0f;
                        float alpha = 1f;
                        for (int i = 0, size = o.m_lBodies.Count; i < size; ++i)
                        {
                            body = o.m_lBodies[i];
                            // Direction from the bomb to the body's centre.
                            direction = body.GetWorldCenter() - o.m_vCenter;

                            switch (o.m_eBombType)
                            {
                                // A black hole pulls toward the bomb, scaled by how close the body
                                // is on either axis. With radius 10, an axis gap up to 1.25 gives
                                // full force, a gap between 1.25 and 2.5 gives half, and anything
                                // else gives a quarter. Velocity is not reset, so the pull adds to
                                // existing motion.
                                case eBombType.BOMB_TYPE_BLACKHOLE:

                                    direction = o.m_vCenter - body.GetWorldCenter();
                                    float gotoZero = o.m_fRadiusForce / 8f;
                                    float gotoQuarter = o.m_fRadiusForce / 4f;

                                    if (Math.Abs(direction.X) <= gotoZero || Math.Abs(direction.Y) <= gotoZero)
                                    {
                                        alpha = 1f;
                                    }
                                    else if ((Math.Abs(direction.X) < gotoQuarter && Math.Abs(direction.X) > gotoZero)
                                        || (Math.Abs(direction.Y) < gotoQuarter && Math.Abs(direction.Y) > gotoZero))
                                    {
                                        alpha = 0.5f;
                                    }
                                    else
                                    {
                                        alpha = 0.25f;
                                    }

                                    // The force is mass times m_fForceAmt times alpha along a unit
                                    // direction, so every body gets the same acceleration whatever
                                    // its mass.
                                    direction.Normalize();
                                    direction *= o.m_fForceAmt * alpha;
                                    direction *= body.GetMass();
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;

                                // Delay bombs stop each body, then push outward with m_fForceAmt
                                // per unit mass along the unit direction.
                                case eBombType.BOMB_TYPE_DELAY_1:
                                case eBombType.BOMB_TYPE_DELAY_3:
                                case eBombType.BOMB_TYPE_DELAY_5:
                                    direction.Normalize();
                                    direction *= o.m_fForceAmt;
                                    direction *= body.GetMass();
                                    body.SetLinearVelocity(Vector2.Zero);
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;

                                // Normal and blast bombs skip normalising, so the force grows with
                                // distance. For example, a body 3 units away with mass 2 under a
                                // normal bomb (50) gets a force of 300.
                                case eBombType.BOMB_TYPE_NORMAL:
                                case eBombType.BOMB_TYPE_BLAST:
                                    direction *= o.m_fForceAmt;
                                    direction *= body.GetMass();
                                    body.SetLinearVelocity(Vector2.Zero);
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;

                                // Upward bombs keep directions between 60 and 120 degrees and snap
                                // others to one of those edges. For example, a body straight to
                                // the right (0 degrees) is pushed at 60 degrees, (0.5, 0.866), and
                                // one at -135 degrees at 120 degrees.
                                case eBombType.BOMB_TYPE_DIR_UP:
                                    direction.Normalize();
                                    angle = (float)Math.Atan2(direction.Y, direction.X);
                                    deg = MathHelper.ToDegrees(angle);

                                    if (deg > 120f || deg < -90f)
                                    {
                                        direction.X = -0.5f;
                                        direction.Y = 0.86602539f;
                                    }
                                    else if (deg < 60f && deg >= -90f)
                                    {
                                        direction.X = 0.5f;
                                        direction.Y = 0.86602539f;
                                    }

                                    direction *= o.m_fForceAmt;
                                    direction *= body.GetMass();
                                    body.SetLinearVelocity(Vector2.Zero);
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;

                                // Downward bombs keep directions from -120 to -60 degrees. Angles
                                // above -60 up to 90 go to -60, and the rest go to -120.
                                case eBombType.BOMB_TYPE_DIR_DOWN:
                                    direction.Normalize();
                                    angle = (float)Math.Atan2(direction.Y, direction.X);
                                    deg = MathHelper.ToDegrees(angle);

                                    if (deg > -60f && deg <= 90f)
                                    {
                                        direction.X = 0.5f;
                                        direction.Y = -0.86602539f;
                                    }
                                    else if (deg < -120f || deg > 90f)
                                    {
                                        direction.X = -0.5f;
                                        direction.Y = -0.86602539f;
                                    }

                                    direction *= o.m_fForceAmt;
                                    direction *= body.GetMass();
                                    body.SetLinearVelocity(Vector2.Zero);
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;

                                // Leftward bombs keep angles of 150 degrees or more in size either
                                // way. Angles above 0 and under 150 go to 150, and angles from 0
                                // down to above -150 go to -150.
                                case eBombType.BOMB_TYPE_DIR_LEFT:
                                    direction.Normalize();
                                    angle = (float)Math.Atan2(direction.Y, direction.X);
                                    deg = MathHelper.ToDegrees(angle);

                                    if (deg < 150f && deg > 0f)
                                    {
                                        direction.X = -0.86602539f;
                                        direction.Y = 0.5f;
                                    }
                                    else if (deg <= 0f && deg > -150f)
                                    {
                                        direction.X = -0.86602539f;
                                        direction.Y = -0.5f;
                                    }

                                    direction *= o.m_fForceAmt;
                                    direction *= body.GetMass();
                                    body.SetLinearVelocity(Vector2.Zero);
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;

                                // Rightward bombs keep directions from -30 to 30 degrees and snap
                                // anything above to 30 and anything below to -30.
                                case eBombType.BOMB_TYPE_DIR_RIGHT:
                                    direction.Normalize();
                                    angle = (float)Math.Atan2(direction.Y, direction.X);
                                    deg = MathHelper.ToDegrees(angle);

                                    if (deg > 30f)
                                    {
                                        direction.X = 0.86602539f;
                                        direction.Y = 0.5f;
                                    }
                                    else if (deg < -30f)
                                    {
                                        direction.X = 0.86602539f;
                                        direction.Y = -0.5f;
                                    }

                                    direction *= o.m_fForceAmt;
                                    direction *= body.GetMass();
                                    body.SetLinearVelocity(Vector2.Zero);
                                    body.ApplyForce(direction, body.GetWorldCenter());
                                    break;
                            }

                        }

                        // A black hole repeats the pull every update until its 500 ms force time
                        // runs out, returning before the end check. Other types set the flag after
                        // one push.
                        if (o.m_eBombType == eBombType.BOMB_TYPE_BLACKHOLE && o.m_iForceTime > 0)
                        {
                            o.m_iForceTime -= (int)PhysicsView.getInstance().getTimeStepMS();
                            return;
                        }
                        else
                        {
                            o.m_bForceApplied = true;
                        }
                    }

                    // The end check runs whether or not force was applied this update.
                    if (animDone)
                    {
                        o.setEvent((int)dcEvents.BOMB_STATE_IDLE);
                        if (o.DeleteOnExplosion())
                        {
                            level.GetActorManager().RemoveActor(o);
                        }
                    }
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        /// <summary>
        /// Return state flies the bomb in a straight line toward its stock button at 5 units per
        /// update.
        /// </summary>
        private class dcAiStateReturn : itlAiState
        {
            public dcAiStateReturn()
            {
            }

            public override void Enter(itlAiActor pActor)
            {
                dcAiBomb o = (dcAiBomb)pActor;
                if (o != null)
                {
                    // The button's screen position is flipped in Y using the screen height and
                    // converted to view coordinates before aiming.
                    o.m_vReturnPos = syveTiaManager.getInstance().GetCommon().getBombButtonPos(o.m_eBombType);
                    o.m_vReturnPos.Y = MainApp.getInstance.getActualScreenHeight() - o.m_vReturnPos.Y;
                    o.m_vReturnPos = PhysicsView.getInstance().screenToView(o.m_vReturnPos.X, o.m_vReturnPos.Y);

                    o.m_vReturnDir = o.m_vReturnPos - o.m_vCenter;
                    o.m_vReturnDir.Normalize();

                    float dx = Math.Abs(o.m_vCenter.X - o.m_vReturnPos.X);
                    float dy = Math.Abs(o.m_vCenter.Y - o.m_vReturnPos.Y);
                    float dist = (dx * dx) + (dy * dy);

                    // If the bomb is already within 5 units (squared distance 25), the flight is
                    // skipped.
                    if (dist <= 25f)
                    {
                        o.m_vReturnDir = new Vector2(0f, 0f);
                        o.m_vReturnPos = new Vector2(0f, 0f);
                        o.m_vCenter = o.m_vStartPos;
                        o.setEvent((int)dcEvents.BOMB_STATE_IDLE);
                    }
                }
            }

            public override void Execute(itlAiActor pActor)
            {
                dcAiBomb o = (dcAiBomb)pActor;
                if (o != null)
                {
                    // Moving straight at the target, the distance drops by 5 each update, so the
                    // bomb always ends within 5 units; for example, 23 units takes 4 steps to
                    // reach 3. The bomb then jumps to m_vStartPos, not to the button position.
                    o.m_vCenter.X += o.m_vReturnDir.X * 5f;
                    o.m_vCenter.Y += o.m_vReturnDir.Y * 5f;

                    float dx = Math.Abs(o.m_vCenter.X - o.m_vReturnPos.X);
                    float dy = Math.Abs(o.m_vCenter.Y - o.m_vReturnPos.Y);
                    float dist = (dx * dx) + (dy * dy);

                    if (dist <= 25f)
                    {
                        o.m_vReturnDir = new Vector2(0f, 0f);
                        o.m_vReturnPos = new Vector2(0f, 0f);
                        o.m_vCenter = o.m_vStartPos;
                        o.setEvent((int)dcEvents.BOMB_STATE_IDLE);
                    }
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }
    }
}
