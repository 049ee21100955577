/*
 * Holds the shared per-level state of a demolition game and the rules that act on it: stock for
 * two bomb buttons, camera zoom and pan limits, the end countdown, scoring, grading, help text,
 * notifications and a file of saved bomb placements. The static ChangeZoom and PanView reach the
 * one instance from createInstance through syveTiaManager.getInstance().GetCommon(). A SetupFor
 * method must run after the level and its camera exist, because bounds, zoom limits and counts are
 * read from them. Reset must clear the score totals before scoring, since scoring adds to them.
 * Physics helpers give frames end-cap graphics, split a frame around a bomb cut and test bodies
 * for overlap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using Box2D.XNA;

namespace Implode
{
    public class dcCommon
    {
        /// <summary>
        /// Grade floors are fractions of the level's par payout, checked from S downward in
        /// determineLevelGrade. A score of 8000 against a par of 10000 gives 0.8, which misses A
        /// (0.9) but reaches B (0.75). Anything under 0.5 is a D.
        /// </summary>
        public const float DEMOLITION_GRADE_S_MIN = 1.0f;
        public const float DEMOLITION_GRADE_A_MIN = 0.9f;
        public const float DEMOLITION_GRADE_B_MIN = 0.75f;
        public const float DEMOLITION_GRADE_C_MIN = 0.5f;

        /// <summary>
        /// The cap quads built in createInstance are FRAME_ENDCAP_WIDTH wide. Caps are centred
        /// FRAME_ENDCAP_OFFSET (half that width) in from a frame end, so a cap centred 0.25 inside
        /// the end covers exactly the last 0.5 of the frame.
        /// </summary>
        public const float FRAME_ENDCAP_WIDTH = 0.5f;
        public const float FRAME_ENDCAP_OFFSET = 0.25f;
        /// <summary>
        /// FRAME_MAINQUAD_OFFSET is how far bombSubtraction lengthens and shifts a new piece's main
        /// graphic when an existing end piece of the frame is moved onto that piece.
        /// </summary>
        public const float FRAME_MAINQUAD_MIN_WIDTH = 0.75f;
        public const float FRAME_MAINQUAD_OFFSET = 0.125f;
        public const float ZOOM_OFFSET_PAN_AMOUNT = 0.5f;
        /// <summary>
        /// END_TIMER is loaded into the countdown when the last non-delay bomb finishes.
        /// UpdateEndTimer divides it by 1000 to get seconds, so it reads as 15 seconds. The number
        /// is drawn only once END_TIMER_SHOW or fewer seconds remain.
        /// </summary>
        public const int END_TIMER = 15000;
        public const int END_TIMER_SHOW = 5;

        /// <summary>
        /// ZONE_COUNT times LEVELS_PER_ZONE (150) is the completed-level total that triggers the
        /// all-projects notification. ZONE_COUNT also serves as the id of the last official zone in
        /// the help text checks.
        /// </summary>
        public const int LEVELS_PER_ZONE = 10;
        public const int ZONE_COUNT = 15;
        public const int MAX_CUSTOM_ZONES = 50;
        public const int LEVELS_TO_UNLOCK_NEXT_ZONE = 7;

        /// <summary>
        /// Flat score that calculateGeneralPoints adds for the chosen difficulty. Test-mode play
        /// always receives the expert amount.
        /// </summary>
        public const int DIFFICULTY_BONUS_CASUAL = 0;
        public const int DIFFICULTY_BONUS_VETERAN = 1000;
        public const int DIFFICULTY_BONUS_EXPERT = 2500;

        /// <summary>
        /// Bonus for each bomb still in stock at scoring, chosen by the type assigned to each
        /// button. For example, two blast bombs left on one button add 2 × 3500 = 7000. The four
        /// directional types share one value, and so do the three delay types.
        /// </summary>
        public const int BOMB_BONUS_NORMAL = 2000;
        public const int BOMB_BONUS_BLAST = 3500;
        public const int BOMB_BONUS_DIRECTIONAL = 1500;
        public const int BOMB_BONUS_DELAY = 2500;
        public const int BOMB_BONUS_BLACKHOLE = 3500;

        public const int MAGNIFIER_OFFSET_X = 0;
        public const int MAGNIFIER_OFFSET_Y = 175;
        public const int MAGNIFIER_DIAMETER = 175;
        public const int MAGNIFIER_BUFFER = 7;

        /// <summary>
        /// setupFullyLoadedCheat copies bombs until each button holds FULLY_LOADED_BOMB_COUNT. In
        /// the code here MAX_BOMB_COUNT is only compared with the number of completed levels in
        /// checkHelpTextConditions, so the ninth tip shows at 20 completed levels.
        /// </summary>
        public const int FULLY_LOADED_BOMB_COUNT = 10;
        public const int MAX_BOMB_COUNT = 20;
        public const int TRIAL_VERSION_NUM_ZONES = 2;

        /// <summary>
        /// Grades are numbered S = 0 through D = 4, and determineLevelGrade returns them as an int.
        /// determineNotificationText compares a previous grade with these ints and treats -1 (NONE)
        /// as no previous grade.
        /// </summary>
        public enum eDemolitionGrade
        {
            DEMOLITION_GRADE_NONE = -1,
            DEMOLITION_GRADE_S,
            DEMOLITION_GRADE_A,
            DEMOLITION_GRADE_B,
            DEMOLITION_GRADE_C,
            DEMOLITION_GRADE_D
        };

        /// <summary>
        /// SetupForNewGame and SetupForCustomGame raise the pass height by 6 for casual and by 3
        /// for veteran. Expert keeps the level's value.
        /// </summary>
        public enum eDifficulty
        {
            DIFFICULTY_CASUAL = 0,
            DIFFICULTY_VETERAN,
            DIFFICULTY_EXPERT
        };

        /// <summary>
        /// addEndCaps records which ends of a frame already carry non-box fixtures. Caps are then
        /// added only on the ends not recorded, so BOTH means no new caps.
        /// </summary>
        public enum eEndPieceSide
        {
            END_PIECE_NONE = 0,
            END_PIECE_LEFT,
            END_PIECE_RIGHT,
            END_PIECE_BOTH
        };

        public enum eHelpTextType
        {
            HELP_TEXT_NONE = -1,
            HELP_TEXT_PASS_LINE,
            HELP_TEXT_BLOCKERS,
            HELP_TEXT_STEEL_FRAMES,
            HELP_TEXT_BLAST_BOMBS,
            HELP_TEXT_NEARBY_BUILDINGS,
            HELP_TEXT_GENERAL
        };

        /// <summary>
        /// Selects which zone and level id pair getCurrentZone and getCurrentLevelId report, and is
        /// written as one byte into the bomb position file. Any value other than the first two is
        /// treated as a download.
        /// </summary>
        public enum eLevelType
        {
            LEVEL_TYPE_TELTEVEL = 0,
            LEVEL_TYPE_CUSTOM,
            LEVEL_TYPE_DOWNLOAD
        };

        /// <summary>
        /// Chosen by determineNotificationText after a cleared level; Reset sets it back to NONE.
        /// </summary>
        public enum eNotificationType
        {
            NOTIFICATION_NONE = -1,
            NOTIFICATION_ZONE_UNLOCKED = 0,
            NOTIFICATION_SUBMIT_ONLINE_UNLOCKED,
            NOTIFICATION_ZONE_FULLY_CLEARED,
            NOTIFICATION_ALL_ZONE_PROJECTS_S_GRADE,
            NOTIFICATION_EVERY_PROJECT_S_GRADE,
            NOTIFICATION_ALL_PROJECTS_CLEARED
        };

        /// <summary>
        /// checkWinConditions sets CLEARED or FAIL_HEIGHT. The setup methods and Reset start each
        /// level at NONE.
        /// </summary>
        public enum eWinState
        {
            WIN_STATE_NONE = -1,
            WIN_STATE_CLEARED = 0,
            WIN_STATE_FAIL_HEIGHT,
            WIN_STATE_FAIL_HIT_BUILDING            
        };

        /// <summary>
        /// Reset returns control to bomb placement.
        /// </summary>
        public enum eControlState
        {
            CONTROL_STATE_BOMB = 0,
            CONTROL_STATE_PAN
        };

        /// <summary>
        /// The constructor is private, so instances come only from createInstance. Names of level
        /// variables and render objects are hashed once here. Later lookups, such as GetVariable in
        /// setVariable, then pass a uint instead of hashing the string each time.
        /// </summary>
        private dcCommon()
        {
            iPassHeightHash         = ELVEVIO.elvevioHash.hashValue("passHeight");
            iLevelParPayoutHash     = ELVEVIO.elvevioHash.hashValue("parPayout");
            iNearbyBuildingHash     = ELVEVIO.elvevioHash.hashValue("nearbyBuilding");
            iConcreteBlockerHash    = ELVEVIO.elvevioHash.hashValue("blocker");
            iVipButtonHash          = ELVEVIO.elvevioHash.hashValue("vip");
            iBuildingHitExplName    = ELVEVIO.elvevioHash.hashValue("buildingHitExp");            
            iHelpText1Name          = ELVEVIO.elvevioHash.hashValue("text1");
            iHelpText2Name          = ELVEVIO.elvevioHash.hashValue("text2");
            iHelpText3Name          = ELVEVIO.elvevioHash.hashValue("text3");
            iBombButton1Name        = ELVEVIO.elvevioHash.hashValue("button1");
            iBombButton2Name        = ELVEVIO.elvevioHash.hashValue("button2");
            iEnhancedHash           = ELVEVIO.elvevioHash.hashValue("enhanced");
        }

        /// <summary>
        /// The finalizer only drops references; it releases nothing else.
        /// </summary>
        ~dcCommon()
        {
            m_pSaveGame = null;
            m_pSortedBodyList = null;
            m_pBodyUpperBoundY = null;
            m_pSavedBombPositionsList = null;
            m_pSavedBombOffsetList = null;
            m_pEndCapLeft = null;
            m_pEndCapRight = null;
            m_pBuildingHitExplosion = null;
            m_pTempString = null;
        }

        /// <summary>
        /// Allocates the lists first, because loadBombPosFromFile clears and fills the saved
        /// position lists. It then builds the end-cap and explosion templates, which later code
        /// copies instead of creating fresh quads. Finally it loads any saved bomb placements and
        /// prepares the currency format used by convertToDollarString.
        /// </summary>
        public static dcCommon createInstance()
        {
            dcCommon pCommon = new dcCommon();
            if (pCommon == null)
                return null;

            pCommon.m_pSaveGame = dcSaveGame.createInstance();
            // Scratch lists for calculateFramePoints, which sorts frame bodies into them by height
            // and clears them again after each call.
            pCommon.m_pSortedBodyList = new List<Body>();
            pCommon.m_pBodyUpperBoundY = new List<float>();
            // Parallel lists indexed like the level's bomb actor list: entry i holds the saved
            // position and the saved offset of bomb i.
            pCommon.m_pSavedBombPositionsList = new List<Microsoft.Xna.Framework.Vector2>();
            pCommon.m_pSavedBombOffsetList = new List<Microsoft.Xna.Framework.Vector2>();
            pCommon.m_pListOfShapes = new List<Shape>();

            // Endcaps
            pCommon.m_pEndCapRight = itlRenderQuad.createInstance(
                FRAME_ENDCAP_WIDTH,
                3.0f,
                AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                true);

            // Both cap templates are 0.5 wide and 3 tall and use the normal cap animation. The
            // left template is the same quad with U1 and U2 swapped, which mirrors the texture
            // horizontally. onUVsChanged is called once both values are set.
            pCommon.m_pEndCapLeft = itlRenderQuad.createInstance(
                FRAME_ENDCAP_WIDTH,
                3.0f,
                AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                true);
            pCommon.m_pEndCapLeft.U1 = 1.0f;
            pCommon.m_pEndCapLeft.U2 = 0.0f;
            pCommon.m_pEndCapLeft.onUVsChanged();

            // Building hit explosion.
            byte aniSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION);
            // The explosion template is a 10 by 10 quad created with iBuildingHitExplName as its
            // name, the same value that BuildingHitExplName exposes.
            byte aniAnimId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION);

            pCommon.m_pBuildingHitExplosion = itlRenderQuad.createInstance(
                10.0f,
                10.0f,
                aniSetId,
                aniAnimId,
                true,
                pCommon.iBuildingHitExplName);
            // The animation plays once and then holds its last frame instead of looping.
            pCommon.m_pBuildingHitExplosion.m_rMaterial.m_pAnimationInfo.m_playType = elvevioAnimationInfo.ePlayType.ANIMATION_ONCE_AND_STAY;

            // Empty start for the text buffer that convertToDollarString overwrites. The bomb
            // position load that follows needs the position lists created above.
            pCommon.m_pTempString = "";

            // Bomb Data Loads
            pCommon.loadBombPosFromFile();

            // Number Format
            System.Globalization.CultureInfo environemntCultureInfo = System.Globalization.CultureInfo.CurrentCulture;            
            // CultureInfo.CurrentCulture is read-only, so a new writable culture with the same
            // name is built before its number format is changed. Currency then prints with no
            // decimals and a dollar sign, keeping the local digit grouping, so 12500 becomes
            // $12,500 under en-US.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(environemntCultureInfo.Name);
            culture.NumberFormat.CurrencyDecimalDigits = 0;
            culture.NumberFormat.CurrencySymbol = "$";
            pCommon.m_numberFormatInfo = culture.NumberFormat;

            return pCommon;
        }

        /// <summary>
        /// Par payout is the divisor when determineLevelGrade grades a level. It starts at 1 and is
        /// replaced from the level's parPayout variable in setVariableValues. For downloaded levels
        /// it comes from the zone's A+ score in SetupForCustomGame. Reset does not touch it.
        /// </summary>
        private int m_iLevelParPayout = 1;

        private dcCommon.eWinState m_eWinState = dcCommon.eWinState.WIN_STATE_NONE;
        private dcCommon.eNotificationType m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_NONE;
        private dcCommon.eDemolitionGrade m_eDemolitionGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_NONE;
        /// <summary>
        /// Each level type keeps its own zone and level ids, all starting at 1. getCurrentZone and
        /// getCurrentLevelId choose among them by m_eLevelType.
        /// </summary>
        private int m_iCurrentOfficialZone = 1;
        private int m_iCurrentOfficialLevelId = 1;
        private int m_iCurrentCustomZone = 1;
        private int m_iCurrentCustomLevelId = 1;
        private int m_iCurrentDownloadLevelId = 1;
        private int m_iLeveLClearMessage = -1;
        /// <summary>
        /// m_eBombType is the button type currently selected for placement. The two button fields
        /// hold the bomb type assigned to each HUD button. Bomb actors are counted against a button
        /// by comparing their type with these fields.
        /// </summary>
        private dcAiBomb.eBombType m_eBombType = dcAiBomb.eBombType.BOMB_TYPE_NONE;
        private dcAiBomb.eBombType m_eBombTypeButton1 = dcAiBomb.eBombType.BOMB_TYPE_NONE;
        private dcAiBomb.eBombType m_eBombTypeButton2 = dcAiBomb.eBombType.BOMB_TYPE_NONE;

        /// <summary>
        /// m_fLevelDefaultZoom is the camera zoom the level loads with, and m_fLevelTwiceZoom is
        /// half of it. Screen half-extents are multiplied by the zoom, so a smaller value shows
        /// less of the level. ChangeZoom keeps the zoom between these two values, for example from
        /// 1.0 down to 0.5.
        /// </summary>
        private float m_fLevelDefaultZoom = 1.0f;
        private float m_fLevelTwiceZoom = 1.0f;
        /// <summary>
        /// m_vCameraDefaultOffset is restored when the zoom returns to default. The setup methods
        /// compute m_vZoomCentreMin and m_vZoomCentreMax, which bound the first zoom centre at the
        /// closest zoom. m_vZoomCentre records the centre that ChangeZoom chose.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 m_vCameraDefaultOffset = Microsoft.Xna.Framework.Vector2.Zero;
        private Microsoft.Xna.Framework.Vector2 m_vZoomCentre = Microsoft.Xna.Framework.Vector2.Zero;
        private Microsoft.Xna.Framework.Vector2 m_vZoomCentreMax = Microsoft.Xna.Framework.Vector2.Zero;
        private Microsoft.Xna.Framework.Vector2 m_vZoomCentreMin = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// While m_bPaused is set, UpdateEndTimer stops counting down.
        /// </summary>
        private bool m_bPaused = false;
        private bool m_bCheatModeUnlocked = true;
        private eLevelType m_eCustomLevelType = eLevelType.LEVEL_TYPE_CUSTOM; 
        
        /// <summary>
        /// Hashes of the names used to find level variables and render objects; the constructor
        /// fills them all.
        /// </summary>
        private uint iPassHeightHash            = 0;
        private uint iLevelParPayoutHash        = 0;
        private uint iNearbyBuildingHash        = 0;
        private uint iConcreteBlockerHash       = 0;
        private uint iVipButtonHash             = 0;
        private uint iBuildingHitExplName       = 0;
        private uint iHelpText1Name             = 0;
        private uint iHelpText2Name             = 0;
        private uint iHelpText3Name             = 0;
        private uint iBombButton1Name           = 0;
        private uint iBombButton2Name           = 0;
        private uint iEnhancedHash              = 0;

        /// <summary>
        /// Level variables bound by setVariable. setVariableValues copies them into the fields
        /// below, and setCommonValues writes the fields back. A null binding means the level has no
        /// such variable, and the matching field keeps its current value.
        /// </summary>
        private itlLogic.Variable m_varPassHeight       = null;
        private itlLogic.Variable m_varParPayout        = null;
        private itlLogic.Variable m_varBombButton1      = null;
        private itlLogic.Variable m_varBombButton2      = null;
        private itlLogic.Variable m_varEnhanced         = null;

        /// <summary>
        /// Persistent save data, read for help text, notifications and level completion checks.
        /// </summary>
        public dcSaveGame m_pSaveGame                                       = null;
        private string m_pTempString                                        = null;
        /// <summary>
        /// The first calculateBuildingHeight after a setup or Reset zeroes m_fStartBuildingHeight
        /// sets it. m_fBuildingHeight is the latest measurement. m_fPassHeight is the initial pass
        /// height plus the difficulty offset, and the building must drop below it.
        /// </summary>
        public float m_fStartBuildingHeight                                 = 0;
        public float m_fBuildingHeight                                      = 0;
        private float m_fInitialPassHeight                                  = 0;
        public float m_fPassHeight                                          = 0;
        /// <summary>
        /// Score parts. calculateFramePoints accumulates detonation points, and
        /// calculateGeneralPoints sets the others, then adds them all to m_iLevelScore.
        /// </summary>
        private int m_iLevelScore                                           = 0;
        private int m_iDetonationPoints                                     = 0;
        private int m_iHeightBonus                                          = 0;
        private int m_iUnusedBombBonus                                      = 0;
        private int m_iDifficultyBonus                                      = 0;
        /// <summary>
        /// m_iTotalBombCount is the stock at setup. Non-delay detonations count in
        /// m_iBombDetonateCompleteCount and delay detonations in m_iDelayBombDetonateCount,
        /// measured against m_iDelayBombCount delay bombs. m_iBombCount1 and m_iBombCount2 are each
        /// button's current stock, and the Initial fields keep the values from setup.
        /// </summary>
        private int m_iTotalBombCount                                       = 0;
        private int m_iBombDetonateCompleteCount                            = 0;
        private int m_iBombCount1                                           = 0;
        private int m_iBombCount2                                           = 0;
        private int m_iInitialBomb1Count                                    = 0;
        private int m_iInitialBomb2Count                                    = 0;
        private int m_iDelayBombCount                                       = 0;
        private int m_iDelayBombDetonateCount                               = 0;
        /// <summary>
        /// Remaining countdown in END_TIMER's units; zero means either not started or run out.
        /// </summary>
        private float m_fEndTimerAmount                                     = 0.0f;
        /// <summary>
        /// Gates the nearby-buildings help text in zone 3.
        /// </summary>
        private bool m_bNearbyBuildings                                     = false;
        private int m_iCurrentDownloadZone                                  = 1;
        /// <summary>
        /// Mirrors the level's enhanced variable; any non-zero value reads as true.
        /// </summary>
        private bool m_bEnhanced                                            = false;

        List<Microsoft.Xna.Framework.Vector2> m_pSavedBombPositionsList     = null;
        List<Microsoft.Xna.Framework.Vector2> m_pSavedBombOffsetList        = null;
        /// <summary>
        /// m_bLoadBombPos is set when placements were saved or loaded, and loadBombPositions clears
        /// it once it has applied them. The zone, level and type next to it identify the level the
        /// placements belong to, and canUseSavedBombPos checks them.
        /// </summary>
        bool m_bLoadBombPos                                                 = false;
        int m_iBombPosZone                                                  = 0;
        int m_iBombPosLevel                                                 = 0;
        eLevelType m_eBombPosLevelType                                      = dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL;
        eDifficulty m_eDifficulty                                           = dcCommon.eDifficulty.DIFFICULTY_CASUAL;

        /// <summary>
        /// m_pBodyUpperBoundY runs parallel to m_pSortedBodyList and holds each body's top Y, in
        /// descending order.
        /// </summary>
        List<Body> m_pSortedBodyList                                        = null;
        List<float> m_pBodyUpperBoundY                                      = null;
        /// <summary>
        /// Camera bound box at default zoom and default offset, taken in the setup methods.
        /// ChangeZoom and PanView keep the view inside it.
        /// </summary>
        AABB m_levelBounds                                                  = new AABB();
        /// <summary>
        /// Set once ChangeZoom first moves the centre; after that, later zoom steps skip clamping
        /// the given centre to the precomputed limits. Reset clears it.
        /// </summary>
        bool m_bZoomCentreSet                                               = false;
        eControlState m_eControlState                                       = eControlState.CONTROL_STATE_BOMB;
        itlRenderQuad m_pEndCapRight                                        = null;
        itlRenderQuad m_pEndCapLeft                                         = null;
        itlRenderQuad m_pBuildingHitExplosion                               = null;
        bool m_bCheatModeOn                                                 = false;
        eLevelType m_eLevelType                                             = eLevelType.LEVEL_TYPE_TELTEVEL;
        bool m_bDelaySoundPlayed                                            = false;
        /// <summary>
        /// m_fSeconds is the remaining countdown in seconds, derived in UpdateEndTimer. m_fTimer is
        /// only stored and returned by setHudTimer and getHudTimer.
        /// </summary>
        float m_fSeconds = 0;
        float m_fTimer = 0;

        /// <summary>
        /// Scratch box reused by PanView and calculateBuildingHeight, so neither allocates one per
        /// call.
        /// </summary>
        private AABB m_tempBoundBox = new AABB();

        System.Collections.Generic.List<Box2D.XNA.Shape> m_pListOfShapes    = null;
        System.Globalization.NumberFormatInfo m_numberFormatInfo            = null;
                
        public bool DelaySoundPlayed
        {
            get { return m_bDelaySoundPlayed; }
            set { m_bDelaySoundPlayed = value; }
        }
        
        public bool ZoomCentreSet
        {
            get { return m_bZoomCentreSet; }
            set { m_bZoomCentreSet = value; }
        }

        public bool Paused
        {
            get { return m_bPaused; }
            set { m_bPaused = value; }
        }

        /// <summary>
        /// Hashed names of level and HUD objects, fixed at construction and read-only.
        /// </summary>
        public uint BuildingHitExplName
        {
            get { return iBuildingHitExplName; }
        }

        public uint HelpText1Name
        {
            get { return iHelpText1Name; }
        }

        public uint HelpText2Name
        {
            get { return iHelpText2Name; }
        }

        public uint HelpText3Name
        {
            get { return iHelpText3Name; }
        }

        public uint ConcreteBlockerHash
        {
            get { return iConcreteBlockerHash; }
        }

        public uint NearbyBuildingHash
        {
            get { return iNearbyBuildingHash; }
        }

        public eDifficulty Difficulty
        {
            get { return m_eDifficulty; }
            set { m_eDifficulty = value; }
        }

        public eLevelType LevelType
        {
            get { return m_eLevelType; }
            set { m_eLevelType = value; }
        }

        public eLevelType CustomLevelType
        {
            get { return m_eCustomLevelType; }
            set { m_eCustomLevelType = value; }
        }      

        public eControlState ControlState
        { 
            get { return m_eControlState; }
            set { m_eControlState = value; }
        }

        public eWinState WinState
        {
            get { return m_eWinState; }
            set { m_eWinState = value; }
        }

        public eNotificationType NotificationType
        {
            get { return m_eNotificationType; }
            set { m_eNotificationType = value; }
        }

        /// <summary>
        /// Button types change only through setVariableValues, the setup methods and Reset.
        /// </summary>
        public dcAiBomb.eBombType BombTypeButton1
        {
            get { return m_eBombTypeButton1; }
        }

        public dcAiBomb.eBombType BombTypeButton2
        {
            get { return m_eBombTypeButton2; }
        }

        public dcAiBomb.eBombType BombType
        {
            get { return m_eBombType; }
            set { m_eBombType = value; }
        }

        public int CurrentOfficialZone
        {
            get { return m_iCurrentOfficialZone; }
            set { m_iCurrentOfficialZone = value; }
        }

        public int CurrentOfficialLevelId
        {
            get { return m_iCurrentOfficialLevelId; }
            set { m_iCurrentOfficialLevelId = value; }
        }

        public int CurrentCustomZone
        {
            get { return m_iCurrentCustomZone; }
            set { m_iCurrentCustomZone = value; }
        }

        public int CurrentCustomLevelId
        {
            get { return m_iCurrentCustomLevelId; }
            set { m_iCurrentCustomLevelId = value; }
        }

        public int CurrentDownloadZone
        {
            get { return m_iCurrentDownloadZone; }
            set { m_iCurrentDownloadZone = value; }
        }

        public int CurrentDownloadLevelId
        {
            get { return m_iCurrentDownloadLevelId; }
            set { m_iCurrentDownloadLevelId = value; }
        }

        public bool CheatModeUnlocked
        {
            get { return m_bCheatModeUnlocked; }
            set { m_bCheatModeUnlocked = value; }
        }

        public bool CheatModeOn
        {
            get { return m_bCheatModeOn; }
            set { m_bCheatModeOn = value; }
        }

        /// <summary>
        /// Read-only here; it changes through setVariableValues and Reset.
        /// </summary>
        public bool Enhanced
        {
            get { return m_bEnhanced; }
        }

        /// <summary>
        /// The bomb position methods set and clear this flag, and callers may also set it.
        /// </summary>
        public bool LoadBombPos
        {
            get { return m_bLoadBombPos; }
            set { m_bLoadBombPos = value; }
        }

        public bool NearbyBuildings
        {
            get { return m_bNearbyBuildings; }
            set { m_bNearbyBuildings = value; }
        }

        /// <summary>
        /// Read-only score and stock values, changed only by setup, scoring and the bomb stock
        /// methods.
        /// </summary>
        public int LevelParPayout
        {
            get { return m_iLevelParPayout; }
        }

        public int BombCount1
        {
            get { return m_iBombCount1; }
        }

        public int BombCount2
        {
            get { return m_iBombCount2; }
        }

        public int InitialBomb1Count
        {
            get { return m_iInitialBomb1Count; }
        }

        public int InitialBomb2Count
        {
            get { return m_iInitialBomb2Count; }
        }

        public int LevelScore
        {
            get { return m_iLevelScore; }
        }

        public int LevelClearMessage
        {
            get { return m_iLeveLClearMessage; }
            set { m_iLeveLClearMessage = value; }
        }

        public int DetonationPoints
        {
            get { return m_iDetonationPoints; }
        }

        public int HeightBonus
        {
            get { return m_iHeightBonus; }
        }

        public int UnusedBombBonus
        {
            get { return m_iUnusedBombBonus; }
        }

        public int DifficultyBonus
        {
            get { return m_iDifficultyBonus; }
        }

        /// <summary>
        /// The zoom limits and the default offset come from the level camera at setup time.
        /// </summary>
        public float LevelDefaultZoom
        {
            get { return m_fLevelDefaultZoom; }
        }

        public float LevelTwiceZoom
        {
            get { return m_fLevelTwiceZoom; }
        }

        public Microsoft.Xna.Framework.Vector2 CameraDefaultOffset
        {
            get { return m_vCameraDefaultOffset; }
        }

        public AABB LevelBounds
        {
            get { return m_levelBounds; }
        }

        /// <summary>
        /// Static entry for zooming the current level's camera. It first clamps fZoom between the
        /// half zoom and the default zoom: with a default of 1.0, a request of 0.3 becomes 0.5 and
        /// 1.4 becomes 1.0. Back at default, the default offset is restored. Otherwise, if the zoom
        /// changed, the centre is clamped to the level bounds for the new zoom and the camera pans
        /// toward it through PanView. Help text is repositioned last.
        /// </summary>
        public static void ChangeZoom(float fZoom, Microsoft.Xna.Framework.Vector2 vCentre)
        {
            // Return if no level.
            if (PhysicsView.getInstance().m_pCurrentLevel == null)
                return;

            // Local Vars.
            float fNewZoom = fZoom;
            dcCommon pCommon = syveTiaManager.getInstance().GetCommon();
            itlCamera pCamera = PhysicsView.getInstance().m_pCurrentLevel.GetCamera();

            // See if the requested zoom is within the valid bounds.
            if (fZoom < pCommon.m_fLevelTwiceZoom)
            {
                // A request outside the range is pulled to the nearest limit rather than ignored.
                fNewZoom = pCommon.m_fLevelTwiceZoom;
            }
            else if (fZoom > pCommon.m_fLevelDefaultZoom)
            {
                fNewZoom = pCommon.m_fLevelDefaultZoom;
            }

            // Remember the old zoom before changing it.
            float fOldZoom = pCamera.m_fCameraZoom;

            // Update the zoom.
            pCamera.m_fCameraZoom = fNewZoom;

            // If the new zoom is the same as the default level zoom, reset offset to default.
            if (fNewZoom == pCommon.m_fLevelDefaultZoom)
            {
                // Returning exactly to default snaps the camera back to the level's opening view
                // instead of panning.
                pCamera.m_vCameraOffset = pCommon.CameraDefaultOffset;
            }
            // Otherwise, reposition to the zoom centre.
            else if (fOldZoom != fNewZoom)
            {
                // Clamp the given zoom centre.
                if (!pCommon.m_bZoomCentreSet)
                {
                    // Clamp the centre to the max edges of the level.
                    if (vCentre.Y > pCommon.m_vZoomCentreMax.Y)
                    {
                        // Before the first zoom, the centre is kept inside the limits computed at
                        // setup for the closest zoom, so a touch near the top edge is pulled down
                        // to m_vZoomCentreMax.Y. Once m_bZoomCentreSet is true, the given centre
                        // skips this clamp and m_vZoomCentre is no longer updated.
                        vCentre.Y = pCommon.m_vZoomCentreMax.Y;
                    }
                    else if (vCentre.Y < pCommon.m_vZoomCentreMin.Y)
                    {
                        vCentre.Y = pCommon.m_vZoomCentreMin.Y;
                    }

                    if (vCentre.X > pCommon.m_vZoomCentreMax.X)
                    {
                        vCentre.X = pCommon.m_vZoomCentreMax.X;
                    }
                    else if (vCentre.X < pCommon.m_vZoomCentreMin.X)
                    {
                        vCentre.X = pCommon.m_vZoomCentreMin.X;
                    }

                    // Update the common zoom centre.
                    pCommon.m_vZoomCentre = vCentre;
                }

                // Compute the new camera bounds.
                float halfScreenWidth = MainApp.getInstance.getScreenWidthHalf() * fNewZoom;
                // Half of the visible area in level units is the screen half-size scaled by the
                // zoom. A lower zoom gives smaller half-extents, so the range allowed for the
                // centre grows.
                float halfScreenHeight = MainApp.getInstance.getScreenHeightHalf() * fNewZoom;

                // The centre may only move so far that the view edge still sits on or inside the
                // level edge. With a level top at 20 and a half height of 6, the centre Y can be
                // at most 14.
                float fUpperY = 0; // The highest Y offset value.
                float fLowerY = 0; // The lowest Y offset value.
                float fRightX = 0; // The highest X offset value.
                float fLeftX = 0;  // The lowest X offset value.

                fUpperY = (pCommon.m_levelBounds.upperBound.Y - halfScreenHeight);
                fRightX = (pCommon.m_levelBounds.upperBound.X - halfScreenWidth);

                fLowerY = (pCommon.m_levelBounds.lowerBound.Y + halfScreenHeight);
                fLeftX = (pCommon.m_levelBounds.lowerBound.X + halfScreenWidth);

                // Clamp the camera offset to the level bounds.
                if (vCentre.Y > fUpperY)
                {
                    vCentre.Y = fUpperY;
                }
                else if (vCentre.Y < fLowerY)
                {
                    vCentre.Y = fLowerY;
                }

                if (vCentre.X > fRightX)
                {
                    vCentre.X = fRightX;
                }
                else if (vCentre.X < fLeftX)
                {
                    vCentre.X = fLeftX;
                }

                // Update the camera offset only if the offset changed.
                if (pCamera.m_vCameraOffset.X != vCentre.X ||
                    pCamera.m_vCameraOffset.Y != vCentre.Y)
                {
                    // Local Vars.
                    Microsoft.Xna.Framework.Vector2 vOffset = Microsoft.Xna.Framework.Vector2.Zero;

                    // Compute the X offset.
                    if (vCentre.X < pCamera.m_vCameraOffset.X)
                    {
                        // Each axis moves toward the target by at most 0.5 per call. From an
                        // offset X of 2.0, the step toward 3.2 is +0.5 and toward 2.3 is +0.3.
                        // Reaching a distant centre takes repeated calls.
                        vOffset.X = -System.Math.Min(0.5f, System.Math.Abs(pCamera.m_vCameraOffset.X - vCentre.X));
                    }
                    else if (vCentre.X > pCamera.m_vCameraOffset.X)
                    {                        
                        vOffset.X = System.Math.Min(0.5f, System.Math.Abs(vCentre.X - pCamera.m_vCameraOffset.X));
                    }

                    // Compute the Y offset.
                    if (vCentre.Y < pCamera.m_vCameraOffset.Y)
                    {
                        vOffset.Y = -System.Math.Min(0.5f, System.Math.Abs(pCamera.m_vCameraOffset.Y - vCentre.Y));
                    }
                    else if (vCentre.Y > pCamera.m_vCameraOffset.Y)
                    {                        
                        vOffset.Y = System.Math.Min(0.5f, System.Math.Abs(vCentre.Y - pCamera.m_vCameraOffset.Y));
                    }

                    // Pan the camera.
                    PanView(vOffset);
                }

                // Remember that the zoom centre should now be set.
                pCommon.m_bZoomCentreSet = true;
            }
            
            // Help text follows the camera, so it is repositioned after every zoom request,
            // including one that left the camera unchanged.
            syveTiaManager.getInstance().GetHudView().updateHelpTextPosition();
        }

        /// <summary>
        /// Moves the zoomed camera by vOffset while keeping it inside the level bounds. At the
        /// default zoom the camera is left alone, because the bounds are the default view itself.
        /// The bound box is requested from the camera with vOffset, and each axis is checked
        /// against the level edges. Past an edge, the centre is placed so the view edge sits on the
        /// level edge. Landing exactly on an edge keeps the previous offset, and otherwise the
        /// offset is applied. clampViewPosition runs last.
        /// </summary>
        public static void PanView(Microsoft.Xna.Framework.Vector2 vOffset)
        {
            // Return if no level.
            if (PhysicsView.getInstance().m_pCurrentLevel == null)
            {
                // With no level, the HUD help text is still repositioned before returning.
                syveTiaManager.getInstance().GetHudView().updateHelpTextPosition();
                return;
            }

            // Grab ref to common data.
            dcCommon pCommon = syveTiaManager.getInstance().GetCommon();
            itlCamera pCamera = PhysicsView.getInstance().m_pCurrentLevel.GetCamera();

            // Check if zoomed.
            if (pCamera.m_fCameraZoom != pCommon.m_fLevelDefaultZoom)
            {
                // Apply the given offset.
                Microsoft.Xna.Framework.Vector2 vNewOffset = pCamera.m_vCameraOffset + vOffset;

                // Compute the new camera bounds.
                float halfScreenWidth = MainApp.getInstance.getScreenWidthHalf() * pCamera.m_fCameraZoom;
                float halfScreenHeight = MainApp.getInstance.getScreenHeightHalf() * pCamera.m_fCameraZoom;
                                   
                // Get new boundbox.
                pCamera.GetCameraBoundbox(vOffset, ref pCommon.m_tempBoundBox);
                
                // Perform bounds checking, eeep.
                if (pCommon.m_tempBoundBox.upperBound.Y > pCommon.m_levelBounds.upperBound.Y)
                {
                    // With a level top at 20 and a half height of 6, a pan that would put the view
                    // top at 21 sets the centre Y to 14, so the view top rests on 20.
                    vNewOffset.Y = pCommon.m_levelBounds.upperBound.Y - halfScreenHeight;
                }
                else if (pCommon.m_tempBoundBox.upperBound.Y == pCommon.m_levelBounds.upperBound.Y)
                {
                    // A move that would land exactly on the edge keeps the old Y offset, dropping
                    // this axis of the move.
                    vNewOffset.Y = pCamera.m_vCameraOffset.Y;
                }
                else if (pCommon.m_tempBoundBox.lowerBound.Y < pCommon.m_levelBounds.lowerBound.Y)
                {
                    vNewOffset.Y = pCommon.m_levelBounds.lowerBound.Y + halfScreenHeight;
                }
                else if (pCommon.m_tempBoundBox.lowerBound.Y == pCommon.m_levelBounds.lowerBound.Y)
                {                       
                    vNewOffset.Y = pCamera.m_vCameraOffset.Y;
                }

                // The X axis follows the same rules as Y, with upperBound.X as the right edge and
                // lowerBound.X as the left edge.
                if (pCommon.m_tempBoundBox.upperBound.X > pCommon.m_levelBounds.upperBound.X)
                {
                    vNewOffset.X = pCommon.m_levelBounds.upperBound.X - halfScreenWidth;
                }
                else if (pCommon.m_tempBoundBox.upperBound.X == pCommon.m_levelBounds.upperBound.X)
                {
                    vNewOffset.X = pCamera.m_vCameraOffset.X;
                }
                else if (pCommon.m_tempBoundBox.lowerBound.X < pCommon.m_levelBounds.lowerBound.X)
                {
                    vNewOffset.X = pCommon.m_levelBounds.lowerBound.X + halfScreenWidth;
                }
                else if (pCommon.m_tempBoundBox.lowerBound.X == pCommon.m_levelBounds.lowerBound.X)
                {
                    vNewOffset.X = pCamera.m_vCameraOffset.X;
                }

                // Update the camera offset.
                pCamera.m_vCameraOffset = vNewOffset;

                // Check/Fix screen pos.
                pCamera.clampViewPosition();
            }
            // As in ChangeZoom, the help text is repositioned after every pan request.
            syveTiaManager.getInstance().GetHudView().updateHelpTextPosition();
        }       

        /// <summary>
        /// Counts the end countdown down by fElapsedTime, which must be in END_TIMER's units
        /// (divided by 1000 here to give seconds). It counts only while neither this object nor the
        /// physics view is paused and time remains. The text stays empty until END_TIMER_SHOW or
        /// fewer seconds remain, and from then on the timer background is shown as well.
        /// </summary>
        public void UpdateEndTimer(float fElapsedTime, itrUIObjectText pTimerText)
        {           
            if (!m_bPaused && !PhysicsView.getInstance().getPaused() && m_fEndTimerAmount > 0.0f)
            {
                m_fEndTimerAmount -= fElapsedTime;
                m_fSeconds = m_fEndTimerAmount / 1000;
            }

            if (pTimerText != null)
            {
                string strTemp = "";
                if (m_fSeconds <= END_TIMER_SHOW)
                {
                    // Whole seconds plus one, so the display never reaches 0 while time remains:
                    // 4300 remaining gives 4.3 seconds and shows 5, and 0.4 seconds shows 1.
                    strTemp = strTemp + ((int)m_fSeconds + 1);
                    syveTiaManager.getInstance().GetHudView().showTimerBg();
                }
                pTimerText.setText(strTemp);
            }
        }

        /// <summary>
        /// Zeroes the countdown. checkEndConditions reads a zero countdown as run out until
        /// updateBombDetonatedCount loads it again.
        /// </summary>
        public void RestartGameTime()
        {            
            m_fSeconds = 0;
            m_fEndTimerAmount = 0.0f;
        }

        public void setHudTimer(float fTimer)
        {
            m_fTimer = fTimer;
        }

        public float getHudTimer()
        {
            return m_fTimer;
        }

        public float getSeconds()
        {
            return m_fSeconds;
        }

        /// <summary>
        /// Writes the stored pass height, par payout, button types and enhanced flag back into the
        /// level variables, the reverse of setVariableValues. The enhanced flag becomes 1 or 0 and
        /// the button types become their enum ints. Unbound variables are skipped. It uses the
        /// bindings from the last setVariable, not pLevel.
        /// </summary>
        private void setCommonValues(itlPhysicsLevel pLevel)
        {
            if (m_varPassHeight != null)
            {                
                m_varPassHeight.Value = m_fInitialPassHeight;
            }
            if (m_varParPayout != null)
            {                
                m_varParPayout.Value = m_iLevelParPayout;
            }
            if (m_varBombButton1 != null)
            {
                m_varBombButton1.Value = (int)m_eBombTypeButton1;
            }
            if (m_varBombButton2 != null)
            {
                m_varBombButton2.Value = (int)m_eBombTypeButton2;
            }
            if (m_varEnhanced != null)
            {
                if (m_bEnhanced)
                {
                    m_varEnhanced.Value = 1.0f;
                }
                else
                {
                    m_varEnhanced.Value = 0.0f;
                }
            }
        }

        /// <summary>
        /// Copies level variable values into fields. Button types arrive as floats and are cast
        /// through int, so a stored 3.0 selects enum value 3. Any non-zero enhanced value counts as
        /// true. Unbound variables leave their fields as they were, which after Reset means zero,
        /// NONE or false; par payout is not reset.
        /// </summary>
        private void setVariableValues()
        {
            if (m_varPassHeight != null)
            {                
                m_fInitialPassHeight = m_varPassHeight.Value;
            }
            if (m_varParPayout != null)
            {                
                m_iLevelParPayout = (int)m_varParPayout.Value;
            }
            if (m_varBombButton1 != null)
            {                
                m_eBombTypeButton1 = (dcAiBomb.eBombType)(int)m_varBombButton1.Value;
            }
            if (m_varBombButton2 != null)
            {                
                m_eBombTypeButton2 = (dcAiBomb.eBombType)(int)m_varBombButton2.Value;
            }
            if (m_varEnhanced != null)
            {
                if (m_varEnhanced.Value == 0.0f)
                {
                    m_bEnhanced = false;
                }
                else
                {
                    m_bEnhanced = true;
                }
            }
        }

        /// <summary>
        /// Binds the five level variables by their hashed names. It must run before
        /// setVariableValues, which reads these bindings.
        /// </summary>
        private void setVariable(itlPhysicsLevel pLevel)
        {
            m_varPassHeight = pLevel.GetVariable(iPassHeightHash);
            m_varParPayout = pLevel.GetVariable(iLevelParPayoutHash);
            m_varBombButton1 = pLevel.GetVariable(iBombButton1Name);
            m_varBombButton2 = pLevel.GetVariable(iBombButton2Name);
            m_varEnhanced = pLevel.GetVariable(iEnhancedHash);
        }       

        /// <summary>
        /// Prepares state for an official level. Level variables are read first because the button
        /// types they set are needed to count bomb actors. Zoom limits, the default offset and the
        /// level bounds are then taken from the camera as loaded, and stock is counted from the
        /// level's bomb actors. Next the cheat may top up the stock, totals are recorded and a
        /// button is selected. Finally the pass height gets the difficulty offset.
        /// </summary>
        public void SetupForNewGame(itlPhysicsLevel pLevel)
        {
            setVariable(pLevel);
            setVariableValues();

            m_fStartBuildingHeight = 0;
            m_fEndTimerAmount = 0.0f;
            // The bounds are the camera box at zero extra offset, which is the view the level
            // opens with. They become the limits for all later zooming and panning.
            m_fLevelDefaultZoom = pLevel.GetCamera().m_fCameraZoom;
            m_fLevelTwiceZoom = m_fLevelDefaultZoom / 2.0f;
            m_vCameraDefaultOffset = pLevel.GetCamera().m_vCameraOffset;
            pLevel.GetCamera().GetCameraBoundbox(new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), ref m_levelBounds);

            // Compute the new camera bounds.
            float halfScreenWidth = MainApp.getInstance.getScreenWidthHalf() * m_fLevelTwiceZoom;
            // Zoom centre limits are computed for the closest zoom. With a bounds right edge at 30
            // and a half width of 8 at that zoom, the centre X may not pass 22.
            float halfScreenHeight = MainApp.getInstance.getScreenHeightHalf() * m_fLevelTwiceZoom;

            // Store the zoom centre max positions.
            m_vZoomCentreMax.Y = m_levelBounds.upperBound.Y - halfScreenHeight;
            m_vZoomCentreMax.X = m_levelBounds.upperBound.X - halfScreenWidth;
            m_vZoomCentreMin.Y = m_levelBounds.lowerBound.Y + halfScreenHeight;
            m_vZoomCentreMin.X = m_levelBounds.lowerBound.X + halfScreenWidth;

            // Counts start from zero here; the actor loop below rebuilds them.
            m_iBombCount2 = 0;
            m_iBombCount1 = 0;
            m_iBombDetonateCompleteCount = 0;
            m_iDelayBombCount = 0;
            m_iDelayBombDetonateCount = 0;

            m_eWinState = dcCommon.eWinState.WIN_STATE_NONE;

            // An actor of button 2's type counts for button 2 even if button 1 holds the same
            // type, because that test comes first. Delay bombs are counted whichever button they
            // belong to.
            List<itlAiActor> pActorList = pLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
            if (pActorList != null)
            {
                int iSize = pActorList.Count;

                for (int i = 0; i < iSize; i++)
                {
                    if (((dcAiBomb)pActorList[i]).GetBombType() == BombTypeButton2)
                    {
                        m_iBombCount2++;
                    }
                    else if (((dcAiBomb)pActorList[i]).GetBombType() == BombTypeButton1)
                    {
                        m_iBombCount1++;
                    }

                    if (((dcAiBomb)pActorList[i]).isDelay())
                        m_iDelayBombCount++;
                }
            }

            // The cheat runs before totals are recorded, so the copied bombs are included in the
            // total and the initial counts.
            if (m_bCheatModeOn)
            {
                setupFullyLoadedCheat(pLevel);
            }
            
            // updateBombDetonatedCount measures progress against m_iTotalBombCount, and
            // checkHelpTextConditions reads the initial counts.
            m_iTotalBombCount = m_iBombCount1 + m_iBombCount2;
            m_iInitialBomb1Count = m_iBombCount1;
            m_iInitialBomb2Count = m_iBombCount2;

            // Button 1 is selected when it has stock; otherwise button 2 is selected, even if it
            // is empty. Highlighting is updated only for touch placement.
            if (m_iBombCount1 > 0)
            {
                m_eBombType = m_eBombTypeButton1;

                if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                {
                    syveTiaManager.getInstance().GetHudView().highlightBomb2(false);
                    syveTiaManager.getInstance().GetHudView().highlightBomb1(true);
                }
            }
            else
            {
                m_eBombType = m_eBombTypeButton2;

                if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                {
                    syveTiaManager.getInstance().GetHudView().highlightBomb2(true);
                    syveTiaManager.getInstance().GetHudView().highlightBomb1(false);
                }
            }

            syveTiaManager.getInstance().GetHudView().setBombButtonAnim(1, m_eBombTypeButton1);
            syveTiaManager.getInstance().GetHudView().setBombButtonAnim(2, m_eBombTypeButton2);

            m_fPassHeight = m_fInitialPassHeight;

            // A higher pass height is easier to get under: an initial height of 10 becomes 16 on
            // casual and 13 on veteran, and stays 10 on expert.
            switch (m_eDifficulty)
            {
                case eDifficulty.DIFFICULTY_VETERAN:
                    m_fPassHeight += 3;
                    break;

                case eDifficulty.DIFFICULTY_CASUAL:
                    m_fPassHeight += 6;
                    break;

                default:
                    break;
            }            
        }

        /// <summary>
        /// Prepares state when a level is played in the editor. Bomb counts, button types and the
        /// pass height come from the level editor, not from level variables and actors. Unlike the
        /// other setups, it does not select a bomb, touch the HUD, apply the cheat or difficulty,
        /// or copy the initial pass height into m_fPassHeight.
        /// </summary>
        public void SetupForEditorGame(itlPhysicsLevel pLevel)
        {
            m_fStartBuildingHeight               = 0;
            m_fEndTimerAmount                    = 0.0f;
            m_fLevelDefaultZoom                  = pLevel.GetCamera().m_fCameraZoom;
            m_fLevelTwiceZoom                    = m_fLevelDefaultZoom / 2.0f;
            m_vCameraDefaultOffset               = pLevel.GetCamera().m_vCameraOffset;
            pLevel.GetCamera().GetCameraBoundbox(new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), ref m_levelBounds);

            // Compute the new camera bounds.
            float halfScreenWidth                = MainApp.getInstance.getScreenWidthHalf() * m_fLevelTwiceZoom;
            float halfScreenHeight               = MainApp.getInstance.getScreenHeightHalf() * m_fLevelTwiceZoom;

            // Store the zoom centre max positions.
            m_vZoomCentreMax.Y                   = m_levelBounds.upperBound.Y - halfScreenHeight;
            m_vZoomCentreMax.X                   = m_levelBounds.upperBound.X - halfScreenWidth;
            m_vZoomCentreMin.Y                   = m_levelBounds.lowerBound.Y + halfScreenHeight;
            m_vZoomCentreMin.X                   = m_levelBounds.lowerBound.X + halfScreenWidth;

            // The editor's counts are the planned stock; no actors are created or counted here.
            m_iBombCount2                        = syveTiaManager.getInstance().LevelEditor.getBombCount2();
            m_iBombCount1                        = syveTiaManager.getInstance().LevelEditor.getBombCount1();
            m_iBombDetonateCompleteCount         = 0;
            m_iDelayBombCount                    = 0;
            m_iDelayBombDetonateCount            = 0;
                   
            m_eWinState                          = dcCommon.eWinState.WIN_STATE_NONE;

            m_eBombTypeButton1                   = syveTiaManager.getInstance().LevelEditor.getBombType1();
            m_eBombTypeButton2                   = syveTiaManager.getInstance().LevelEditor.getBombType2();

            m_fInitialPassHeight                 = syveTiaManager.getInstance().LevelEditor.getPassHeight();

            m_iTotalBombCount                    = m_iBombCount1 + m_iBombCount2;
            m_iInitialBomb1Count                 = m_iBombCount1;
            m_iInitialBomb2Count                 = m_iBombCount2;
        }

        /// <summary>
        /// Prepares state for custom and downloaded levels from the editor's values, then creates
        /// the bomb actors itself. The counts are saved as the initial counts, reset to zero and
        /// counted back up as each bomb is registered, so stock and actors agree. Cheat, selection
        /// and difficulty follow as in SetupForNewGame, except that test mode skips the cheat and
        /// the difficulty offset. Downloaded levels take their par from the zone's A+ score.
        /// </summary>
        public void SetupForCustomGame(itlPhysicsLevel pLevel)
        {
            m_fStartBuildingHeight               = 0;
            m_fEndTimerAmount                    = 0.0f;
            m_fLevelDefaultZoom                  = pLevel.GetCamera().m_fCameraZoom;
            m_fLevelTwiceZoom                    = m_fLevelDefaultZoom / 2.0f;
            m_vCameraDefaultOffset               = pLevel.GetCamera().m_vCameraOffset;
            pLevel.GetCamera().GetCameraBoundbox(new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f), ref m_levelBounds);

            // Compute the new camera bounds.
            float halfScreenWidth                = MainApp.getInstance.getScreenWidthHalf() * m_fLevelTwiceZoom;
            float halfScreenHeight               = MainApp.getInstance.getScreenHeightHalf() * m_fLevelTwiceZoom;

            // Store the zoom centre max positions.
            m_vZoomCentreMax.Y                   = m_levelBounds.upperBound.Y - halfScreenHeight;
            m_vZoomCentreMax.X                   = m_levelBounds.upperBound.X - halfScreenWidth;
            m_vZoomCentreMin.Y                   = m_levelBounds.lowerBound.Y + halfScreenHeight;
            m_vZoomCentreMin.X                   = m_levelBounds.lowerBound.X + halfScreenWidth;

            m_iBombCount2                        = syveTiaManager.getInstance().LevelEditor.getBombCount2();
            m_iBombCount1                        = syveTiaManager.getInstance().LevelEditor.getBombCount1();
            m_iBombDetonateCompleteCount         = 0;
            m_iDelayBombCount                    = 0;
            m_iDelayBombDetonateCount            = 0;

            m_eWinState                          = dcCommon.eWinState.WIN_STATE_NONE;

            m_eBombTypeButton1                   = syveTiaManager.getInstance().LevelEditor.getBombType1();
            m_eBombTypeButton2                   = syveTiaManager.getInstance().LevelEditor.getBombType2();

            m_fInitialPassHeight                 = syveTiaManager.getInstance().LevelEditor.getPassHeight();

            // A second button with no bomb type gets no stock, whatever count the editor holds.
            if (m_eBombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_NONE)
            {
                m_iBombCount2 = 0;
            }

            m_iTotalBombCount                    = m_iBombCount1 + m_iBombCount2;
            m_iInitialBomb1Count                 = m_iBombCount1;
            m_iInitialBomb2Count                 = m_iBombCount2;

            // Counts drop to zero so the creation loops below count them back up to the initial
            // values; an initial count of 4 registers four bombs of button 1's type.
            m_iBombCount1                        = 0;
            m_iBombCount2                        = 0;

            dcAiBomb bombToRegister     = null;

            // Create bombs
            while (m_iBombCount1 < m_iInitialBomb1Count)
            {
                // Create bomb
                bombToRegister = dcAiBomb.createInstance(m_eBombTypeButton1);
                pLevel.GetActorManager().RegisterActor(bombToRegister, true);
                m_iBombCount1++;

                // New delay bombs raise the delay count, so the end check waits for them.
                if (bombToRegister.isDelay())
                    m_iDelayBombCount++;
            }

            // Create bombs
            while (m_iBombCount2 < m_iInitialBomb2Count)
            {
                // Create bomb
                bombToRegister = dcAiBomb.createInstance(m_eBombTypeButton2);
                pLevel.GetActorManager().RegisterActor(bombToRegister, true);
                m_iBombCount2++;

                if (bombToRegister.isDelay())
                    m_iDelayBombCount++;
            }

            // Here the cheat runs after the totals were recorded, so the totals and initial counts
            // are taken again to include the copies.
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_TEST 
                && m_bCheatModeOn)
            {
                setupFullyLoadedCheat(pLevel);
                m_iTotalBombCount = m_iBombCount1 + m_iBombCount2;
                m_iInitialBomb1Count = m_iBombCount1;
                m_iInitialBomb2Count = m_iBombCount2;
            }
                        
            if (m_iBombCount1 > 0)
            {
                m_eBombType = m_eBombTypeButton1;
                
                if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                {
                    syveTiaManager.getInstance().GetHudView().highlightBomb2(false);
                    syveTiaManager.getInstance().GetHudView().highlightBomb1(true);
                }
            }
            else
            {
                m_eBombType = m_eBombTypeButton2;

                if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                {
                    syveTiaManager.getInstance().GetHudView().highlightBomb2(true);
                    syveTiaManager.getInstance().GetHudView().highlightBomb1(false);
                }
            }

            syveTiaManager.getInstance().GetHudView().setBombButtonAnim(1, m_eBombTypeButton1);
            syveTiaManager.getInstance().GetHudView().setBombButtonAnim(2, m_eBombTypeButton2);
            m_fPassHeight = m_fInitialPassHeight;

            // Test play keeps the editor's pass height unchanged.
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_TEST)
            {
                switch (m_eDifficulty)
                {
                    case eDifficulty.DIFFICULTY_VETERAN:
                        m_fPassHeight += 3;
                        break;

                    case eDifficulty.DIFFICULTY_CASUAL:
                        m_fPassHeight += 6;
                        break;

                    default:
                        break;
                }
            }

            // Download level ids are 1-based, so level 3 reads the A+ score at index 2. If the
            // zone is not found, the par payout keeps its previous value.
            if (m_eLevelType == eLevelType.LEVEL_TYPE_DOWNLOAD)
            {
                dcCustomZone pDLZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iCurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                
                if (pDLZone != null)
                {
                    m_iLevelParPayout = pDLZone.getAPlusScore(m_iCurrentDownloadLevelId - 1);
                }                
            } 
        }

        /// <summary>
        /// Tops each button's stock up to FULLY_LOADED_BOMB_COUNT by copying an existing bomb of
        /// that button's type and registering the copies. It must run after the counts reflect the
        /// level's bomb actors. A button whose type has no actor gets no copies, and a count
        /// already at 10 or more is left alone; three bombs on button 1 gain seven copies. Actors
        /// are read from PhysicsView's current level, and copies are registered in pLevel.
        /// </summary>
        private void setupFullyLoadedCheat(itlPhysicsLevel pLevel)
        {            
            dcAiBomb otherAnchor = null;
            dcAiBomb currAnchor = null;
            
            List<itlAiActor> currActorList = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
            
            //find existing bomb anchor
            int count = currActorList.Count;
            // The anchors are the first actor of each button's type, and the loop stops once both
            // are found.
            for (int pos = 0; pos < count; pos++)
            {
                if (((dcAiBomb)currActorList[pos]).GetBombType() == BombTypeButton2
                    && otherAnchor == null)
                {
                    otherAnchor = (dcAiBomb)currActorList[pos];
                }
                else if (((dcAiBomb)currActorList[pos]).GetBombType() == BombTypeButton1
                    && currAnchor == null)
                {
                    currAnchor = (dcAiBomb)currActorList[pos];
                }

                if (otherAnchor != null && currAnchor != null)
                {
                    break;
                }
            }
            
            //create inactive bomb buttonType1
            if (currAnchor != null)
            {
                while (m_iBombCount1 < FULLY_LOADED_BOMB_COUNT)
                {
                    // Create bomb.
                    dcAiBomb newBomb = (dcAiBomb)currAnchor.Copy();

                    //Register newBomb at the back of the queue
                    pLevel.GetActorManager().RegisterActor(newBomb, true);
                    ++m_iBombCount1;

                    // Copies of delay bombs raise the delay count too, so the end check waits for
                    // all of them.
                    if (newBomb.isDelay())
                        m_iDelayBombCount++;
                }
            }

            if (otherAnchor != null)
            {
                while (m_iBombCount2 < FULLY_LOADED_BOMB_COUNT)
                {
                    // Create bomb.
                    dcAiBomb newBomb = (dcAiBomb)otherAnchor.Copy();

                    //Register newBomb at the back of the queue
                    pLevel.GetActorManager().RegisterActor(newBomb, true);
                    ++m_iBombCount2;

                    if (newBomb.isDelay())
                        m_iDelayBombCount++;
                }
            }
        }

        /// <summary>
        /// Clears the per-level counters, score parts, selection, states and initial values. It
        /// keeps the level ids, difficulty, level type, cheat flags, par payout, zoom limits,
        /// bounds and saved bomb positions. The score parts must be zero before scoring, because
        /// calculateGeneralPoints and calculateFramePoints add to them.
        /// </summary>
        public void Reset()
        {
            m_iTotalBombCount = 0;
            m_iBombCount1 = 0;
            m_iBombCount2 = 0;
            m_iBombDetonateCompleteCount = 0;

            m_fStartBuildingHeight = 0;
            m_fEndTimerAmount = 0.0f;

            m_iLevelScore = 0;
            m_iDetonationPoints = 0;
            m_iHeightBonus = 0;
            m_iUnusedBombBonus = 0;
            m_iDifficultyBonus = 0;
            m_iDelayBombCount = 0;
            m_iDelayBombDetonateCount = 0;

            m_eWinState = dcCommon.eWinState.WIN_STATE_NONE;
            m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_NONE;
            m_bZoomCentreSet = false;
            m_vZoomCentre = Microsoft.Xna.Framework.Vector2.Zero;
            m_eControlState = dcCommon.eControlState.CONTROL_STATE_BOMB;
            m_eBombType = dcAiBomb.eBombType.BOMB_TYPE_NONE;
            m_bEnhanced = false;
            m_bDelaySoundPlayed = false;
            m_iLeveLClearMessage = -1;
            m_eBombTypeButton1 = dcAiBomb.eBombType.BOMB_TYPE_NONE;
            m_eBombTypeButton2 = dcAiBomb.eBombType.BOMB_TYPE_NONE;
            m_iInitialBomb1Count = 0;
            m_iInitialBomb2Count = 0;
            m_fInitialPassHeight = 0;
        }

        /// <summary>
        /// Forgets the saved bomb placements in memory and deletes the file. A later
        /// loadBombPosFromFile then finds nothing, and canUseSavedBombPos compares against zone 0
        /// and level 0.
        /// </summary>
        public void ResetBombPosData()
        {
            m_pSavedBombPositionsList.Clear();
            m_iBombPosLevel = 0;
            m_iBombPosZone = 0;
            m_eBombPosLevelType = dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL;
            m_bLoadBombPos = false;            
            FileIO.remove(s_implode_bombPosSave);
        }

        /// <summary>
        /// Version of the bomb position file format. Version 3 adds offsets after the positions,
        /// and loadBombPosFromFile still accepts version 2 files without them.
        /// </summary>
        private const ushort saveCommonVersion = 1;
        private const ushort saveInGameVersion = 1;
        private const ushort saveBombPosVersion = 3;        
        private const string s_DemolitionSaveMain = "DemolitionSaveMain.dat";
        private const string s_DemolitionSaveCurrent = "DemolitionSaveCurrent.dat";
        private const string s_implode_bombPosSave = "ImplodeBombPosData.dat";
        
		/// <summary>
		/// Snapshots each bomb actor's save position and offset in actor-list order, then writes
		/// them to file. loadBombPositions matches entries by index, so the actor list must come
		/// back in the same order for each placement to land on the right bomb. With no actor list,
		/// nothing is written and the lists stay empty.
		/// </summary>
		public void saveBombPositions()
        {
            m_pSavedBombPositionsList.Clear();
            m_pSavedBombOffsetList.Clear();
            dcAiBomb pBomb = null;

            List<itlAiActor> pActorList = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
            if (pActorList == null)
                return;
            int size = pActorList.Count;

            for (int i = 0; i < size; i++)
            {
                pBomb = (dcAiBomb)pActorList[i];

                m_pSavedBombPositionsList.Add(pBomb.getSavePosition());
                m_pSavedBombOffsetList.Add(pBomb.GetOffset());
            }

            saveBombPosToFile();
        }

        /// <summary>
        /// Applies saved placements to the current level's bombs, rebuilding the stock from zero. A
        /// bomb whose saved position equals its current position is still in stock and is counted
        /// back. Any other bomb is moved to the saved spot and given its saved offset. It is then
        /// sent messages to reorient and attach there. The flag is cleared afterwards so the
        /// placements apply only once.
        /// </summary>
        public void loadBombPositions()
        {
            // Reset bomb counts
            m_iBombCount1 = 0;
            m_iBombCount2 = 0;

            // Update HUD counts
            string strCounter;
            strCounter = "x" + m_iBombCount1;
            syveTiaManager.getInstance().GetHudView().setBomb1Text(strCounter);
            strCounter = "x" + m_iBombCount2;
            syveTiaManager.getInstance().GetHudView().setBomb2Text(strCounter);


            dcAiBomb pBomb = null;
            Microsoft.Xna.Framework.Vector2 vCurPos = Microsoft.Xna.Framework.Vector2.Zero;
            Microsoft.Xna.Framework.Vector2 vSavedPos = Microsoft.Xna.Framework.Vector2.Zero;

            List<itlAiActor> pActorList = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
            if (pActorList == null)
            {
                this.m_bLoadBombPos = false;
                return;
            }
            int size = pActorList.Count;

            float [] fPointArray = new float[2];
            float [] fPolarityPointArray = new float[2];

            for (int i = 0; i < size; i++)
            {
                pBomb = (dcAiBomb)pActorList[i];
                vSavedPos = pBomb.GetPosition();

                // Bombs beyond the saved list have no entry, compare equal to themselves below and
                // return to stock.
                if (i >= this.m_pSavedBombPositionsList.Count)
                {
                    vCurPos = vSavedPos; // hold still, damn you
                }
                else
                {
                    vCurPos = m_pSavedBombPositionsList[i];
                }

                // No adjustment, bomb in stock
                if ( vCurPos.X == vSavedPos.X && vCurPos.Y == vSavedPos.Y )
                {
                    // incrementBombCount also updates the HUD counter text and enables the button.
                    incrementBombCount( pBomb.GetBombType() );

                    // Check HUD stock
                    if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
                        checkBombStock();
                }
                // Bomb is away from stock
                else
                {
                    // Both messages below go to this bomb by its unique id, each carrying the
                    // position as two floats.
                    pBomb.CommandMove(vCurPos.X, vCurPos.Y);

                    // Init ai offset.
                    if (i < this.m_pSavedBombOffsetList.Count)
                    {
                        // Version 2 files have no offsets, so bombs beyond the offset list keep
                        // their current offset.
                        pBomb.setLoadedOffset(this.m_pSavedBombOffsetList[i].X, this.m_pSavedBombOffsetList[i].Y);                        
                    }

                    // Send bomb message to reset offset (reposition bomb graphic)
                    fPointArray[0] = vCurPos.X;
                    fPointArray[1] = vCurPos.Y;
                    PhysicsView.getInstance().m_pCurrentLevel.GetMessageDispatcher().DispatchMessage(
                        0, -1, pBomb.UniqueId, (int)dcMessageTypes.ReceiverTypes.RT_BOMB, -1, (int)dcMessageTypes.General.ORIENTATE, fPointArray, 2);

                    // Send bomb message to set polarity point in case PP button is available
                    fPolarityPointArray[0] = vCurPos.X;
                    fPolarityPointArray[1] = vCurPos.Y;
                    PhysicsView.getInstance().m_pCurrentLevel.GetMessageDispatcher().DispatchMessage(
                        0, -1, pBomb.UniqueId, (int)dcMessageTypes.ReceiverTypes.RT_BOMB, -1, (int)dcMessageTypes.General.ATTACH, fPolarityPointArray, 2);                            
                }
            }
            
            // Clear m_bLoadBombPos for next game
            m_bLoadBombPos = false;            
        }

        /// <summary>
        /// Writes the saved placements together with the current level's identity. The size is 19
        /// bytes of header and counts (2 for the version, 1 for the type, 4 each for zone, level
        /// and the two counts), plus 8 per position and 8 per offset. Three bombs need 19 + 24 + 24
        /// = 67 bytes. The zone, level and type are also kept in fields for canUseSavedBombPos, and
        /// the flag is set so the placements will be applied.
        /// </summary>
        public void saveBombPosToFile()
        {                        
            // Calculate file length
            uint iLength = 2 + 1 + 4 + 4 + 4 + 4;
            int size = m_pSavedBombPositionsList.Count;
            for (int i = 0; i < size; i++)
            {
                iLength += 8;
            }
            size = m_pSavedBombOffsetList.Count;
            for (int i = 0; i < size; i++)
            {
                iLength += 8;
            }

            // Create the file
            FileIO file = FileIO.createInstance(iLength, s_implode_bombPosSave);

            // Save the version            
            file.writeShort(saveBombPosVersion);            
            m_eBombPosLevelType = m_eLevelType;
            file.writeByte((byte)m_eLevelType);

            // Save the zoneId            
            m_iBombPosZone = getCurrentZone();            
            file.writeInt((uint)m_iBombPosZone);

            // Save the levelId            
            m_iBombPosLevel = getCurrentLevelId();            
            file.writeInt((uint)m_iBombPosLevel);
            
            // Save game logic values
            file.writeInt((uint)m_pSavedBombPositionsList.Count);

            size = m_pSavedBombPositionsList.Count;
            for (int i = 0; i < size; i++)
            {
                file.writeFloat(m_pSavedBombPositionsList[i].X);
                file.writeFloat(m_pSavedBombPositionsList[i].Y);
            }

            // The count written before the offsets is the position count. saveBombPositions fills
            // both lists together, so the counts agree, and loadBombPosFromFile reads this value
            // as the offset count.
            file.writeInt((uint)m_pSavedBombPositionsList.Count);

            size = m_pSavedBombOffsetList.Count;
            for (int i = 0; i < size; i++)
            {
                file.writeFloat(m_pSavedBombOffsetList[i].X);
                file.writeFloat(m_pSavedBombOffsetList[i].Y);
            }

            FileIO.close(file);

            m_bLoadBombPos = true;
        }    

        /// <summary>
        /// Reads placements written by saveBombPosToFile. A missing or empty file leaves the
        /// position list empty and the flag unchanged. Versions 2 and 3 are read, with version 2
        /// stopping after the positions. Any other version is ignored and the flag stays as it was.
        /// No level check happens here; canUseSavedBombPos compares the stored identity with the
        /// current level.
        /// </summary>
        public void loadBombPosFromFile()
        {
            m_pSavedBombPositionsList.Clear();
            FileIO file = FileIO.createInstance(s_implode_bombPosSave);

            if (file == null || file.getLength() == 0)
            {
                return;
            }

            ushort usVersion = file.readShort();

            // Version 3 is current; version 2 files, which lack offsets, are still read.
            if (usVersion == saveBombPosVersion || usVersion == 2)
            {
                m_eBombPosLevelType = (dcCommon.eLevelType)file.readByte();

                m_iBombPosZone = (int)file.readInt();
                m_iBombPosLevel = (int)file.readInt();

                float fX, fY;
                int iCount;
                
                iCount = (int)file.readInt();

                for (int i = 0; i < iCount; i++)
                {
                    fX = file.readFloat();
                    fY = file.readFloat();
                    m_pSavedBombPositionsList.Add(new Microsoft.Xna.Framework.Vector2(fX, fY));
                }

                // v2 does not save offsets.
                if (usVersion > 2) 
                {
                    iCount = (int)file.readInt();

                    for (int i = 0; i < iCount; i++)
                    {
                        fX = file.readFloat();
                        fY = file.readFloat();
                        m_pSavedBombOffsetList.Add(new Microsoft.Xna.Framework.Vector2(fX, fY));
                    }
                }
                
                m_bLoadBombPos = true;
            }
            
            FileIO.close(file);
        }

        /// <summary>
        /// Counts a detonation of a non-delay bomb.
        /// </summary>
        public void updateBombDetonatedCount()
        {
            updateBombDetonatedCount(false);
        }

        /// <summary>
        /// Tracks detonation progress. While waiting, each report raises either the delay count or
        /// the non-delay count. When non-delay detonations equal the total minus the delay bombs,
        /// the countdown starts at END_TIMER, physics is unpaused, the height text is shown and the
        /// state moves to complete. Five bombs, two of them delay bombs, complete on the third
        /// non-delay report. Once complete, delay reports are still counted until they match
        /// m_iDelayBombCount, and later reports are ignored.
        /// </summary>
        public void updateBombDetonatedCount(bool bDelayBomb)
        {
            if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE
                && m_iDelayBombDetonateCount == m_iDelayBombCount)
            {
                // Return if detonation is complete.
                return;
            }

            // Reports arriving in any other detonate state are dropped.
            if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_WAITING)
            {
                if (bDelayBomb)
                {
                    m_iDelayBombDetonateCount++;
                }
                else
                {
                    m_iBombDetonateCompleteCount++;
                }

                if (m_iBombDetonateCompleteCount ==  m_iTotalBombCount - m_iDelayBombCount )
                {
                    // The countdown is set on the shared instance, which checkEndConditions and
                    // UpdateEndTimer read.
                    syveTiaManager.getInstance().GetCommon().m_fEndTimerAmount = END_TIMER;
                    PhysicsView.getInstance().togglePause(false, false);                    
                    syveTiaManager.getInstance().GetHudView().showHeightText();
                    syveTiaManager.getInstance().DetonateState = syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE;
                }
            }
            else if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE)
            {
                if (bDelayBomb)
                {
                    m_iDelayBombDetonateCount++;
                }
            }         
        }

        /// <summary>
        /// Takes one bomb from the selected button's stock by finding an actor of that type that
        /// has no physics body. Button 1 is checked first, so when both buttons share a type the
        /// stock comes from button 1. The count drops by one and the HUD counter is updated. With
        /// no stock, or a selection that matches neither button, the result is null.
        /// </summary>
        public dcAiBomb getUnusedBomb()
        {
            dcAiBomb pBomb = null;

            // Check what bomb they were using for activity.
            if (m_eBombType == m_eBombTypeButton1)
            {
                if (m_iBombCount1 > 0)
                {
                    // Grab an inactive bomb for use.
                    List<itlAiActor> pActorList = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
                    int iSize = pActorList.Count;
                    for (int i = 0; i < iSize; i++)
                    {
                        pBomb = (dcAiBomb)pActorList[i];

                        // Bomb 1
                        if (pBomb.GetBombType() == m_eBombTypeButton1 && pBomb.GetBody() == null)
                        {
                            // A bomb heading back to stock is returned to its idle state before
                            // reuse; either way the first match is taken.
                            if (!pBomb.isReturningToStock())
                            {
                                break;
                            }
                            else
                            {
                                // The bomb was returning to the stock; return it from "IDLE"
                                // to "STOCKED."
                                pBomb.returnToIdleState();
                                break;
                            }
                        }
                    }

                    // Subtract from stock and update display.
                    m_iBombCount1--;
                    string strTemp = "x" + m_iBombCount1.ToString();
                    syveTiaManager.getInstance().GetHudView().setBomb1Text(strTemp);
                }
            }
            else if (m_eBombType == m_eBombTypeButton2)
            {
                if (m_iBombCount2 > 0)
                {
                    // Grab an inactive bomb for use.
                    List<itlAiActor> pActorList = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
                    int iSize = pActorList.Count;
                    for (int i = 0; i < iSize; i++)
                    {
                        pBomb = (dcAiBomb)pActorList[i];

                        // Bomb 2
                        if (pBomb.GetBombType() == m_eBombTypeButton2 && pBomb.GetBody() == null)
                        {
                            if (!pBomb.isReturningToStock())
                            {
                                break;
                            }
                            else
                            {
                                // The bomb was returning to the stock; return it from "IDLE"
                                // to "STOCKED."
                                pBomb.returnToIdleState();
                                break;
                            }
                        }
                    }

                    // Subtract from stock and update HUD.
                    m_iBombCount2--;
                    string strTemp = "x" + m_iBombCount2.ToString();
                    syveTiaManager.getInstance().GetHudView().setBomb2Text(strTemp);
                }
            }

            return pBomb;
        }

        /// <summary>
        /// Keeps the selection on a button that has stock. When the selected button is empty and
        /// the other has bombs, the selection and the highlight move across. If both are empty, the
        /// selection stays and only its highlight is turned off.
        /// </summary>
        public void checkBombStock()
        {
            dcHudView pHud = syveTiaManager.getInstance().GetHudView();

            // Make sure the current bomb is selected if able.
            if (m_eBombType == m_eBombTypeButton1)
            {
                if (m_iBombCount1 == 0)
                {
                    if (m_iBombCount2 > 0)
                    {
                        pHud.highlightBomb2(true);
                        m_eBombType = m_eBombTypeButton2;
                    }
                    pHud.highlightBomb1(false);
                }
                else
                {
                    pHud.highlightBomb1(true);
                }
            }
            else if (m_eBombType == m_eBombTypeButton2)
            {
                if (m_iBombCount2 == 0)
                {
                    if (m_iBombCount1 > 0)
                    {
                        pHud.highlightBomb1(true);
                        m_eBombType = m_eBombTypeButton1;
                    }
                    pHud.highlightBomb2(false);
                }
                else
                {
                    pHud.highlightBomb2(true);
                }
            }           
        }

        /// <summary>
        /// Returns the HUD position of the button holding this bomb type, checking button 1 first.
        /// Types on neither button give Vector2.Zero.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 getBombButtonPos(dcAiBomb.eBombType eBombType)
        {            
            if (eBombType == m_eBombTypeButton1)
            {
                return syveTiaManager.getInstance().GetHudView().getBombButtonPos(1);
            }
            else if (eBombType == m_eBombTypeButton2)
            {
                return syveTiaManager.getInstance().GetHudView().getBombButtonPos(2);
            }
            else
            {
                return Microsoft.Xna.Framework.Vector2.Zero;
            }
        }

        /// <summary>
        /// Calls removeFromFrame on each bomb actor, placed or not; null entries are skipped.
        /// </summary>
        public void removePlacedBombs()
        {
            dcAiBomb pBomb = null;

            List<itlAiActor> pActorList = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB);
            if (pActorList != null)
            {
                int size = pActorList.Count;

                for (int i = 0; i < size; i++)
                {
                    pBomb = (dcAiBomb)pActorList[i];
                    if (pBomb != null)
                    {
                        pBomb.removeFromFrame();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a bomb to its button's stock, updates the counter text and enables the button. A
        /// type on neither button changes nothing.
        /// </summary>
        public void incrementBombCount(dcAiBomb.eBombType iBombType)
        {
            if (iBombType == m_eBombTypeButton1)
            {
                m_iBombCount1++;
                string strTemp = "x" + syveTiaManager.getInstance().GetCommon().m_iBombCount1.ToString();
                syveTiaManager.getInstance().GetHudView().setBomb1Text(strTemp);

                if (syveTiaManager.getInstance().GetCommon().m_iBombCount1 > 0)
                {
                    syveTiaManager.getInstance().GetHudView().toggleBomb1Button(true);
                }
            }
            else if (iBombType == m_eBombTypeButton2)
            {
                m_iBombCount2++;
                string strTemp = "x" + syveTiaManager.getInstance().GetCommon().m_iBombCount2.ToString();
                syveTiaManager.getInstance().GetHudView().setBomb2Text(strTemp);

                if (syveTiaManager.getInstance().GetCommon().m_iBombCount2 > 0)
                {
                    syveTiaManager.getInstance().GetHudView().toggleBomb2Button(true);
                }
            }
        }

        /// <summary>
        /// True only when the level type, zone and level id all match those stored with the
        /// placements, so saved positions are never applied to another level.
        /// </summary>
        public bool canUseSavedBombPos()
        {
            if (this.m_eLevelType == this.m_eBombPosLevelType &&
                this.getCurrentZone() == this.m_iBombPosZone &&
                this.getCurrentLevelId() == this.m_iBombPosLevel)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Scores frames by height rank, considering only the zero-mass bodies in pBodyList. Each
        /// body gets the highest top of its fixtures' boxes and is inserted into a list sorted from
        /// highest to lowest. The body at rank i earns (i + 1) × 50, doubled for non-stickable
        /// material, so lower frames earn more. Tops 12, 8 and 5, with the middle one
        /// non-stickable, give 50 + 200 + 150 = 400. The total is returned and also added to
        /// m_iDetonationPoints.
        /// </summary>
        public int calculateFramePoints(List<Body> pBodyList)
        {
            // Local Variables.
            int iPoints = 0;
            int pointsToAdd = 0;
            float maxValue = 0.0f;
            bool insertedElement = false;
            Body body = null;
            Fixture shape = null;

            // Clear the material arrays.
            m_pSortedBodyList.Clear();
            m_pBodyUpperBoundY.Clear();

            // Sort the fixtures by the Y dimension of their bounds.
            AABB aabb;
            int bodyCount = 0;
            int pos = 0;
            int size = pBodyList.Count;
            for (int i = 0; i < size; i++)
            {
                body = pBodyList[i];
                shape = body._fixtureList;
                maxValue = 0.0f;
                insertedElement = false;

                // Only frames now, yo.
                if (body.GetMass() == 0.0f)
                {
                    // Go through each shape on the body to see which part is the highest.
                    while (shape != null)
                    {
                        shape.GetShape().ComputeAABB(out aabb, ref body._xf);

                        // If on the first shape, just use the AABB's upper bound value.
                        if (maxValue == 0.0f || aabb.upperBound.Y > maxValue)
                        {
                            // A zero maxValue stands for no value yet, so the first fixture's top
                            // is taken even when it is negative.
                            maxValue = aabb.upperBound.Y;
                        }

                        shape = shape.GetNext();
                    }

                    // Make sure we have something to sort against.
                    bodyCount = m_pSortedBodyList.Count;
                    pos = 0;
                    if (bodyCount == 0)
                    {
                        // Add shape to the final implode list
                        m_pSortedBodyList.Add(body);

                        // Store the shape's Y bound for comparison reasons.
                        m_pBodyUpperBoundY.Add(maxValue);

                        // Remember that we inserted the element.
                        insertedElement = true;
                    }
                    else
                    {
                        // Go through all the saved shapes to see where we'd insert the current one.
                        for (pos = 0; pos < bodyCount; pos++)
                        {
                            // Inserting before the first entry that is not higher keeps the list
                            // descending, and on a tie the newer body goes first.
                            if (m_pBodyUpperBoundY[pos] <= maxValue)
                            {
                                // Add shape to the final implode list
                                m_pSortedBodyList.Insert(pos, body);

                                // Store the shape's Y bound for comparison reasons.
                                m_pBodyUpperBoundY.Insert(pos, maxValue);

                                // Remember that we inserted the element.
                                insertedElement = true;

                                break;
                            }
                        }

                        // If couldn't insert.
                        if (!insertedElement)
                        {
                            // Add shape to the back.
                            m_pSortedBodyList.Add(body);

                            // Store the shape's Y bound for comparison reasons.
                            m_pBodyUpperBoundY.Add(maxValue);
                        }
                    }
                }
            }
            
            // Calculate the points for each element.
            itlPhysicsShapeData shapeData = null;
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
            bodyCount = m_pSortedBodyList.Count;
            for (int i = 0; i < bodyCount; i++)
            {
                // Get the current body.
                body = m_pSortedBodyList[i];

                // Compute points based on the location in relation to the other frames.
                pointsToAdd = (i + 1) * 50;

                // Grab the shape data just to determine the material.
                shapeData = (itlPhysicsShapeData)body._fixtureList.GetUserData();
                // The material is read from the body's first fixture only.
                if (!pLevel.getMaterial(shapeData.MaterialIndex).IsStickable)
                {
                    // Double the points for non-stickable materials.
                    pointsToAdd <<= 1;
                }

                // Add the points to the total.
                iPoints += pointsToAdd;

                // Update the detonation points.
                m_iDetonationPoints += pointsToAdd;
            }

            // Clear the sorted body list for the next use!
            m_pSortedBodyList.Clear();
            m_pBodyUpperBoundY.Clear();

            return iPoints;
        }

        /// <summary>
        /// Computes the height, unused-bomb and difficulty bonuses and adds them, with the
        /// detonation points, to the level score. The height bonus is the drop from the start
        /// height times 150, floored, so a drop from 10 to 3.5 gives 975. The unused bonus and the
        /// score are updated with +=, so they grow on every call unless Reset clears them first.
        /// </summary>
        public void calculateGeneralPoints()
        {
            // Compute height bonus info.
            m_iHeightBonus = (int)System.Math.Floor((m_fStartBuildingHeight - m_fBuildingHeight) * 150.0f);

            // Compute the unused bonus based on remaining bombs.
            switch (m_eBombTypeButton1)
            {
                // Each button's remaining stock is paid at its type's rate, and unlisted types add
                // nothing. Two blast bombs left on button 1 and one normal bomb on button 2 add
                // 7000 + 2000 = 9000.
                case dcAiBomb.eBombType.BOMB_TYPE_NORMAL:
                    m_iUnusedBombBonus += m_iBombCount1 * BOMB_BONUS_NORMAL;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_BLAST:
                    m_iUnusedBombBonus += m_iBombCount1 * BOMB_BONUS_BLAST;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP:
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN:
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT:
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT:
                    m_iUnusedBombBonus += m_iBombCount1 * BOMB_BONUS_DIRECTIONAL;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1:
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3:
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5:
                    m_iUnusedBombBonus += m_iBombCount1 * BOMB_BONUS_DELAY;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE:
                    m_iUnusedBombBonus += m_iBombCount1 * BOMB_BONUS_BLACKHOLE;
                    break;

                default:
                    break;
            }

            switch (m_eBombTypeButton2)
            {
                case dcAiBomb.eBombType.BOMB_TYPE_NORMAL:
                    m_iUnusedBombBonus += m_iBombCount2 * BOMB_BONUS_NORMAL;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_BLAST:
                    m_iUnusedBombBonus += m_iBombCount2 * BOMB_BONUS_BLAST;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP:
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN:
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT:
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT:
                    m_iUnusedBombBonus += m_iBombCount2 * BOMB_BONUS_DIRECTIONAL;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1:
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3:
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5:
                    m_iUnusedBombBonus += m_iBombCount2 * BOMB_BONUS_DELAY;
                    break;

                case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE:
                    m_iUnusedBombBonus += m_iBombCount2 * BOMB_BONUS_BLACKHOLE;
                    break;

                default:
                    break;
            }

            // Compute the difficulty bonus.
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_TEST)
            {
                // Test play ignores the chosen difficulty and takes the expert bonus.
                switch (m_eDifficulty)
                {
                    case eDifficulty.DIFFICULTY_CASUAL:
                        m_iDifficultyBonus = DIFFICULTY_BONUS_CASUAL;
                        break;

                    case eDifficulty.DIFFICULTY_VETERAN:
                        m_iDifficultyBonus = DIFFICULTY_BONUS_VETERAN;
                        break;

                    case eDifficulty.DIFFICULTY_EXPERT:
                        m_iDifficultyBonus = DIFFICULTY_BONUS_EXPERT;
                        break;

                    default:
                        break;
                }
            } 
            else
            {
                m_iDifficultyBonus = DIFFICULTY_BONUS_EXPERT;
            }

            // If the building ended taller than it started, the height bonus is negative and
            // lowers the score.
            m_iLevelScore += m_iDetonationPoints + m_iHeightBonus + m_iUnusedBombBonus + m_iDifficultyBonus;
        }

        /// <summary>
        /// Measures the top of the building from every polygon fixture whose material has non-zero
        /// density, which leaves out zero-density terrain. Four-vertex shapes use their box top,
        /// and other polygons use their highest vertex in world space. Zero stands for no value
        /// yet, and the result is clamped to at least zero. The first measurement while the start
        /// height is zero becomes the start height that the height bonus uses.
        /// </summary>
        public void calculateBuildingHeight()
        {
            Microsoft.Xna.Framework.Vector2 worldPoint = Microsoft.Xna.Framework.Vector2.Zero;

            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;                        

            m_fBuildingHeight = 0.0f;

            // Iterate through the bodies.
            for (Body body = pLevel.GetListOfBodies(); body != null; body = body.GetNext())
            {
                // Iterate through the fixtures.
                Fixture fixture = body._fixtureList;
                itlPhysicsShapeData fixtureData = null;
                itlPhysicsMaterial material;

                //loop through all of this body's shapes, one at a time
                while (fixture != null)
                {
                    fixtureData = (itlPhysicsShapeData)fixture.GetUserData();
                    material = pLevel.getMaterial(fixtureData.MaterialIndex);

                    //we only record heights of the building, not the terrain
                    if (material != null && material.Density != 0.0f)
                    {
                        // The box serves both branches: it gives a quad's height directly, and it
                        // tests cheaply whether a polygon can reach above the current height.
                        fixture.GetShape().ComputeAABB(out m_tempBoundBox, ref body._xf);

                        if (fixture.GetShape().ShapeType == ShapeType.Polygon)
                        {
                            PolygonShape poly = (PolygonShape)fixture.GetShape();

                            //there hasn't been an update yet, I know this because 0.0f is an improbable value for a destructable
                            if (m_fBuildingHeight == 0.0f)
                            {
                                //quads use their AABB directly
                                if (poly._vertexCount == 4)
                                {
                                    // A polygon's box top always equals its highest vertex, so
                                    // quads simply skip the vertex walk.
                                    m_fBuildingHeight = m_tempBoundBox.upperBound.Y;
                                }
                                else
                                {
                                    //gather vertex data
                                    for (int j = 0; j < poly._vertexCount; j++)
                                    {
                                        FixedArray8<Microsoft.Xna.Framework.Vector2> vertices = poly._vertices;

                                        //translate to world space
                                        worldPoint = fixture.GetBody().GetWorldPoint(vertices[j]);

                                        //get the maximum height from the shapes considered..
                                        if (m_fBuildingHeight == 0.0f || worldPoint.Y >= m_fBuildingHeight)
                                            m_fBuildingHeight = worldPoint.Y;
                                    }
                                }
                            }
                            //an update has occurred earlier in this frame, only shapes reaching higher are considered
                            else if (m_tempBoundBox.upperBound.Y >= m_fBuildingHeight)
                            {
                                //quads use their AABB directly
                                if (poly._vertexCount == 4)
                                {
                                    m_fBuildingHeight = m_tempBoundBox.upperBound.Y;
                                }
                                else
                                {
                                    //gather vertex data
                                    for (int j = 0; j < poly._vertexCount; j++)
                                    {
                                        FixedArray8<Microsoft.Xna.Framework.Vector2> vertices = poly._vertices;

                                        //translate to world space
                                        worldPoint = fixture.GetBody().GetWorldPoint(vertices[j]);

                                        //we're only interested in the vertices that are higher than the ones we're handling (remember, we're just picking the maximum height)
                                        if (worldPoint.Y >= m_fBuildingHeight)
                                        {
                                            m_fBuildingHeight = worldPoint.Y;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    fixture = fixture.GetNext();
                }
            }

            //m_fBuildingHeight = max on it's own leaves a window of corruption, so..
            m_fBuildingHeight = System.Math.Max(m_fBuildingHeight, 0.0f);

            //record the starting height if it hasn't been previously..
            if (m_fStartBuildingHeight == 0.0f)
                m_fStartBuildingHeight = m_fBuildingHeight;
        }
        
        /// <summary>
        /// Grades the score as a fraction of par: 9000 against a par of 10000 is 0.9, an A, and
        /// 10000 or more is an S. The grade is stored and returned as its enum int, from 0 for S to
        /// 4 for D.
        /// </summary>
        public int determineLevelGrade()
        {
            // Score and par are divided as floats, so 7500 of 10000 gives exactly 0.75, a B.
            float percentScore = (float)m_iLevelScore / (float)m_iLevelParPayout;
            
            if (percentScore >= DEMOLITION_GRADE_S_MIN)
            {
                m_eDemolitionGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S;
            }
            else if (percentScore >= DEMOLITION_GRADE_A_MIN)
            {
                m_eDemolitionGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A;
            }
            else if (percentScore >= DEMOLITION_GRADE_B_MIN)
            {
                m_eDemolitionGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B;
            }
            else if (percentScore >= DEMOLITION_GRADE_C_MIN)
            {
                m_eDemolitionGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_C;
            }
            else
            {
                m_eDemolitionGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_D;
            }

            return (int)m_eDemolitionGrade;
        }

        /// <summary>
        /// Decides whether the level can end. Outstanding delay bombs always block it. Otherwise a
        /// countdown at or below zero ends it, even one that never started, so the result only
        /// means something once updateBombDetonatedCount has loaded the timer. Before the countdown
        /// runs out, the level still ends early when no body with mass is awake.
        /// </summary>
        public bool checkEndConditions()
        {
            // If weren't done waiting for delayed bombs.
            if (m_iDelayBombDetonateCount != m_iDelayBombCount)
            {
                return false;
            }            

            // If the end timer has run out.
            if (m_fEndTimerAmount <= 0.0f)
            {
                return true;
            }

            // Check all shapes to see if they're awake.
            Body pBody = PhysicsView.getInstance().m_pCurrentLevel.GetListOfBodies();
            while (pBody != null)
            {
                // Zero-mass bodies never count as activity; any awake body with mass keeps the
                // level running.
                if (pBody.IsAwake() && pBody.GetMass() != 0.0f)
                {
                    break;
                }
                else
                {
                    pBody = pBody.GetNext();
                }
            }

            // End the level if we went through the entire list.
            if (pBody == null)
            {
                return true;
            }

            // We're still not at the end.
            return false;
        }

        /// <summary>
        /// Clears the level when the building top ends below the pass height, as 15.9 does against
        /// 16, and cheat mode always clears. The stored state is what determineNotificationText
        /// checks.
        /// </summary>
        public bool checkWinConditions()
        {
            if (m_fBuildingHeight < m_fPassHeight || m_bCheatModeOn)
            {
                m_eWinState = dcCommon.eWinState.WIN_STATE_CLEARED;
                return true;
            }
            else
            {
                m_eWinState = dcCommon.eWinState.WIN_STATE_FAIL_HEIGHT;
                return false;
            }
        }

        /// <summary>
        /// Grade S is shown as A+; NONE and any other value show a dash.
        /// </summary>
        public string getGradeString(dcCommon.eDemolitionGrade iLevelGrade)
        {
            switch (iLevelGrade)
            {
                case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S:
                    return "A+";

                case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A:
                    return "A";

                case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B:
                    return "B";

                case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_C:
                    return "C";
                    
                case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_D:
                    return "D";

                default:
                    return "-";
            }
        }

        /// <summary>
        /// Formats with the culture prepared in createInstance: no decimals and a dollar sign, so
        /// 12500 becomes $12,500 under en-US. The result is also kept in m_pTempString.
        /// </summary>
        public string convertToDollarString(int iScore)
        {
            m_pTempString = String.Format(m_numberFormatInfo, "{0:c}", iScore);
            return m_pTempString;
        }

        /// <summary>
        /// Fills HUD help text slots in a fixed order of checks, from index 0 upward. It stops when
        /// three slots are used or iTextCount is reached, and shows nothing when there are no slots
        /// or the level is custom. Each check pairs a zone or level with progress in the save data,
        /// such as a zone with none of its levels completed or an exact total of completed levels.
        /// </summary>
        public void checkHelpTextConditions(int iTextCount)
        {
            //Display no help text if no available text slots or the level is a custom game
            if (iTextCount == 0 || m_eLevelType == eLevelType.LEVEL_TYPE_CUSTOM) return;
            byte iDisplayCount = 0;
            dcHudView pHudView = syveTiaManager.getInstance().GetHudView();
            // The save record for the current level hash supplies the zone and level ids for the
            // level-range checks below; other checks use m_iCurrentOfficialZone.
            dcSaveGame.dcSaveLevel pSaveLevel = m_pSaveGame.UnlockLevel(PhysicsView.getInstance().getLevelHash());
            
            // Zone 2 before any of its levels is completed shows blast-bomb help, but only when a
            // button held blast bombs at setup.
            if (m_iCurrentOfficialZone == 2 && m_pSaveGame.getZoneLevelsCompleted(2) == 0)
            {
                if ((m_eBombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_BLAST && m_iInitialBomb1Count > 0) ||
                    (m_eBombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_BLAST && m_iInitialBomb2Count > 0))
                {
                    pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_BLAST_BOMBS));
                    iDisplayCount++;
                    // Every entry ends with this check, so with iTextCount of 2 the second filled
                    // slot returns before any later check runs.
                    if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                    {
                        return;
                    }
                }
            }

            // Zone 3 before any of its levels is completed, on a level that set the
            // nearby-buildings flag.
            if (m_iCurrentOfficialZone == 3 && m_pSaveGame.getZoneLevelsCompleted(3) == 0 && m_bNearbyBuildings)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_NEARBY_BUILDINGS));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            // Zone 1 levels 6 to 10 show steel-frame help until any one of those five levels is
            // completed.
            if (pSaveLevel.zoneId == 1)
            {                
                if ( (pSaveLevel.levelId == 6
                        || pSaveLevel.levelId == 7
                        || pSaveLevel.levelId == 8
                        || pSaveLevel.levelId == 9
                        || pSaveLevel.levelId == 10) )
                {
                    if (!m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_1_06.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_1_07.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_1_08.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_1_09.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_1_10.phys")))
                    {
                        pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_STEEL_FRAMES));
                        iDisplayCount++;
                        if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
                    }
                }
            }

            // With no levels completed, the general help depends on the placement mode: drag and
            // touch have separate texts.
            if ( m_pSaveGame.getTotalLevelsCompleted() == 0 && 
                (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG) )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_GENERAL));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == 0 && 
                (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH) )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_GENERAL_TOUCH));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            // Tips 1 to 4 appear at exactly 2, 4, 6 and 9 completed levels, and each shows only
            // while the total sits at that value.
            if ( m_pSaveGame.getTotalLevelsCompleted() == 2 )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_1));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == 4 )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_2));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == 6 )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_3));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == 9 )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_4));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            // At 13 completed levels the sixth tip again depends on the placement mode.
            if ( m_pSaveGame.getTotalLevelsCompleted() == 13 && 
                (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG) )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_6A));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == 13 && 
                (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH) )
            {
                syveTiaManager.getInstance().GetHudView().setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_6B));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }            

            // Tips 7 and 8 appear at 16 and 18 completed levels, then tip 9 at MAX_BOMB_COUNT,
            // which is 20.
            if ( m_pSaveGame.getTotalLevelsCompleted() == 16 )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_7));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == 18 )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_8));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            if ( m_pSaveGame.getTotalLevelsCompleted() == MAX_BOMB_COUNT )
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_TIP_9));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
            }

            // Zone 9 steps through three directional-bomb texts at 0, 2 and 4 of its levels
            // completed.
            if (m_iCurrentOfficialZone == 9 && m_pSaveGame.getZoneLevelsCompleted(9) == 0)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_DIR_BOMBS_1));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (m_iCurrentOfficialZone == 9 && m_pSaveGame.getZoneLevelsCompleted(9) == 2)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_DIR_BOMBS_2));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (m_iCurrentOfficialZone == 9 && m_pSaveGame.getZoneLevelsCompleted(9) == 4)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_DIR_BOMBS_3));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            // Zone 10 has two level groups with their own texts, each shown until any level in its
            // group is completed. Level 10 belongs to both groups, so it can show both texts.
            if (pSaveLevel.zoneId == 10)
            {
                if ((pSaveLevel.levelId == 1
                        || pSaveLevel.levelId == 2
                        || pSaveLevel.levelId == 3
                        || pSaveLevel.levelId == 4
                        || pSaveLevel.levelId == 5
                        || pSaveLevel.levelId == 10))
                {
                    if (!m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_01.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_02.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_03.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_04.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_05.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_10.phys")))
                    {
                        pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_NATURE_1));
                        iDisplayCount++;
                        if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
                    }
                }
            }

            if (pSaveLevel.zoneId == 10)
            {
                if ((pSaveLevel.levelId == 6
                        || pSaveLevel.levelId == 7
                        || pSaveLevel.levelId == 8
                        || pSaveLevel.levelId == 9
                        || pSaveLevel.levelId == 10))
                {
                    if (!m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_06.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_07.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_08.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_09.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_10_10.phys")))
                    {
                        pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_NATURE_2));
                        iDisplayCount++;
                        if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
                    }
                }
            }

            // Zone 11's two groups overlap at levels 8 and 9, which can show both texts. The first
            // group shows NATURE_4 and the second NATURE_3.
            if (pSaveLevel.zoneId == 11)
            {
                if ((pSaveLevel.levelId == 1
                        || pSaveLevel.levelId == 2
                        || pSaveLevel.levelId == 3
                        || pSaveLevel.levelId == 4
                        || pSaveLevel.levelId == 5
                        || pSaveLevel.levelId == 8
                        || pSaveLevel.levelId == 9))
                {
                    if (!m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_01.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_02.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_03.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_04.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_05.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_08.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_09.phys")))
                    {
                        pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_NATURE_4));
                        iDisplayCount++;
                        if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
                    }
                }
            }

            if (pSaveLevel.zoneId == 11)
            {
                if ((pSaveLevel.levelId == 6
                    || pSaveLevel.levelId == 7
                    || pSaveLevel.levelId == 8
                    || pSaveLevel.levelId == 9
                    || pSaveLevel.levelId == 10))
                {
                    if (!m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_06.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_07.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_08.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_09.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_11_10.phys")))
                    {
                        pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_NATURE_3));
                        iDisplayCount++;
                        if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
                    }
                }
            }

            // Zone 12 shows delay-bomb help at 0, 2 and 4 of its levels completed.
            if (m_iCurrentOfficialZone == 12 && m_pSaveGame.getZoneLevelsCompleted(12) == 0)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_DELAY_BOMBS_1));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (m_iCurrentOfficialZone == 12 && m_pSaveGame.getZoneLevelsCompleted(12) == 2)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_DELAY_BOMBS_2));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (m_iCurrentOfficialZone == 12 && m_pSaveGame.getZoneLevelsCompleted(12) == 4)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_DELAY_BOMBS_3));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            // The last zone, ZONE_COUNT, shows black-hole help at 0, 2 and 6 of its levels
            // completed. It then shows low-gravity help for levels 6 to 10 until any of them is
            // completed.
            if (m_iCurrentOfficialZone == ZONE_COUNT && m_pSaveGame.getZoneLevelsCompleted(ZONE_COUNT) == 0)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_BLACK_HOLE_1));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (m_iCurrentOfficialZone == ZONE_COUNT && m_pSaveGame.getZoneLevelsCompleted(ZONE_COUNT) == 2)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_BLACK_HOLE_2));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (m_iCurrentOfficialZone == ZONE_COUNT && m_pSaveGame.getZoneLevelsCompleted(ZONE_COUNT) == 6)
            {
                pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_BLACK_HOLE_3));
                iDisplayCount++;
                if (iDisplayCount >= 3 || iDisplayCount >= iTextCount)
                {
                    return;
                }
            }

            if (pSaveLevel.zoneId == ZONE_COUNT)
            {
                if ((pSaveLevel.levelId == 6
                    || pSaveLevel.levelId == 7
                    || pSaveLevel.levelId == 8
                    || pSaveLevel.levelId == 9
                    || pSaveLevel.levelId == 10))
                {
                    if (!m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_15_06.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_15_07.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_15_08.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_15_09.phys")) &&
                        !m_pSaveGame.isLevelCompleted(ELVEVIO.elvevioHash.hashValue("project_15_10.phys")))
                    {
                        pHudView.setHelpText(iDisplayCount, EngineManager.Instance.GetString(TextConstants.TEXT_HELP_LOW_GRAV));
                        iDisplayCount++;
                        if (iDisplayCount >= 3 || iDisplayCount >= iTextCount) return;
                    }
                }
            }
        }

        /// <summary>
        /// Picks one notification after a cleared level; any other outcome leaves it unchanged.
        /// When this clear newly earns S (the previous grade was not S and the saved grade now is),
        /// the checks run from widest to narrowest. They are: every level S, every level completed
        /// on a first clear, the whole zone S, the whole zone completed on a first clear, then a
        /// zone unlock. Otherwise only the completion and unlock checks run. If nothing matches,
        /// the value stays, which is NONE after Reset.
        /// </summary>
        public void determineNotificationText(int iZoneUnlocked, int iLastLevelGrade)
        {
            if (m_eWinState == dcCommon.eWinState.WIN_STATE_CLEARED)
            {
                dcSaveGame.dcSaveLevel pUnlockLevel = m_pSaveGame.UnlockLevel(PhysicsView.getInstance().getLevelHash());

                if (iLastLevelGrade != (int) eDemolitionGrade.DEMOLITION_GRADE_S 
                    && pUnlockLevel.levelGrade == (int)eDemolitionGrade.DEMOLITION_GRADE_S)
                {
                    if (m_pSaveGame.getAllLevelsGradeS())
                    {
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_EVERY_PROJECT_S_GRADE;
                    }
                    else if ( (iLastLevelGrade == -1) 
                        && (m_pSaveGame.getTotalLevelsCompleted() == (ZONE_COUNT * LEVELS_PER_ZONE)) )
                    {
                        // A previous grade of -1 marks a first clear, so this fires only when the
                        // 150th level (ZONE_COUNT × LEVELS_PER_ZONE) is completed for the first
                        // time.
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ALL_PROJECTS_CLEARED;
                    }
                    else if (m_pSaveGame.getZoneSGradeCount(pUnlockLevel.zoneId) == LEVELS_PER_ZONE)
                    {
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ALL_ZONE_PROJECTS_S_GRADE;
                    }
                    else if ( (m_pSaveGame.getZoneLevelsCompleted(pUnlockLevel.zoneId) == LEVELS_PER_ZONE) && (iLastLevelGrade == -1) )
                    {
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ZONE_FULLY_CLEARED;
                    }
                    else if (iZoneUnlocked != 0 && iZoneUnlocked <= ZONE_COUNT)
                    {
                        // An iZoneUnlocked of 0 means no zone was unlocked, and values above
                        // ZONE_COUNT are ignored.
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ZONE_UNLOCKED;
                    }
                }
                else
                {                    
                    if ( (iLastLevelGrade == -1) 
                        && (m_pSaveGame.getTotalLevelsCompleted() == (ZONE_COUNT * LEVELS_PER_ZONE)) )
                    {
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ALL_PROJECTS_CLEARED;
                    }
                    else if ( (m_pSaveGame.getZoneLevelsCompleted(pUnlockLevel.zoneId) == LEVELS_PER_ZONE) && (iLastLevelGrade == -1) )
                    {
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ZONE_FULLY_CLEARED;
                    }
                    else if (iZoneUnlocked != 0 && iZoneUnlocked <= ZONE_COUNT)
                    {
                        m_eNotificationType = dcCommon.eNotificationType.NOTIFICATION_ZONE_UNLOCKED;
                    }                    
                }                                  
            }
        }

        /// <summary>
        /// Gives each frame body caps at its ends. For each body, the main quad is the first
        /// fixture with non-zero density, a graphic and four vertices, and its width and height
        /// decide whether the frame lies wide or tall. Other non-box fixtures on the body mark ends
        /// as taken. Caps are copied from the templates onto the free ends, attached to the main
        /// quad and retextured to match the frame's wall animation.
        /// </summary>
        public void addEndCaps()
        {
            // Local Vars.
            Fixture currentShape                = null;
            PolygonShape currentPoly            = null;
            FixedArray8<Microsoft.Xna.Framework.Vector2> rectVertices;
            rectVertices                        = new FixedArray8<Microsoft.Xna.Framework.Vector2>();
            itlPhysicsShapeData shapeData       = null;
            float fWidth                        = 0.0f;
            float fHeight                       = 0.0f;
            itlPhysicsLevel pLevel              = PhysicsView.getInstance().m_pCurrentLevel;

            itlRenderObject pGraphic            = null;
            itlRenderQuad pRenderQuad           = null;
            eEndPieceSide eEndCapSide           = eEndPieceSide.END_PIECE_NONE;
            PolygonShape mainQuadPoly           = null;
            Fixture mainQuad                    = null;

            // Go through the bodies and create end caps for frames.
            for (Body body = PhysicsView.getInstance().m_pCurrentLevel.GetListOfBodies();
                body != null; body = body.GetNext())
            {
                // Clear the end cap side value.
                eEndCapSide = eEndPieceSide.END_PIECE_NONE;

                // Make sure we're figuring the caps out properly.
                mainQuad = null;
                pGraphic = null;
                pRenderQuad = null;                

                // Find the frame's main quad first.
                for (currentShape = body._fixtureList;
                    currentShape != null && mainQuad == null; currentShape = currentShape.GetNext())
                {
                    // The search stops at the first fixture that qualifies, passing over
                    // zero-density fixtures and those without a graphic.
                    shapeData = (itlPhysicsShapeData)currentShape.GetUserData();
                    if (pLevel.getMaterial(shapeData.MaterialIndex).Density == 0.0f)
                    {
                        continue;
                    }

                    // Grab the graphic data.
                    pGraphic = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].getGraphic(body, currentShape);
                    if (pGraphic == null)
                    {
                        continue;
                    }

                    currentPoly = (PolygonShape)currentShape.GetShape();
                    if (currentPoly.GetVertexCount() != 4)
                    {
                        continue;
                    }

                    mainQuad = currentShape;

                    // Compute items specific to this shape.
                    mainQuadPoly = (PolygonShape)mainQuad.GetShape();
                    rectVertices = mainQuadPoly._vertices;

                    // Determine vertical or horizontal frame by comparing width to height.
                    fWidth = System.Math.Abs(rectVertices[2].X - rectVertices[3].X);
                    // Width and height assume the corner order that Box2D's SetAsBox produces,
                    // where vertices 2 and 3 form the top edge and 1 and 2 the right edge. A
                    // square counts as wide.
                    fHeight = System.Math.Abs(rectVertices[2].Y - rectVertices[1].Y);

                    // Grab the render quad for checking later.
                    pRenderQuad = (itlRenderQuad)pGraphic;
                }

                // Go through the rest of the frame's shapes and see how many end caps will be added.
                if (mainQuad != null)
                {
                    for (currentShape = body._fixtureList; currentShape != null; currentShape = currentShape.GetNext())
                    {
                        // Skip the main quad shape.
                        if (currentShape != mainQuad)
                        {
                            currentPoly = (PolygonShape)currentShape.GetShape();
                            // Only non-box fixtures count as existing end pieces. On a wide frame,
                            // a piece left of the main centroid takes the left end. On a tall
                            // frame, a piece below the centroid takes the right end, which tall
                            // frames treat as their bottom.
                            if (currentPoly.GetVertexCount() != 4)
                            {
                                // Vertical end cap checking.
                                if (fWidth >= fHeight)
                                {
                                    if (currentPoly._centroid.X < mainQuadPoly._centroid.X)
                                    {
                                        // Add left cap.
                                        if (eEndCapSide == eEndPieceSide.END_PIECE_NONE)
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_LEFT;
                                        }
                                        else
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_BOTH;
                                        }
                                    }
                                    else
                                    {
                                        // Add right cap.
                                        if (eEndCapSide == eEndPieceSide.END_PIECE_NONE)
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_RIGHT;
                                        }
                                        else
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_BOTH;
                                        }
                                    }
                                }
                                else // Horizontal end cap checking.
                                {
                                    if (currentPoly._centroid.Y < mainQuadPoly._centroid.Y)
                                    {
                                        // Add right cap.
                                        if (eEndCapSide == eEndPieceSide.END_PIECE_NONE)
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_RIGHT;
                                        }
                                        else
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_BOTH;
                                        }
                                    }
                                    else
                                    {
                                        // Add left cap.
                                        if (eEndCapSide == eEndPieceSide.END_PIECE_NONE)
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_LEFT;
                                        }
                                        else
                                        {
                                            eEndCapSide = eEndPieceSide.END_PIECE_BOTH;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    // Now add some end caps.
                    shapeData = (itlPhysicsShapeData)mainQuad.GetUserData();
                    // A left cap goes on when the left end is free, that is for NONE or RIGHT. On
                    // a wide frame it sits 0.25 inside the lower-X end, so a 6-wide frame centred
                    // at 0 gets a cap at -2.75. On a tall frame it is turned -90 degrees and
                    // placed 0.25 below the top.
                    if (eEndCapSide == eEndPieceSide.END_PIECE_NONE || eEndCapSide == eEndPieceSide.END_PIECE_RIGHT)
                    {
                        // Render object to be added.                        
                        itlRenderQuad renderObject = (itlRenderQuad)m_pEndCapLeft.Copy();
                        if (pGraphic != null)
                        {
                            renderObject.RenderIndex = pLevel.getRenderIndex();
                        }
                        
                        // Determine vertical or horizontal frame by comparing width to height.
                        if (fWidth >= fHeight)
                        {
                            if (rectVertices[3].X < rectVertices[2].X)
                            {
                                renderObject.setOffsetX(rectVertices[3].X - mainQuadPoly._centroid.X + FRAME_ENDCAP_OFFSET);
                            }
                            else
                            {
                                renderObject.setOffsetX(rectVertices[2].X - mainQuadPoly._centroid.X + FRAME_ENDCAP_OFFSET);
                            }                            
                        }
                        else
                        {
                            renderObject.SetAngle(-Microsoft.Xna.Framework.MathHelper.PiOver2);
                            renderObject.setOffsetY(rectVertices[2].Y - mainQuadPoly._centroid.Y - FRAME_ENDCAP_OFFSET);
                        }

                        // Add the rendered object.
                        pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].AddRenderObject(renderObject, pLevel);
                        renderObject.Layer = pLevel.getPhysicsLayerIndex();
                        renderObject.UpdateBucket();
                        renderObject.CommandAttachShape(mainQuad);

                        // Apply animation change.
                        if (!pLevel.getMaterial(shapeData.MaterialIndex).IsStickable)
                        {
                            // Non-stickable frames take the industrial cap that matches their wall
                            // variant, and stickable frames take the normal cap. A wall animation
                            // outside the three variants keeps the template's texture.
                            if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_2))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_2),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_2),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_3))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_3),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_3),
                                    true);
                            }                            
                        }
                        else
                        {
                            if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_2))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_3))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                                    true);
                            }                            
                        }
                    }

                    // The right cap mirrors the left one. It goes on when the right end is free,
                    // 0.25 inside the higher-X end of a wide frame or 0.25 above the bottom of a
                    // tall one.
                    if (eEndCapSide == eEndPieceSide.END_PIECE_NONE || eEndCapSide == eEndPieceSide.END_PIECE_LEFT)
                    {
                        // Render object to be added.                        
                        itlRenderQuad renderObject = (itlRenderQuad)m_pEndCapRight.Copy();
                        if (pGraphic != null)
                        {
                            renderObject.RenderIndex = pLevel.getRenderIndex();
                        }

                        // Determine vertical or horizontal frame by comparing width to height.
                        if (fWidth >= fHeight)
                        {
                            if (rectVertices[2].X > rectVertices[3].X)
                            {
                                renderObject.setOffsetX(rectVertices[2].X - mainQuadPoly._centroid.X - FRAME_ENDCAP_OFFSET);
                            }
                            else
                            {
                                renderObject.setOffsetX(rectVertices[3].X - mainQuadPoly._centroid.X - FRAME_ENDCAP_OFFSET);
                            }
                        }
                        else
                        {
                            renderObject.SetAngle(-Microsoft.Xna.Framework.MathHelper.PiOver2);
                            renderObject.setOffsetY(rectVertices[1].Y - mainQuadPoly._centroid.Y + FRAME_ENDCAP_OFFSET);
                        }

                        // Add the rendered object.
                        pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].AddRenderObject(renderObject, pLevel);
                        renderObject.Layer = pLevel.getPhysicsLayerIndex();
                        renderObject.UpdateBucket();
                        renderObject.CommandAttachShape(mainQuad);

                        // Apply animation change.
                        if (!pLevel.getMaterial(shapeData.MaterialIndex).IsStickable)
                        {
                            if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL))                                 
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_2))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_2),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_2),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_3))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_3),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_3),
                                    true);
                            }                            
                        }
                        else
                        {
                            if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_2))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                                    true);
                            }
                            else if (pRenderQuad != null && pRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_3))
                            {
                                renderObject.CommandModifyTexture(
                                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                                    true);
                            }                            
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Adds a hidden copy of the explosion template to the level's physics layer.
        /// </summary>
        public void addBuildingHitExplosion(itlPhysicsLevel pLevel)
        {   
            // Quad destined for rendering.
            itlRenderQuad renderObject = (itlRenderQuad)m_pBuildingHitExplosion.Copy();
            renderObject.RenderIndex = pLevel.getRenderIndex();
            renderObject.CommandNotVisible();

            // Add the rendered object.            
            pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].AddRenderObject(renderObject, pLevel);
            renderObject.Layer = pLevel.getPhysicsLayerIndex();
            renderObject.UpdateRegionInfo(false);
            renderObject.UpdateBucket();
        }

        /// <summary>
        /// Cuts a bomb-sized gap out of a frame body. The first four-vertex polygon is split around
        /// a fCutWidth × fCutHeight rectangle, centred on it and shifted along the long axis by
        /// vCutOffset. This leaves one or two new dynamic bodies that copy the material, graphics,
        /// actors, velocities and body data. Other polygon fixtures, such as end caps, move to the
        /// nearer piece, and cut ends get new caps. The original body's graphics are hidden and the
        /// body goes to BoundaryViolated. Returns false only when there is no body or no polygon to
        /// cut.
        /// </summary>
        public bool bombSubtraction(
            itlPhysicsLevel pLevel,
            Body otherBody,
            float fCutWidth,
            float fCutHeight,
            Microsoft.Xna.Framework.Vector2 vCutOffset,
            List<itlRenderObject> pRenderList)
        {
            // Return if body position lookup failed.
            if (otherBody == null)
            {
                return false;
            }

            // Find the body's first polygon "shape."
            Fixture shape = otherBody._fixtureList;
            PolygonShape poly = null;
            FixedArray8<Microsoft.Xna.Framework.Vector2> polyVertices;
            polyVertices = new FixedArray8<Microsoft.Xna.Framework.Vector2>();
            Shape shapeToSubtractFrom = null;
            Fixture subtractingPoly = null;
            // The angle is kept so the pieces can be turned back to it at the end.
            float fRotation = otherBody.GetAngle();

            // With the body's angle set to zero below, pieces and distances are measured along
            // plain X and Y axes.
            itlPhysicsLayer pLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];

            // Zero out the body's rotation so we can measure up the verts.
            otherBody.SetTransform(otherBody.GetPosition(), 0.0f);

            // Make sure there's at least one shape.
            bool bFindMaterial = true;
            // Takes the first four-vertex polygon, skipping non-polygons and other polygons.
            while (shape != null && bFindMaterial)
            {
                shapeToSubtractFrom = shape.GetShape();
                ShapeType type = shapeToSubtractFrom.ShapeType;
                if (type == ShapeType.Polygon)
                {
                    poly = (PolygonShape)shapeToSubtractFrom;
                    if (poly.GetVertexCount() == 4)
                    {
                        polyVertices = poly._vertices;
                        subtractingPoly = shape;
                    }
                    if (subtractingPoly == null)
                    {
                        shape = shape.GetNext();
                    }
                    else
                    {
                        bFindMaterial = false;
                    }
                }
                else
                {
                    shape = shape.GetNext();
                }
            }
           

            // If there weren't any polygons, return.
            if (subtractingPoly == null)
            {
                return false;
            }

            // Local Variables.
            Microsoft.Xna.Framework.Vector2 vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            Microsoft.Xna.Framework.Vector2 vPointOne = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            Microsoft.Xna.Framework.Vector2 vPointTwo = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            Microsoft.Xna.Framework.Vector2 vOldPos = otherBody.GetPosition();
            Microsoft.Xna.Framework.Vector2 vNewPolyCorner = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            
            bool bDoubleCut = false; // Are we divvying into 2 segments?

            float fFirstWidth = 0.0f;
            float fFirstHeight = 0.0f;
            float fSecondWidth = 0.0f;
            float fSecondHeight = 0.0f;

            // Determine how big each frame should be.
            float fWidth = System.Math.Abs(polyVertices[2].X - polyVertices[3].X);
            // Width and height use the SetAsBox corner order, as in addEndCaps. The cut corners
            // vPointOne (top-left) and vPointTwo (bottom-right) are centred on the origin and slid
            // along the long axis only. A 6 × 1 frame cut 2 × 1 with offset X 0.5 has corners at X
            // -0.5 and 1.5.
            float fHeight = System.Math.Abs(polyVertices[2].Y - polyVertices[1].Y);
            float fCutCenterX = fCutWidth / 2.0f;
            float fCutCenterY = fCutHeight / 2.0f;

            // Memory for body creation.
            Mat22 m_R = new Mat22(0.0f);
            Mat22 m_R2 = new Mat22(0.0f);

            // Determine how much to divide up the original.
            vPointOne = new Microsoft.Xna.Framework.Vector2(-fCutCenterX, fCutCenterY);
            vPointTwo = new Microsoft.Xna.Framework.Vector2(fCutCenterX, -fCutCenterY);
            if (fHeight >= fWidth)
            {
                vPointOne.Y += vCutOffset.Y;
                vPointTwo.Y += vCutOffset.Y;
            }
            else
            {
                vPointOne.X += vCutOffset.X;
                vPointTwo.X += vCutOffset.X;
            }

            // Determine some other officially important values.
            int maxXIndex = -1;             //where the maximum x-value is, -1 for unset, 1-3 for indices
            // After the vertices are moved so the centroid is the origin, the loop finds the
            // top-left corner (maxXIndex, lowest X with highest Y) and the bottom-right corner
            // (maxDiffIndex). For a box in SetAsBox order these are 3 and 1.
            int maxDiffIndex = -1;          //where the maximum difference between corner points and the point of interest is, -1 for unset, 1-3 for indices

            //all y-values are the same regardless, but the x-values are what interest us
            for (int i = 0; i < 4; i++)
            {
                //translate to origin
                polyVertices[i] -= poly._centroid;

                //max x
                if (maxXIndex == -1)
                    maxXIndex = i;
                else if (polyVertices[i].X <= polyVertices[maxXIndex].X && polyVertices[i].Y >= polyVertices[maxXIndex].Y)
                    maxXIndex = i;

                if (maxDiffIndex == -1)
                    maxDiffIndex = i;
                else if (polyVertices[i].X >= polyVertices[maxDiffIndex].X && polyVertices[i].Y <= polyVertices[maxDiffIndex].Y)
                    maxDiffIndex = i;
            }

            // Stepping back one index, with 0 wrapping to 3, gives the neighbouring corner:
            // top-right from top-left and bottom-left from bottom-right.
            int maxXIndexRight = maxXIndex - 1;
            int maxDiffIndexLeft = maxDiffIndex - 1;
            
            if (maxXIndexRight < 0) maxXIndexRight = 3;
            if (maxDiffIndexLeft < 0) maxDiffIndexLeft = 3;

            // Local variable for computing bQuad cut positions.
            float fEpsilon = 0.05f;
            // A tall or square frame is cut across its height, and a wide one across its width.
            // Corner matches allow 0.05 of slack.
            bool bCutHorizontally = (fHeight >= fWidth);

            //The new shapes can either track an edge or be cutting an edge in half
            //for the purposes of this code, origin is in the center of a wall, not the top left corner of the underside
            if (GameManager.AlmostEquals(polyVertices[maxXIndex].X, vPointOne.X, fEpsilon) && GameManager.AlmostEquals(polyVertices[maxXIndex].Y, vPointOne.Y, fEpsilon))
            {
                //shape is resulting in only one new segment, avoid doing anything unnecesary
                if (GameManager.AlmostEquals(polyVertices[maxDiffIndex].X, vPointTwo.X, fEpsilon) && GameManager.AlmostEquals(polyVertices[maxDiffIndex].Y, vPointTwo.Y, fEpsilon))
                {
                    // A cut that reaches both the top-left and bottom-right corners removes the
                    // whole frame, so no pieces are made and the body goes straight to
                    // BoundaryViolated.
                    pLevel.BoundaryViolated(otherBody);
                    return true;
                }
                else
                {
                    //standard cut
                    if (bCutHorizontally)
                    {
                        // The cut starts at the top-left corner, so one piece remains beyond it:
                        // below the cut on a tall frame, to the right on a wide one. A 6 × 1 frame
                        // cut 2 × 1 at offset X -2 leaves a 4-wide piece centred at 1, spanning -1
                        // to 3.
                        fFirstWidth = fWidth;
                        fFirstHeight = System.Math.Abs(polyVertices[maxDiffIndex].Y - vPointTwo.Y);
                        vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(0.0f, -System.Math.Abs(vPointOne.Y - vPointTwo.Y) / 2.0f - fFirstHeight / 2.0f + vCutOffset.Y);
                    }
                    else
                    {
                        fFirstWidth = System.Math.Abs(polyVertices[maxXIndexRight].X - vPointTwo.X);
                        fFirstHeight = fHeight;
                        vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(System.Math.Abs(vPointOne.X - vPointTwo.X) / 2.0f + fFirstWidth / 2.0f + vCutOffset.X, 0.0f);
                    }
                }
            }
            //fairly specific convenience checks, the general checking occurs at the end of the function
            else if (!bCutHorizontally)
            {
                //another common case with shape tracking against an edge
                if (GameManager.AlmostEquals(polyVertices[maxXIndexRight].X, vPointTwo.X, fEpsilon))
                {
                    //standard cut
                    fFirstWidth = System.Math.Abs(vPointOne.X - polyVertices[maxXIndex].X);
                    // On a wide frame whose cut reaches the right end, one piece stays to the
                    // left. A 6 × 1 frame cut 2 wide at offset X 2 (spanning 1 to 3) leaves a
                    // 4-wide piece centred at -1.
                    fFirstHeight = fHeight;
                    vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(-System.Math.Abs(vPointOne.X - vPointTwo.X) / 2.0f - fFirstWidth / 2.0f + vCutOffset.X, 0.0f);
                }
                else
                {
                    //double cut required
                    fFirstWidth = System.Math.Abs(vPointOne.X - polyVertices[maxXIndex].X);
                    fFirstHeight = fHeight;
                    vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(-System.Math.Abs(vPointOne.X - vPointTwo.X) / 2.0f - fFirstWidth / 2.0f + vCutOffset.X, 0.0f);

                    // A cut inside a wide frame leaves pieces on both sides. With a cut 2 wide at
                    // offset 0 on a 6-wide frame, the first piece spans -3 to -1 (centre -2) and
                    // the second spans 1 to 3 (centre 2).
                    bDoubleCut = true;
                    fSecondWidth = System.Math.Abs(vPointTwo.X - polyVertices[maxXIndexRight].X);
                    fSecondHeight = fHeight;
                    vNewPolyCorner = new Microsoft.Xna.Framework.Vector2(System.Math.Abs(vPointOne.X - vPointTwo.X) / 2.0f + fSecondWidth / 2.0f + vCutOffset.X, 0.0f);
                }
            }
            else if (GameManager.AlmostEquals(polyVertices[maxDiffIndex].Y, vPointTwo.Y, fEpsilon))
            {
                //standard cut
                fFirstWidth = fWidth;
                // On a tall frame whose cut reaches the bottom, one piece stays above the cut.
                fFirstHeight = System.Math.Abs(polyVertices[maxXIndex].Y - vPointOne.Y);
                vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(0.0f, System.Math.Abs(vPointOne.Y - vPointTwo.Y) / 2.0f + fFirstHeight / 2.0f + vCutOffset.Y);
            }
            else
            {
                //double cut
                fFirstWidth = fWidth;
                fFirstHeight = System.Math.Abs(polyVertices[maxXIndex].Y - vPointOne.Y);
                vOldPolyOffset = new Microsoft.Xna.Framework.Vector2(0.0f, System.Math.Abs(vPointOne.Y - vPointTwo.Y) / 2.0f + fFirstHeight / 2.0f + vCutOffset.Y);

                // A cut inside a tall frame leaves a first piece above it and a second below. In a
                // 1 × 6 frame, a cut 2 high at offset 0 leaves pieces spanning 1 to 3 and -3 to
                // -1.
                bDoubleCut = true;
                fSecondWidth = fWidth;
                fSecondHeight = System.Math.Abs(polyVertices[maxDiffIndexLeft].Y - vPointTwo.Y);
                vNewPolyCorner = new Microsoft.Xna.Framework.Vector2(0.0f, -System.Math.Abs(vPointOne.Y - vPointTwo.Y) / 2.0f - fSecondHeight / 2.0f + vCutOffset.Y);
            }

            // Create a new rectangle based on the left/top segment of the cut up rectangle.
            BodyDef bodyDef = new BodyDef();
            // Both pieces share this definition: dynamic and free to rotate, whatever the original
            // body was.
            bodyDef.fixedRotation = false;
            bodyDef.bullet = false;
            bodyDef.type = BodyType.Dynamic;

            FixtureDef fixDef = new FixtureDef();
            // The piece starts as a centred box of the first piece's size. It is then shifted by
            // its offset plus the old centroid into the original body's local coordinates.
            fixDef.shape = poly.Clone();
            ((PolygonShape)fixDef.shape)._vertexCount = poly.GetVertexCount();
            ((PolygonShape)fixDef.shape).SetAsBox(fFirstWidth / 2.0f, fFirstHeight / 2.0f);

            Microsoft.Xna.Framework.Vector2[] newPolyVertices = new Microsoft.Xna.Framework.Vector2[poly.GetVertexCount()];
            for (int i = 0; i < ((PolygonShape)fixDef.shape)._vertexCount; i++)
            {
                newPolyVertices[i] = ((PolygonShape)fixDef.shape)._vertices[i];
                newPolyVertices[i] += vOldPolyOffset + poly._centroid;
            }

            ((PolygonShape)fixDef.shape).Set(newPolyVertices, poly.GetVertexCount());

            //opted to reuse the value that was acquired from the rotation initializations rather than make new ones
            m_R.Set(-fRotation);
            // MultiplyT applies the transpose, which for a rotation by -fRotation is a rotation by
            // fRotation. oldOriginPos is therefore where the piece's centre sits on the original,
            // rotated body, and newOriginPos is where it sits at rotation zero. The body is
            // created at the second and moved to the first at the end.
            m_R2.Set(0.0f);

            Microsoft.Xna.Framework.Vector2 centroidWorld = Box2D.XNA.PolygonShape.ComputeCentroid(ref ((PolygonShape)fixDef.shape)._vertices, ((PolygonShape)fixDef.shape)._vertexCount);

            //set the render graphics to origin before shifting the actor
            Microsoft.Xna.Framework.Vector2 oldOriginPos = vOldPos + Box2D.XNA.MathUtils.MultiplyT(ref m_R, centroidWorld);
            Microsoft.Xna.Framework.Vector2 newOriginPos = vOldPos + Box2D.XNA.MathUtils.MultiplyT(ref m_R2, centroidWorld);

            // The vertices are made relative to the piece's centre, so that centre becomes the new
            // body's origin.
            for (int i = 0; i < ((PolygonShape)fixDef.shape)._vertexCount; i++)
            {
                newPolyVertices[i] -= centroidWorld;
            }

            ((PolygonShape)fixDef.shape).Set(newPolyVertices, poly.GetVertexCount());

            // The pieces copy friction, density, restitution, the sensor flag and the collision
            // filter from the original fixture's material.
            itlPhysicsShapeData pOldShapeData = (itlPhysicsShapeData)shape.GetUserData();
            byte thisMaterialIndex = pOldShapeData.MaterialIndex;
            itlPhysicsMaterial thisMaterial = pLevel.getMaterial(thisMaterialIndex);
            fixDef.friction = thisMaterial.Friction;
            fixDef.density = thisMaterial.Density;
            fixDef.restitution = thisMaterial.Restitution;
            fixDef.isSensor = thisMaterial.IsSensor;
            fixDef.filter.categoryBits = thisMaterial.CategoryBits;
            fixDef.filter.maskBits = thisMaterial.MaskBits;
            fixDef.filter.groupIndex = thisMaterial.GroupIndex;

            // Create new body.
            Body newBody = itlPhysicsBody.CreateBody(pLevel, ref bodyDef, newOriginPos, 0.0f);
            // The fixture gets a copy of the old shape data with a fresh unique id and is
            // registered in the level's unique shape map.
            Fixture pNewFixture = newBody.CreateFixture(fixDef);
            pNewFixture.SetUserData(new itlPhysicsShapeData(pOldShapeData));
            itlPhysicsShapeData pNewShapeData = (itlPhysicsShapeData)pNewFixture.GetUserData();
            pNewShapeData.UniqueId = pLevel.getShapeUniqueId();
            pNewShapeData.MaterialIndex = thisMaterialIndex;
            pLevel.AddToUniqueShapeToMap(pNewFixture);

            // Attach render quad if needed.
            itlRenderObject pMainGraphic = pLayer.getGraphic(otherBody, shape);
            // Pieces shorter than 0.75 along the cut axis get no graphic of their own. Longer ones
            // copy the original graphic at their length minus 0.5, which leaves room for caps. For
            // graphics in set iPillaredSteelId the length is applied as width, and for all others
            // as height. A value of -1 leaves the other size alone.
            itlRenderQuad pBothEndsRenderQuad = null;
            int iPillaredSteelId = AnimationConstants.ANI_SETID(1796);
            if (pMainGraphic != null && newBody != null)
            {
                if (((!bCutHorizontally && fFirstWidth >= 0.75f) || (bCutHorizontally && fFirstHeight >= 0.75f)))
                {
                    float newWidth = -1.0f;
                    float newHeight = -1.0f;
                    if (((itlRenderQuad)pMainGraphic).m_rMaterial.m_pAnimationInfo != null
                        && ((itlRenderQuad)pMainGraphic).m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iPillaredSteelId)
                    {
                        if (!bCutHorizontally)
                        {
                            newWidth = fFirstWidth - 0.5f;
                        }
                        else
                        {
                            newWidth = fFirstHeight - 0.5f;
                        }
                    }
                    else
                    {
                        if (bCutHorizontally)
                        {
                            newHeight = fFirstHeight - 0.5f;
                        }
                        else
                        {
                            newHeight = fFirstWidth - 0.5f;
                        }
                    }

                    pBothEndsRenderQuad = (itlRenderQuad)addNewRenderQuad(otherBody, shape, pNewFixture, newWidth, newHeight, pLevel);
                }
            }

            // Associate actor if needed.
            itlAiActor pActor = pLevel.GetActorManager().GetActor(otherBody, shape);
            // An actor on the cut fixture is attached to the first piece. After a double cut,
            // CommandAttachShape is also called for the second piece below.
            if (pActor != null && newBody != null)
            {
                pActor.CommandAttachShape(pNewFixture);
            }

            // If we're cutting up the rectangle by two.
            Microsoft.Xna.Framework.Vector2 centroidWorld2 = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            Body newBody2 = null;
            Fixture pNewFixture2 = null;
            itlRenderQuad pOtherEndRenderQuad = null;
            FixtureDef fixDef2 = null;
            Microsoft.Xna.Framework.Vector2 oldOriginPos2 = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            // The second piece is built the same way, from vNewPolyCorner and the second size.
            if (bDoubleCut)
            {
                // Create the second rectangle.
                fixDef2 = new FixtureDef();
                fixDef2.shape = poly.Clone();
                ((PolygonShape)fixDef2.shape)._vertexCount = poly.GetVertexCount();
                ((PolygonShape)fixDef2.shape).SetAsBox(fSecondWidth / 2.0f, fSecondHeight / 2.0f);
                for (int i = 0; i < ((PolygonShape)fixDef2.shape)._vertexCount; i++)
                {
                    newPolyVertices[i] = ((PolygonShape)fixDef2.shape)._vertices[i];
                    newPolyVertices[i] = newPolyVertices[i] + vNewPolyCorner + poly._centroid;
                } 

                ((PolygonShape)fixDef2.shape).Set(newPolyVertices, poly.GetVertexCount());

                centroidWorld2 = Box2D.XNA.PolygonShape.ComputeCentroid(ref ((PolygonShape)fixDef2.shape)._vertices, ((PolygonShape)fixDef2.shape)._vertexCount);

                //set the render graphics to origin before shifting the actor
                m_R.Set(-fRotation);
                m_R2.Set(0.0f);
                oldOriginPos2 = vOldPos + Box2D.XNA.MathUtils.MultiplyT(ref m_R, centroidWorld2);
                Microsoft.Xna.Framework.Vector2 newOriginPos2 = vOldPos + Box2D.XNA.MathUtils.MultiplyT(ref m_R2, centroidWorld2);

                for (int i = 0; i < ((PolygonShape)fixDef2.shape)._vertexCount; i++)
                {
                    newPolyVertices[i] -= centroidWorld2;
                }

                ((PolygonShape)fixDef2.shape).Set(newPolyVertices, poly.GetVertexCount());

                pOldShapeData = (itlPhysicsShapeData)shape.GetUserData();
                thisMaterialIndex = pOldShapeData.MaterialIndex;
                thisMaterial = pLevel.getMaterial(thisMaterialIndex);
                fixDef2.friction = thisMaterial.Friction;
                fixDef2.density = thisMaterial.Density;
                fixDef2.restitution = thisMaterial.Restitution;
                fixDef2.isSensor = thisMaterial.IsSensor;
                fixDef2.filter.categoryBits = thisMaterial.CategoryBits;
                fixDef2.filter.maskBits = thisMaterial.MaskBits;
                fixDef2.filter.groupIndex = thisMaterial.GroupIndex;

                // Create new body.
                newBody2 = itlPhysicsBody.CreateBody(pLevel, ref bodyDef, newOriginPos2, 0.0f);
                pNewFixture2 = newBody2.CreateFixture(fixDef2);
                pNewFixture2.SetUserData(new itlPhysicsShapeData(pOldShapeData));
                pNewShapeData = (itlPhysicsShapeData)pNewFixture2.GetUserData();
                pNewShapeData.UniqueId = pLevel.getShapeUniqueId();
                pNewShapeData.MaterialIndex = thisMaterialIndex;
                pLevel.AddToUniqueShapeToMap(pNewFixture2);

                // Attach render quad if needed.
                pMainGraphic = pLayer.getGraphic(otherBody, shape);
                if (pMainGraphic != null && newBody != null)
                {
                    if ((!bCutHorizontally && fSecondWidth >= 0.75f) || (bCutHorizontally && fSecondHeight >= 0.75f))
                    {
                        float newWidth = -1.0f;
                        float newHeight = -1.0f;
                        if (((itlRenderQuad)pMainGraphic).m_rMaterial.m_pAnimationInfo != null
                            && ((itlRenderQuad)pMainGraphic).m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iPillaredSteelId)
                        {
                            if (!bCutHorizontally)
                            {
                                newWidth = fSecondWidth - 0.5f;
                            }
                            else
                            {
                                newWidth = fSecondHeight - 0.5f;
                            }
                        }
                        else
                        {
                            if (bCutHorizontally)
                            {
                                newHeight = fSecondHeight - 0.5f;
                            }
                            else
                            {
                                newHeight = fSecondWidth - 0.5f;
                            }
                        }

                        pOtherEndRenderQuad = (itlRenderQuad)addNewRenderQuad(otherBody, shape, pNewFixture2, newWidth, newHeight, pLevel);
                    }
                }

                // Associate actor if needed.
                pActor = pLevel.GetActorManager().GetActor(otherBody, shape);
                if (pActor != null && newBody2 != null)
                {
                    pActor.CommandAttachShape(pNewFixture2);
                }
            }

            // End caps.
            int iBodyCount = 0;
            // bAddedEndPiece and bAddedOtherPiece record whether a moved fixture landed on each
            // piece and gave it a cap at the cut end. Pieces without one get caps on both ends
            // after the loop.
            bool bAddedEndPiece = false;
            bool bAddedOtherPiece = false;
            float offsetX = 0.0f;
            float offsetY = 0.0f;
            float angle = 0.0f;
            float dist = 0.0f;
            float dist2 = 0.0f;
            Fixture pCompareFixture = otherBody._fixtureList;
            Body pAttachBody = null;
            Microsoft.Xna.Framework.Vector2 vCompareVertex = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            FixtureDef attachDef = new FixtureDef();
            Shape deciderShape = null;

            // Every other polygon fixture of the original body, such as an existing end cap, moves
            // to the nearer new piece along the frame's long axis. The first such fixture goes to
            // the first piece, and the rest go to the second. After a single cut, one that is nearer
            // the cut than the new piece stays on the original body.
            for (; pCompareFixture != null; pCompareFixture = pCompareFixture.GetNext())
            {
                // Inits.
                iBodyCount = 0;

                // Skip the shape that was cut up.
                if (pCompareFixture == shape)
                {
                    continue;
                }

                deciderShape = pCompareFixture.GetShape();
                if (deciderShape.ShapeType != ShapeType.Polygon)
                {
                    continue;
                }

                // All distances are taken while every body is still at angle zero, so comparing X
                // (or Y on tall frames) compares positions along the frame.
                if (!bCutHorizontally)
                {
                    //first, find the shape that's being compared: we need to know the extents of the current base body against extents of the detached body(ies)
                    //if it's one of the two that was created by the split, then block the end-caps in that direction
                    dist = otherBody.GetWorldPoint(((PolygonShape)deciderShape)._centroid).X - newBody.GetWorldPoint(((PolygonShape)pNewFixture.GetShape())._centroid).X;
                    // newBody2 and pNewFixture2 exist only after a double cut; after a single cut dist2 is
                    // measured to the centre of the cut.
                    dist2 = otherBody.GetWorldPoint(((PolygonShape)deciderShape)._centroid).X - (newBody2 != null ? newBody2.GetWorldPoint(((PolygonShape)pNewFixture2.GetShape())._centroid).X : otherBody.GetWorldPoint(poly._centroid + vCutOffset).X);

                    // The first piece wins when it is nearer, but after a double cut only until it
                    // has received one fixture. A negative dist means the moved fixture lies on
                    // the lower side of the first piece.
                    if ((!bAddedEndPiece || newBody2 == null) && Math.Abs(dist) < Math.Abs(dist2))
                    {
                        iBodyCount = 1;
                        pAttachBody = newBody;
                        vCompareVertex = vOldPolyOffset;
                    }
                    else
                    {
                        iBodyCount = 2;
                        pAttachBody = newBody2;
                        vCompareVertex = vNewPolyCorner;
                    }
                }
                else
                {
                    dist = otherBody.GetWorldPoint(((PolygonShape)deciderShape)._centroid).Y - newBody.GetWorldPoint(((PolygonShape)pNewFixture.GetShape())._centroid).Y;
                    dist2 = otherBody.GetWorldPoint(((PolygonShape)deciderShape)._centroid).Y - (newBody2 != null ? newBody2.GetWorldPoint(((PolygonShape)pNewFixture2.GetShape())._centroid).Y : otherBody.GetWorldPoint(poly._centroid + vCutOffset).Y);

                    if ((!bAddedEndPiece || newBody2 == null) && Math.Abs(dist) < Math.Abs(dist2))
                    {
                        iBodyCount = 1;
                        pAttachBody = newBody;
                        vCompareVertex = vOldPolyOffset;
                    }
                    else
                    {
                        iBodyCount = 2;
                        pAttachBody = newBody2;
                        vCompareVertex = vNewPolyCorner;
                    }
                }

                // After a single cut, choosing the second piece leaves the fixture on the original
                // body.
                if (pAttachBody == null)
                {
                    continue;
                }

                //cap left of this body, there will always be two independent caps in most cases (the only exception, I believe, is if the two bodies are the same width
                if (iBodyCount == 1 && pBothEndsRenderQuad != null)
                {
                    offsetX = 0;
                    offsetY = 0;
                    angle = 0;

                    // The moved fixture is on the lower side, so the cut end is the higher one. On
                    // a wide frame a right cap goes 0.25 inside its higher-X end; on a tall frame
                    // the cap is turned -90 degrees and placed from vertex 1's Y. The piece's
                    // graphic is lengthened by FRAME_MAINQUAD_OFFSET and shifted that far toward
                    // the moved fixture.
                    if (dist < 0)
                    {
                        if (!bCutHorizontally)
                        {
                            //which vertex is leftmost?
                            if (((PolygonShape)fixDef.shape)._vertices[2].X > ((PolygonShape)fixDef.shape)._vertices[3].X)
                            {
                                offsetX = ((PolygonShape)fixDef.shape)._vertices[2].X - FRAME_ENDCAP_OFFSET;
                            }
                            else
                            {
                                offsetX = ((PolygonShape)fixDef.shape)._vertices[3].X - FRAME_ENDCAP_OFFSET;
                            }
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef.shape)._vertices[1].Y - FRAME_ENDCAP_OFFSET;
                        }

                        //this will auto-fix ugly looking frames (less-than 0.75f)
                        if (pBothEndsRenderQuad.m_rMaterial.m_pAnimationInfo != null
                            && pBothEndsRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iPillaredSteelId)
                        {
                            pBothEndsRenderQuad.setOffsetX(pBothEndsRenderQuad.GetOffset().X - FRAME_MAINQUAD_OFFSET);
                            pBothEndsRenderQuad.SetWidth(pBothEndsRenderQuad.getWidth() + FRAME_MAINQUAD_OFFSET);
                        }
                        else
                        {
                            pBothEndsRenderQuad.setOffsetY(pBothEndsRenderQuad.GetOffset().Y - FRAME_MAINQUAD_OFFSET);
                            pBothEndsRenderQuad.SetHeight(pBothEndsRenderQuad.getHeight() + FRAME_MAINQUAD_OFFSET);
                        }

                        addNewRightCap(
                            otherBody,
                            shape,
                            pNewFixture,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }
                    else
                    {
                        // Here the moved fixture is on the higher side. A left cap goes 0.25
                        // inside the lower-X end (tall frames again turn it -90 degrees), and the
                        // graphic shifts the other way.
                        if (!bCutHorizontally)
                        {
                            //which vertex is leftmost?
                            if (((PolygonShape)fixDef.shape)._vertices[3].X < ((PolygonShape)fixDef.shape)._vertices[2].X)
                            {
                                offsetX = ((PolygonShape)fixDef.shape)._vertices[3].X + FRAME_ENDCAP_OFFSET;
                            }
                            else
                            {
                                offsetX = ((PolygonShape)fixDef.shape)._vertices[2].X + FRAME_ENDCAP_OFFSET;
                            }
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef.shape)._vertices[2].Y + FRAME_ENDCAP_OFFSET;
                        }

                        //this will auto-fix ugly looking frames (less-than 0.75f)
                        if (pBothEndsRenderQuad.m_rMaterial.m_pAnimationInfo != null
                            && pBothEndsRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iPillaredSteelId)
                        {
                            pBothEndsRenderQuad.setOffsetX(pBothEndsRenderQuad.GetOffset().X + FRAME_MAINQUAD_OFFSET);
                            pBothEndsRenderQuad.SetWidth(pBothEndsRenderQuad.getWidth() + FRAME_MAINQUAD_OFFSET);
                        }
                        else
                        {
                            pBothEndsRenderQuad.setOffsetY(pBothEndsRenderQuad.GetOffset().Y + FRAME_MAINQUAD_OFFSET);
                            pBothEndsRenderQuad.SetHeight(pBothEndsRenderQuad.getHeight() + FRAME_MAINQUAD_OFFSET);
                        }
                        addNewLeftCap(
                            otherBody,
                            shape,
                            pNewFixture,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }

                    bAddedEndPiece = true;
                }
                else if (iBodyCount == 1 && pBothEndsRenderQuad == null)
                {
                    // Without its own graphic, the first piece still gets a cap. The cap is placed
                    // from fixed vertices 2 or 3 without the corner comparison, and no graphic is
                    // adjusted.
                    offsetX = 0;
                    offsetY = 0;
                    angle = 0;
                    pMainGraphic = pLayer.getGraphic(otherBody, shape);

                    if (dist < 0)
                    {
                        if (!bCutHorizontally)
                        {
                            offsetX = ((PolygonShape)fixDef.shape)._vertices[2].X - FRAME_ENDCAP_OFFSET;
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef.shape)._vertices[1].Y - FRAME_ENDCAP_OFFSET;
                        }

                        addNewRightCap(
                            otherBody,
                            shape,
                            pNewFixture,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }
                    else
                    {
                        if (!bCutHorizontally)
                        {
                            offsetX = ((PolygonShape)fixDef.shape)._vertices[3].X + FRAME_ENDCAP_OFFSET;
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef.shape)._vertices[2].Y + FRAME_ENDCAP_OFFSET;
                        }

                        addNewLeftCap(
                            otherBody,
                            shape,
                            pNewFixture,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }

                    bAddedEndPiece = true;
                }
                else if (iBodyCount == 2 && pOtherEndRenderQuad != null)
                {
                    // The second piece follows the same rules, using dist2, fixDef2 and its own
                    // graphic.
                    offsetX = 0;
                    offsetY = 0;
                    angle = 0;
                    if (dist2 < 0)
                    {
                        if (!bCutHorizontally)
                        {
                            //which vertex is leftmost?
                            if (((PolygonShape)fixDef2.shape)._vertices[2].X > ((PolygonShape)fixDef2.shape)._vertices[3].X)
                            {
                                offsetX = ((PolygonShape)fixDef2.shape)._vertices[2].X - FRAME_ENDCAP_OFFSET;
                            }
                            else
                            {
                                offsetX = ((PolygonShape)fixDef2.shape)._vertices[3].X - FRAME_ENDCAP_OFFSET;
                            }
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef2.shape)._vertices[1].Y - FRAME_ENDCAP_OFFSET;
                        }

                        //this will auto-fix ugly looking frames (less-than 0.75f)
                        if (pOtherEndRenderQuad.m_rMaterial.m_pAnimationInfo != null
                            && pOtherEndRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iPillaredSteelId)
                        {
                            pOtherEndRenderQuad.setOffsetX(pOtherEndRenderQuad.GetOffset().X - FRAME_MAINQUAD_OFFSET);
                            pOtherEndRenderQuad.SetWidth(pOtherEndRenderQuad.getWidth() + FRAME_MAINQUAD_OFFSET);
                        }
                        else
                        {
                            pOtherEndRenderQuad.setOffsetY(pOtherEndRenderQuad.GetOffset().Y - FRAME_MAINQUAD_OFFSET);
                            pOtherEndRenderQuad.SetHeight(pOtherEndRenderQuad.getHeight() + FRAME_MAINQUAD_OFFSET);
                        }
                        addNewRightCap(
                            otherBody,
                            shape,
                            pNewFixture2,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }
                    else
                    {
                        if (!bCutHorizontally)
                        {
                            //which vertex is leftmost?
                            if (((PolygonShape)fixDef2.shape)._vertices[3].X < ((PolygonShape)fixDef2.shape)._vertices[2].X)
                            {
                                offsetX = ((PolygonShape)fixDef2.shape)._vertices[3].X + FRAME_ENDCAP_OFFSET;
                            }
                            else
                            {
                                offsetX = ((PolygonShape)fixDef2.shape)._vertices[2].X + FRAME_ENDCAP_OFFSET;
                            }
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef2.shape)._vertices[2].Y + FRAME_ENDCAP_OFFSET;
                        }

                        //this will auto-fix ugly looking frames (less-than 0.75f)
                        if (pOtherEndRenderQuad.m_rMaterial.m_pAnimationInfo != null
                            && pOtherEndRenderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iPillaredSteelId)
                        {
                            pOtherEndRenderQuad.setOffsetX(pOtherEndRenderQuad.GetOffset().X + FRAME_MAINQUAD_OFFSET);
                            pOtherEndRenderQuad.SetWidth(pOtherEndRenderQuad.getWidth() + FRAME_MAINQUAD_OFFSET);
                        }
                        else
                        {
                            pOtherEndRenderQuad.setOffsetY(pOtherEndRenderQuad.GetOffset().Y + FRAME_MAINQUAD_OFFSET);
                            pOtherEndRenderQuad.SetHeight(pOtherEndRenderQuad.getHeight() + FRAME_MAINQUAD_OFFSET);
                        }
                        addNewLeftCap(
                            otherBody,
                            shape,
                            pNewFixture2,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }

                    bAddedOtherPiece = true;
                }
                else if (iBodyCount == 2 && pOtherEndRenderQuad == null)
                {
                    offsetX = 0;
                    offsetY = 0;
                    angle = 0;

                    pMainGraphic = pLayer.getGraphic(otherBody, shape);

                    if (dist2 < 0)
                    {
                        if (!bCutHorizontally)
                        {
                            offsetX = ((PolygonShape)fixDef2.shape)._vertices[2].X - FRAME_ENDCAP_OFFSET;
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef2.shape)._vertices[1].Y - FRAME_ENDCAP_OFFSET;
                        }

                        addNewRightCap(
                            otherBody,
                            shape,
                            pNewFixture2,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }
                    else
                    {
                        if (!bCutHorizontally)
                        {
                            offsetX = ((PolygonShape)fixDef2.shape)._vertices[3].X + FRAME_ENDCAP_OFFSET;
                        }
                        else
                        {
                            angle = -90.0f;
                            offsetY = ((PolygonShape)fixDef2.shape)._vertices[2].Y + FRAME_ENDCAP_OFFSET;
                        }

                        addNewLeftCap(
                            otherBody,
                            shape,
                            pNewFixture2,
                            offsetX,
                            offsetY,
                            angle,
                            pLevel);
                    }

                    bAddedOtherPiece = true;
                }

                // Create rectangle.
                PolygonShape decidePoly = (PolygonShape)deciderShape;

                // The moved fixture is rebuilt on its new body. Its vertices are shifted by the
                // piece offset and the old centroid, which expresses them relative to the piece
                // centre, the new body's origin.
                attachDef = new FixtureDef();
                attachDef.shape = decidePoly.Clone();
                ((PolygonShape)attachDef.shape)._vertexCount = decidePoly.GetVertexCount();

                FixedArray8<Microsoft.Xna.Framework.Vector2> decideVertices = decidePoly._vertices;

                for (int i = 0; i < ((PolygonShape)attachDef.shape)._vertexCount; i++)
                {
                    newPolyVertices[i] = decideVertices[i];
                    newPolyVertices[i] -= vCompareVertex;
                    newPolyVertices[i] -= poly._centroid;
                }

                ((PolygonShape)attachDef.shape).Set(newPolyVertices, decidePoly.GetVertexCount());

                // Create physics data for fixture.
                pOldShapeData = (itlPhysicsShapeData)pCompareFixture.GetUserData();
                thisMaterialIndex = pOldShapeData.MaterialIndex;
                thisMaterial = pLevel.getMaterial(thisMaterialIndex);
                attachDef.friction = thisMaterial.Friction;
                attachDef.density = thisMaterial.Density;
                attachDef.restitution = thisMaterial.Restitution;
                attachDef.isSensor = thisMaterial.IsSensor;
                attachDef.filter.categoryBits = thisMaterial.CategoryBits;
                attachDef.filter.maskBits = thisMaterial.MaskBits;
                attachDef.filter.groupIndex = thisMaterial.GroupIndex;

                // Create and register the new fixture.
                Fixture pAttachFixture = pAttachBody.CreateFixture(attachDef);
                pAttachFixture.SetUserData(new itlPhysicsShapeData(pOldShapeData));
                pNewShapeData = (itlPhysicsShapeData)pAttachFixture.GetUserData();
                pNewShapeData.UniqueId = pLevel.getShapeUniqueId();
                pNewShapeData.MaterialIndex = thisMaterialIndex;
                pLevel.AddToUniqueShapeToMap(pAttachFixture);

                // Grab the appropriate graphic data.
                pMainGraphic = pLayer.getGraphic(otherBody, pCompareFixture);
                // The fixture's graphic, if any, is copied and attached, and any actor on the old
                // fixture is attached to the new one. The fixture definition is then deleted.
                if (pMainGraphic != null && newBody != null)
                {
                    // Create the new graphic for the fixture.
                    itlRenderObject pNewGraphic = (itlRenderObject)pMainGraphic.Copy();

                    // Associate with the fixture.
                    pLayer.AddRenderObject(pNewGraphic, pLevel);
                    pNewGraphic.Layer = pLevel.getPhysicsLayerIndex();
                    pNewGraphic.UpdateBucket();
                    pNewGraphic.CommandAttachShape(pAttachFixture);
                }

                // Determine whether or not the compared fixture has an actor.
                pActor = pLevel.GetActorManager().GetActor(otherBody, pCompareFixture);
                if (pActor != null && pAttachBody != null)
                {
                    pActor.CommandAttachShape(pAttachFixture);
                }

                // Cleanup.
                itlUtil.SAFE_DELETE(attachDef);
                attachDef = null;
            }

            // A first piece that received no moved fixture is open at both ends, so it gets both
            // caps. With a graphic the caps sit 0.25 inside the ends; without one they sit on the
            // corners.
            if (!bAddedEndPiece)
            {
                offsetX = 0;
                offsetY = 0;
                angle = 0;
                if (!bCutHorizontally)
                {
                    if (pBothEndsRenderQuad != null)
                    {
                        offsetX = ((PolygonShape)fixDef.shape)._vertices[2].X - FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetX = ((PolygonShape)fixDef.shape)._vertices[2].X;
                    }
                }
                else
                {
                    angle = -90.0f;
                    if (pBothEndsRenderQuad != null)
                    {
                        offsetY = ((PolygonShape)fixDef.shape)._vertices[1].Y - FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetY = ((PolygonShape)fixDef.shape)._vertices[1].Y;
                    }
                }
                addNewRightCap(
                    otherBody,
                    shape,
                    pNewFixture,
                    offsetX,
                    offsetY,
                    angle,
                    pLevel);

                offsetX = 0;
                offsetY = 0;
                angle = 0;
                if (!bCutHorizontally)
                {
                    if (pBothEndsRenderQuad != null)
                    {
                        offsetX = ((PolygonShape)fixDef.shape)._vertices[3].X + FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetX = ((PolygonShape)fixDef.shape)._vertices[3].X;
                    }
                }
                else
                {
                    angle = -90.0f;
                    if (pBothEndsRenderQuad != null)
                    {
                        offsetY = ((PolygonShape)fixDef.shape)._vertices[2].Y + FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetY = ((PolygonShape)fixDef.shape)._vertices[2].Y;
                    }
                }
                addNewLeftCap(
                    otherBody,
                    shape,
                    pNewFixture,
                    offsetX,
                    offsetY,
                    angle,
                    pLevel);
            }

            // The second piece of a double cut gets the same treatment.
            if (bDoubleCut && !bAddedOtherPiece)
            {
                offsetX = 0;
                offsetY = 0;
                angle = 0;
                if (!bCutHorizontally)
                {
                    if (pOtherEndRenderQuad != null)
                    {
                        offsetX = ((PolygonShape)fixDef2.shape)._vertices[2].X - FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetX = ((PolygonShape)fixDef2.shape)._vertices[2].X;
                    }
                }
                else
                {
                    angle = -90.0f;
                    if (pOtherEndRenderQuad != null)
                    {
                        offsetY = ((PolygonShape)fixDef2.shape)._vertices[1].Y - FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetY = ((PolygonShape)fixDef2.shape)._vertices[1].Y;
                    }
                }
                addNewRightCap(
                    otherBody,
                    shape,
                    pNewFixture2,
                    offsetX,
                    offsetY,
                    angle,
                    pLevel);

                offsetX = 0;
                offsetY = 0;
                angle = 0;
                if (!bCutHorizontally)
                {
                    if (pOtherEndRenderQuad != null)
                    {
                        offsetX = ((PolygonShape)fixDef2.shape)._vertices[3].X + FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetX = ((PolygonShape)fixDef2.shape)._vertices[3].X;
                    }
                }
                else
                {
                    angle = -90.0f;
                    if (pOtherEndRenderQuad != null)
                    {
                        offsetY = ((PolygonShape)fixDef2.shape)._vertices[2].Y + FRAME_ENDCAP_OFFSET;
                    }
                    else
                    {
                        offsetY = ((PolygonShape)fixDef2.shape)._vertices[2].Y;
                    }
                }
                addNewLeftCap(
                    otherBody,
                    shape,
                    pNewFixture2,
                    offsetX,
                    offsetY,
                    angle,
                    pLevel);
            }

            // Cleanup.
            itlUtil.SAFE_DELETE(fixDef);
            fixDef = null;

            itlUtil.SAFE_DELETE(fixDef2);
            fixDef2 = null;           

            // Move em, shake em, then align the horizontals back to the right orientation, then update their transforms
            // associated with all the things that need to be updated (in the right order).
            pNewFixture.GetBody().SetTransform(oldOriginPos, fRotation);

            // The pieces were built at angle zero; each now moves to its place on the original
            // rotated body and takes the original angle.
            if (pNewFixture2 != null)
            {
                pNewFixture2.GetBody().SetTransform(oldOriginPos2, fRotation);
            }

            // The pieces take the original's linear and angular velocity and its body data, so
            // they keep moving as the frame did.
            itlPhysicsBody.SetupBody(pLevel, newBody, otherBody.GetLinearVelocity(), otherBody.GetAngularVelocity(),
                (itlPhysicsBodyData)otherBody.GetUserData(), true);
            
            if (newBody2 != null)
            {
                itlPhysicsBody.SetupBody(pLevel, newBody2, otherBody.GetLinearVelocity(), otherBody.GetAngularVelocity(),
                    (itlPhysicsBodyData)otherBody.GetUserData(), true);
            }

            // Make sure to not display the old body's shape and graphics anymore.
            pRenderList.Clear();

            // Hide graphics along with the body.
            for (Fixture pOriginalBodyFixture = otherBody._fixtureList; pOriginalBodyFixture != null;
                pOriginalBodyFixture = pOriginalBodyFixture.GetNext())
            {
                // Gathers and hides the render objects of every fixture still on the old body,
                // including any fixture left there after a single cut.
                pLayer.getRenderObjects(otherBody, pOriginalBodyFixture, ref pRenderList);
            }

            int size = pRenderList.Count;
            for (int i = 0; i < size; ++i)
            {
                pRenderList[i].CommandNotVisible();
            }

            // Clear out render lists for next go.
            pRenderList.Clear();

            // The original body is handed to the level after its graphics are hidden, and the
            // return value reports that a cut happened.
            pLevel.BoundaryViolated(otherBody);

            return true;
        }

        /// <summary>
        /// Adds a left cap graphic to pNewShape, choosing its texture from the old fixture's
        /// graphic; if that graphic is missing, no cap is added. The texture is changed on the
        /// shared m_pEndCapLeft template before copying, so the change stays on the template after
        /// this call. A wall outside the three normal variants keeps whatever texture the template
        /// last had. The angle is given in degrees.
        /// </summary>
        private void addNewLeftCap(
            Body pOldBody,
            Fixture pOldShape,
            Fixture pNewShape,
            float offsetX,
            float offsetY,
            float angle,
            itlPhysicsLevel pLevel)
        {
            // Grab physics layer and old, related graphic info for the new shape.
            itlPhysicsLayer pPhysicsLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];
            itlRenderQuad renderQuad = (itlRenderQuad)pPhysicsLayer.getGraphic(pOldBody, pOldShape);

            // Exit if the old render quad coulnd't be found.
            if (renderQuad == null)
            {
                return;
            }

            if (renderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL))
            {
                m_pEndCapLeft.CommandModifyTexture(
                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                    true, false);
            }
            else if (renderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_2))
            {
                m_pEndCapLeft.CommandModifyTexture(
                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                    true, false);
            }
            else if (renderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_3))
            {
                m_pEndCapLeft.CommandModifyTexture(
                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                    true, false);
            }

            // Make a copy of the end piece of the frame.
            itlRenderQuad newEndMesh = (itlRenderQuad)m_pEndCapLeft.Copy();

            // Setup state of the new shape's graphic info.
            newEndMesh.SetAngle(Microsoft.Xna.Framework.MathHelper.ToRadians(angle));
            newEndMesh.setOffsetX(offsetX);
            newEndMesh.setOffsetY(offsetY);

            // Associate the new graphic with the physics layer and shape.
            pPhysicsLayer.AddRenderObject(newEndMesh, pLevel);
            newEndMesh.Layer = pLevel.getPhysicsLayerIndex();
            newEndMesh.UpdateBucket();
            newEndMesh.CommandAttachShape(pNewShape);
        }

        /// <summary>
        /// Right-cap counterpart of addNewLeftCap, working on the shared m_pEndCapRight template.
        /// </summary>
        private void addNewRightCap(
            Body pOldBody,
            Fixture pOldShape,
            Fixture pNewShape,
            float offsetX,
            float offsetY,
            float angle,
            itlPhysicsLevel pLevel)
        {
            // Grab physics layer and old, related graphic info for the new shape.
            itlPhysicsLayer pPhysicsLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];
            itlRenderQuad renderQuad = (itlRenderQuad)pPhysicsLayer.getGraphic(pOldBody, pOldShape);

            // Exit if the old render quad coulnd't be found.
            if (renderQuad == null)
            {
                return;
            }

            if (renderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL))
            {
                m_pEndCapRight.CommandModifyTexture(
                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP),
                    true, false);
            }
            else if (renderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_2))
            {
                m_pEndCapRight.CommandModifyTexture(
                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2),
                    true, false);
            }
            else if (renderQuad.m_rMaterial.m_pAnimationInfo.m_iAnimationId == AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_3))
            {
                m_pEndCapRight.CommandModifyTexture(
                    AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                    AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3),
                    true, false);
            }

            // Make a copy of the end piece of the frame.
            itlRenderQuad newEndMesh = (itlRenderQuad)m_pEndCapRight.Copy();

            // Setup state of the new shape's graphic info.
            newEndMesh.SetAngle(Microsoft.Xna.Framework.MathHelper.ToRadians(angle));
            newEndMesh.setOffsetX(offsetX);
            newEndMesh.setOffsetY(offsetY);

            // Associate the new graphic with the physics layer and shape.
            pPhysicsLayer.AddRenderObject(newEndMesh, pLevel);
            newEndMesh.Layer = pLevel.getPhysicsLayerIndex();
            newEndMesh.UpdateBucket();
            newEndMesh.CommandAttachShape(pNewShape);
        }

        /// <summary>
        /// Copies the old fixture's graphic onto pNewShape and returns the copy, resizing it
        /// wherever fShapeWidth or fShapeHeight is not -1. It returns null when the old fixture has
        /// no graphic, and bombSubtraction treats that as a piece without its own graphic.
        /// </summary>
        private itlRenderObject addNewRenderQuad(
            Body pOldBody,
            Fixture pOldShape,
            Fixture pNewShape,
            float fShapeWidth,
            float fShapeHeight,
            itlPhysicsLevel pLevel)
        {
            // Grab physics layer and old, related graphic info for the new shape.
            itlPhysicsLayer pPhysicsLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];
            itlRenderObject oldGraphic = pPhysicsLayer.getGraphic(pOldBody, pOldShape);

            // Exit if the old render quad coulnd't be found.
            if (oldGraphic == null)
            {
                return null;
            }

            // Make a copy of the piece of the frame to be used.
            itlRenderObject newGraphic = (itlRenderObject)oldGraphic.Copy();

            // Setup state of the new shape's graphic info.

            if (fShapeWidth != -1)
            {
                ((itlRenderQuad)newGraphic).SetWidth(fShapeWidth);
            }

            if (fShapeHeight != -1)
            {
                ((itlRenderQuad)newGraphic).SetHeight(fShapeHeight);
            }

            // Associate the new graphic with the physics layer and shape.
            pPhysicsLayer.AddRenderObject(newGraphic, pLevel);
            newGraphic.Layer = pLevel.getPhysicsLayerIndex();
            newGraphic.UpdateBucket();
            newGraphic.CommandAttachShape(pNewShape);
            return newGraphic;
        }

        /// <summary>
        /// Any level type other than official or custom reads the download id.
        /// </summary>
        public int getCurrentLevelId()
        {
            if (m_eLevelType == eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                return m_iCurrentOfficialLevelId;
            }
            else if (m_eLevelType == eLevelType.LEVEL_TYPE_CUSTOM)
            {
                return m_iCurrentCustomLevelId;
            }

            return m_iCurrentDownloadLevelId;
        }

        /// <summary>
        /// Writes the id for the current level type, without range checks.
        /// </summary>
        public void setCurrentLevelId(int iLevelId)
        {
            if (m_eLevelType == eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                m_iCurrentOfficialLevelId = iLevelId;
            }
            else if (m_eLevelType == eLevelType.LEVEL_TYPE_CUSTOM)
            {
                m_iCurrentCustomLevelId = iLevelId;
            }
            else
            {
                m_iCurrentDownloadLevelId = iLevelId;
            }
        }

        /// <summary>
        /// Uses the same selection as getCurrentLevelId; the two are used together when saving
        /// placements and in canUseSavedBombPos.
        /// </summary>
        public int getCurrentZone()
        {
            if (m_eLevelType == eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                return m_iCurrentOfficialZone;
            }
            else if (m_eLevelType == eLevelType.LEVEL_TYPE_CUSTOM)
            {
                return m_iCurrentCustomZone;
            }

            return m_iCurrentDownloadZone;
        }

        /// <summary>
        /// Official and custom zones below 1 are raised to 1. Download zones accept 0, and only
        /// negatives are raised to 0. For example, -3 becomes 1 for an official level and 0 for a
        /// download.
        /// </summary>
        public void setCurrentZone(int iZone)
        {
            if (m_eLevelType == eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                if (iZone <= 0)
                {
                    iZone = 1;
                }
                m_iCurrentOfficialZone = iZone;
            }
            else if (m_eLevelType == eLevelType.LEVEL_TYPE_CUSTOM)
            {
                if (iZone <= 0)
                {
                    iZone = 1;
                }
                m_iCurrentCustomZone = iZone;
            }
            else
            {
                if (iZone <= -1)
                {
                    iZone = 0;
                }
                m_iCurrentDownloadZone = iZone;
            }
        }

        /// <summary>
        /// The overloads fill in defaults: allowable overlap -0.5, unallowable overlap -2.0 with a
        /// tolerance of 0.1, and at most 4 overlaps.
        /// </summary>
        public bool overlapTest()
        {
            return overlapTest(-0.5f, -2.0f, 0.1f);
        }

        public bool overlapTest(float allowableOverlap)
        {
            return overlapTest(allowableOverlap, -2.0f, 0.1f);
        }

        public bool overlapTest(float allowableOverlap, float unallowableOverlap)
        {
            return overlapTest(allowableOverlap, unallowableOverlap, 0.1f);
        }

        public bool overlapTest(float allowableOverlap, float unallowableOverlap, float unallowableTolerance)
        {
            return overlapTest(allowableOverlap, unallowableOverlap, unallowableTolerance, 4);
        }

        /// <summary>
        /// Checks the current level for overlapping dense polygons and returns false as soon as one
        /// fails. Each dense fixture is compared with the dense fixtures of every body after its
        /// own in the body list, so each pair is tested once. A pair overlaps when both separations
        /// are at or below zero and below allowableOverlap, which by default means deeper than 0.5.
        /// It fails at once when the first separation falls within unallowableOverlap ± tolerance,
        /// or when a body's overlaps reach maxNumOverlaps.
        /// </summary>
        public bool overlapTest(float allowableOverlap, float unallowableOverlap, float unallowableTolerance, int maxNumOverlaps)
        {
            //enforce minimum value to avoid inadvertantly serarching physics bodies
            if (maxNumOverlaps < 1)
                maxNumOverlaps = 1;

            //tolerance for the unallowable overlap
            float lowerunallowableOverlap = unallowableOverlap - System.Math.Abs(unallowableTolerance);
            // The band is symmetric because the tolerance's absolute value is used: -2.0 with a
            // tolerance of 0.1 or -0.1 covers -2.1 to -1.9, ends excluded.
            float upperunallowableOverlap = unallowableOverlap + System.Math.Abs(unallowableTolerance);

            //fixtures that represent both the bodies and collision outlines
            Fixture fixtureA = null;
            Fixture fixtureB = null;

            //fixture 
            itlPhysicsShapeData fixData = null;

            Microsoft.Xna.Framework.Vector2 worldPoint = Microsoft.Xna.Framework.Vector2.Zero;

            int shapePosition = 0;

            //save the current body for an out-of-loop search
            Body currBody = PhysicsView.getInstance().m_pCurrentLevel.GetListOfBodies();
            // prevBody stays on the first body; each pass walks from it to currBody so the
            // comparison starts just after currBody.
            Body prevBody = currBody;
            Body otherBody = currBody;

            itlPhysicsMaterial material;
            int count = 0;

            while (currBody != null)
            {
                otherBody = prevBody;

                fixtureA = currBody._fixtureList;
                // The count resets for each body, so maxNumOverlaps limits overlaps across all
                // fixtures of one body.
                count = 0;
                while (fixtureA != null)
                {
                    fixData = (itlPhysicsShapeData)fixtureA.GetUserData();
                    material = PhysicsView.getInstance().m_pCurrentLevel.getMaterial(fixData.MaterialIndex);
                    if (material != null && material.Density != 0.0f)
                    {
                        //move up to the current body
                        otherBody = prevBody;
                        while (otherBody != null && otherBody != currBody)
                        {
                            otherBody = otherBody.GetNext();
                        }

                        //compare against the bodies that follow it
                        while (otherBody != null)
                        {
                            if (otherBody == currBody)
                            {
                                otherBody = otherBody.GetNext();
                                continue;
                            }

                            fixtureB = otherBody._fixtureList;
                            while (fixtureB != null)
                            {
                                fixData = (itlPhysicsShapeData)fixtureB.GetUserData();
                                material = PhysicsView.getInstance().m_pCurrentLevel.getMaterial(fixData.MaterialIndex);
                                if (material != null && material.Density != 0.0f)
                                {
                                    // Both directions are measured, so a pair counts only if
                                    // neither polygon's edges separate them. Dense fixtures are
                                    // cast to PolygonShape, so they must be polygons.
                                    float seperation1 = FindMaxSeparation(ref shapePosition, (PolygonShape)fixtureA.GetShape(), currBody._xf, (PolygonShape)fixtureB.GetShape(), otherBody._xf);
                                    float seperation2 = FindMaxSeparation(ref shapePosition, (PolygonShape)fixtureB.GetShape(), otherBody._xf, (PolygonShape)fixtureA.GetShape(), currBody._xf);

                                    if (seperation1 <= 0.0f && allowableOverlap > seperation1
                                        && seperation2 <= 0.0f && allowableOverlap > seperation2)
                                    {
                                        //any overlap that doesn't pass the test, immediately fail
                                        if (lowerunallowableOverlap < seperation1 && upperunallowableOverlap > seperation1)
                                            return false;

                                        //limit the number of overlaps that the body can have
                                        count++;
                                        // With the default of 4, a body's fourth counted overlap
                                        // fails the test.
                                        if (count >= maxNumOverlaps)
                                            return false;
                                    }
                                }

                                fixtureB = fixtureB.GetNext();
                            }

                            otherBody = otherBody.GetNext();
                        }
                    }

                    fixtureA = fixtureA.GetNext();
                }

                currBody = currBody.GetNext();
            }

            return true;
        }

        /// <summary>
        /// Returns the largest separation of poly2 from poly1 along poly1's edge normals, found by
        /// local search. It starts at the edge whose normal points most toward poly2's centroid,
        /// then walks to neighbouring edges while the separation grows. A positive value means a
        /// separating edge was found, and it is returned at once. Zero or less means every edge
        /// tested shows overlap, and edgeIndex receives the best edge.
        /// </summary>
        private float FindMaxSeparation(ref int edgeIndex, PolygonShape poly1, Box2D.XNA.Transform xf1, PolygonShape poly2, Box2D.XNA.Transform xf2)
        {
            //vertex and normal data for the fist polygon
            int vertexCount = poly1.GetVertexCount();
            FixedArray8<Microsoft.Xna.Framework.Vector2> normals = poly1._normals;

            //the relative position of the second body (basically centroid translation) 
            Microsoft.Xna.Framework.Vector2 dS = Box2D.XNA.MathUtils.Multiply(ref xf2, poly2._centroid) - Box2D.XNA.MathUtils.Multiply(ref xf1, poly1._centroid);
            // The offset between centroids is turned into poly1's local frame so it can be dotted
            // with poly1's local normals.
            Microsoft.Xna.Framework.Vector2 dLocal1 = Box2D.XNA.MathUtils.MultiplyT(ref xf1.R, dS);

            //track the maximum overlap and vertex in relation to the shape's normals
            int vertexInd = 0;
            float maxOverlap = float.MinValue;

            //perform an overlap test between the two shapes, finding the maximum overlap distance
            float overlap = 0.0f;

            //find maximum deviation of a vertex from the other shape
            for (int i = 0; i < vertexCount; i++)
            {
                //translate the vector into a local position on the current shape
                overlap = Microsoft.Xna.Framework.Vector2.Dot(normals[i], dLocal1);
                if (overlap > maxOverlap)
                {
                    maxOverlap = overlap;
                    vertexInd = i;
                }
            }

            //max separation for the edge of the first shape aginst the current polygon
            float s = EdgeSeparation(poly1, xf1, vertexInd, poly2, xf2);
            if (s > 0.0f)
            {
                return s;
            }

            //grab the indices of the normals adjacent to the base index
            int prevEdge = vertexInd - 1 >= 0 ? vertexInd - 1 : vertexCount - 1;
            // Neighbouring edges wrap around: with four vertices, edge 0's neighbours are edges 3
            // and 1.
            int nextEdge = vertexInd + 1 < (vertexCount) ? vertexInd + 1 : 0;

            //retrieve the deviation of the two shapes by measuring the distance between the normals on each polygon
            //this is repeated for the right and left shapes, in cathought that there may be overlap on both halves
            float sPrev = EdgeSeparation(poly1, xf1, prevEdge, poly2, xf2);
            if (sPrev > 0.0f)
            {
                return sPrev;
            }

            float sNext = EdgeSeparation(poly1, xf1, nextEdge, poly2, xf2);
            if (sNext > 0.0f)
            {
                return sNext;
            }

            //iterator and previous maximum separation
            int bestEdge;
            float bestSeparation;
            int step;

            //test against which shape in relation to the base shape
            if (sPrev > s && sPrev > sNext)
            {
                // The walk heads toward the previous edge when it beats both the start edge and
                // the next edge, and otherwise toward the next edge if that one improves. If
                // neither improves, the start edge is the answer.
                step = -1;
                bestEdge = prevEdge;
                bestSeparation = sPrev;
            }
            else if (sNext > s)
            {
                step = 1;
                bestEdge = nextEdge;
                bestSeparation = sNext;
            }
            else
            {
                edgeIndex = vertexInd;
                return s;
            }

            //keep walking in the chosen direction while the separation improves
            int edge;
            // Each step tests the next edge in that direction and stops at the first one that does
            // not improve.
            while (true)
            {
                if (step == -1)
                    edge = bestEdge - 1 >= 0 ? bestEdge - 1 : vertexCount - 1;
                else
                    edge = bestEdge + 1 < vertexCount ? bestEdge + 1 : 0;

                s = EdgeSeparation(poly1, xf1, edge, poly2, xf2);
                if (s > 0.0f)
                    return s;

                if (s > bestSeparation)
                {
                    bestEdge = edge;
                    bestSeparation = s;
                }
                else
                {
                    break;
                }
            }

            edgeIndex = bestEdge;
            return bestSeparation;
        }

        /// <summary>
        /// Measures how far poly2 lies outside edge edge1 of poly1. The edge normal is turned into
        /// world space and then into poly2's frame, and poly2's vertex with the smallest projection
        /// on it is found. The separation is that vertex's world position minus the edge's first
        /// vertex, projected on the world normal. A negative value means the vertex is behind the
        /// edge.
        /// </summary>
        private float EdgeSeparation(PolygonShape poly1, Box2D.XNA.Transform xf1, int edge1, PolygonShape poly2, Box2D.XNA.Transform xf2)
        {
            int count1 = poly1._vertexCount;
            FixedArray8<Microsoft.Xna.Framework.Vector2> vertices1 = poly1._vertices;
            FixedArray8<Microsoft.Xna.Framework.Vector2> normals1 = poly1._normals;
            int count2 = poly2._vertexCount;
            FixedArray8<Microsoft.Xna.Framework.Vector2> vertices2 = poly2._vertices;

            //rotate the normal into the other body's space
            Microsoft.Xna.Framework.Vector2 normal1World = Box2D.XNA.MathUtils.Multiply(ref xf1.R, normals1[edge1]);
            Microsoft.Xna.Framework.Vector2 normal1 = Box2D.XNA.MathUtils.MultiplyT(ref xf2.R, normal1World);

            //find the index for the direction into which poly1 is pushing poly2's vertex
            int index = 0;

            //need an arbitrary value to compare against, ensuring this is as close to zero as possible is important so that
            //no condition is missed (but not too small, because floating point precision sometimes allows the same value to avoid the TEST)
            float minDot = 1.1920929e-07f;

            //the index is the place at which poly1 is compressing poly2 the most
            for (int i = 0; i < count2; i++)
            {
                // A vertex replaces the current pick only if its projection is below the running
                // minimum, which starts at the small threshold above. If no vertex projects below
                // it, index stays 0.
                float dot = Microsoft.Xna.Framework.Vector2.Dot(vertices2[i], normal1);
                if (dot < minDot)
                {
                    minDot = dot;
                    index = i;
                }
            }

            Microsoft.Xna.Framework.Vector2 v1 = Box2D.XNA.MathUtils.Multiply(ref xf1, vertices1[edge1]);

            //calculate the vertex that's being considered in the other body's position
            Microsoft.Xna.Framework.Vector2 v2 = Box2D.XNA.MathUtils.Multiply(ref xf2, vertices2[index]);

            //determine the separation by how far the two normal's are from one another, projected onto the first normal
            float separation = Microsoft.Xna.Framework.Vector2.Dot(v2 - v1, normal1World);
            return separation;
        }        
    }
}
