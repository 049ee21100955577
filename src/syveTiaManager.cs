/*
 * Runs the game layer of the Implode namespace on top of the engine's GameManager hooks. One
 * instance is built by createInstance and reached through getInstance; it owns every view, the
 * shared dcCommon game state, the options and save-file handling, and the editor touch state. The
 * engine calls Setup and then SetupLong at start, LevelLoad with LoadStart and LoadEnd around each
 * load, and Update, Render and RenderBehindPhysics every frame. Update dispatches on m_eGameMode
 * to updateNormal, updateCustomGame, updateEditor or updateTestEditor, which check end conditions
 * and push result views through ViewManager. In play a touch grabs a bomb and drags it under a
 * magnifier; in the editor touches select, move, rotate or paint dcLeFrame pieces on a half-unit
 * grid. Several scratch lists and vectors on the instance are shared between methods, so those
 * calls are not reentrant.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    /// <summary>
    /// Holds nearly all state in the m_ fields near the end of the class, so the order in which the
    /// engine callbacks run matters more than their parameters. The constructor is protected and
    /// createInstance stores the only instance in g_instance; even the static
    /// ConvertWorldToScreenCoords writes scratch fields on that instance, so it needs
    /// createInstance to have run first.
    /// </summary>
    public class syveTiaManager : GameManager
    {
        /// <summary>
        /// Detonation progress. While it is NONE (-1) bombs can be picked up and dragged:
        /// MouseDown, MouseMove and MouseUp ignore bombs in any other state. The update methods
        /// check end conditions only once it reaches COMPLETE, and PausePhysics and ResumePhysics
        /// touch the base physics in play only at COMPLETE. Reset, LevelLoad and replayImplosion
        /// put it back to NONE.
        /// </summary>
        public enum eDetonateState
        {
            DEMOLITION_DETONATE_STATE_NONE = -1,
            DEMOLITION_DETONATE_STATE_WAITING,
            DEMOLITION_DETONATE_STATE_APPLYING_FORCE,
            DEMOLITION_DETONATE_STATE_COMPLETE
        }

        /// <summary>
        /// Top-level mode that Update switches on. NORMAL covers official, custom and downloaded
        /// play; TEST plays a level from the editor; SCREENSHOT and TEST_SAVE drive the
        /// save-and-screenshot sequence. UNLOADING_LEVEL is entered by unloadLevel and lasts until
        /// the next Update restores m_eLastGameMode. Each RETURNING mode runs once in Update: it
        /// unloads the level, loads menu assets, pushes the matching menu views and switches back
        /// to NORMAL.
        /// </summary>
        public enum eGameMode
        {
            GAME_MODE_NORMAL = 0,
            GAME_MODE_EDITOR,
            GAME_MODE_TEST,
            GAME_MODE_SCREENSHOT,
            GAME_MODE_SCREENSHOT_DEBUG,
            GAME_MODE_TEST_SAVE,
            GAME_MODE_UNLOADING_LEVEL,
            GAME_MODE_RETURNING_TO_PROJSELECT,
            GAME_MODE_RETURNING_TO_DOWNLOADSLIST,
            GAME_MODE_RETURNING_TO_DOWNLOAD_PROJ_SELECT
        }

        /// <summary>
        /// Steps of the editor flash sequence run in updateEditor. Each BEFORE state waits until
        /// its frame reference is set and then resets the timer and flash flag. Each numbered state
        /// runs FlashFrame for two passes before moving on. State 1 flashes DuplicateOldFrame, and
        /// states 2 and 3 flash DuplicateNewFrame. The sequence ends back at NONE with the selected
        /// frame showing its edge buttons.
        /// </summary>
        public enum eDuplicateState
        {
            DUPLICATE_STATE_NONE = 0,
            DUPLICATE_STATE_BEFORE_1,
            DUPLICATE_STATE_1,
            DUPLICATE_STATE_BEFORE_2,
            DUPLICATE_STATE_2,
            DUPLICATE_STATE_BEFORE_3,
            DUPLICATE_STATE_3
        }

        /// <summary>
        /// How a building-hit failure is reported once the fail delay has run out. QUICK pushes the
        /// failed popup straight away. WAIT, the default in m_eFailPopup, covers the HUD and shows
        /// the check-rubble view instead. The value is stored as one byte in dc_options.dat.
        /// </summary>
        public enum eFailPopupType
        {
            FAIL_POPUP_TYPE_QUICK = 0,
            FAIL_POPUP_TYPE_WAIT
        }

        /// <summary>
        /// Decides what MouseDown does when the touch misses a bomb. TOUCH takes an unused bomb
        /// from dcCommon and moves it to the finger; DRAG ignores the touch. The value is stored as
        /// one byte in dc_options.dat.
        /// </summary>
        public enum eBombPlacement
        {
            BOMB_PLACEMENT_DRAG = 0,
            BOMB_PLACEMENT_TOUCH
        }

        /// <summary>
        /// Animation state of the magnifier when it would run off the right screen edge. NONE
        /// follows the touch with clamping. FLIPPING swings the lens around the touch point through
        /// SwingMagnifier, and FLIPPED holds it on the swung side. RETURNING swings it back through
        /// ReverseMagnifier and ends in NONE.
        /// </summary>
        public enum eMagnifierState
        {
            MAGNIFIER_STATE_NONE = 0,
            MAGNIFIER_STATE_FLIPPING,
            MAGNIFIER_STATE_FLIPPED,
            MAGNIFIER_STATE_RETURNING,
        }

        public enum eResumeGameState
        {
            RESUME_GAME_MENU = 0,
            RESUME_GAME_IN_GAME_NORMAL,
            RESUME_GAME_IN_GAME_TEST
        }

        /// <summary>
        /// The menu the player came from. ShowScreen, CustomAction and SetupTombStonedLevel set it,
        /// and other views read it through the ReturnView property.
        /// </summary>
        public enum eReturnView
        {
            RETURN_VIEW_PROJ_SELECT = 0,
            RETURN_VIEW_DOWNLOAD_LIST,
            RETURN_VIEW_DOWNLOAD_PROJ_SELECT
        }

        /// <summary>
        /// Delay, in the same units as the elapsed time passed to the updates, before the editor
        /// magnifier appears (m_fMagnifierDelay) and before a held single touch on empty space
        /// unselects the current frame (m_fUnselectDelay). Dragging a selected frame in MouseMove
        /// sets the magnifier delay straight to this value, so the lens shows at once.
        /// </summary>
        public const float INPUT_WAIT_TIME = 500f;
        /// <summary>
        /// soundContact drops any contact whose force is below 70, so only harder impacts play a
        /// soft-hit sound.
        /// </summary>
        private const float MIN_SOUND_CONTACT_FORCE = 70.0f;
        /// <summary>
        /// Length of one FlashFrame pass. FlashFrame returns true once m_fDuplicateStateTimer has
        /// reached this value.
        /// </summary>
        private const float DUPLICATE_FLASH_TIME = 100.0f;
        /// <summary>
        /// updateEditor clears m_bSwapMaterial once m_fSwapMaterialTime, which MouseDown starts at
        /// zero, reaches 200.
        /// </summary>
        private const float SWAP_MATERIAL_TIME = 200.0f;
        /// <summary>
        /// Size of both soft-hit sound tables and of the temp list used to shuffle them;
        /// soundContact wraps its index after SOFT_SOUND_COUNT - 1.
        /// </summary>
        private const int SOFT_SOUND_COUNT = 15;
        /// <summary>
        /// Evaluates to 75, since (int)(500 * 0.15) = 75. Update and Render show the bomb magnifier
        /// when the held bomb is above y 0 or the stored touch X is greater than 75.
        /// </summary>
        private const int MIN_BOMB_MAGNIFY_POS_Y = (int)(500.0f * 0.15f);
        /// <summary>
        /// Written as the first field of dc_options.dat. loadGameOptions reads every field only for
        /// this version and also accepts version 2, which lacks the fail popup type.
        /// </summary>
        private const ushort saveOptionsVersion = 3;

        #region Constructors
        /// <summary>
        /// Protected, so instances come only from createInstance. Field initializers run before
        /// this body, so the arrays filled here already exist; the colour and soft-sound tables set
        /// here stay fixed for the instance's life.
        /// </summary>
        protected syveTiaManager()
        {
            m_vCurMagnifierPos = Vector2.Zero;

            // Colors used when flashing a duplicated frame. FlashFrame blends between the old and
            // new triple over DUPLICATE_FLASH_TIME (100) units of elapsed time.
            m_fDuplicateOldColor[0] = 255;
            m_fDuplicateOldColor[1] = 255;
            m_fDuplicateOldColor[2] = 255;

            m_fDuplicateNewColor[0] = 250;
            m_fDuplicateNewColor[1] = 237;
            m_fDuplicateNewColor[2] = 38;

            // Magnifier placement: RenderMagnifyingGlass adds m_fMagnifierOffsetY (175) to the
            // touch X and m_fMagnifierOffsetX (0) to the touch Y, so the lens sits 175 pixels
            // beside the finger. m_fMagnifierBuffer keeps 7 pixels between the lens edge and the
            // screen border, on top of the 87-pixel lens radius.
            m_fMagnifierOffsetX = 0.0f;
            m_fMagnifierOffsetY = 175.0f;
            m_fMagnifierBuffer = 7.0f;

            // Sound ids that soundContact passes to the audio manager's PlaySound. This master
            // order is copied into m_iSoftSoundRandArray below, and randomizeSoftHitSounds
            // reshuffles it from this table on each LevelLoad that is not for the main menu.
            m_iSoftSoundMasterArray[0] = 13;
            m_iSoftSoundMasterArray[1] = 14;
            m_iSoftSoundMasterArray[2] = 15;
            m_iSoftSoundMasterArray[3] = 16;
            m_iSoftSoundMasterArray[4] = 17;
            m_iSoftSoundMasterArray[5] = 18;
            m_iSoftSoundMasterArray[6] = 21;
            m_iSoftSoundMasterArray[7] = 22;
            m_iSoftSoundMasterArray[8] = 23;
            m_iSoftSoundMasterArray[9] = 24;
            m_iSoftSoundMasterArray[10] = 25;
            m_iSoftSoundMasterArray[11] = 26;
            m_iSoftSoundMasterArray[12] = 27;
            m_iSoftSoundMasterArray[13] = 28;
            m_iSoftSoundMasterArray[14] = 19;

            // Until the first shuffle, soundContact plays the sounds in master order.
            for (int i = 0; i < SOFT_SOUND_COUNT; ++i)
            {
                m_iSoftSoundRandArray[i] = m_iSoftSoundMasterArray[i];
            }

            // Sprite set ids handed to loadGlobalTexturesFromList in loadImages, to
            // loadGlobalTextures in LevelLoad and to unloadGlobalTextures in unloadLevel, so all
            // three see the same list.
            m_iTextureSkipList.Add((int)SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_LOADING_SCREEN));
            m_iTextureSkipList.Add((int)SpriteConstants.SP_SETID(0));
            m_iTextureSkipList.Add((int)SpriteConstants.SP_SETID(256));
            m_iTextureSkipList.Add((int)SpriteConstants.SP_SETID(SpriteConstants.SP_UIGENERIC));
            m_iTextureSkipList.Add((int)SpriteConstants.SP_SETID(3072));
            m_iTextureSkipList.Add((int)SpriteConstants.SP_SETID(3328));

            // Built here rather than in a field initializer because it takes m_tempRotMat by
            // reference. ReverseMagnifier and SwingMagnifier reuse this one transform every frame
            // instead of creating a new one.
            m_tempXForm = new Transform(Vector2.Zero, ref m_tempRotMat);
        }

        /// <summary>
        /// Builds the instance, allocates the shared scratch lists and stores it in g_instance.
        /// getInstance returns null until this has run, and a second call replaces the stored
        /// instance.
        /// </summary>
        public static syveTiaManager createInstance()
        {
            syveTiaManager gm = new syveTiaManager();
            if (gm == null)
            {
                return null;
            }

            // Capacity 15 matches the number of ids randomizeSoftHitSounds adds before draining
            // the list again.
            gm.m_vSoftSoundTempArray = new List<int>(SOFT_SOUND_COUNT);
            gm.m_pListOfRenderObjects = new List<itlRenderObject>();
            gm.m_pListOfBodies = new List<Body>();
            gm.m_pListOfShapes = new List<Shape>();

            g_instance = gm;

            return gm;
        }
        #endregion

        #region Getters / setters
        /// <summary>
        /// The views and managers behind these properties are null until SetupLong creates them.
        /// UpsellPopup stays null outside trial mode, because SetupLong only creates it in a trial.
        /// </summary>
        public dcLevelEditor LevelEditor { get { return m_pLevelEditor; } }
        public dcZoneManager ZoneManager { get { return m_pZoneManager; } }
        public dcBehindPhysicsHud BehindPhysicsHud { get { return m_pBehindPhysicsHud; } }
        public PauseView PauseView { get { return m_pPauseView; } }
        public dcFailedPopupView FailedView { get { return m_pFailedView; } }
        public dcClearedPopupView ClearedView { get { return m_pClearedView; } }
        public dcCheckRubbleView CheckRubbleView { get { return m_pCheckRubbleView; } }
        public OptionsView OptionsView { get { return m_pOptionsView; } }
        public dcSelectProjectView ProjectSelect { get { return m_pProjectSelectView; } }
        public dcRecordsMainView RecordsView { get { return m_pRecordsView; } }
        public dcMyRecordsView MyRecordsView { get { return m_pMyRecordsView; } }
        public dcGenericPopupView GenericPopupView { get { return m_pGenericPopupView; } }
        public OnlineLeaderboardView OnlineLeaderboardView { get { return m_pOnlineLeaderboardView; } }
        public dcReportConcernView ReportConcernView { get { return m_pReportConcernView; } }
        public dcChooseTemplateView ChooseTemplateView { get { return m_pChooseTemplateView; } }
        public AboutView AboutView { get { return m_pAboutView; } }
        public dcBrowseZoneView DownloadListView { get { return m_pDownloadListView; } }
        public dcEditorSettingsPopup EditorSettingsPopup { get { return m_pEditorSettingsPopup; } }
        public dcTipsView TipsView { get { return m_pTipsView; } }
        public dcZoneSelectorView ZoneSelectorView { get { return m_pZoneSelectorView; } }
        public dcNotificationPopup NotificationPopup { get { return m_pNotificationPopup; } }
        public dcMainMenuView MainMenu { get { return m_pMainMenu; } }
        public dcMagnifyingGlassView MagnifyingGlassView { get { return m_pMagnifyingGlass; } }
        public dcAchievementsView AchievementsView { get { return m_pAchievementsView; } }
        public dcExitGameView ExitGameView { get { return m_pExitGameView; } }
        public dcUpsellPopup UpsellPopup { get { return m_pUpsellPopup; } }

        /// <summary>
        /// Shared scratch list. The methods here clear it before and after they fill it, so no
        /// caller should keep its contents across calls.
        /// </summary>
        public List<itlRenderObject> ListOfRenderObjects { get { return m_pListOfRenderObjects; } }

        /// <summary>
        /// Written from outside this class as detonation progresses; the update, input and pause
        /// methods here only read it.
        /// </summary>
        public eDetonateState DetonateState
        {
            get { return m_eDetonateState; }
            set { m_eDetonateState = value; }
        }

        public eBombPlacement BombPlacement
        {
            get { return m_eBombPlacement; }
            set { m_eBombPlacement = value; }
        }

        public eFailPopupType FailPopupType
        {
            get { return m_eFailPopup; }
            set { m_eFailPopup = value; }
        }

        /// <summary>
        /// Read-only here. setGameMode changes it, and Update and unloadLevel change it during the
        /// transient UNLOADING and RETURNING handling.
        /// </summary>
        public eGameMode GameMode
        {
            get { return m_eGameMode; }
        }

        public eDuplicateState DuplicateState
        {
            get { return m_iDuplicateState; }
            set { m_iDuplicateState = value; }
        }

        public eReturnView ReturnView
        {
            get { return m_iReturnView; }
            set { m_iReturnView = value; }
        }

        /// <summary>
        /// Win state captured when a building-hit failure shows the check-rubble view, or when
        /// replayImplosion starts a replay after a result.
        /// </summary>
        public dcCommon.eWinState OldWinState { get { return m_iOldWinState; } }

        public eResumeGameState ResumeGameState
        {
            get { return m_eResumeGameState; }
            set { m_eResumeGameState = value; }
        }

        public bool SkipFadeOut
        {
            get { return m_bSkipFadeOut; }
            set { m_bSkipFadeOut = value; }
        }

        public bool PaintActive
        {
            get { return m_bPaintActive; }
            set { m_bPaintActive = value; }
        }

        public bool PaintFrame
        {
            get { return m_bPaintFrame; }
            set { m_bPaintFrame = value; }
        }

        public bool AllowFrameScaling
        {
            get { return m_bAllowFrameScaling; }
            set { m_bAllowFrameScaling = value; }
        }

        public bool PannedView
        {
            get { return m_bPannedView; }
            set { m_bPannedView = value; }
        }

        public bool ResetTemplate
        {
            get { return m_bResetTemplate; }
            set { m_bResetTemplate = value; }
        }

        public bool LeScale
        {
            get { return m_bLeScale; }
            set { m_bLeScale = value; }
        }

        public bool LeDrag
        {
            get { return m_bLeDrag; }
            set { m_bLeDrag = value; }
        }

        public bool LeMove
        {
            get { return m_bLeMove; }
            set { m_bLeMove = value; }
        }

        public bool FrameScaled
        {
            get { return m_bFrameScaled; }
            set { m_bFrameScaled = value; }
        }

        /// <summary>
        /// Set while a frame is dragged or moved in MouseMove; MouseUp clears it and advances the
        /// move-frame tutorial step.
        /// </summary>
        public bool FrameMoved { get { return m_bFrameMoved; } }
        /// <summary>
        /// Set while rotating in MouseMove; MouseUp clears it and advances the rotate-frame
        /// tutorial step.
        /// </summary>
        public bool FrameRotated { get { return m_bFrameRotated; } }

        public bool ShowLeftEdge
        {
            get { return m_bShowLeftEdge; }
            set { m_bShowLeftEdge = value; }
        }

        public bool ShowRightEdge
        {
            get { return m_bShowRightEdge; }
            set { m_bShowRightEdge = value; }
        }

        public bool ShowMaterial
        {
            get { return m_bShowMaterial; }
            set { m_bShowMaterial = value; }
        }

        /// <summary>
        /// True from an editor MouseDown that got past the early checks until the next editor
        /// MouseUp or ResetEditorVars; the editor magnifier test in Update and Render reads it
        /// while painting.
        /// </summary>
        public bool TouchDown { get { return m_bTouchDown; } }

        public bool MagnifyFrame
        {
            get { return m_bMagnifyFrame; }
            set { m_bMagnifyFrame = value; }
        }

        public bool HoldValid
        {
            get { return m_bHoldValid; }
            set { m_bHoldValid = value; }
        }

        public bool MoveHeightLine
        {
            get { return m_bMoveHeightLine; }
            set { m_bMoveHeightLine = value; }
        }

        public bool MoveZoomLine
        {
            get { return m_bMoveZoomLine; }
            set { m_bMoveZoomLine = value; }
        }

        public bool EdgesShown
        {
            get { return m_bEdgesShown; }
            set { m_bEdgesShown = value; }
        }

        public bool EdgePressed
        {
            get { return m_bEdgePressed; }
            set { m_bEdgePressed = value; }
        }

        public bool ShouldRenderCross
        {
            get { return m_bRenderCross; }
            set { m_bRenderCross = value; }
        }

        public bool ShowEditorTutorial
        {
            get { return m_bShowEditorTutorial; }
            set { m_bShowEditorTutorial = value; }
        }

        public bool ShowChooseDifficulty
        {
            get { return m_bShowChooseDifficulty; }
            set { m_bShowChooseDifficulty = value; }
        }

        public bool InGame
        {
            get { return m_bInGame; }
            set { m_bInGame = value; }
        }

        public bool FlipButtons
        {
            get { return m_bFlipButtons; }
            set { m_bFlipButtons = value; }
        }

        /// <summary>
        /// While true, Reset returns early, LoadStart reports done at once, LoadEnd forwards to the
        /// open result view, and the update methods skip save writes and notifications.
        /// </summary>
        public bool ReplayImplosion
        {
            get { return m_bReplayImplosion; }
            set { m_bReplayImplosion = value; }
        }

        /// <summary>
        /// False on the frame a magnifier was just requested, while m_bMagnifierSkipFrame is set,
        /// so the lens appears one frame later. RenderMagnifyingGlass clears the skip flag at its
        /// end.
        /// </summary>
        public bool ShouldRenderMagnifier
        {
            get { return m_bRenderMagnifier && !m_bMagnifierSkipFrame; }
        }

        /// <summary>
        /// The editor frame under edit. MouseDown, MouseMove, MouseUp and updateEditor all change
        /// it, and each time it changes away from a frame that frame is stored in
        /// m_pLastSelectedFrame.
        /// </summary>
        public dcLeFrame SelectedFrame
        {
            get { return m_pSelectedFrame; }
            set { m_pSelectedFrame = value; }
        }

        public dcLeFrame DuplicateOldFrame
        {
            get { return m_pDuplicateOldFrame; }
            set { m_pDuplicateOldFrame = value; }
        }

        public dcLeFrame DuplicateNewFrame
        {
            get { return m_pDuplicateNewFrame; }
            set { m_pDuplicateNewFrame = value; }
        }

        public Body LeSelectedBody
        {
            get { return m_pLeSelectedBody; }
            set { m_pLeSelectedBody = value; }
        }

        /// <summary>
        /// The bomb under the finger during play. MouseDown sets it; MouseUp, ResignActive, Reset
        /// and LevelLoad clear it.
        /// </summary>
        public dcAiBomb SelectedBomb
        {
            get { return m_pSelectedBomb; }
            set { m_pSelectedBomb = value; }
        }

        public Vector2 DuplicateOffset
        {
            get { return m_vDuplicateOffset; }
            set { m_vDuplicateOffset = value; }
        }

        public Vector2 LeftEdge1Offset
        {
            get { return m_vLeftEdge1Offset; }
            set { m_vLeftEdge1Offset = value; }
        }

        public Vector2 LeftEdge2Offset
        {
            get { return m_vLeftEdge2Offset; }
            set { m_vLeftEdge2Offset = value; }
        }

        public Vector2 LeftEdge3Offset
        {
            get { return m_vLeftEdge3Offset; }
            set { m_vLeftEdge3Offset = value; }
        }

        public Vector2 RightEdge1Offset
        {
            get { return m_vRightEdge1Offset; }
            set { m_vRightEdge1Offset = value; }
        }

        public Vector2 RightEdge2Offset
        {
            get { return m_vRightEdge2Offset; }
            set { m_vRightEdge2Offset = value; }
        }

        public Vector2 RightEdge3Offset
        {
            get { return m_vRightEdge3Offset; }
            set { m_vRightEdge3Offset = value; }
        }

        public Vector2 ConcreteOffset
        {
            get { return m_vConcreteOffset; }
            set { m_vConcreteOffset = value; }
        }

        public Vector2 SteelOffset
        {
            get { return m_vSteelOffset; }
            set { m_vSteelOffset = value; }
        }

        public Vector2 ZoomTopMax
        {
            get { return m_vZoomTopMax; }
            set { m_vZoomTopMax = value; }
        }

        public Vector2 ZoomBottomMax
        {
            get { return m_vZoomBottomMax; }
            set { m_vZoomBottomMax = value; }
        }

        public bool ShowAchievementUpsell
        {
            get { return m_bShowAchieveUpsell; }
            set { m_bShowAchieveUpsell = value; }
        }
        #endregion

        #region Internal Variables
        private List<int> m_iTextureSkipList = new List<int>();

        /// <summary>
        /// Starts at NONE so bomb input works before the first detonation.
        /// </summary>
        private eDetonateState m_eDetonateState = eDetonateState.DEMOLITION_DETONATE_STATE_NONE;
        /// <summary>
        /// Defaults to WAIT; loadGameOptions overrides it only from a version-3 options file.
        /// </summary>
        private eFailPopupType m_eFailPopup = eFailPopupType.FAIL_POPUP_TYPE_WAIT;

        private Vector2 m_vDuplicateOffset = Vector2.Zero;
        private Vector2 m_vLeftEdge1Offset = Vector2.Zero;
        private Vector2 m_vLeftEdge2Offset = Vector2.Zero;
        private Vector2 m_vLeftEdge3Offset = Vector2.Zero;
        private Vector2 m_vRightEdge1Offset = Vector2.Zero;
        private Vector2 m_vRightEdge2Offset = Vector2.Zero;
        private Vector2 m_vRightEdge3Offset = Vector2.Zero;
        private Vector2 m_vZoomTopMax = Vector2.Zero;
        private Vector2 m_vZoomBottomMax = Vector2.Zero;

        /// <summary>
        /// Starts true. MouseUp and ResetEditorVars set it back to true unless the editor tutorial
        /// is at its welcome step.
        /// </summary>
        private bool m_bPaintActive = true;

        private Vector2 m_vConcreteOffset = Vector2.Zero;
        private Vector2 m_vSteelOffset = Vector2.Zero;
        /// <summary>
        /// Editor touch tracking in world units after GridSnap. m_vTouchDownOrg keeps the stroke
        /// start, m_vTouchMove holds the latest point, and m_vTouchDown is set to the latest point
        /// at the end of each MouseMove, so during the next move it holds the previous point.
        /// RenderCross and SnapToObjectPrecise read these values.
        /// </summary>
        private Vector2 m_vTouchDown = Vector2.Zero;
        private Vector2 m_vTouchMove = Vector2.Zero;
        /// <summary>
        /// Touch-down point in screen pixels, recorded by the editor MouseDown.
        /// </summary>
        private Vector2 m_vTouchDownScreen = Vector2.Zero;
        private Vector2 m_vTouchMoveScreen = Vector2.Zero;
        /// <summary>
        /// Centre of the editor grid region. SetupLoadedLevel sets it together with m_fLeGridWidth
        /// and m_fLeGridHeight, and RenderGrid draws around it.
        /// </summary>
        private Vector2 m_vLeGridPos = Vector2.Zero;
        /// <summary>
        /// Start of the current editor stroke. MouseMove measures paint length and direction from
        /// it, and RenderCross draws its first mark here.
        /// </summary>
        private Vector2 m_vTouchDownOrg = Vector2.Zero;
        /// <summary>
        /// World offset from the touched body's centre to the finger, taken at MouseDown. MouseMove
        /// subtracts it so a moved frame keeps its grip point instead of jumping its centre to the
        /// finger.
        /// </summary>
        private Vector2 m_vTouchDiff = Vector2.Zero;
        /// <summary>
        /// World point the editor magnifier centres on: the stroke end or touch point while
        /// painting, the touch point for the cross, or the selected frame's centre.
        /// </summary>
        private Vector2 m_vPaintMagnifyPos = Vector2.Zero;

        private byte[] m_fDuplicateOldColor = new byte[3];
        private byte[] m_fDuplicateNewColor = new byte[3];

        /// <summary>
        /// Save file used by SaveGameData and by every load of m_pSaveGame in this class.
        /// </summary>
        private string m_pSaveFilename = "dc_savegame.dat";

        private dcCommon.eWinState m_iOldWinState = dcCommon.eWinState.WIN_STATE_NONE;

        /// <summary>
        /// Lens position during FLIPPING and RETURNING. The swing helpers rewrite it every frame
        /// and return it as the new lens position.
        /// </summary>
        private Vector2 m_vCurMagnifierPos = Vector2.Zero;
        /// <summary>
        /// Latest touch position in screen pixels. MouseDown and MouseMove store it and, in the
        /// editor, put back the previous value when they reject the touch; releasing a bomb sets it
        /// to zero.
        /// </summary>
        private Vector2 m_vMousePos = Vector2.Zero;

        /// <summary>
        /// Shuffled playback order read by soundContact. m_iSoftSoundMasterArray on the next line
        /// is the fixed source it is shuffled from.
        /// </summary>
        private int[] m_iSoftSoundRandArray = new int[SOFT_SOUND_COUNT];
        private int[] m_iSoftSoundMasterArray = new int[SOFT_SOUND_COUNT];

        /// <summary>
        /// Two-element parameter buffers reused for DispatchMessage calls, so no array is created
        /// on each touch.
        /// </summary>
        private float[] m_fTempPoints = new float[2];
        private float[] m_fTempPoints2 = new float[2];

        /// <summary>
        /// Scratch rotation and vectors used by ConvertWorldToScreenCoords and the magnifier
        /// helpers. Because they are instance fields, those calls must not overlap.
        /// </summary>
        private Mat22 m_tempRotMat = new Mat22(0f);
        private Vector2 m_vTempExtents = Vector2.Zero;
        private Vector2 m_vTempWorldPos = Vector2.Zero;
        private Vector2 m_vTempMagVec = Vector2.Zero;
        #endregion

        #region Core Methods
        /// <summary>
        /// Returns the instance stored by createInstance, or null before that.
        /// </summary>
        public static syveTiaManager getInstance()
        {
            return g_instance;
        }

        /// <summary>
        /// Shutdown path. It autosaves the editor level, removes the trial temp file, saves or
        /// discards bomb positions, writes the save data and lets the downloads view clean up. Each
        /// step checks its own state, because Terminate can run from any screen, including before
        /// SetupLong has created the views.
        /// </summary>
        public override void Terminate()
        {
            // Skipped while the editor is still loading, while the temp editor file is being
            // restored, and during the tutorial; the autosave below also needs the full version.
            if (m_eGameMode == eGameMode.GAME_MODE_EDITOR && m_pLevelEditor != null && !m_pLevelEditor.isLoading() &&
                !m_bLoadingTempEditorFile && !m_pLevelEditor.isTutorialActive())
            {
                // autosave the map if we're in the editor, have a level loaded, and it's not when we're loading the editor.
                if (MainApp.getInstance.IsTrialMode() == false)
                {
                    m_pLevelEditor.Save(true);
                }
            }

            // Trial builds drop the temp editor file, and SetupLong only restores an editor
            // session from it in the full version.
            if (MainApp.getInstance.IsTrialMode())
            {
                FileIO.remove("editorTemp.phys");
            }

            // Bomb positions are handled only when a level is loaded, the main menu is not on top
            // and no detonation has started.
            if (m_pCommon != null && PhysicsView.getInstance().m_pCurrentLevel != null && ViewManager.getInstance().getCurrentView() != m_pMainMenu)
            {
                if (m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_NONE)
                {
                    if (m_eGameMode != eGameMode.GAME_MODE_EDITOR && m_eGameMode != eGameMode.GAME_MODE_TEST)
                    {
                        m_pCommon.saveBombPositions();
                    }
                    else if (m_pCommon.canUseSavedBombPos() == true)
                    {
                        // player restarted editor. don't save position.
                        FileIO.remove("ImplodeBombPosData.dat");
                    }
                }
            }

            // m_bInitialLoadDone is set once the save has been loaded or created, so a Terminate
            // before that point does not write a save that was never loaded.
            if (m_pCommon != null && m_bInitialLoadDone == true)
            {
                SaveGameData();
            }

            if (m_pDownloadListView != null)
            {
                m_pDownloadListView.performCleanupOnTerminate();
            }
        }

        public override void ReceiveMemoryWarning()
        {

        }

        /// <summary>
        /// Called when the app loses focus. It clears HUD input, releases a held bomb with the same
        /// two messages used at the end of a drag, pops views down to the physics view, resets the
        /// magnifier and pauses. m_bManualPaused records whether the player had already paused, so
        /// BecomeActive can leave the game paused.
        /// </summary>
        public override void ResignActive()
        {
            // unoccupy all our buttons
            if (EngineManager.Instance.GetHud() != null)
            {
                EngineManager.Instance.GetHud().ResetInput();
            }

            // No real touch exists here, so the released bomb is sent the fixed point (-20, -20).
            if (m_pSelectedBomb != null)
            {
                // deselect the bomb.
                m_fTempPoints[0] = -20.0f;
                m_fTempPoints[1] = -20.0f;
                PhysicsView.getInstance().m_pCurrentLevel.GetMessageDispatcher().DispatchMessage(0, -1, m_pSelectedBomb.UniqueId, 1, -1, 203, m_fTempPoints, 2);

                m_fTempPoints2[0] = -20.0f;
                m_fTempPoints2[1] = -20.0f;
                PhysicsView.getInstance().m_pCurrentLevel.GetMessageDispatcher().DispatchMessage(0, -1, m_pSelectedBomb.UniqueId, 1, -1, 201, m_fTempPoints2, 2);

                m_vMousePos.X = 0;
                m_vMousePos.Y = 0;

                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
            }
            m_pSelectedBomb = null;

            // Any swing animation is dropped so the magnifier starts fresh the next time a bomb is
            // held.
            m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;

            if (m_pCommon != null && m_pCommon.Paused)
            {
                // manually paused, don't un-pause when resumed.
                m_bManualPaused = true;
            }
            else
            {
                if (m_pCommon != null)
                {
                    // don't wanna do this for menu
                    m_pCommon.Paused = true;
                }

                // Runs even on menus, where m_pCommon may still be null; PausePhysics checks that
                // itself.
                PausePhysics();
            }

            // Acts only in editor mode, where it clears any half-finished drag, paint or rotation.
            ResetEditorVars();
        }

        /// <summary>
        /// Counterpart of ResignActive. It unpauses only when the player had not paused manually,
        /// and always clears m_bManualPaused afterwards. With bUpdateFromTrialMode it applies the
        /// full-version purchase: zones unlock, the save is written, the menu views are told and
        /// trial achievements are awarded. Offline achievements are awarded last on every call.
        /// </summary>
        public override void BecomeActive(bool bUpdateFromTrialMode)
        {
            if (m_pCommon != null)
            {
                if (m_bManualPaused == false)
                {
                    m_pCommon.Paused = false;
                    ResumePhysics();
                }
                m_bManualPaused = false;
            }

            if (bUpdateFromTrialMode == true)
            {
                m_bIsTrialMode = false;
                // UnlockZone reports through zoneId; the project list is refreshed only when that
                // value is non-zero and the list is on screen.
                int zoneId = 0;
                m_pCommon.m_pSaveGame.UnlockZone(ref zoneId);
                m_pCommon.m_pSaveGame.m_bTrialVersion = false;
                SaveGameData();

                if (zoneId != 0 && ViewManager.getInstance().getCurrentView() == m_pProjectSelectView)
                {
                    m_pProjectSelectView.updateScreen();
                }

                m_pMainMenu.onPurchaseFullVersion();
                m_pExitGameView.onPurchaseFullVersion();

                m_pAchievementManager.AwardTrialAchievements();
            }

            if (m_pAchievementManager != null && m_pAchievementManager.hasOfflineAchievements() == true)
            {
                m_pAchievementManager.AwardOfflineAchievements();
            }
        }

        public override void Accelerometer()
        {

        }

        /// <summary>
        /// Short first startup phase. It records trial mode, creates the HUD and registers it with
        /// the engine, then calls LoadStart once so the loading images are loaded and shown.
        /// Setting alpha to 0 straight after cancels the fade LoadStart began, so SetupLong starts
        /// from a hidden loader.
        /// </summary>
        public override void Setup()
        {
            // set it here so other parts of the game know that we're in trial.
            m_bIsTrialMode = MainApp.getInstance.IsTrialMode();

            m_pHudView = dcHudView.createInstance();
            EngineManager.Instance.SetHud(m_pHudView);
            LoadStart();
            m_pHudView.LoadingView.setAlpha(0.0f);
            m_fAlphaLoad = 0.0f;
        }

        /// <summary>
        /// Long startup phase, run after Setup. It loads global images, creates the shared managers
        /// and every view, loads the view configs needed everywhere, reads the options file, and
        /// then picks a start path. In order: a leftover editorTemp.phys reopens the editor (full
        /// version only), else a tombstone state restores the level or the menu, else the main menu
        /// opens. Music for gameplay is loaded last.
        /// </summary>
        public override void SetupLong()
        {
            loadImages();
            m_pHudView.Setup();

            m_pCommon = dcCommon.createInstance();
            m_pZoneManager = dcZoneManager.createInstance();
            m_pAchievementManager = dcAchievementManager.createInstance();

            m_pPauseView = Implode.PauseView.createInstance();
            m_pOptionsView = Implode.OptionsView.createInstance();
            m_pAboutView = Implode.AboutView.createInstance();
            m_pClearedView = dcClearedPopupView.createInstance();
            m_pFailedView = dcFailedPopupView.createInstance();
            m_pRecordsView = dcRecordsMainView.createInstance();
            m_pMyRecordsView = dcMyRecordsView.createInstance();
            m_pProjectSelectView = dcSelectProjectView.createInstance();
            m_pMagnifyingGlass = dcMagnifyingGlassView.createInstance();
            m_pNotificationPopup = dcNotificationPopup.createInstance();
            m_pGenericPopupView = dcGenericPopupView.createInstance();
            m_pOnlineLeaderboardView = Implode.OnlineLeaderboardView.createInstance();
            m_pTipsView = dcTipsView.createInstance();
            m_pCheckRubbleView = dcCheckRubbleView.createInstance();
            m_pBehindPhysicsHud = dcBehindPhysicsHud.createInstance();
            m_pReportConcernView = dcReportConcernView.createInstance();
            m_pZoneSelectorView = dcZoneSelectorView.createInstance();
            m_pMainMenu = dcMainMenuView.createInstance();
            m_pAchievementsView = dcAchievementsView.createInstance();

            m_pLevelEditor = dcLevelEditor.createInstance();
            m_pDownloadListView = dcBrowseZoneView.createInstance();
            m_pEditorSettingsPopup = dcEditorSettingsPopup.createInstance();
            m_pChooseTemplateView = dcChooseTemplateView.createInstance();
            m_pExitGameView = dcExitGameView.createInstance();
            LoadHudView(m_pExitGameView, EngineManager.Instance.getUiConfigFilename(28));
            LoadHudView(m_pNotificationPopup, EngineManager.Instance.getUiConfigFilename(22));
            // The upsell popup exists only in trial mode, so m_pUpsellPopup stays null in the full
            // version.
            if (MainApp.getInstance.IsTrialMode() == true)
            {
                m_pUpsellPopup = dcUpsellPopup.createInstance();
                LoadHudView(m_pUpsellPopup, EngineManager.Instance.getUiConfigFilename(29));
            }
            // Trial achievements stored earlier are granted once the full version is running.
            if (m_pAchievementManager.hasTrialAchievements() == true && MainApp.getInstance.IsTrialMode() == false)
            {
                m_pAchievementManager.AwardTrialAchievements();
            }

            loadGameOptions();
            loadFunctions();

            if (FileIO.fileExists("editorTemp.phys") && !MainApp.getInstance.IsTrialMode())
            {
                setGameMode(eGameMode.GAME_MODE_EDITOR);

                // Load(null, null, true) reads the temp editor file. On success LevelLoad later
                // sees m_bLoadingTempEditorFile and finishes setup through
                // SetupLoadedTempEditorFile; on failure the menu path below runs instead.
                if (m_pLevelEditor.Load(null, null, true) == true)
                {
                    m_pCommon.LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
                    m_pCommon.CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
                    m_bLoadingTempEditorFile = true;
                }
                else
                {
                    // go to menus as a last resort
                    setGameMode(eGameMode.GAME_MODE_NORMAL);
                    loadMenuAssets();
                    PhysicsView.getInstance().setState(PhysicsView.eGameState.STATE_NORMAL);
                    SetupLoadedMenuLevel();
                    ViewManager.getInstance().pushView(m_pMainMenu, true);
                }
            }
            else if (m_pTombstoneState != null)
            {
                // Read before restoring, because the tombstone was saved under the trial state of
                // that earlier run.
                bool bIsTrialMode = m_pTombstoneState.TrialMode;

                // getTombstoneState writes 1 for normal play with a level loaded, 2 for a test run
                // and 0 otherwise. Only 1 restores a level here; 0 and 2 land on the main menu,
                // and 2 is acted on only in SetupLoadedTempEditorFile when the temp editor path
                // runs.
                if (m_pTombstoneState.State == 1)
                {
                    // wasn't in editor or test editor.
                    SetupTombStonedLevel();
                }
                else
                {
                    loadMenuAssets();
                    PhysicsView.getInstance().setState(PhysicsView.eGameState.STATE_NORMAL);
                    SetupLoadedMenuLevel();
                    ViewManager.getInstance().pushView(m_pMainMenu, true);
                }

                // A tombstone saved in a trial but resumed in the full version applies the upgrade
                // the same way BecomeActive does.
                if (bIsTrialMode == true && MainApp.getInstance.IsTrialMode() == false)
                {
                    m_bIsTrialMode = false;
                    int zoneId = 0;
                    m_pCommon.m_pSaveGame.UnlockZone(ref zoneId);
                    m_pCommon.m_pSaveGame.m_bTrialVersion = false;
                    SaveGameData();

                    m_pAchievementManager.AwardTrialAchievements();
                }
            }
            else
            {
                loadMenuAssets();
                PhysicsView.getInstance().setState(PhysicsView.eGameState.STATE_NORMAL);
                SetupLoadedMenuLevel();
                ViewManager.getInstance().pushView(m_pMainMenu, true);
            }

            m_fAlphaLoad = 0.0f;

            EngineManager.Instance.GetAudioManager().LoadMusic(AudioConstants.AUDIO_MUSIC_BGM_GAMEPLAY);
        }

        /// <summary>
        /// Per-frame update. Nothing runs until PhysicsView is in its normal state. It turns buffer
        /// swapping back on (unloadLevel and LoadEnd in TEST_SAVE turn it off) except while
        /// unloading or taking a screenshot, decides whether the magnifier should show, runs the
        /// mode's own update, and finally updates both HUDs and the view stack.
        /// </summary>
        public override void Update(float fElapsedTime)
        {
            PhysicsView pView = PhysicsView.getInstance();
            if (pView.isNormalState() == false)
            {
                return;
            }

            if (m_eGameMode != eGameMode.GAME_MODE_UNLOADING_LEVEL &&
                   m_eGameMode != eGameMode.GAME_MODE_SCREENSHOT &&
                   pView.SwapBuffers == false)
            {
                PhysicsView.getInstance().SwapBuffers = true;
            }

            // In play the magnifier shows only while a bomb is held and either the bomb is above y
            // 0 or the touch X is past 75; Render uses the same test to push or pop the magnifier
            // view.
            if (m_bInGame == true && m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                if (m_pSelectedBomb != null)
                {
                    if (m_pSelectedBomb.GetPosition().Y > 0.0f || m_vMousePos.X > MIN_BOMB_MAGNIFY_POS_Y)
                    {
                        m_bRenderMagnifier = true;
                    }
                    else
                    {
                        m_bRenderMagnifier = false;
                    }
                }
                else
                {
                    m_bRenderMagnifier = false;
                }
            }
            else if (m_eGameMode == eGameMode.GAME_MODE_EDITOR)
            {
                // Editor magnifier: shown while painting a frame, or once the 500 wait has passed
                // for the cross or for a magnified frame. Render repeats this condition.
                if ((m_bPaintActive == true && m_bTouchDown == true && m_pSelectedFrame != null && m_bPaintFrame == true) ||
                    ((m_bRenderCross == true && m_fMagnifierDelay >= INPUT_WAIT_TIME) ||
                     (m_bMagnifyFrame == true && m_pSelectedFrame != null && m_fMagnifierDelay >= INPUT_WAIT_TIME)))
                {
                    // When the editor was already at the 50-frame limit before this stroke
                    // started, the magnifier stays off; Render shows the max-frames popup instead.
                    if (m_pLevelEditor.GetFrameCount() == 50 && m_iFrameCountBeforePaint == 50)
                    {
                        m_bRenderMagnifier = false;
                    }
                    else
                    {
                        m_bRenderMagnifier = true;
                    }
                }
                else
                {
                    m_bRenderMagnifier = false;
                }

                RenderSelectedBounds();
            }

            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_NORMAL:
                    // Official levels go through updateNormal, which writes progress to the save
                    // game; custom and downloaded levels go through updateCustomGame.
                    if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
                    {
                        updateNormal(fElapsedTime);
                    }
                    else
                    {
                        // custom or download
                        updateCustomGame(fElapsedTime);
                    }
                    break;
                case eGameMode.GAME_MODE_EDITOR:
                    updateEditor(fElapsedTime);
                    break;
                case eGameMode.GAME_MODE_TEST:
                    updateTestEditor(fElapsedTime);
                    break;
                // Render sets m_bScreenshotTaken after the editor captures its screenshot, so the
                // unload here happens on the following Update and ends on the custom level list.
                case eGameMode.GAME_MODE_SCREENSHOT:
                    if (m_bScreenshotTaken)
                    {
                        m_bScreenshotTaken = false;

                        // go back to title screen, unload stuff
                        unloadLevel();
                        loadMenuAssets();
                        setGameMode(eGameMode.GAME_MODE_NORMAL);

                        // jump to custom map list
                        m_pProjectSelectView.switchToCustomList();
                        ViewManager.getInstance().pushView(m_pProjectSelectView, true);
                    }
                    break;
                // Saves the level and prepares the screenshot. LoadBombPos asks the next
                // SetupLoadedLevel to restore saved bomb positions.
                case eGameMode.GAME_MODE_TEST_SAVE:
                    FileIO.remove("editorTemp.phys");
                    m_pLevelEditor.Save();
                    m_pLevelEditor.setupForScreenshot();

                    getInstance().getAchievementMgr().awardAchievement(dcAchievementManager.eAchievement.ACHV_CREATE_A_LEVEL);

                    m_pCommon.LoadBombPos = true;
                    break;
                // The hold that unloadLevel started ends here, restoring the mode that was active
                // before the unload.
                case eGameMode.GAME_MODE_UNLOADING_LEVEL:
                    m_eGameMode = m_eLastGameMode;
                    break;
                // Views are popped down to the physics view first so the project list opens
                // straight on top of it; the two download cases below push without popping.
                case eGameMode.GAME_MODE_RETURNING_TO_PROJSELECT:
                    ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                    unloadLevel();
                    loadMenuAssets();
                    m_eGameMode = eGameMode.GAME_MODE_NORMAL;
                    ViewManager.getInstance().pushView(m_pProjectSelectView, true);
                    break;
                case eGameMode.GAME_MODE_RETURNING_TO_DOWNLOADSLIST:
                    unloadLevel();
                    loadMenuAssets();
                    m_eGameMode = eGameMode.GAME_MODE_NORMAL;
                    ViewManager.getInstance().pushView(m_pDownloadListView, true);
                    break;
                // Pushes the downloads list and then the project view on top of it, set to the
                // download list and to the zone and level just played, so backing out of the
                // project view lands on the list.
                case eGameMode.GAME_MODE_RETURNING_TO_DOWNLOAD_PROJ_SELECT:
                    unloadLevel();
                    loadMenuAssets();
                    m_eGameMode = eGameMode.GAME_MODE_NORMAL;
                    ViewManager.getInstance().pushView(m_pDownloadListView, true);
                    m_pProjectSelectView.switchToDownloadList();
                    m_pProjectSelectView.returningFromGame();
                    m_pProjectSelectView.setCurrentZone(m_pCommon.getCurrentZone());
                    m_pProjectSelectView.setCurrentLevel(m_pCommon.getCurrentLevelId());
                    ViewManager.getInstance().pushView(m_pProjectSelectView, true);
                    break;
            }

            m_pHudView.Update(fElapsedTime);
            m_pBehindPhysicsHud.Update(fElapsedTime);

            ViewManager.getInstance().Update(fElapsedTime);
        }

        /// <summary>
        /// End-of-level logic for official levels. Once detonation is COMPLETE and no win state is
        /// set, it updates the timer and building height each frame until checkEndConditions is
        /// true. Then it either records a clear (grade, high score, zone unlocks, achievements,
        /// save) and shows the cleared view, or shows the failed view. A building hit takes the
        /// separate branch at the end, which waits for the fail delay. During a replay nothing is
        /// written to the save and the replay covers are taken down.
        /// </summary>
        public void updateNormal(float fElapsedTime)
        {
            PhysicsView pView = PhysicsView.getInstance();
            itlPhysicsLevel pLevel = pView.m_pCurrentLevel;

            // renders blast between building and wall.
            renderFailAnim(fElapsedTime, pLevel);

            if (m_bInGame == true && pLevel != null && m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE && m_pCommon.WinState == dcCommon.eWinState.WIN_STATE_NONE)
            {
                // check stabilization %, if above a threshold, we've won.
                m_pCommon.UpdateEndTimer(fElapsedTime, m_pHudView.GetTimerText());
                m_pCommon.calculateBuildingHeight();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
                m_pHudView.updateHeightText();

                if (m_pCommon.checkEndConditions() == true)
                {
                    bool bRenderNotification = true;

                    if (m_pCommon.checkWinConditions() == true)
                    {
                        // A replay keeps the earlier result; recomputing is skipped and the
                        // notification type is set to none, so no notification follows a replay.
                        if (m_bReplayImplosion == false)
                        {
                            // only run this when the normal level load ends.
                            m_pCommon.calculateGeneralPoints();
                        }
                        else
                        {
                            m_pCommon.NotificationType = dcCommon.eNotificationType.NOTIFICATION_NONE;
                        }

                        // In cheat mode the level still clears but nothing is recorded; see the
                        // else branch further down.
                        if (m_pCommon.CheatModeOn == false)
                        {
                            int iUnlockedZonesCount = 0;

                            int oldGrade = 0;

                            if (m_bReplayImplosion == false)
                            {
                                // UnlockLevel returns the save record for this level's hash.
                                // LevelClearMessage is reset to -1, the value the later checks
                                // treat as no message chosen yet.
                                dcSaveGame.dcSaveLevel saveLevel = m_pCommon.m_pSaveGame.UnlockLevel(pView.getLevelHash());
                                saveLevel.levelState = (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE;
                                m_pCommon.LevelClearMessage = -1;

                                oldGrade = saveLevel.levelGrade;

                                // The grade is only recomputed when the score beats the stored
                                // best, so a weaker run never lowers the saved grade.
                                if (saveLevel.highestScoreAchieved < m_pCommon.LevelScore)
                                {
                                    saveLevel.highestScoreAchieved = m_pCommon.LevelScore;
                                    saveLevel.levelGrade = m_pCommon.determineLevelGrade();
                                    m_pCommon.LevelClearMessage = TextConstants.TEXT_HIGH_SCORE;
                                }

                                // Score totals are recalculated, then UnlockZone fills
                                // iUnlockedZonesCount, where zero means nothing new opened. The
                                // save is written straight after.
                                m_pCommon.m_pSaveGame.calculateScoreInfo();
                                m_pCommon.m_pSaveGame.UnlockZone(ref iUnlockedZonesCount);
                                SaveGameData();

                                if (iUnlockedZonesCount != 0)
                                {
                                    // In trial mode the unlock message appears only while the
                                    // count is at most 2; the full version always shows it.
                                    if (MainApp.getInstance.IsTrialMode() == false || iUnlockedZonesCount <= 2)
                                    {
                                        m_pCommon.LevelClearMessage = TextConstants.TEXT_ZONE_UNLOCKED;

                                        // unlocked more zones, test for unlock more zone achievement
                                        if (iUnlockedZonesCount == 4)
                                        {
                                            m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_4_ZONES_UNLOCKED);
                                        }
                                        else if (iUnlockedZonesCount == 6)
                                        {
                                            m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_6_ZONES_UNLOCKED);
                                        }
                                        else if (iUnlockedZonesCount == 8)
                                        {
                                            m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_8_ZONES_UNLOCKED);
                                        }
                                        else if (iUnlockedZonesCount == 10)
                                        {
                                            m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_10_ZONES_UNLOCKED);
                                        }
                                        else if (iUnlockedZonesCount == 12)
                                        {
                                            m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_12_ZONES_UNLOCKED);
                                        }
                                        else if (iUnlockedZonesCount == 15)
                                        {
                                            m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_15_ZONES_UNLOCKED);
                                        }
                                    }
                                }

                                if (m_pCommon.LevelClearMessage == -1 && m_pCommon.Difficulty != dcCommon.eDifficulty.DIFFICULTY_EXPERT)
                                {
                                    // set this to remind the player that they just cleared an easy/normal level.
                                    // maybe they'd like to challenge themselves?
                                    m_pCommon.LevelClearMessage = TextConstants.TEXT_HARDER_DIFFICULTIES;
                                }

                                // Exact counts again: the first and the tenth completed level each
                                // award once.
                                if (m_pCommon.m_pSaveGame.getTotalLevelsCompleted() == 1)
                                {
                                    m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_BLEW_UP_ONE_BUILDING);
                                }
                                else if (m_pCommon.m_pSaveGame.getTotalLevelsCompleted() == 10)
                                {
                                    m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_BLEW_UP_TEN_BUILDINGS);
                                }

                                // A level grade of 0 together with a total S-grade count of
                                // exactly one awards the first-A+ achievement on that clear.
                                if (saveLevel.levelGrade == 0 && m_pCommon.m_pSaveGame.getTotalSGradeCount() == 1)
                                {
                                    m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_FIRST_APLUS);
                                }
                            }

                            // Replays end here: the notification is skipped, and the black
                            // background and HUD cover used for the replay are taken down, closing
                            // the check-rubble view if it is on top.
                            if (m_bReplayImplosion == true)
                            {
                                bRenderNotification = false;
                                m_bReplayImplosion = false;
                                m_pHudView.toggleBlackBg(false);
                                m_pHudView.toggleHudCover(true);
                                if (ViewManager.getInstance().getCurrentView() == m_pCheckRubbleView)
                                {
                                    m_pCheckRubbleView.close();
                                }
                            }

                            m_pCommon.Paused = true;
                            ViewManager.getInstance().pushView(m_pClearedView, true);

                            // Trial players who have completed 7 or more levels of zone 2 get the
                            // upsell popup rather than a notification.
                            if (MainApp.getInstance.IsTrialMode() == true && m_pCommon.m_pSaveGame.getZoneLevelsCompleted(2) >= 7)
                            {
                                // pop upsell
                                if (m_pGenericPopupView != null)
                                {
                                    ViewManager.getInstance().pushView(m_pUpsellPopup, false);
                                }
                            }
                            else if (bRenderNotification == true)
                            {
                                m_pCommon.determineNotificationText(iUnlockedZonesCount, oldGrade);

                                // Counts unlocked zones (zone ids start at 1) whose 10 levels all
                                // have an S grade, and awards at the exact totals 4, 6, 8, 10 and
                                // 12.
                                if (m_pCommon.NotificationType == dcCommon.eNotificationType.NOTIFICATION_ALL_ZONE_PROJECTS_S_GRADE)
                                {
                                    int sGradeCount = 0;
                                    for (int i = 0; i < m_pCommon.m_pSaveGame.getZoneUnlockCount(); ++i)
                                    {
                                        if (m_pCommon.m_pSaveGame.getZoneSGradeCount(i + 1) == 10)
                                        {
                                            ++sGradeCount;
                                        }
                                    }

                                    if (sGradeCount == 4)
                                    {
                                        m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_4_ZONES_ALL_APLUS);
                                    }
                                    else if (sGradeCount == 6)
                                    {
                                        m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_6_ZONES_ALL_APLUS);
                                    }
                                    else if (sGradeCount == 8)
                                    {
                                        m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_8_ZONES_ALL_APLUS);
                                    }
                                    else if (sGradeCount == 10)
                                    {
                                        m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_10_ZONES_ALL_APLUS);
                                    }
                                    else if (sGradeCount == 12)
                                    {
                                        m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_12_ZONES_ALL_APLUS);
                                    }
                                }
                                else if (m_pCommon.NotificationType == dcCommon.eNotificationType.NOTIFICATION_EVERY_PROJECT_S_GRADE)
                                {
                                    m_pAchievementManager.awardAchievement(dcAchievementManager.eAchievement.ACHV_15_ZONES_ALL_APLUS);
                                }
                            }

                            // Set from outside through ShowAchievementUpsell and consumed here
                            // once; the upsell view is pushed unless it is already on top.
                            if (m_bShowAchieveUpsell == true)
                            {
                                m_bShowAchieveUpsell = false;
                                m_pUpsellPopup.setPopupState(dcUpsellPopup.eUpsellState.UPSELL_STATE_ACHIEVEMENTS);
                                if (ViewManager.getInstance().getCurrentView() != m_pUpsellPopup)
                                {
                                    ViewManager.getInstance().pushView(m_pUpsellPopup, true);
                                }
                            }
                        }
                        else
                        {
                            m_pCommon.LevelClearMessage = TextConstants.TEXT_CHEAT_NO_HIGH_SCORE;
                            m_bReplayImplosion = false;
                            m_pCommon.Paused = true;
                            ViewManager.getInstance().pushView(m_pClearedView, true);
                        }

                        // The extra success sound plays when a notification is pending; replays
                        // cleared it above, so they get the normal sound.
                        if (m_pCommon.NotificationType != dcCommon.eNotificationType.NOTIFICATION_NONE)
                        {
                            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_EXTRA);
                        }
                        else
                        {
                            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_NORMAL);
                        }
                    }
                    else
                    {
                        // fail
                        if (m_bReplayImplosion == true)
                        {
                            m_bReplayImplosion = false;
                            m_pHudView.toggleBlackBg(false);
                            m_pHudView.toggleHudCover(true);
                            if (ViewManager.getInstance().getCurrentView() == m_pCheckRubbleView)
                            {
                                m_pCheckRubbleView.close();
                            }
                        }

                        // Failure after the rubble settled: the game pauses and the failed view
                        // goes on top.
                        m_pCommon.Paused = true;
                        ViewManager.getInstance().pushView(m_pFailedView, true);
                    }

                    // Only runs that were not replays and that left a notification push the
                    // notification popup, on top of the result view.
                    if (bRenderNotification == true && m_pCommon.NotificationType != dcCommon.eNotificationType.NOTIFICATION_NONE)
                    {
                        ViewManager.getInstance().pushView(m_pNotificationPopup, true);
                    }
                }
            }
            else if (m_bInGame == true && pLevel != null && m_pCommon.WinState == dcCommon.eWinState.WIN_STATE_FAIL_HIT_BUILDING)
            {
                // Building-hit failure: the height display keeps updating while renderFailAnim
                // counts m_fFailDelayTime down from the 1000 set in CustomAction.
                m_pCommon.calculateBuildingHeight();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
                m_pHudView.updateHeightText();

                // Setting the delay back to 1000 below also restarts the explosion countdown in
                // renderFailAnim.
                if (m_fFailDelayTime <= 0.0f)
                {
                    if (m_eFailPopup == eFailPopupType.FAIL_POPUP_TYPE_QUICK)
                    {
                        // show popup immediately

                        // setting this stops there from being another failed screen.
                        m_fFailDelayTime = 1000.0f;

                        // During a replay the quick popup is not pushed.
                        if (m_bReplayImplosion == false)
                        {
                            m_pCommon.Paused = true;
                            ViewManager.getInstance().pushView(m_pFailedView, true);
                        }
                    }
                    else if (ViewManager.getInstance().getCurrentView() != m_pCheckRubbleView && m_bShowedHudCoverFail == false)
                    {
                        // WAIT style: remember the win state, hide the HUD behind its cover and
                        // push the check-rubble view. m_bShowedHudCoverFail keeps this from
                        // repeating until Reset clears it.
                        m_iOldWinState = m_pCommon.WinState;

                        // setting this stops there from being another failed screen.
                        m_fFailDelayTime = 1000.0f;
                        m_bShowedHudCoverFail = true;

                        m_pHudView.toggleHudCover(false);
                        ViewManager.getInstance().pushView(m_pCheckRubbleView, false);
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame editor work. It times the material swap, places the rotation ring and edge
        /// buttons on the selected frame, updates the frame counter and the pass-height and
        /// zoom-slider buttons, advances the magnifier and unselect delays, runs the tutorial and
        /// steps the duplicate flash sequence. All its timers use the physics time step rather than
        /// the passed elapsed time.
        /// </summary>
        public void updateEditor(float fElapsedTime)
        {
            PhysicsView pView = PhysicsView.getInstance();
            itlPhysicsLevel pLevel = pView.m_pCurrentLevel;

            // Replaces the parameter with the fixed physics step, so every editor timer below,
            // including FlashFrame, advances by the same amount each frame.
            fElapsedTime = PhysicsView.getInstance().getTimeStepMS();

            if (m_bSwapMaterial == true)
            {
                if (m_fSwapMaterialTime < SWAP_MATERIAL_TIME)
                {
                    m_fSwapMaterialTime += fElapsedTime;
                }
                else
                {
                    m_bSwapMaterial = false;
                }
            }

            // Ring shown around the selected frame. It is hidden while painting or when nothing is
            // selected, and during the tutorial it is left alone until the move-frame step.
            itrUIObjectImage pUIImage = m_pHudView.ImgRotatedCircle;
            if (pUIImage != null)
            {
                if (m_pLevelEditor.isTutorialActive() == false || (m_pLevelEditor.isTutorialActive() == true && m_pLevelEditor.getTutorialState() >= dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME))
                {
                    if (m_pSelectedFrame != null && m_bPaintFrame == false)
                    {
                        pUIImage.setHidden(false);

                        int screenPosX = 0;
                        int screenPosY = 0;
                        // Converts the frame centre to screen pixels so the ring and edge buttons
                        // sit on it whatever the camera position and zoom.
                        ConvertWorldToScreenCoords(pLevel.GetCamera().m_viewCenter, pLevel.GetCamera().m_fCameraZoom, m_pSelectedFrame.GetBody().GetPosition().X, m_pSelectedFrame.GetBody().GetPosition().Y, ref screenPosX, ref screenPosY);

                        pUIImage.setRotation(MathHelper.ToRadians(m_pSelectedFrame.GetBody().GetAngle()) - 90.0f);
                        pUIImage.setPosition(new Vector2((float)screenPosX, (float)screenPosY));

                        // A hold on the frame opens the edge buttons, unless the tutorial has not
                        // reached the end-cap step, in which case the hold is dropped.
                        if (m_bHold == true && m_bLeDrag == false)
                        {
                            if (m_pLevelEditor.isTutorialActive() == false || (m_pLevelEditor.isTutorialActive() == true && m_pLevelEditor.getTutorialState() >= dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CHANGE_ENDCAPS))
                            {
                                ShowEdges(new Vector2((float)screenPosX, (float)screenPosY), Vector2.Zero);
                            }
                            else
                            {
                                // still selecting frame....
                                m_bHold = false;
                            }
                        }
                    }
                    else
                    {
                        pUIImage.setHidden(true);
                        HideEdges();
                    }
                }
            }

            itrUIObjectText pText = m_pHudView.TxtFramesUsed;
            if (pText != null)
            {
                // Shows frames used out of the 50 allowed under the blocks label, for example
                // 12/50.
                pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BLOCKS) + "\n" + m_pLevelEditor.GetFrameCount() + "/50");
            }

            // Keeps the height-line button horizontally lined up with the pass line as the camera
            // moves; only its X changes.
            itrUIObjectImage pPassLineImage = m_pBehindPhysicsHud.PassLineImg;
            itrUIObjectButton pHeightButton = m_pHudView.BtnHeightLine;
            if (pPassLineImage != null && pHeightButton != null)
            {
                int screenPosX = 0;
                int screenPosY = 0;

                ConvertWorldToScreenCoords(pLevel.GetCamera().m_viewCenter, pLevel.GetCamera().m_fCameraZoom, pPassLineImage.getPosition().X, pPassLineImage.getPosition().Y, ref screenPosX, ref screenPosY);

                pHeightButton.setPosition(new Vector2((float)screenPosX, pHeightButton.getPosition().Y));
            }

            // change zoom button based on zoom level
            if (m_bMoveZoomLine == false)
            {
                // The zoom slider follows the camera unless the player is dragging it. Example:
                // default zoom 1, twice zoom 2 and current zoom 1.5 give a fraction of 0.5; with
                // the slider running from X 100 to 300 the button goes to 200.
                itrUIObjectButton pZoomButton = m_pHudView.BtnSliderBottom;
                if (pZoomButton != null)
                {
                    float cameraZoomDiff = m_pCommon.LevelTwiceZoom - m_pCommon.LevelDefaultZoom;
                    float curZoomDiff = pLevel.GetCamera().m_fCameraZoom - m_pCommon.LevelDefaultZoom;
                    float cameraZoomPer = curZoomDiff / cameraZoomDiff;
                    float zoomDist = m_vZoomTopMax.X - m_vZoomBottomMax.X;
                    float zoomOffset = cameraZoomPer * zoomDist;
                    pZoomButton.setPosition(new Vector2(zoomOffset + m_vZoomBottomMax.X, pZoomButton.getPosition().Y));
                }
            }

            // The wait counts up only while the cross or the frame magnifier is requested;
            // MouseDown resets it to 0.
            if (m_bRenderCross == true || m_bMagnifyFrame == true)
            {
                if (m_fMagnifierDelay < INPUT_WAIT_TIME)
                {
                    m_fMagnifierDelay += fElapsedTime;
                }
            }

            // wait a bit before removing the frame
            if (m_pHudView.GetTouchCount() == 1 && m_bShouldUnselect == true && m_fUnselectDelay < INPUT_WAIT_TIME)
            {
                // Unselect after a single-finger touch on empty space: once 500 has built up, the
                // current frame moves to m_pLastSelectedFrame and is deselected. A second finger
                // cancels the pending unselect instead.
                m_fUnselectDelay += fElapsedTime;
                if (m_fUnselectDelay >= INPUT_WAIT_TIME)
                {
                    m_pLastSelectedFrame = m_pSelectedFrame;

                    m_pSelectedFrame.ChangeUnSelected();
                    HideEdges();
                    m_pSelectedFrame = null;
                    m_pLeSelectedBody = null;
                    m_bShouldUnselect = false;
                }
            }
            else if (m_pHudView.GetTouchCount() > 1 && m_bShouldUnselect == true)
            {
                // don't deselect if the user's scaling with two fingers
                m_bShouldUnselect = false;
            }

            // do tutorial stuff
            m_pLevelEditor.updateEditorTutorial(fElapsedTime);

            // do level resetting/duplicating stuff
            switch (m_iDuplicateState)
            {
                // Each BEFORE state waits for the duplicate code to set its frame reference, then
                // resets the timer and flash flag for two fresh passes.
                case eDuplicateState.DUPLICATE_STATE_BEFORE_1:
                    if (m_pDuplicateOldFrame != null)
                    {
                        m_fDuplicateStateTimer = 0.0f;
                        m_iDuplicateState = eDuplicateState.DUPLICATE_STATE_1;
                        m_bDuplicateFlash = false;
                    }
                    break;
                case eDuplicateState.DUPLICATE_STATE_1:
                    // Two FlashFrame passes on the old frame: when the first finishes the frame is
                    // set selected and the timer restarts; when the second finishes the frame
                    // stays selected only if it is still the selected frame, and the sequence
                    // moves on to the new frame.
                    if (m_pDuplicateOldFrame != null && FlashFrame(m_pDuplicateOldFrame, fElapsedTime, true) == true)
                    {
                        if (m_bDuplicateFlash == false)
                        {
                            m_pDuplicateOldFrame.ChangeSelected();
                            m_bDuplicateFlash = true;
                            m_fDuplicateStateTimer = 0.0f;
                        }
                        else
                        {
                            if (m_pSelectedFrame != m_pDuplicateOldFrame)
                            {
                                m_pDuplicateOldFrame.ChangeUnSelected();
                            }
                            else
                            {
                                m_pDuplicateOldFrame.ChangeSelected();
                            }

                            m_pDuplicateOldFrame = null;
                            m_iDuplicateState = eDuplicateState.DUPLICATE_STATE_BEFORE_2;
                            m_fDuplicateStateTimer = 0.0f;
                            m_bDuplicateFlash = false;
                        }
                    }
                    break;
                case eDuplicateState.DUPLICATE_STATE_BEFORE_2:
                    if (m_pDuplicateNewFrame != null)
                    {
                        m_fDuplicateStateTimer = 0.0f;
                        m_iDuplicateState = eDuplicateState.DUPLICATE_STATE_2;
                        m_bDuplicateFlash = false;
                    }
                    break;
                // The new frame gets two pairs of passes, states 2 and 3; after the first pass of
                // each pair it is shown unselected.
                case eDuplicateState.DUPLICATE_STATE_2:
                    if (m_pDuplicateNewFrame != null && FlashFrame(m_pDuplicateNewFrame, fElapsedTime, false) == true)
                    {
                        if (m_bDuplicateFlash == false)
                        {
                            m_pDuplicateNewFrame.ChangeUnSelected();
                            m_bDuplicateFlash = true;
                            m_fDuplicateStateTimer = 0.0f;
                        }
                        else
                        {
                            m_pDuplicateNewFrame.ChangeSelected();
                            m_iDuplicateState = eDuplicateState.DUPLICATE_STATE_BEFORE_3;
                            m_fDuplicateStateTimer = 0.0f;
                            m_bDuplicateFlash = false;
                        }
                    }
                    break;
                case eDuplicateState.DUPLICATE_STATE_BEFORE_3:
                    if (m_pDuplicateNewFrame != null)
                    {
                        m_fDuplicateStateTimer = 0.0f;
                        m_iDuplicateState = eDuplicateState.DUPLICATE_STATE_3;
                        m_bDuplicateFlash = false;
                    }
                    break;
                case eDuplicateState.DUPLICATE_STATE_3:
                    if (m_pDuplicateNewFrame != null && FlashFrame(m_pDuplicateNewFrame, fElapsedTime, false) == true)
                    {
                        if (m_bDuplicateFlash == false)
                        {
                            m_pDuplicateNewFrame.ChangeUnSelected();
                            m_bDuplicateFlash = true;
                            m_fDuplicateStateTimer = 0.0f;
                        }
                        else
                        {
                            // get rid of the red
                            if (m_pSelectedFrame != m_pDuplicateNewFrame)
                            {
                                m_pDuplicateNewFrame.ChangeUnSelected();
                            }
                            else
                            {
                                m_pDuplicateNewFrame.ChangeSelected();
                            }

                            m_pDuplicateNewFrame = null;
                            m_iDuplicateState = eDuplicateState.DUPLICATE_STATE_NONE;
                            m_fDuplicateStateTimer = 0.0f;
                            m_bDuplicateFlash = false;

                            // When the sequence ends, the selected frame gets its hold colour and
                            // edge buttons back.
                            if (m_pSelectedFrame != null)
                            {
                                m_bShowLeftEdge = true;
                                m_bShowRightEdge = true;
                                m_bShowMaterial = true;

                                // make it yellow
                                m_pSelectedFrame.ChangeSelectedHold();

                                ShowEdges(Vector2.Zero, Vector2.Zero);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same end-of-level flow as updateNormal for an editor test run, but nothing is saved,
        /// replays are not handled, a clear always uses the editor test message, and a QUICK
        /// failure always pushes the failed popup.
        /// </summary>
        public void updateTestEditor(float fElapsedTime)
        {
            PhysicsView pView = PhysicsView.getInstance();
            itlPhysicsLevel pLevel = pView.m_pCurrentLevel;

            // renders blast between building and wall.
            renderFailAnim(fElapsedTime, pLevel);

            if (m_bInGame == true && pLevel != null && m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE && m_pCommon.WinState == dcCommon.eWinState.WIN_STATE_NONE)
            {
                // check stabilization %, if above a threshold, we've won.
                m_pCommon.UpdateEndTimer(fElapsedTime, m_pHudView.GetTimerText());
                m_pCommon.calculateBuildingHeight();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
                m_pHudView.updateHeightText();

                if (m_pCommon.checkEndConditions() == true)
                {
                    if (m_pCommon.checkWinConditions() == true)
                    {
                        m_pCommon.calculateGeneralPoints();

                        m_pCommon.LevelClearMessage = TextConstants.TEXT_EDITOR_TEST_CLEAR_MESSAGE;
                        m_pCommon.Paused = true;
                        ViewManager.getInstance().pushView(m_pClearedView, true);

                        EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_NORMAL);
                    }
                    else
                    {
                        // fail
                        m_pCommon.Paused = true;
                        ViewManager.getInstance().pushView(m_pFailedView, true);
                    }
                }
            }
            else if (m_bInGame == true && pLevel != null && m_pCommon.WinState == dcCommon.eWinState.WIN_STATE_FAIL_HIT_BUILDING)
            {
                m_pCommon.calculateBuildingHeight();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
                m_pHudView.updateHeightText();

                if (m_fFailDelayTime <= 0.0f)
                {
                    if (m_eFailPopup == eFailPopupType.FAIL_POPUP_TYPE_QUICK)
                    {
                        // show popup immediately

                        // setting this stops there from being another failed screen.
                        m_fFailDelayTime = 1000.0f;

                        m_pCommon.Paused = true;
                        ViewManager.getInstance().pushView(m_pFailedView, true);
                    }
                    else if (ViewManager.getInstance().getCurrentView() != m_pCheckRubbleView && m_bShowedHudCoverFail == false)
                    {
                        m_iOldWinState = m_pCommon.WinState;

                        // setting this stops there from being another failed screen.
                        m_fFailDelayTime = 1000.0f;
                        m_bShowedHudCoverFail = true;

                        m_pHudView.toggleHudCover(false);
                        ViewManager.getInstance().pushView(m_pCheckRubbleView, false);
                    }
                }
            }
        }

        /// <summary>
        /// End-of-level flow for custom and downloaded levels. Scores go to the dcCustomZone high
        /// score rather than to the save game: custom levels record only on expert difficulty,
        /// downloaded levels always. Replay, cheat, notification and building-hit handling follow
        /// updateNormal.
        /// </summary>
        public void updateCustomGame(float fElapsedTime)
        {
            PhysicsView pView = PhysicsView.getInstance();
            itlPhysicsLevel pLevel = pView.m_pCurrentLevel;

            // renders blast between building and wall.
            renderFailAnim(fElapsedTime, pLevel);

            if (m_bInGame == true && pLevel != null && m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE && m_pCommon.WinState == dcCommon.eWinState.WIN_STATE_NONE)
            {
                // check stabilization %, if above a threshold, we've won.
                m_pCommon.UpdateEndTimer(fElapsedTime, m_pHudView.GetTimerText());
                m_pCommon.calculateBuildingHeight();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
                m_pHudView.updateHeightText();

                if (m_pCommon.checkEndConditions() == true)
                {
                    bool bRenderNotification = true;

                    if (m_pCommon.checkWinConditions() == true)
                    {
                        if (m_bReplayImplosion == false)
                        {
                            // only run this when the normal level load ends.
                            m_pCommon.calculateGeneralPoints();
                        }
                        else
                        {
                            m_pCommon.NotificationType = dcCommon.eNotificationType.NOTIFICATION_NONE;
                        }

                        if (m_pCommon.CheatModeOn == false)
                        {
                            if (m_bReplayImplosion == false)
                            {
                                if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
                                {
                                    if (m_pCommon.Difficulty == dcCommon.eDifficulty.DIFFICULTY_EXPERT)
                                    {
                                        // Custom zone and level ids are 1-based here, so both are
                                        // reduced by one before indexing.
                                        dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentCustomZone - 1);
                                        if (czone.getLevelScore(m_pCommon.CurrentCustomLevelId - 1) < m_pCommon.LevelScore)
                                        {
                                            czone.setLevelScore(m_pCommon.CurrentCustomLevelId - 1, m_pCommon.LevelScore);
                                            m_pCommon.LevelClearMessage = TextConstants.TEXT_HIGH_SCORE;
                                        }
                                        EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_NORMAL);
                                    }
                                    else
                                    {
                                        // A non-expert clear of a custom level only sets this text
                                        // id.
                                        m_pCommon.LevelClearMessage = 241; // "non expert play custom"
                                    }
                                }
                                else
                                {
                                    // Downloaded zones are looked up with CurrentDownloadZone as
                                    // it is; only the level id is reduced by one.
                                    dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                                    if (czone.getLevelScore(m_pCommon.CurrentDownloadLevelId - 1) < m_pCommon.LevelScore)
                                    {
                                        czone.setLevelScore(m_pCommon.CurrentDownloadLevelId - 1, m_pCommon.LevelScore);
                                        m_pCommon.LevelClearMessage = TextConstants.TEXT_HIGH_SCORE;
                                    }

                                    if (m_pCommon.LevelClearMessage == -1 && m_pCommon.Difficulty != dcCommon.eDifficulty.DIFFICULTY_EXPERT)
                                    {
                                        // set this to remind the player that they just cleared an easy/normal level.
                                        // maybe they'd like to challenge themselves?
                                        m_pCommon.LevelClearMessage = TextConstants.TEXT_HARDER_DIFFICULTIES;
                                    }

                                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_NORMAL);
                                }
                            }

                            if (m_bReplayImplosion == true)
                            {
                                bRenderNotification = false;
                                m_bReplayImplosion = false;
                                m_pHudView.toggleBlackBg(false);
                                m_pHudView.toggleHudCover(true);
                                if (ViewManager.getInstance().getCurrentView() == m_pCheckRubbleView)
                                {
                                    m_pCheckRubbleView.close();
                                }
                            }

                            m_pCommon.Paused = true;
                            ViewManager.getInstance().pushView(m_pClearedView, true);
                        }
                        else
                        {
                            m_pCommon.LevelClearMessage = TextConstants.TEXT_CHEAT_NO_HIGH_SCORE;
                            m_bReplayImplosion = false;
                            m_pCommon.Paused = true;
                            ViewManager.getInstance().pushView(m_pClearedView, true);
                        }

                        if (m_pCommon.NotificationType != dcCommon.eNotificationType.NOTIFICATION_NONE)
                        {
                            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_EXTRA);
                        }
                        else
                        {
                            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCEED_NORMAL);
                        }
                    }
                    else
                    {
                        // fail
                        if (m_bReplayImplosion == true)
                        {
                            m_bReplayImplosion = false;
                            m_pHudView.toggleBlackBg(false);
                            m_pHudView.toggleHudCover(true);
                            if (ViewManager.getInstance().getCurrentView() == m_pCheckRubbleView)
                            {
                                m_pCheckRubbleView.close();
                            }
                        }

                        m_pCommon.Paused = true;
                        ViewManager.getInstance().pushView(m_pFailedView, true);
                    }

                    if (bRenderNotification == true && m_pCommon.NotificationType != dcCommon.eNotificationType.NOTIFICATION_NONE)
                    {
                        ViewManager.getInstance().pushView(m_pNotificationPopup, true);
                    }
                }
            }
            else if (m_bInGame == true && pLevel != null && m_pCommon.WinState == dcCommon.eWinState.WIN_STATE_FAIL_HIT_BUILDING)
            {
                m_pCommon.calculateBuildingHeight();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
                m_pHudView.updateHeightText();

                if (m_fFailDelayTime <= 0.0f)
                {
                    if (m_eFailPopup == eFailPopupType.FAIL_POPUP_TYPE_QUICK)
                    {
                        // show popup immediately

                        // setting this stops there from being another failed screen.
                        m_fFailDelayTime = 1000.0f;

                        if (m_bReplayImplosion == false)
                        {
                            m_pCommon.Paused = true;
                            ViewManager.getInstance().pushView(m_pFailedView, true);
                        }
                    }
                    else if (ViewManager.getInstance().getCurrentView() != m_pCheckRubbleView && m_bShowedHudCoverFail == false)
                    {
                        m_iOldWinState = m_pCommon.WinState;

                        // setting this stops there from being another failed screen.
                        m_fFailDelayTime = 1000.0f;
                        m_bShowedHudCoverFail = true;

                        m_pHudView.toggleHudCover(false);
                        ViewManager.getInstance().pushView(m_pCheckRubbleView, false);
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame overlay drawing after physics. It pushes or pops the magnifier view by the
        /// same tests Update uses, draws the editor cross and the max-frames popup, captures the
        /// editor screenshot in SCREENSHOT mode, and draws the HUD unless the magnifier is on top.
        /// ViewManager renders last so its views cover the HUD.
        /// </summary>
        public override void Render()
        {
            ViewManager vm = ViewManager.getInstance();

            // show cursor.
            if (m_bInGame && m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                // The magnifier view is popped whenever no bomb is held or the bomb is outside the
                // magnify test, so it never stays on screen after a release.
                if (m_pSelectedBomb != null)
                {
                    if (m_pSelectedBomb.GetPosition().Y > 0.0f || m_vMousePos.X > MIN_BOMB_MAGNIFY_POS_Y)
                    {
                        // don't render magnifier when not threatening building.
                        RenderMagnifyingGlass();
                    }
                    else
                    {
                        if (vm.getCurrentView() == m_pMagnifyingGlass)
                        {
                            vm.popView();
                        }
                    }
                }
                else
                {
                    if (vm.getCurrentView() == m_pMagnifyingGlass)
                    {
                        vm.popView();
                    }
                }
            }
            else if (m_eGameMode == eGameMode.GAME_MODE_EDITOR)
            {
                if (m_bRenderCross == true)
                {
                    RenderCross();
                }

                if ((m_bPaintActive == true && m_bTouchDown == true && m_pSelectedFrame != null && m_bPaintFrame == true) ||
                    ((m_bRenderCross == true && m_fMagnifierDelay >= INPUT_WAIT_TIME) ||
                    (m_bMagnifyFrame == true && m_pSelectedFrame != null && m_fMagnifierDelay >= INPUT_WAIT_TIME)))
                {
                    if (m_pLevelEditor.GetFrameCount() == 50 && m_iFrameCountBeforePaint == 50)
                    {
                        if (vm.getCurrentView() == m_pMagnifyingGlass)
                        {
                            vm.popView();
                        }

                        // The popup is pushed once, and m_bRenderCross is cleared so the cross
                        // stops drawing.
                        if (vm.isCurrentView(m_pGenericPopupView) == false)
                        {
                            m_pGenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_MAX_FRAMES);
                            vm.pushView(m_pGenericPopupView, false);
                        }
                        m_bRenderCross = false;
                    }
                    else
                    {
                        RenderMagnifyingGlass();
                    }
                }
                else
                {
                    if (vm.getCurrentView() == m_pMagnifyingGlass)
                    {
                        vm.popView();
                    }
                }

                RenderSelectedBounds();
            }

            // Update sees m_bScreenshotTaken on its next call and returns to the custom level
            // list.
            if (m_eGameMode == eGameMode.GAME_MODE_SCREENSHOT)
            {
                m_pLevelEditor.createCustomScreenshot();
                m_bScreenshotTaken = true;
            }

            // With the magnifier on top the HUD is not drawn; SetRenderTarget(null) returns
            // drawing to the back buffer, which is cleared to white before the view stack draws
            // the lens.
            if (vm.getCurrentView() == m_pMagnifyingGlass)
            {
                MainApp.graphics.GraphicsDevice.SetRenderTarget(null);
                MainApp.graphics.GraphicsDevice.Clear(Color.White);
            }
            else
            {
                m_pHudView.Render();
            }

            vm.Render();
        }

        /// <summary>
        /// Drawn before physics: the editor grid when it is enabled, and the behind-physics HUD on
        /// every screen except the main menu.
        /// </summary>
        public override void RenderBehindPhysics()
        {
            if (m_eGameMode == eGameMode.GAME_MODE_EDITOR)
            {
                if (m_pLevelEditor.ShowGrid)
                {
                    RenderGrid();
                }
            }

            if (ViewManager.getInstance().getCurrentView() != m_pMainMenu)
            {
                m_pBehindPhysicsHud.Render();
            }
        }

        /// <summary>
        /// Runs while m_fFailDelayTime is positive: it counts the delay down and watches the
        /// building-hit explosion's animation. When the last frame is reached with its time still
        /// running, the animation counts as started; on a later frame where the last frame's time
        /// equals its full duration the quad is hidden and its animation reset. The shared render
        /// list is cleared before and after.
        /// </summary>
        private void renderFailAnim(float fElapsedTime, itlPhysicsLevel pLevel)
        {
            // renders blast between building and wall.
            if (m_bInGame && pLevel != null && m_fFailDelayTime > 0.0f)
            {
                m_fFailDelayTime -= fElapsedTime;
                m_pListOfRenderObjects.Clear();

                pLevel.GetGraphicObjects(m_pCommon.BuildingHitExplName, ref m_pListOfRenderObjects);
                if (m_pListOfRenderObjects.Count > 0)
                {
                    // Only the first matching object is used, and it is cast to itlRenderQuad.
                    itlRenderQuad pExplosionRenderObject = (itlRenderQuad)m_pListOfRenderObjects[0];

                    if (pExplosionRenderObject.m_rMaterial.m_pAnimationInfo != null)
                    {
                        byte iAnimSetId = pExplosionRenderObject.m_rMaterial.m_pAnimationInfo.m_iAnimationSetId;
                        byte iAnimId = pExplosionRenderObject.m_rMaterial.m_pAnimationInfo.m_iAnimationId;
                        byte iCurFrame = pExplosionRenderObject.m_rMaterial.m_pAnimationInfo.m_iAnimationFrame;

                        elvevioAnimationData pAnimData = EngineManager.Instance.GetAnimationLibrary().getAnimation(iAnimSetId, iAnimId);
                        byte iFrameCount = EngineManager.Instance.GetAnimationLibrary().getFrameCount(iAnimSetId, iAnimId);

                        if (m_bBuildingHitAnimStarted == false)
                        {
                            if (iCurFrame == iFrameCount - 1 && pExplosionRenderObject.m_rMaterial.m_pAnimationInfo.m_iAnimationFrameDuration < pAnimData.getDuration((sbyte)iCurFrame))
                            {
                                m_bBuildingHitAnimStarted = true;
                            }
                        }
                        else
                        {
                            if (iCurFrame == iFrameCount - 1 && pExplosionRenderObject.m_rMaterial.m_pAnimationInfo.m_iAnimationFrameDuration == pAnimData.getDuration((sbyte)iCurFrame))
                            {
                                // end of explosion--make it disappear.
                                pExplosionRenderObject.CommandNotVisible();
                                pExplosionRenderObject.m_rMaterial.m_pAnimationInfo.Reset(EngineManager.Instance.GetAnimationLibrary());
                            }
                        }
                    }
                }
                m_pListOfRenderObjects.Clear();
            }
        }

        /// <summary>
        /// Places and sets up the magnifier each frame. The lens starts 175 pixels to the right of
        /// the touch; near the right edge it slides up or down so it stays 175 from the touch, and
        /// past the top or bottom limit it starts the swing animation. At the end it sets scale,
        /// position with Y flipped, rotation toward the touch and the magnified source rectangle,
        /// and pushes the view unless this is the skip frame.
        /// </summary>
        private void RenderMagnifyingGlass()
        {
            // Zoom relative to the level's default: 1 at the default zoom and 2 when the camera
            // zoom is twice the default.
            float fZoomRatio = (PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom / m_pCommon.LevelDefaultZoom);
            float fInvZoomRatio = 1.0f / fZoomRatio;
            float fMagnifyRadius = 87.0f;
            float fMagnifyXOffset = 43.0f;
            float fAngle = 0.0f;

            Vector2 vBombPosition = Vector2.Zero;
            // In play the lens centres on the held bomb; in the editor it centres on
            // m_vPaintMagnifyPos.
            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                vBombPosition = m_pSelectedBomb.getDisplayPosition();
            }
            else
            {
                vBombPosition = m_vPaintMagnifyPos;

                // Magnifying a frame at an inverse zoom below 1.9 divides the ratio by 1.75.
                // Example: at default zoom the ratio 1 becomes about 0.571, its inverse 1.75, the
                // lens scale 2 × 0.571 ≈ 1.14 and the source size (int)(87 × 1.75) = 152.
                if (m_bMagnifyFrame == true && fInvZoomRatio < 1.9f)
                {
                    fZoomRatio /= 1.75f;
                    fInvZoomRatio = 1.0f / fZoomRatio;
                }
            }

            int iScreenPosX = 0;
            int iScreenPosY = 0;
            ConvertWorldToScreenCoords(PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_viewCenter, PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom, vBombPosition.X, vBombPosition.Y, ref iScreenPosX, ref iScreenPosY);

            // Screen X and Y are stored swapped; the source rectangle below reads .Y as the X
            // offset and .X as the Y offset.
            Vector2 vBombPoint = new Vector2((float)iScreenPosY, (float)iScreenPosX);
            Vector2 vMagnifierPos = new Vector2(m_vMousePos.X + m_fMagnifierOffsetY, m_vMousePos.Y + m_fMagnifierOffsetX);

            // Largest lens centre X and Y that keep the 87 radius plus the 7 buffer on screen; a
            // screen 800 wide gives an X limit of 706.
            float fAdjustedScreenX = MainApp.getInstance.getActualScreenWidth() - fMagnifyRadius - m_fMagnifierBuffer;
            float fAdjustedScreenY = MainApp.getInstance.getActualScreenHeight() - fMagnifyRadius - m_fMagnifierBuffer;

            float fAdjustedOffset = m_fMagnifierOffsetY;

            switch (m_eMagnifierState)
            {
                case eMagnifierState.MAGNIFIER_STATE_RETURNING:
                    vMagnifierPos = ReverseMagnifier(fMagnifyRadius, fAdjustedScreenX, vMagnifierPos);
                    break;
                case eMagnifierState.MAGNIFIER_STATE_FLIPPING:
                    vMagnifierPos = SwingMagnifier(fMagnifyRadius, fAdjustedScreenX, fAdjustedScreenY, vMagnifierPos);
                    break;
                case eMagnifierState.MAGNIFIER_STATE_FLIPPED:
                    // Still past the edge while flipped: slide along the circle on the flipped
                    // side, as the NONE case below does. Back inside the edge: start RETURNING at
                    // once.
                    if (vMagnifierPos.X > fAdjustedScreenX)
                    {
                        float fX = fAdjustedScreenX - m_vMousePos.X;
                        float fY = (float)Math.Sqrt(m_fMagnifierOffsetY * m_fMagnifierOffsetY - fX * fX);
                        fY = Math.Min(fY, fAdjustedOffset);

                        if (m_bFlipButtons == true)
                        {
                            vMagnifierPos.Y += fY;
                            if (vMagnifierPos.Y > fAdjustedScreenY)
                            {
                                vMagnifierPos.Y = m_vMousePos.Y - m_fMagnifierOffsetY + m_fMagnifierBuffer;
                            }
                            else if (vMagnifierPos.Y < fMagnifyRadius) vMagnifierPos.Y = fMagnifyRadius;
                            else
                            {
                                //flip it
                                m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_RETURNING;
                                // Despite its name, m_fFinalPosX holds the Y the lens returns to;
                                // the straight-line return in ReverseMagnifier stops there.
                                m_fFinalPosX = vMagnifierPos.Y;
                                vMagnifierPos.X = fAdjustedScreenX;

                                // We want how far we're going to go around
                                // current radial position - magnifier radial position.
                                Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                                // The swing runs from m_fMagCurAngle to m_fMagFinalAngle, both
                                // measured around the touch point, and m_fDegreesTravelled holds
                                // their absolute difference in degrees for ReverseMagnifier to
                                // count down.
                                m_fMagFinalAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                                vMagnifierPos.Y = m_vMousePos.Y - m_fMagnifierOffsetY + m_fMagnifierBuffer;

                                vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagCurAngle = (float)(Math.PI * 2.0) + (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                                m_vCurMagnifierPos = new Vector2(fAdjustedScreenX, vMagnifierPos.Y);

                                m_fDegreesTravelled = Math.Abs((MathHelper.ToDegrees(m_fMagFinalAngle - m_fMagCurAngle)));
                                // A touch more than one lens radius left of the X limit keeps the
                                // travel at 180 degrees or less and sets m_bFlipReverseAngle,
                                // which makes the helpers move the lens straight by 20 pixels a
                                // frame instead of rotating it.
                                if (m_vMousePos.X < fAdjustedScreenX - fMagnifyRadius)
                                {
                                    if (m_fDegreesTravelled > 180.0f)
                                    {
                                        m_fDegreesTravelled = 360.0f - m_fDegreesTravelled;
                                    }
                                    // flip around the long way.
                                    m_bFlipReverseAngle = true;
                                }
                            }
                        }
                        else
                        {
                            vMagnifierPos.Y -= fY;
                            if (vMagnifierPos.Y < fMagnifyRadius)
                            {
                                vMagnifierPos.Y = m_vMousePos.Y + m_fMagnifierOffsetY + m_fMagnifierBuffer;
                            }
                            else if (vMagnifierPos.Y > fAdjustedScreenY) vMagnifierPos.Y = fAdjustedScreenY;
                            else
                            {
                                //flip it
                                m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_RETURNING;
                                m_fFinalPosX = vMagnifierPos.Y;
                                vMagnifierPos.X = fAdjustedScreenX;

                                // We want how far we're going to go around
                                // current radial position - magnifier radial position.
                                Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagFinalAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                                vMagnifierPos.Y = m_vMousePos.Y + m_fMagnifierOffsetY + m_fMagnifierBuffer;

                                vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagCurAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                                m_vCurMagnifierPos = new Vector2(fAdjustedScreenX, vMagnifierPos.Y);

                                m_fDegreesTravelled = Math.Abs((MathHelper.ToDegrees(m_fMagFinalAngle - m_fMagCurAngle)));
                                if (m_vMousePos.X < fAdjustedScreenX - fMagnifyRadius)
                                {
                                    if (m_fDegreesTravelled > 180.0f)
                                    {
                                        m_fDegreesTravelled = 360.0f - m_fDegreesTravelled;
                                    }
                                    // flip around the long way.
                                    m_bFlipReverseAngle = true;
                                }
                            }
                        }

                        vMagnifierPos.X = fAdjustedScreenX;
                    }
                    else
                    {
                        // Back inside the edge while flipped: begin RETURNING, aiming at the
                        // current Y clamped to the screen limits.
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_RETURNING;
                        Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                        m_fMagFinalAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                        if (m_bFlipButtons == true)
                        {
                            if (vMagnifierPos.Y > fAdjustedScreenY)
                            {
                                m_fFinalPosX = fAdjustedScreenY;
                            }
                            else
                            {
                                m_fFinalPosX = vMagnifierPos.Y;
                            }

                            vMagnifierPos.Y = m_vMousePos.Y - m_fMagnifierOffsetY + m_fMagnifierBuffer;
                            vRadVec = vMagnifierPos - m_vMousePos;
                            m_fMagCurAngle = (float)Math.PI * 2.0f + (float)Math.Atan2(vRadVec.Y, vRadVec.X);
                        }
                        else
                        {
                            if (vMagnifierPos.Y < fMagnifyRadius)
                            {
                                m_fFinalPosX = fMagnifyRadius;
                            }
                            else
                            {
                                m_fFinalPosX = vMagnifierPos.Y;
                            }

                            vMagnifierPos.Y = m_vMousePos.Y + m_fMagnifierOffsetY + m_fMagnifierBuffer;
                            vRadVec = vMagnifierPos - m_vMousePos;
                            m_fMagCurAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);
                        }

                        m_vCurMagnifierPos = new Vector2(fAdjustedScreenX, vMagnifierPos.Y);

                        m_fDegreesTravelled = Math.Abs((MathHelper.ToDegrees(m_fMagFinalAngle - m_fMagCurAngle)));
                        if (m_vMousePos.X < fAdjustedScreenX - fMagnifyRadius)
                        {
                            if (m_fDegreesTravelled > 180.0f)
                            {
                                m_fDegreesTravelled = 360.0f - m_fDegreesTravelled;
                            }
                            // flip around the long way.
                            m_bFlipReverseAngle = true;
                        }
                    }
                    break;
                case eMagnifierState.MAGNIFIER_STATE_NONE:
                    // Past the right limit: X is held at the limit and the lens slides vertically
                    // so it stays 175 from the touch. Example with width 800 (limit 706) and touch
                    // X 600: fX = 106, fY = sqrt(175² − 106²) ≈ 139.2, so the lens moves 139.2
                    // vertically, and sqrt(106² + 139.2²) ≈ 175.
                    if (vMagnifierPos.X > fAdjustedScreenX)
                    {
                        float fX = fAdjustedScreenX - m_vMousePos.X;
                        float fY = (float)Math.Sqrt(m_fMagnifierOffsetY * m_fMagnifierOffsetY - fX * fX);
                        fY = Math.Min(fY, fAdjustedOffset);

                        if (m_bFlipButtons == true)
                        {
                            vMagnifierPos.Y += fY;
                            // The slide pushed the lens past the vertical limit on this side, so
                            // FLIPPING begins from the clamped edge position toward the mirrored
                            // position on the other side of the touch.
                            if (vMagnifierPos.Y > fAdjustedScreenY)
                            {
                                //flip it
                                m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_FLIPPING;

                                vMagnifierPos.Y = m_vMousePos.Y - m_fMagnifierOffsetY + m_fMagnifierBuffer;
                                vMagnifierPos.X = fAdjustedScreenX;

                                // We want how far we're going to go around
                                // current radial position - magnifier radial position.
                                Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagFinalAngle = (float)Math.PI * 2.0f + (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                                // Target Y for the swing: the same offset from the touch on the
                                // opposite side, with the 7 buffer added.
                                m_fFinalPosX = m_vMousePos.Y - m_fMagnifierOffsetY + m_fMagnifierBuffer;

                                vMagnifierPos.Y = fAdjustedScreenY;

                                m_vCurMagnifierPos = new Vector2(fAdjustedScreenX, vMagnifierPos.Y);

                                vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagCurAngle = (float)(Math.Atan2(vRadVec.Y, vRadVec.X));

                                m_fDegreesTravelled = Math.Abs((MathHelper.ToDegrees(m_fMagFinalAngle - m_fMagCurAngle)));
                                if (m_vMousePos.X < fAdjustedScreenX - fMagnifyRadius)
                                {
                                    if (m_fDegreesTravelled > 180.0f)
                                    {
                                        m_fDegreesTravelled = 360.0f - m_fDegreesTravelled;
                                    }

                                    // flip around the long way.
                                    m_bFlipReverseAngle = true;
                                }
                            }
                            else if (vMagnifierPos.Y < fMagnifyRadius) vMagnifierPos.Y = fMagnifyRadius;
                        }
                        else
                        {
                            vMagnifierPos.Y -= fY;
                            if (vMagnifierPos.Y < fMagnifyRadius)
                            {
                                //flip it
                                m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_FLIPPING;

                                vMagnifierPos.Y = m_vMousePos.Y + m_fMagnifierOffsetY + m_fMagnifierBuffer;
                                vMagnifierPos.X = fAdjustedScreenX;

                                // We want how far we're going to go around
                                // current radial position - magnifier radial position.
                                Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagFinalAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                                m_fFinalPosX = m_vMousePos.Y + m_fMagnifierOffsetY + m_fMagnifierBuffer;

                                vMagnifierPos.Y = fMagnifyRadius;

                                m_vCurMagnifierPos = new Vector2(fAdjustedScreenX, vMagnifierPos.Y);

                                vRadVec = vMagnifierPos - m_vMousePos;
                                m_fMagCurAngle = (float)(Math.Atan2(vRadVec.Y, vRadVec.X));

                                m_fDegreesTravelled = Math.Abs((MathHelper.ToDegrees(m_fMagFinalAngle - m_fMagCurAngle)));
                                if (m_vMousePos.X < fAdjustedScreenX - fMagnifyRadius)
                                {
                                    if (m_fDegreesTravelled > 180.0f)
                                    {
                                        m_fDegreesTravelled = 360.0f - m_fDegreesTravelled;
                                    }

                                    // flip around the long way.
                                    m_bFlipReverseAngle = true;
                                }
                            }
                            else if (vMagnifierPos.Y > fAdjustedScreenY) vMagnifierPos.Y = fAdjustedScreenY;
                        }
                        vMagnifierPos.X = fAdjustedScreenX;
                    }
                    else if (vMagnifierPos.Y > fAdjustedScreenY) vMagnifierPos.Y = fAdjustedScreenY;
                    else if (vMagnifierPos.Y < fMagnifyRadius) vMagnifierPos.Y = fMagnifyRadius;
                    break;
            }

            // The overlay is rotated to point from the touch to the lens.
            Vector2 vFromMouseToPointNorm = vMagnifierPos - m_vMousePos;
            fAngle = (float)Math.Atan2(vFromMouseToPointNorm.Y, vFromMouseToPointNorm.X);

            // Lens scale is twice the zoom ratio, so 2 at default zoom.
            m_pMagnifyingGlass.setScale(2.0f * fZoomRatio);

            // The view's Y is measured from the other screen edge, hence screen height minus Y.
            m_pMagnifyingGlass.setPosition(vMagnifierPos.X, MainApp.getInstance.getActualScreenHeight() - vMagnifierPos.Y);
            m_pMagnifyingGlass.rotateOverlay(fAngle);
            // Source width and height are the radius divided by the zoom ratio, 87 by 87 at
            // default zoom, offset from the flipped bomb point by 43 scaled the same way.
            m_pMagnifyingGlass.setScaledViewInfo((int)(fMagnifyRadius * fInvZoomRatio), (int)(fMagnifyRadius * fInvZoomRatio), (int)(MainApp.getInstance.getActualScreenWidth() - vBombPoint.Y - (fMagnifyXOffset * fInvZoomRatio)), (int)(MainApp.getInstance.getActualScreenHeight() - vBombPoint.X - (fMagnifyXOffset * fInvZoomRatio)));

            // On the skip frame set by MouseDown the view is not pushed; the flag is cleared below
            // so the next call pushes it.
            if (m_bMagnifierSkipFrame == false && ViewManager.getInstance().getCurrentView() != m_pMagnifyingGlass)
            {
                ViewManager.getInstance().pushView(m_pMagnifyingGlass, false);
            }

            m_bMagnifierSkipFrame = false;
        }

        /// <summary>
        /// Draws white line segments with the untextured shared effect: small plus marks two units
        /// wide at the stroke start and at the current touch, joined by a line. It draws nothing
        /// while a frame is being painted. Texturing is switched back on at the end because the
        /// effect is shared with other drawing.
        /// </summary>
        private void RenderCross()
        {
            if (m_bPaintFrame)
            {
                return;
            }

            BasicEffect effect = MainApp.getInstance.getEffect;
            effect.TextureEnabled = false;
            effect.CurrentTechnique.Passes[0].Apply();

            // Ten vertices make five LineList segments: 0-1 and 2-3 at the start, 4-5 and 6-7 at
            // the current point, 8-9 between them.
            VertexPositionColor[] vertices = new VertexPositionColor[10];

            float fHalfSize = 1.0f;
            for (int i = 0; i < 10; ++i)
            {
                vertices[i].Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            vertices[0].Position.X = m_vTouchDownOrg.X - fHalfSize;
            vertices[0].Position.Y = m_vTouchDownOrg.Y;

            vertices[1].Position.X = m_vTouchDownOrg.X + fHalfSize;
            vertices[1].Position.Y = m_vTouchDownOrg.Y;

            vertices[2].Position.X = m_vTouchDownOrg.X;
            vertices[2].Position.Y = m_vTouchDownOrg.Y - fHalfSize;

            vertices[3].Position.X = m_vTouchDownOrg.X;
            vertices[3].Position.Y = m_vTouchDownOrg.Y + fHalfSize;

            vertices[4].Position.X = m_vTouchMove.X - fHalfSize;
            vertices[4].Position.Y = m_vTouchMove.Y;

            vertices[5].Position.X = m_vTouchMove.X + fHalfSize;
            vertices[5].Position.Y = m_vTouchMove.Y;

            vertices[6].Position.X = m_vTouchMove.X;
            vertices[6].Position.Y = m_vTouchMove.Y - fHalfSize;

            vertices[7].Position.X = m_vTouchMove.X;
            vertices[7].Position.Y = m_vTouchMove.Y + fHalfSize;

            vertices[8].Position.X = m_vTouchDownOrg.X;
            vertices[8].Position.Y = m_vTouchDownOrg.Y;

            vertices[9].Position.X = m_vTouchMove.X;
            vertices[9].Position.Y = m_vTouchMove.Y;

            MainApp.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 5);

            effect.TextureEnabled = true;
        }

        private void RenderSelectedBounds()
        {
        }

        private void RenderGrid()
        {
            BasicEffect effect = MainApp.getInstance.getEffect;
            effect.TextureEnabled = false;
            effect.CurrentTechnique.Passes[0].Apply();

            VertexPositionColor[] vertices = new VertexPositionColor[2];
            vertices[0].Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            vertices[1].Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

            // horizontal lines
            float increment = 2.0f;
            float height = m_fLeGridHeight;
            float halfWidth = (m_fLeGridWidth / 2.0f);
            float halfHeight = (m_fLeGridHeight / 2.0f);
            vertices[0].Position.X = -halfWidth + m_vLeGridPos.X;
            vertices[0].Position.Y = halfHeight + m_vLeGridPos.Y;
            vertices[1].Position.X = halfWidth + m_vLeGridPos.X;
            vertices[1].Position.Y = halfHeight + m_vLeGridPos.Y;
            for (increment = 2.0f; increment < height; increment += 2.0f)
            {
                vertices[0].Position.Y = halfHeight + m_vLeGridPos.Y - increment;
                vertices[1].Position.Y = halfHeight + m_vLeGridPos.Y - increment;
                MainApp.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 1);
            }

            // vertical lines...
            increment = 2.0f;
            float width = m_fLeGridWidth;
            vertices[0].Position.X = -halfWidth + m_vLeGridPos.X;
            vertices[0].Position.Y = halfHeight + m_vLeGridPos.Y;
            vertices[1].Position.X = halfWidth + m_vLeGridPos.X;
            // For vertical lines vertex 1 moves to the bottom edge, so each segment spans the full
            // height while only X changes in the loop.
            vertices[1].Position.Y = -halfHeight + m_vLeGridPos.Y;
            for (increment = 2.0f; increment < width; increment += 2.0f)
            {
                vertices[0].Position.X = halfWidth + m_vLeGridPos.X - increment;
                vertices[1].Position.X = halfWidth + m_vLeGridPos.X - increment;
                MainApp.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 1);
            }

            effect.TextureEnabled = true;
        }

        /// <summary>
        /// Engine hook after a level has loaded. It resets timing, detonation and the held bomb,
        /// unpauses and drops menu assets. For a playable level it loads global textures,
        /// reshuffles hit sounds and runs SetupLoadedLevel, going through SetupLoadedTempEditorFile
        /// first when restoring the editor; with the main menu on top it sets up the menu level
        /// instead.
        /// </summary>
        public override void LevelLoad()
        {
            m_pCommon.RestartGameTime();
            m_eDetonateState = eDetonateState.DEMOLITION_DETONATE_STATE_NONE;
            m_pSelectedBomb = null;

            m_pCommon.Paused = false;

            // Menu images and views are released before gameplay textures load; loadMenuAssets
            // brings them back when the level is left.
            unloadMenuAssets();

            if (ViewManager.getInstance().getCurrentView() != m_pMainMenu)
            {
                EngineManager.Instance.GetSpriteLibrary().loadGlobalTextures(m_iTextureSkipList);
                randomizeSoftHitSounds();
            }

            if (ViewManager.getInstance().getCurrentView() != m_pMainMenu)
            {
                // loaded level, real quick create the level....
                if (m_bLoadingTempEditorFile == true)
                {
                    SetupLoadedTempEditorFile();
                    SetupLoadedLevel();
                    m_bLoadingTempEditorFile = false;

                    m_bInGame = true;
                }
                else
                {
                    SetupLoadedLevel();
                    m_bInGame = true;
                }
            }
            else
            {
                SetupLoadedMenuLevel();
            }
        }

        /// <summary>
        /// Stops every sound and resets the HUD before the engine unloads the level.
        /// </summary>
        public override void LevelUnload()
        {
            EngineManager.Instance.GetAudioManager().StopAllSounds(true);

            m_pHudView.Reset();
        }

        /// <summary>
        /// Step run before a load, called repeatedly until it returns true. The first call shows
        /// the loading view at alpha 1; each call lowers alpha by 0.2 and returns false while it is
        /// still above zero, so about five calls pass before one returns true and clears m_bLoaded
        /// for the next load. SkipFadeOut jumps straight to the end once, and a replay skips
        /// everything.
        /// </summary>
        public override Boolean LoadStart()
        {
            if (m_bReplayImplosion)
            {
                // just keep going while processing.
                return true;
            }

            if (m_bLoaded == false)
            {
                m_pHudView.LoadingView.loadImages();
                m_pHudView.LoadingView.setHidden(false);
                m_pHudView.toggleBlackBg(true);
                m_fAlphaLoad = 1.0f;
                m_bLoaded = true;
            }

            // The flag is consumed here, which is why SetupTombStonedLevel sets it again right
            // after calling LoadStart.
            if (m_bSkipFadeOut == true)
            {
                m_fAlphaLoad = 0.0f;
                m_bSkipFadeOut = false;
            }

            if (m_fAlphaLoad > 0.0f)
            {
                m_fAlphaLoad -= 0.2f;
                if (m_fAlphaLoad < 0.0f)
                {
                    m_fAlphaLoad = 0.0f;
                }
                m_pHudView.LoadingView.setAlpha(m_fAlphaLoad);
                return false;
            }

            m_fAlphaLoad = 0.0f;
            m_pHudView.LoadingView.setAlpha(m_fAlphaLoad);

            m_bLoaded = false;

            return true;
        }

        /// <summary>
        /// Step run after a load until it returns true. Alpha rises by 0.2 per call to 1; then the
        /// loading images are unloaded and hidden, physics input is turned back on, and in the
        /// editor the trial notice, the tutorial welcome or the next tutorial step is shown. A
        /// replay skips the loader and tells the open result view that the replay has loaded.
        /// </summary>
        public override Boolean LoadEnd()
        {
            // Turns off buffer swapping when loading in TEST_SAVE; Update turns it back on at its
            // next call unless the mode is UNLOADING_LEVEL or SCREENSHOT.
            if (m_eGameMode == eGameMode.GAME_MODE_TEST_SAVE)
            {
                PhysicsView.getInstance().SwapBuffers = false;
            }

            if (m_bReplayImplosion)
            {
                if (ViewManager.getInstance().getCurrentView() == m_pClearedView)
                {
                    m_pClearedView.onReplayLoaded();
                }
                else if (ViewManager.getInstance().getCurrentView() == m_pFailedView)
                {
                    m_pFailedView.onReplayLoaded();
                }
                return true;
            }

            if (m_fAlphaLoad < 1.0f)
            {
                m_fAlphaLoad += 0.2f;
                if (m_fAlphaLoad > 1.0f)
                {
                    m_fAlphaLoad = 1.0f;
                }
                m_pHudView.LoadingView.setHidden(false);
                m_pHudView.LoadingView.setAlpha(m_fAlphaLoad);
                return false;
            }

            m_fAlphaLoad = 1.0f;

            m_pHudView.LoadingView.unloadImages();
            m_pHudView.LoadingView.setHidden(true);

            PhysicsView.getInstance().PhysInput = true;

            if (m_eGameMode == eGameMode.GAME_MODE_EDITOR)
            {
                if (MainApp.getInstance.IsTrialMode() == true && m_bShowEditorTutorial == true)
                {
                    m_pGenericPopupView.setPopupType(ePopupType.POPUP_TRIAL_EDITOR_SAVE_SUBMIT);
                    ViewManager.getInstance().pushView(m_pGenericPopupView, true);
                }
                else if (m_bShowEditorTutorial == true && m_pLevelEditor.ShowTutorial == true)
                {
                    m_bShowEditorTutorial = false;
                    m_pGenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME);
                    ViewManager.getInstance().pushView(m_pGenericPopupView, true);
                }
                else if (m_pLevelEditor.isTutorialActive() == true)
                {
                    m_pLevelEditor.changeTutorialState();
                }
            }

            return true;
        }

        /// <summary>
        /// Restores the level recorded in a tombstone with State 1. It loads or creates the save,
        /// forces level type, zone and level into dcCommon, then starts the load by type:
        /// downloaded and custom levels go through the level editor, official levels through a
        /// file-name hash. The tombstone is cleared at the end so it is used once.
        /// </summary>
        public void SetupTombStonedLevel()
        {
            // similar to creating data in base game.
            if (m_pCommon.m_pSaveGame.Load(m_pSaveFilename) == false)
            {
                m_pCommon.m_pSaveGame.InitSave();
                SaveGameData();
                m_bShowChooseDifficulty = true;
            }

            // force zone, level and type
            // note this also accounts for the editor...
            m_pCommon.LevelType = (dcCommon.eLevelType)m_pTombstoneState.LevelType;
            m_pCommon.setCurrentLevelId(m_pTombstoneState.Level);
            m_pCommon.setCurrentZone(m_pTombstoneState.Zone);

            if (m_pTombstoneState.LevelType == (int)dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
            {
                dcCustomZone czone = getInstance().ZoneManager.getCustomZone(m_pTombstoneState.Zone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                getInstance().LevelEditor.LoadDownload(czone.getLevelName(m_pTombstoneState.Level - 1), czone.getDirectoryName());
                getInstance().Reset();
                getInstance().ReturnView = eReturnView.RETURN_VIEW_DOWNLOAD_PROJ_SELECT;
                // LoadStart consumes SkipFadeOut, so it is set before and again after the call;
                // the second assignment leaves it set for the next LoadStart.
                getInstance().SkipFadeOut = true;
                getInstance().LoadStart();
                getInstance().SkipFadeOut = true;

                // audio can only be unfaded when the level is loaded...
                EngineManager.Instance.GetAudioManager().setFadeManual(false);
            }
            else if (m_pTombstoneState.LevelType == (int)dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
            {
                // For a custom tombstone, CustomLevelType picks between the player's own zones
                // (1-based, reduced by one) and downloaded zones (used as is).
                if (getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
                {
                    dcCustomZone czone = getInstance().ZoneManager.getCustomZone(m_pTombstoneState.Zone - 1);
                    getInstance().LevelEditor.Load(czone.getLevelName(m_pTombstoneState.Level - 1), czone.getDirectoryName());
                    getInstance().Reset();
                    getInstance().SkipFadeOut = true;
                    getInstance().LoadStart();
                    getInstance().SkipFadeOut = true;

                    // audio can only be unfaded when the level is loaded...
                    EngineManager.Instance.GetAudioManager().setFadeManual(false);
                }
                else
                {
                    dcCustomZone czone = getInstance().ZoneManager.getCustomZone(m_pTombstoneState.Zone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                    getInstance().LevelEditor.LoadDownload(czone.getLevelName(m_pTombstoneState.Level - 1), czone.getDirectoryName());
                    getInstance().Reset();
                    getInstance().SkipFadeOut = true;
                    getInstance().LoadStart();
                    getInstance().SkipFadeOut = true;

                    // audio can only be unfaded when the level is loaded...
                    EngineManager.Instance.GetAudioManager().setFadeManual(false);
                }
            }
            else
            {
                // force level hash and start project like using method
                int iLevel = m_pTombstoneState.Level;
                string szLevelName;
                // Builds the official file name with a two-digit level: zone 3 level 7 gives
                // "project_3_07.phys" and level 12 gives "project_3_12.phys"; its hash selects the
                // level to load.
                if (iLevel < 10)
                {
                    szLevelName = "project_" + m_pTombstoneState.Zone + "_" + "0" + (iLevel) + ".phys";
                }
                else
                {
                    szLevelName = "project_" + m_pTombstoneState.Zone + "_" + (iLevel) + ".phys";
                }

                getInstance().Reset();
                getInstance().SkipFadeOut = true;
                getInstance().LoadStart();
                getInstance().SkipFadeOut = true;
                PhysicsView.getInstance().setLoadLevelHash(ELVEVIO.elvevioHash.hashValue(szLevelName), true);

                // audio can only be unfaded when the level is loaded...
                EngineManager.Instance.GetAudioManager().setFadeManual(false);
            }

            m_pTombstoneState = null;
        }

        /// <summary>
        /// Second half of every gameplay or editor load, run from LevelLoad. Outside the editor it
        /// loads the right HUD and result-view configs; in the editor it reads the grid region,
        /// sets the grid borders, loads or culls frames and places the editor controls. It then
        /// prepares dcCommon for the mode, updates the bomb buttons, sets up blockers and help
        /// text, and restores saved bomb positions. m_pListOfBodies serves as scratch and is
        /// cleared after each use.
        /// </summary>
        public void SetupLoadedLevel()
        {
            PhysicsView.getInstance().togglePause(true, false);
            ResetEditorVars();

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
                {
                    uint iConfigFile = 0;
                    if (m_eGameMode == eGameMode.GAME_MODE_TEST)
                    {
                        iConfigFile = EngineManager.Instance.getUiConfigFilename(2);
                    }
                    else
                    {
                        iConfigFile = EngineManager.Instance.getUiConfigFilename(0);
                    }
                    LoadHudView(m_pHudView, iConfigFile);

                    // Levels opened through the level editor also need its frame list rebuilt
                    // against the new physics level.
                    if (m_pLevelEditor.isLoading())
                    {
                        m_pLevelEditor.Reset(PhysicsView.getInstance().m_pCurrentLevel);
                        m_pLevelEditor.LoadFrames();
                    }
                }
                else if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
                {
                    LoadHudView(m_pHudView, EngineManager.Instance.getUiConfigFilename(0));

                    if (m_pLevelEditor.isLoading())
                    {
                        m_pLevelEditor.Reset(PhysicsView.getInstance().m_pCurrentLevel);
                        m_pLevelEditor.LoadFrames();
                    }
                }
                else
                {
                    LoadHudView(m_pHudView, EngineManager.Instance.getUiConfigFilename(0));
                }

                m_pHudView.setupForInGame();
                m_pCommon.calculateBuildingHeight();

                // Result views reload only when not yet loaded or when set up with a different
                // config, as happens when switching between a normal and a test run.
                if (m_pPauseView.IsLoaded == false)
                {
                    LoadHudView(m_pPauseView, EngineManager.Instance.getUiConfigFilename(4));
                }

                uint failConfig = EngineManager.Instance.getUiConfigFilename(6);
                if (m_eGameMode == eGameMode.GAME_MODE_TEST)
                {
                    failConfig = EngineManager.Instance.getUiConfigFilename(10);
                }

                if (m_pFailedView.IsLoaded == false || m_pFailedView.m_iConfigFilename != failConfig)
                {
                    LoadHudView(m_pFailedView, failConfig);
                }

                uint clearedConfig = EngineManager.Instance.getUiConfigFilename(8);

                if (m_eGameMode == eGameMode.GAME_MODE_TEST)
                {
                    clearedConfig = EngineManager.Instance.getUiConfigFilename(11);
                }
                else if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
                {
                    dcCustomZone cZone = m_pZoneManager.getCustomZone(m_pCommon.CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                    if (cZone.isZoneComplete() || cZone.getLevelCount() == (cZone.getCompletedLevelCount() + 1))
                    {
                        clearedConfig = EngineManager.Instance.getUiConfigFilename(8);
                    }
                }

                if (m_pClearedView.IsLoaded == false || m_pClearedView.m_iConfigFilename != clearedConfig)
                {
                    LoadHudView(m_pClearedView, clearedConfig);
                }

                if (m_pCheckRubbleView.IsLoaded == false)
                {
                    LoadHudView(m_pCheckRubbleView, EngineManager.Instance.getUiConfigFilename(7));
                }
            }
            else
            {
                LoadHudView(m_pHudView, EngineManager.Instance.getUiConfigFilename(1));
                m_pHudView.setupForEditor();
                m_pLevelEditor.Reset(PhysicsView.getInstance().m_pCurrentLevel);

                // The grid region is found by the hash of the name "grid"; its size and centre
                // give the AABB that bounds painting, dragging and placement.
                List<itlPhysicsRegion> pListOfRegions = PhysicsView.getInstance().m_pCurrentLevel.ListOfRegions;
                uint gridId = ELVEVIO.elvevioHash.hashValue("grid");
                int iCount = pListOfRegions.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    if (pListOfRegions[i].Name == gridId)
                    {
                        m_fLeGridWidth = pListOfRegions[i].Size.X;
                        m_fLeGridHeight = pListOfRegions[i].Size.Y;
                        m_vLeGridPos = pListOfRegions[i].Position;
                        m_vGridBounds.lowerBound = new Vector2(-m_fLeGridWidth / 2.0f + m_vLeGridPos.X, -m_fLeGridHeight / 2.0f + m_vLeGridPos.Y);
                        m_vGridBounds.upperBound = new Vector2(m_fLeGridWidth / 2.0f + m_vLeGridPos.X, m_fLeGridHeight / 2.0f + m_vLeGridPos.Y);
                        break;
                    }
                }

                // Setup grid lines for left and right which are not touchable
                m_pBehindPhysicsHud.SetupLeftGrid(new Vector2(m_vGridBounds.lowerBound.X, m_vGridBounds.upperBound.Y), m_vGridBounds.lowerBound);
                m_pBehindPhysicsHud.SetupRightGrid(m_vGridBounds.upperBound, new Vector2(m_vGridBounds.upperBound.X, m_vGridBounds.lowerBound.Y));
                m_pBehindPhysicsHud.SetupTopGrid(new Vector2(m_vGridBounds.lowerBound.X, m_vGridBounds.upperBound.Y), m_vGridBounds.upperBound);
                m_pBehindPhysicsHud.SetupBottomGrid(m_vGridBounds.lowerBound, new Vector2(m_vGridBounds.upperBound.X, m_vGridBounds.lowerBound.Y));

                // A template reset keeps only frames lying fully inside the grid.
                if (m_bResetTemplate == false)
                {
                    m_pLevelEditor.LoadFrames();
                }
                else
                {
                    // cull pieces that don't belong in the editor
                    int iFrameCount = m_pLevelEditor.GetFrameList().Count;
                    int iCounter = 0;
                    // iCounter advances only past kept frames because RemoveFrame shifts the list.
                    // Example: [A out, B in, C out] removes A at index 0, keeps B at index 0, then
                    // removes C at index 1, leaving [B].
                    for (int i = 0; i < iFrameCount; ++i)
                    {
                        AABB bounds = m_pLevelEditor.GetFrameList()[iCounter].GetBounds();
                        if (itlPhysicsCommon.TestInside(bounds, m_vGridBounds) == false)
                        {
                            // not complete inside the grid, remove.
                            PhysicsView.getInstance().m_pCurrentLevel.RemoveBody(m_pLevelEditor.GetFrameList()[iCounter].GetBody());
                            m_pLevelEditor.RemoveFrame(m_pLevelEditor.GetFrameList()[iCounter]);
                        }
                        else
                        {
                            ++iCounter;
                        }
                    }
                }

                m_bResetTemplate = false;

                // update the editor info
                itrUIObjectButton pButton = m_pHudView.BtnHeightLine;
                if (pButton != null)
                {
                    Vector2 vPos = pButton.getPosition();
                    Vector2 vWorldPos = PhysicsView.getInstance().screenToView(vPos.Y, vPos.X);

                    float fPassHeight = m_pLevelEditor.getPassHeight();

                    m_pBehindPhysicsHud.SetupForEditor(fPassHeight);

                    int iScreenPosX = 0;
                    int iScreenPosY = 0;
                    // The height-line button's X follows the screen position of the pass height at
                    // world X 0.
                    ConvertWorldToScreenCoords(PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_viewCenter, PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom, 0, fPassHeight, ref iScreenPosX, ref iScreenPosY);

                    pButton.setPosition(new Vector2((float)iScreenPosX, pButton.getPosition().Y));
                }

                m_pHudView.updateEditorBombImage(1, m_pLevelEditor.getBombType1());
                m_pHudView.updateEditorBombImage(2, m_pLevelEditor.getBombType2());

                m_pHudView.updateEditorBombCount(1, m_pLevelEditor.getBombCount1());
                m_pHudView.updateEditorBombCount(2, m_pLevelEditor.getBombCount2());

                // move to default
                itrUIObjectButton pZoomButton = m_pHudView.BtnSliderBottom;
                if (pZoomButton != null)
                {
                    pZoomButton.setPosition(new Vector2(m_vZoomBottomMax.X, pZoomButton.getPosition().Y));
                }
            }

            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_NORMAL:
                    if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
                    {
                        m_pCommon.SetupForNewGame(PhysicsView.getInstance().m_pCurrentLevel);
                    }
                    else
                    {
                        // custom type
                        m_pCommon.SetupForCustomGame(PhysicsView.getInstance().m_pCurrentLevel);
                    }
                    break;
                case eGameMode.GAME_MODE_EDITOR:
                    m_pCommon.SetupForEditorGame(PhysicsView.getInstance().m_pCurrentLevel);
                    break;
                case eGameMode.GAME_MODE_TEST:
                    m_pCommon.SetupForCustomGame(PhysicsView.getInstance().m_pCurrentLevel);
                    break;
            }

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                m_pHudView.setupAPlusScoreText();
                m_pHudView.setupProjectText();
                m_pBehindPhysicsHud.UpdateBuildingHeight();
            }

            // Bomb buttons show the remaining count, for example x3, and are hidden when that type
            // has none.
            if (m_pCommon.BombCount2 > 0)
            {
                m_pHudView.setBomb2Text("x" + m_pCommon.BombCount2);
                m_pHudView.toggleBomb2Button(true);
            }
            else
            {
                m_pHudView.toggleBomb2Button(false);
            }

            if (m_pCommon.BombCount1 > 0)
            {
                m_pHudView.setBomb1Text("x" + m_pCommon.BombCount1);
                m_pHudView.toggleBomb1Button(true);
            }
            else
            {
                m_pHudView.toggleBomb1Button(false);
            }

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                m_pBehindPhysicsHud.SetupForInGame();
            }

            // NearbyBuildings becomes true when the level has any body named by
            // NearbyBuildingHash.
            m_pListOfBodies.Clear();
            PhysicsView.getInstance().m_pCurrentLevel.GetPhysicsBodies(m_pCommon.NearbyBuildingHash, ref m_pListOfBodies);
            m_pCommon.NearbyBuildings = m_pListOfBodies.Count > 0;

            m_pListOfBodies.Clear();

            // concrete blockers
            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR && m_eGameMode != eGameMode.GAME_MODE_TEST && m_eGameMode != eGameMode.GAME_MODE_SCREENSHOT && m_eGameMode != eGameMode.GAME_MODE_TEST_SAVE &&
               m_pCommon.Difficulty == dcCommon.eDifficulty.DIFFICULTY_CASUAL && m_pCommon.NearbyBuildings == true)

            {
                // Casual play with nearby buildings shows the concrete blockers and gives their
                // fixtures category 1, mask 1 and group 0, so under Box2D filtering they collide
                // only with fixtures whose category and mask both include bit 1; RefilterShape
                // applies the change.
                PhysicsView.getInstance().m_pCurrentLevel.GetPhysicsBodies(m_pCommon.ConcreteBlockerHash, ref m_pListOfBodies);
                Fixture pFixture = null;
                Body pBody = null;
                itlRenderObject pGraphic;
                int iNum = m_pListOfBodies.Count;
                for (int i = 0; i < iNum; ++i)
                {
                    pBody = m_pListOfBodies[i];
                    pFixture = pBody._fixtureList;
                    while (pFixture != null)
                    {
                        pGraphic = PhysicsView.getInstance().m_pCurrentLevel.m_pLayerList[PhysicsView.getInstance().m_pCurrentLevel.getPhysicsLayerIndex()].getGraphic(pBody, pFixture);
                        if (pGraphic != null)
                        {
                            pGraphic.CommandVisible();
                        }

                        Filter filter;
                        filter.categoryBits = 1;
                        filter.groupIndex = 0;
                        filter.maskBits = 1;
                        pFixture._filter = filter;
                        PhysicsView.getInstance().m_pCurrentLevel.RefilterShape(pFixture);

                        pFixture = pFixture.GetNext();
                    }
                }
                m_pListOfBodies.Clear();
            }

            int iRegionSize = PhysicsView.getInstance().m_pCurrentLevel.ListOfRegions.Count;
            int iHelpTextAdded = 0;
            uint iCurTextName = 0;
            // Finds up to three help-text regions by name, each region matching at most one; the
            // outer loop stops once all three are placed.
            for (int i = 0; i < iRegionSize; ++i)
            {
                itlPhysicsRegion pRegion = (PhysicsView.getInstance().m_pCurrentLevel.ListOfRegions[i]);
                if (pRegion != null)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        if (j == 0)
                        {
                            iCurTextName = m_pCommon.HelpText1Name;
                        }
                        else if (j == 1)
                        {
                            iCurTextName = m_pCommon.HelpText2Name;
                        }
                        else if (j == 2)
                        {
                            iCurTextName = m_pCommon.HelpText3Name;
                        }

                        if (pRegion.Name == iCurTextName)
                        {
                            m_pHudView.setHelpTextPosition(j, pRegion.Position.X, pRegion.Position.Y);
                            ++iHelpTextAdded;
                            break;
                        }
                    }

                    if (iHelpTextAdded == 3)
                    {
                        break;
                    }
                }
            }

            if (m_eGameMode == eGameMode.GAME_MODE_NORMAL && m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                // Only official levels in normal mode check help-text conditions, given how many
                // of the three regions exist.
                m_pCommon.checkHelpTextConditions(iHelpTextAdded);
            }

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR && m_eGameMode != eGameMode.GAME_MODE_TEST)
            {
                // End caps are added outside the editor and test runs.
                m_pCommon.addEndCaps();
            }

            if (m_pCommon.NearbyBuildings == true)
            {
                m_pCommon.addBuildingHitExplosion(PhysicsView.getInstance().m_pCurrentLevel);
            }

            // Saved bomb positions come back only when dcCommon allows it and LoadBombPos was
            // requested, as retryLevel, replayImplosion and TEST_SAVE do.
            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR && m_pCommon.canUseSavedBombPos() == true && m_pCommon.LoadBombPos == true)
            {
                m_pCommon.loadBombPositions();
            }

            if (m_bReplayImplosion == true)
            {
                // A replay detonates straight away with the restored bomb positions.
                dcHudView.Button_Detonate(null);
            }
        }

        /// <summary>
        /// Prepares the menu level: menu HUD and unpaused physics. On the first run it loads the
        /// save, creating one and asking for difficulty if none exists, and once per run in the
        /// full version it lets UnlockZone catch up, saving only if something unlocked.
        /// </summary>
        private void SetupLoadedMenuLevel()
        {
            m_pHudView.setupForMenu();
            PhysicsView.getInstance().togglePause(false, false);

            if (m_bInitialLoadDone == false)
            {
                if (m_pCommon.m_pSaveGame.Load(m_pSaveFilename) == false)
                {
                    m_pCommon.m_pSaveGame.InitSave();
                    SaveGameData();
                    m_bShowChooseDifficulty = true;
                }
            }

            if (m_bCheckedUpdate == false)
            {
                if (MainApp.getInstance.IsTrialMode() == false)
                {
                    int iZonesUnlocked = 0;
                    m_pCommon.m_pSaveGame.UnlockZone(ref iZonesUnlocked);
                    if (iZonesUnlocked != 0)
                    {
                        SaveGameData();
                    }
                }
                m_bCheckedUpdate = true;
            }

            m_bInGame = false;
            m_bInitialLoadDone = true;
        }

        /// <summary>
        /// Used when restoring the editor from editorTemp.phys: it loads or creates the save and
        /// marks the update check done. A tombstone State of 2, which getTombstoneState writes for
        /// test runs, switches straight back to TEST mode without restoring bomb positions.
        /// </summary>
        private void SetupLoadedTempEditorFile()
        {
            if (m_pCommon.m_pSaveGame.Load(m_pSaveFilename) == false)
            {
                m_pCommon.m_pSaveGame.InitSave();
                SaveGameData();
                m_bShowChooseDifficulty = true;
            }

            if (m_bCheckedUpdate == false)
            {
                m_bCheckedUpdate = true;
            }

            if (m_pTombstoneState != null)
            {
                if (m_pTombstoneState.State == 2)
                {
                    getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_TEST);
                    getInstance().Reset();
                    getInstance().GetCommon().LoadBombPos = false;
                }
            }

            m_bInitialLoadDone = true;
        }

        /// <summary>
        /// Clears per-attempt state: detonation, magnifier, held bomb, fail timers and flags. It
        /// then restarts dcCommon's timing, resets dcCommon and resets the HUD. During a replay it
        /// returns at once, so the replay keeps the previous attempt's state.
        /// </summary>
        public override void Reset()
        {
            if (m_bReplayImplosion == true)
            {
                return;
            }

            m_eDetonateState = eDetonateState.DEMOLITION_DETONATE_STATE_NONE;
            m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;
            m_pSelectedBomb = null;

            m_bSkipFadeOut = false;
            m_fFailDelayTime = 0.0f;
            m_bBuildingHitAnimStarted = false;
            m_bShowedHudCoverFail = false;
            m_bMagnifierSkipFrame = false;
            m_bRenderMagnifier = false;
            m_pCommon.Paused = false;

            m_pCommon.RestartGameTime();
            m_pCommon.Reset();
            m_pHudView.Reset();
        }

        /// <summary>
        /// Touch-down handler. In play, with physics paused and no panning, it picks the bomb under
        /// the finger, or in TOUCH placement an unused one, moves it there, sends it two messages,
        /// fades the scene and returns true to claim the touch. In the editor it chooses between
        /// rotating, moving, selecting or starting a paint stroke and records the start point for
        /// MouseMove and MouseUp. Every other case returns false.
        /// </summary>
        public override Boolean MouseDown(Vector2 screenPoint, Vector2 worldPoint, Boolean actionTriggered, TouchLocation iTouchId, int iTouchIndex)
        {
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
            // Kept so a rejected editor touch can restore the previous magnifier anchor.
            Vector2 vTemp = m_vMousePos;
            m_vMousePos = screenPoint;
            m_bActionTriggered = actionTriggered;

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                // Bomb picking needs physics paused and no panning.
                if (PhysicsView.getInstance().getPaused() == false || m_pCommon.ControlState == dcCommon.eControlState.CONTROL_STATE_PAN)
                {
                    return false;
                }

                if (pLevel != null && actionTriggered == false && m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_NONE && m_pSelectedBomb == null)
                {
                    // check to see if we clicked a bomb.
                    itlAiActor pActor = pLevel.GetActorManager().GetActor(worldPoint);

                    // A miss, an actor whose GetType is not 1, or a bomb already returning to
                    // stock counts as no bomb here.
                    if (pActor == null || pActor.GetType() != 1 || ((dcAiBomb)pActor).isReturningToStock() == true)
                    {
                        if (m_eBombPlacement == eBombPlacement.BOMB_PLACEMENT_TOUCH)
                        {
                            pActor = m_pCommon.getUnusedBomb();

                            if (pActor == null || pActor.GetType() != 1)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
                    m_pSelectedBomb = (dcAiBomb)pActor;
                    m_pSelectedBomb.CommandMove(worldPoint.X, worldPoint.Y);

                    // tell the bomb where the finger is.
                    m_fTempPoints[0] = worldPoint.X;
                    m_fTempPoints[1] = worldPoint.Y;
                    pLevel.GetMessageDispatcher().DispatchMessage(0, -1, m_pSelectedBomb.UniqueId, 1, -1, 200, m_fTempPoints, 2);

                    // tell the bomb to start arrow
                    m_fTempPoints2[0] = worldPoint.X;
                    m_fTempPoints2[1] = worldPoint.Y;
                    pLevel.GetMessageDispatcher().DispatchMessage(0, -1, m_pSelectedBomb.UniqueId, 1, -1, 203, m_fTempPoints2, 2);

                    m_bTouchMoved = false;

                    // make the building/bomb/demolishing frames opaque, make the bg translucent.
                    fadeBombBuildingFrames(pLevel, 0.5f);
                    return true;
                }
            }
            else
            {
                // m_bLeDrag forces actionTriggered off, so the early return below does not fire
                // during a drag.
                if (m_bLeDrag == true)
                {
                    actionTriggered = false;
                    m_bActionTriggered = false;
                }

                // Unless an edge button is held, a new touch cancels the hold and redraws the
                // selected frame's selected and hold colours.
                if (m_bEdgePressed == false)
                {
                    m_bHold = false;

                    if (m_pSelectedFrame != null)
                    {
                        m_pSelectedFrame.ChangeSelected();
                        m_pSelectedFrame.ChangeSelectedHold();
                    }
                }

                // Two fingers, a held edge button, panning, running physics or a triggered action
                // end here; the frame magnifier keeps its previous anchor.
                if (PhysicsView.getInstance().getPaused() == false || m_pCommon.ControlState == dcCommon.eControlState.CONTROL_STATE_PAN ||
                    m_pHudView.GetTouchCount() > 1 || m_bEdgePressed == true || actionTriggered == true)
                {
                    if (m_bMagnifyFrame == true)
                    {
                        m_vMousePos = vTemp;
                    }
                    return false;
                }

                m_fMagnifierDelay = 0;

                Level pEditorLevel = pLevel;
                // From here on editor touches work on the half-unit grid.
                worldPoint = GridSnap(worldPoint);

                if (m_bPaintActive == false)
                {
                    if (m_pSelectedFrame != null)
                    {
                        m_pSelectedFrame.ChangeUnSelected();
                        HideEdges();
                        m_pSelectedFrame = null;
                        m_pLeSelectedBody = null;
                    }
                }
                else if (m_bPaintActive == true && m_pHudView.GetTouchCount() == 1)
                {
                    if (m_pSelectedFrame != null)
                    {
                        // see if we should scale/rotate.
                        int iScreenPosX = 0;
                        int iScreenPosY = 0;
                        ConvertWorldToScreenCoords(pLevel.GetCamera().m_viewCenter, pLevel.GetCamera().m_fCameraZoom, m_pSelectedFrame.GetBody().GetPosition().X, m_pSelectedFrame.GetBody().GetPosition().Y, ref iScreenPosX, ref iScreenPosY);

                        Vector2 vLastPoint = new Vector2((float)iScreenPosX, (float)iScreenPosY);

                        ConvertWorldToScreenCoords(pLevel.GetCamera().m_viewCenter, pLevel.GetCamera().m_fCameraZoom, worldPoint.X, worldPoint.Y, ref iScreenPosX, ref iScreenPosY);

                        Vector2 vCurPoint = new Vector2((float)iScreenPosX, (float)iScreenPosY);

                        Vector2 vPointDiff = vLastPoint - vCurPoint;
                        // Screen distance from the frame centre to the touch; 25 to 70 pixels
                        // starts a rotation instead of a move. Example: a touch 40 pixels from the
                        // centre rotates.
                        float fLength = vPointDiff.Length();

                        float minLength = 25.0f;
                        float maxLength = 70.0f;
                        if (fLength >= minLength && fLength <= maxLength) // scale rotate by drawing circle inside the frame
                        {
                            Vector2 vCenter = m_pSelectedFrame.GetBody().GetPosition(); ;

                            // The start angle is stored relative to the body's angle, so MouseMove
                            // turns the frame by the change since touch-down.
                            float angle = (float)Math.Atan2(worldPoint.Y - vCenter.Y, worldPoint.X - vCenter.X) - m_pSelectedFrame.GetBody().GetAngle();
                            m_fStartRotateAngle = angle;

                            m_bLeRotate = true;
                            m_pSelectedFrame.ChangeSelected();
                            m_pSelectedFrame.ChangeSelectedHold();
                        }
                    }

                    if (m_bLeRotate == false && m_bLeScale == false)
                    {
                        if (m_bLeDrag == false)
                        {
                            Body pBody = pEditorLevel.GetBody(worldPoint, true);

                            // During the tutorial, frames can't be picked before the move-frame
                            // step.
                            if ((pBody != null && m_pLevelEditor.isTutorialActive() == true && m_pLevelEditor.getTutorialState() >= dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME) || m_pLevelEditor.isTutorialActive() == false)
                            {
                                dcLeFrame pFrame = m_pLevelEditor.GetFrame(pBody);
                                if (pFrame != null)
                                {
                                    if (m_pSelectedFrame != null)
                                    {
                                        m_pSelectedFrame.ChangeUnSelected();
                                        HideEdges();
                                    }

                                    pFrame.ChangeSelected();

                                    // A material swap is valid unless a different frame is picked
                                    // while a swap is still timing.
                                    if (pFrame == m_pSelectedFrame || m_pSelectedFrame == null || (pFrame != m_pSelectedFrame && m_bSwapMaterial == false))
                                    {
                                        m_bSwapMaterialValid = true;
                                    }
                                    else
                                    {
                                        m_bSwapMaterialValid = false;
                                    }

                                    if (m_pSelectedFrame != null)
                                    {
                                        m_pLastSelectedFrame = m_pSelectedFrame;
                                    }

                                    m_pSelectedFrame = pFrame;
                                    m_pLeSelectedBody = pBody;

                                    m_vTouchDiff = worldPoint - pBody.GetPosition();
                                    m_bLeMove = true;

                                    m_bFrameSelectedOnMouseDown = true;

                                    m_bShowLeftEdge = true;
                                    m_bShowRightEdge = true;
                                    m_bShowMaterial = true;
                                    m_pSelectedFrame.ChangeSelectedHold();

                                    // Frame magnifying depends on zoom: at exactly the default
                                    // zoom any frame qualifies; with an inverse zoom ratio below
                                    // 1.9 only middles before MIDDLE_SIXTYFOUR; beyond that only
                                    // middles before MIDDLE_THIRTYTWO.
                                    bool bAllowMagnify = false;
                                    float fZoomRatio = (PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom / m_pCommon.LevelDefaultZoom);
                                    float fInvZoomRatio = 1.0f / fZoomRatio;

                                    if (fInvZoomRatio == 1.0f)
                                    {
                                        bAllowMagnify = true;
                                    }
                                    else if (fInvZoomRatio < 1.9f)
                                    {
                                        if (m_pSelectedFrame.Middle < dcLeFrame.eMiddle.MIDDLE_SIXTYFOUR)
                                        {
                                            bAllowMagnify = true;
                                        }
                                    }
                                    else
                                    {
                                        if (m_pSelectedFrame.Middle < dcLeFrame.eMiddle.MIDDLE_THIRTYTWO)
                                        {
                                            bAllowMagnify = true;
                                        }
                                    }

                                    if (bAllowMagnify == true)
                                    {
                                        // figure out if frame is a small[ish] one
                                        m_vPaintMagnifyPos = m_pSelectedFrame.GetBody().GetPosition();
                                        // The skip flag keeps the lens hidden until the next
                                        // RenderMagnifyingGlass call.
                                        m_bMagnifierSkipFrame = true;
                                        m_bMagnifyFrame = true;
                                    }

                                    ShowEdges(Vector2.Zero, Vector2.Zero);
                                }
                                else
                                {
                                    m_bLeMove = false;
                                    m_bSwapMaterial = false;
                                    m_bSwapMaterialValid = false;
                                    m_bMagnifyFrame = false;
                                    m_bFrameSelectedOnMouseDown = false;
                                }
                            }
                            else
                            {
                                m_bLeMove = false;
                                m_bSwapMaterial = false;
                                m_bSwapMaterialValid = false;
                                m_bMagnifyFrame = false;
                                m_bFrameSelectedOnMouseDown = false;
                            }
                        }
                        else
                        {
                            // While dragging, the chosen body jumps to the snapped touch point.
                            m_pLeSelectedBody.SetTransform(worldPoint, m_pLeSelectedBody.GetAngle());
                        }
                    }

                    // A valid selection starts the 200 swap timer unless one is already running.
                    if (m_pSelectedFrame != null && m_bSwapMaterialValid == true)
                    {
                        if (m_bSwapMaterial == false)
                        {
                            m_bSwapMaterial = true;
                            m_fSwapMaterialTime = 0.0f;
                        }
                    }
                    else
                    {
                        m_bSwapMaterial = false;
                    }

                    // A touch that grabbed nothing marks the selected frame for delayed unselect
                    // and, inside the grid, starts the cross and magnifier at the touch for a
                    // possible paint stroke.
                    if (m_bLeRotate == false && m_bLeScale == false && m_bLeMove == false && m_bLeDrag == false)
                    {
                        if (m_pSelectedFrame != null)
                        {
                            m_bShouldUnselect = true;
                        }

                        bool testInside = itlPhysicsCommon.TestInside(worldPoint, m_vGridBounds);
                        if (testInside == true)
                        {
                            m_bRenderCross = true;
                            m_bMagnifierSkipFrame = true;
                            m_bMagnifyFrame = false;
                            m_vPaintMagnifyPos = worldPoint;
                            m_vMousePos = screenPoint;
                        }
                    }
                }

                // All three touch points start at the snapped point; MouseMove measures the stroke
                // from m_vTouchDownOrg.
                m_vTouchDown = worldPoint;
                m_vTouchDownOrg = worldPoint;
                m_vTouchMove = worldPoint;
                m_vTouchDownScreen = screenPoint;
                m_fHoldTime = 0.0f;
                m_bTouchDown = true;
            }

            return false;
        }

        /// <summary>
        /// Touch-up handler. In play it releases the held bomb, restores scene alpha and shows the
        /// in-game HUD if no finger is left. In the editor, when the last finger lifts, it pulls
        /// the selected frame back inside the grid, settles selection and scaling permission, ends
        /// a paint stroke, clears the gesture flags and advances the tutorial for created, moved,
        /// rotated or scaled frames.
        /// </summary>
        public override void MouseUp(Vector2 screenPoint, Vector2 worldPoint, TouchLocation iTouchId, int iTouchIndex)
        {
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                if (PhysicsView.getInstance().getPaused() == false || m_pCommon.ControlState == dcCommon.eControlState.CONTROL_STATE_PAN)
                {
                    return;
                }

                if (pLevel != null && m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_NONE && m_pSelectedBomb != null)
                {
                    // A move whose touch timestamp difference is under 0.02 makes the bomb use its
                    // previous snapped shape.
                    if (m_bTouchMoved == true && PhysicsView.getInstance().TouchTimeStampDiff < 0.02)
                    {
                        m_pSelectedBomb.useOldSnappedShape();
                    }
                    m_bTouchMoved = false;

                    // deselect the bomb.
                    m_fTempPoints[0] = worldPoint.X;
                    m_fTempPoints[1] = worldPoint.Y;
                    pLevel.GetMessageDispatcher().DispatchMessage(0, -1, m_pSelectedBomb.UniqueId, 1, -1, 201, m_fTempPoints, 2);

                    m_vMousePos.X = 0;
                    m_vMousePos.Y = 0;

                    ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                    m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;

                    // make the building/frames/bomb opaque again.
                    fadeBombBuildingFrames(pLevel, 1.0f);

                    // The in-game HUD returns only when no other finger is down.
                    if (m_pHudView.GetTouchCount() == 0)
                    {
                        m_pHudView.toggleInGameHud(true);
                    }
                }
                m_pSelectedBomb = null;
            }
            else
            {
                worldPoint = GridSnap(worldPoint);

                // A painted frame gets a last snap attempt before the stroke ends.
                if (m_bPaintActive == true && m_bPaintFrame == true)
                {
                    //do snap to object tests again...
                    SnapToObjectPrecise();
                }

                bool bNotEdge = false;

                // The placement checks run only when the last touch lifts and it is touch index 0.
                if (m_pHudView.GetTouchCount() == 0 && iTouchIndex == 0)
                {
                    Level pEditorLevel = pLevel;

                    if (m_pSelectedFrame != null)
                    {
                        // do a foolproof placement check...
                        AABB bounds = m_pSelectedFrame.GetBounds();

                        // Out-of-grid frames are shifted back by the overhang, one side per axis.
                        // Example: grid right edge 10 and frame right edge 11.5 move the body by
                        // -1.5.
                        if (itlPhysicsCommon.TestInside(bounds, m_vGridBounds) == false)
                        {
                            Vector2 vPos = m_pSelectedFrame.GetBody().GetPosition();

                            if (bounds.upperBound.X > m_vGridBounds.upperBound.X)
                            {
                                vPos.X += (m_vGridBounds.upperBound.X - bounds.upperBound.X);
                            }
                            else if (bounds.lowerBound.X < m_vGridBounds.lowerBound.X)
                            {
                                vPos.X += (m_vGridBounds.lowerBound.X - bounds.lowerBound.X);
                            }

                            if (bounds.upperBound.Y > m_vGridBounds.upperBound.Y)
                            {
                                vPos.Y += (m_vGridBounds.upperBound.Y - bounds.upperBound.Y);
                            }
                            else if (bounds.lowerBound.Y < m_vGridBounds.lowerBound.Y)
                            {
                                vPos.Y += (m_vGridBounds.lowerBound.Y - bounds.lowerBound.Y);
                            }

                            m_pSelectedFrame.GetBody().SetTransform(vPos, m_pSelectedFrame.GetBody().GetAngle());
                        }
                    }

                    if (m_bPaintActive == true && m_bPaintFrame == false)
                    {
                        // Tapping empty space without a selection made on this touch deselects,
                        // unless a scale, rotation or edge press is in progress; tapping the
                        // selected frame again allows scaling.
                        if (m_bFrameSelectedOnMouseDown == false)
                        {
                            // moved body touch/initial placement
                            Body pBody = pEditorLevel.GetBody(worldPoint, true);
                            if (m_pSelectedFrame != null && pBody == null && m_bLeScale == false && m_bLeRotate == false && m_bEdgePressed == false)
                            {
                                m_pLastSelectedFrame = m_pSelectedFrame;
                                // not the current one.
                                m_pSelectedFrame.ChangeUnSelected();
                                HideEdges();
                                m_pSelectedFrame = null;
                                m_pLeSelectedBody = null;
                                m_bAllowFrameScaling = false;
                            }

                            if (m_pSelectedFrame != null && m_pSelectedFrame.GetBody() == pBody)
                            {
                                m_bAllowFrameScaling = true;
                            }
                        }
                        else
                        {
                            if (m_pSelectedFrame != null)
                            {
                                m_bAllowFrameScaling = true;
                            }
                        }
                    }

                    // Ending a paint stroke deselects the new frame and sets bNotEdge for the
                    // tutorial steps below.
                    if (m_bPaintActive == true && m_pSelectedFrame != null && m_bPaintFrame == true)
                    {
                        m_pSelectedFrame.ChangeUnSelected();
                        HideEdges();
                        m_pLastSelectedFrame = m_pSelectedFrame;
                        m_pSelectedFrame = null;
                        m_pLeSelectedBody = null;
                        bNotEdge = true;

                        soundMenuForward();
                    }

                    m_bLeScale = false;
                    m_bLeMove = false;
                    m_bEdgesShown = false;
                    m_bEdgePressed = false;
                    m_bLeRotate = false;
                    m_bPaintFrame = false;
                    m_bRenderCross = false;
                    m_bMagnifyFrame = false;
                    m_bFrameSelectedOnMouseDown = false;
                    m_bShouldUnselect = false;
                    m_fMagnifierDelay = 0.0f;
                    m_fUnselectDelay = 0.0f;

                    if (m_bMoveHeightLine == true)
                    {
                        soundMenuBack2();
                    }
                    if (m_bMoveZoomLine == true)
                    {
                        soundMenuBack2();
                    }
                    m_bMoveHeightLine = false;
                    m_bMoveZoomLine = false;

                    if (m_pLevelEditor.getTutorialState() != dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_WELCOME)
                    {
                        m_bPaintActive = true;
                    }
                }

                m_fHoldTime = 0.0f;
                m_bTouchDown = false;
                m_bHoldValid = false;
                m_bLeDrag = false;
                m_bActionTriggered = false;
                m_bMagnifyFrame = false;

                if (bNotEdge)
                {
                    // After a paint stroke the create step advances at once, the create-more step
                    // advances after five frames and otherwise restarts its timer, and the move
                    // step shows its next tutorial popup.
                    switch (m_pLevelEditor.getTutorialState())
                    {
                        case dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CREATE_FRAME:
                            m_pLevelEditor.changeTutorialState();
                            break;
                        case dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CREATE_MORE_FRAMES:
                            if (m_pLevelEditor.getFramesMadeCount() < 5)
                            {
                                m_pLevelEditor.resetTutorialTime();
                            }
                            else if (m_pLevelEditor.getFramesMadeCount() >= 5)
                            {
                                m_pLevelEditor.changeTutorialState();
                            }
                            break;
                        case dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME:
                            ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                            if (m_pGenericPopupView != null)
                            {
                                m_pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                m_pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_4B));
                                ViewManager.getInstance().pushView(m_pGenericPopupView, false);
                            }
                            break;
                    }
                }

                if (m_bFrameMoved)
                {
                    m_bFrameMoved = false;
                    if (m_pLevelEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME)
                    {
                        m_pLevelEditor.changeTutorialState();
                    }
                }

                if (m_bFrameRotated)
                {
                    m_bFrameRotated = false;
                    if (m_pLevelEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_ROTATE_FRAME)
                    {
                        m_pLevelEditor.changeTutorialState();
                    }
                }

                // Scaling counts only when the last finger lifts on index 0, the same test the
                // placement check uses.
                if (m_bFrameScaled == true && m_pHudView.GetTouchCount() == 0 && iTouchIndex == 0)
                {
                    m_bFrameScaled = false;
                    if (m_pLevelEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_SCALE_FRAME)
                    {
                        m_pLevelEditor.changeTutorialState();
                    }
                }
            }
        }

        /// <summary>
        /// Touch-move handler. In play it drags the held bomb and sends it the new point. In the
        /// editor it moves the height line or zoom slider if one is grabbed; otherwise it snaps the
        /// point and either paints, creating or stretching a frame along a direction snapped to 15
        /// degrees, or rotates, drags or moves the selected frame with object snapping.
        /// </summary>
        public override void MouseMove(Vector2 screenPoint, Vector2 worldPoint, TouchLocation iTouchId, int iTouchIndex)
        {
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
            Vector2 vTemp = m_vMousePos;
            m_vMousePos = screenPoint;

            if (m_eGameMode != eGameMode.GAME_MODE_EDITOR)
            {
                if (PhysicsView.getInstance().getPaused() == false || m_pCommon.ControlState == dcCommon.eControlState.CONTROL_STATE_PAN)
                {
                    return;
                }

                if (pLevel != null && m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_NONE && m_pSelectedBomb != null)
                {
                    m_bTouchMoved = true;

                    m_fTempPoints[0] = worldPoint.X;
                    m_fTempPoints[1] = worldPoint.Y;

                    m_pSelectedBomb.CommandMove(worldPoint.X, worldPoint.Y);
                    pLevel.GetMessageDispatcher().DispatchMessage(0, -1, m_pSelectedBomb.UniqueId, 1, -1, 203, m_fTempPoints, 2);
                }
            }
            else
            {
                if (PhysicsView.getInstance().getPaused() == false || m_pCommon.ControlState == dcCommon.eControlState.CONTROL_STATE_PAN ||
                    m_pHudView.GetTouchCount() > 1 || m_bEdgePressed == true)
                {
                    m_vMousePos = vTemp;
                    return;
                }

                // The pass height is clamped between 8 above the grid bottom and the grid top,
                // then rounded to a whole unit; Math.Round rounds halves to even, so 12.5 becomes
                // 12.
                if (m_bMoveHeightLine == true)
                {
                    itrUIObjectButton pButton = m_pHudView.BtnHeightLine;
                    if (pButton != null)
                    {
                        pButton.setPosition(new Vector2(screenPoint.X, pButton.getPosition().Y));

                        float fPassHeight = worldPoint.Y;

                        if (fPassHeight > m_vGridBounds.upperBound.Y)
                        {
                            fPassHeight = m_vGridBounds.upperBound.Y;
                        }
                        else if (fPassHeight < m_vGridBounds.lowerBound.Y + 8.0f)
                        {
                            fPassHeight = m_vGridBounds.lowerBound.Y + 8.0f;
                        }

                        // roundoff
                        fPassHeight = (float)(Math.Round((double)(fPassHeight / 1.0f)) * 1.0f);
                        m_pBehindPhysicsHud.SetupForEditor(fPassHeight);

                        m_pLevelEditor.setPassHeight(fPassHeight);
                        return;
                    }
                }
                else if (m_bMoveZoomLine == true)
                {
                    itrUIObjectButton pButton = m_pHudView.BtnSliderBottom;
                    if (pButton != null)
                    {
                        // Inverse of the updateEditor mapping: the X is clamped to the slider
                        // ends, turned into a fraction and applied to the zoom range. With the
                        // slider from 100 to 300, X 250 gives 0.75 and a zoom of default + 0.75 ×
                        // (twice − default).
                        float fScreenX = screenPoint.X;

                        if (fScreenX > m_vZoomTopMax.X)
                        {
                            fScreenX = m_vZoomTopMax.X;
                        }
                        else if (fScreenX < m_vZoomBottomMax.X)
                        {
                            fScreenX = m_vZoomBottomMax.X;
                        }

                        pButton.setPosition(new Vector2(fScreenX, pButton.getPosition().Y));

                        float zoomDist = m_vZoomTopMax.X - m_vZoomBottomMax.X;
                        float zoomFromBottom = fScreenX - m_vZoomBottomMax.X;
                        float zoomPer = zoomFromBottom / zoomDist;

                        float cameraZoomDiff = m_pCommon.LevelTwiceZoom - m_pCommon.LevelDefaultZoom;

                        float zoomGain = zoomPer * cameraZoomDiff;
                        dcCommon.ChangeZoom(zoomGain + m_pCommon.LevelDefaultZoom, pLevel.GetCamera().m_viewCenter);
                        return;
                    }
                }
                else if (m_bActionTriggered == true)
                {
                    // When MouseDown recorded a triggered action, the move does nothing further.
                    return;
                }

                worldPoint = GridSnap(worldPoint);

                m_vTouchMove = worldPoint;
                m_vTouchMoveScreen = screenPoint;

                if (m_bLeMove == false && m_bLeRotate == false && m_bLeScale == false && m_bPaintActive == true && m_bLeDrag == false)
                {
                    bool bBoundsTest = itlPhysicsCommon.TestInside(m_vTouchDownOrg, m_vGridBounds);

                    // At the 50-frame limit a new stroke starting inside the grid shows the
                    // max-frames popup instead of painting.
                    if (m_pLevelEditor.GetFrameCount() == 50 && m_bPaintFrame == false)
                    {
                        if (bBoundsTest == true)
                        {
                            if (ViewManager.getInstance().getCurrentView() == m_pMagnifyingGlass)
                            {
                                ViewManager.getInstance().popView();
                            }

                            if (ViewManager.getInstance().isCurrentView(m_pGenericPopupView) == false)
                            {
                                soundMenuBack2();
                                m_pGenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_MAX_FRAMES);
                                ViewManager.getInstance().pushView(m_pGenericPopupView, false);
                            }
                            m_bRenderCross = false;
                            return;
                        }
                    }
                    Vector2 vDiff = m_vTouchMove - m_vTouchDownOrg;
                    Vector2 vNorm = Vector2.Normalize(vDiff);

                    float vLength = vDiff.Length();

                    // A stroke must be at least 6 units long and start inside the grid to paint;
                    // the frame count at the start of the stroke is kept for the limit test.
                    if (vLength >= 6.0f && bBoundsTest == true)
                    {
                        if (m_bPaintFrame == false)
                        {
                            m_iFrameCountBeforePaint = m_pLevelEditor.GetFrameCount();
                        }

                        m_bPaintFrame = true;
                        // deselect...
                        if (m_bShouldUnselect == true)
                        {
                            m_pLastSelectedFrame = m_pSelectedFrame;

                            m_pSelectedFrame.ChangeUnSelected();
                            HideEdges();
                            m_pSelectedFrame = null;
                            m_pLeSelectedBody = null;
                            m_bShouldUnselect = false;
                            m_bMagnifyFrame = false;
                            m_bFrameSelectedOnMouseDown = false;
                        }

                        // The direction is rounded to the nearest 15 degrees on its absolute value
                        // and the sign put back, so the (int) truncation rounds both signs the
                        // same way. Example: 40° gives (int)(2.67 + 0.5) = 3 steps, i.e. 45°, and
                        // −40° gives −45°.
                        float yAngle = itlPhysicsCommon.RadAngleVecRight(vNorm);

                        bool bNeg = false;
                        if (yAngle < 0)
                        {
                            bNeg = true;
                            yAngle = -yAngle;
                        }

                        int iStep = 0;
                        float fIncrement = MathHelper.ToRadians(15.0f);
                        float fBaseRad = MathHelper.ToRadians(0.0f);
                        iStep = (int)((yAngle - fBaseRad) / fIncrement + 0.5f);
                        yAngle = fIncrement * iStep;
                        if (bNeg) yAngle = -yAngle;

                        vNorm = new Vector2(1.0f, 0);
                        Mat22 rot = new Mat22(yAngle);
                        vNorm = MathUtils.Multiply(ref rot, vNorm);

                        // visualMid is the stroke length rounded to a frame middle length by
                        // dcLeFrame; the frame is centred halfway along it.
                        float visualMid = dcLeFrame.GetMiddleLengthRound(vLength);

                        m_vMousePos = screenPoint;
                        Vector2 vCenter = Vector2.Zero;
                        // From 20 units the magnifier moves to the stroke end, converted to screen
                        // with Y flipped by the screen height; shorter strokes magnify the touch
                        // point.
                        if (vLength >= 20.0f)
                        {
                            vCenter = new Vector2(m_vTouchDownOrg.X + vNorm.X * visualMid * 0.5f, m_vTouchDownOrg.Y + vNorm.Y * visualMid * 0.5f);

                            Vector2 end = new Vector2(m_vTouchDownOrg.X + vNorm.X * visualMid, m_vTouchDownOrg.Y + vNorm.Y * visualMid);
                            int iScreenPosX = 0;
                            int iScreenPosY = 0;
                            ConvertWorldToScreenCoords(pLevel.GetCamera().m_viewCenter, pLevel.GetCamera().m_fCameraZoom, end.X, end.Y, ref iScreenPosX, ref iScreenPosY);
                            m_vMousePos = new Vector2((float)iScreenPosX, MainApp.getInstance.getActualScreenHeight() - iScreenPosY);

                            m_vPaintMagnifyPos = end;
                        }
                        else
                        {
                            vCenter = new Vector2(m_vTouchDownOrg.X + vNorm.X * visualMid * 0.5f, m_vTouchDownOrg.Y + vNorm.Y * visualMid * 0.5f);
                            m_vPaintMagnifyPos = m_vTouchMove;
                        }

                        // The first move past 6 units creates a concrete frame with normal end
                        // caps and selects it; later moves in the same stroke rescale it through
                        // ChangePaintScale.
                        if (m_pSelectedFrame != null)
                        {
                            m_pSelectedFrame.ChangePaintScale(vLength, vCenter, yAngle);
                            m_pSelectedFrame.ChangeSelected();
                        }
                        else
                        {
                            dcLeFrame.eMiddle middleLength = dcLeFrame.GetMiddleLength(vLength);

                            dcLeFrame pNewFrame = null;
                            pNewFrame = dcLeFrame.createInstance(m_pLevelEditor, dcLeFrame.eEdges.EDGE_NORMAL, middleLength, dcLeFrame.eEdges.EDGE_NORMAL,
                                                     dcLeFrame.eMaterial.MATERIAL_CONCRETE, vCenter, yAngle);

                            m_pLevelEditor.AddFrame(pNewFrame);
                            m_pSelectedFrame = pNewFrame;
                            m_pLeSelectedBody = pNewFrame.GetBody();
                            m_pSelectedFrame.ChangeSelected();

                            if (m_pLevelEditor.isTutorialActive() == true && (m_pLevelEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CREATE_FRAME ||
                                                                               m_pLevelEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CREATE_MORE_FRAMES))
                            {
                                m_pLevelEditor.updateFramesMadeCount();
                            }
                        }
                    }
                    else
                    {
                        m_vPaintMagnifyPos = m_vTouchMove;
                    }
                }
                if (m_bPaintFrame == false && m_pSelectedFrame != null)
                {
                    if (m_bLeRotate == true)
                    {
                        Vector2 vCenter = m_pSelectedFrame.GetBody().GetPosition(); ;

                        // Rotation snaps to 15-degree steps of the change since touch-down; for
                        // example a 20° turn becomes (int)(1.33 + 0.5) = 1 step, i.e. 15°.
                        float angle = (float)Math.Atan2(worldPoint.Y - vCenter.Y, worldPoint.X - vCenter.X) - m_fStartRotateAngle;
                        int iStep = 0;
                        float fIncrement = MathHelper.ToRadians(15.0f);
                        iStep = (int)(angle / fIncrement + 0.5f);
                        angle = fIncrement * iStep;
                        m_pSelectedFrame.GetBody().SetTransform(vCenter, angle);

                        m_bFrameRotated = true;
                        m_bSwapMaterial = false; // we want the duplicate to show up if something bad occurs.
                    }
                    else if (m_bLeDrag == true && m_bEdgesShown == false)
                    {
                        // can't drag when edges are open!
                        m_pSelectedFrame.GetBody().SetTransform(m_vTouchMove, m_pSelectedFrame.GetBody().GetAngle());
                        SnapToObjectPrecise();
                        m_bFrameMoved = true;
                        m_bSwapMaterial = false; // we want the duplicate to show up if something bad occurs.
                    }
                    else if (m_bLeMove == true && m_bEdgesShown == false)
                    {
                        // can't drag when edges are open!
                        m_pSelectedFrame.GetBody().SetTransform(m_vTouchMove - m_vTouchDiff, m_pSelectedFrame.GetBody().GetAngle());
                        SnapToObjectPrecise();

                        m_vPaintMagnifyPos = m_pSelectedFrame.GetBody().GetPosition();
                        m_fMagnifierDelay = INPUT_WAIT_TIME; // this disables the 500ms wait.
                        m_bFrameMoved = true;
                        m_bSwapMaterial = false; // we want the duplicate to show up if something bad occurs.
                    }
                }

                // m_vTouchDown takes this move's point, so during the next move
                // SnapToObjectPrecise reads the direction of the latest step.
                m_vTouchDown = m_vTouchMove;
            }
        }

        /// <summary>
        /// Factory the engine calls for level actors: the RT_BOMB receiver type gets a new
        /// dcAiBomb, any other type gets null.
        /// </summary>
        public override itlAiActor AddAiActor(int iType, itlPhysicsLevel pLevel)
        {
            // check for object type we're adding...
            dcMessageTypes.ReceiverTypes iRecType = (dcMessageTypes.ReceiverTypes)iType;

            if (iRecType == dcMessageTypes.ReceiverTypes.RT_BOMB)
            {
                return dcAiBomb.createInstance();
            }

            return null;
        }

        public override void AiUpdate()
        {
        }

        /// <summary>
        /// Forwards a message to every actor attached to any fixture of the given bodies.
        /// pParams[0] is the message id and the rest are copied into a new array as its parameters;
        /// for example {5, 1.5, 2} sends message 5 with {1.5, 2}. With one or no parameters the
        /// extra array stays null and the count is 0.
        /// </summary>
        public override void MessageActor(ref List<Body> lBodies, int iNumBodies, float[] pParams, int iNumParams, itlPhysicsLevel pLevel)
        {
            float[] pRemParams = null;
            if (iNumParams > 1)
            {
                pRemParams = new float[iNumParams - 1];
            }

            for (int j = 1; j < iNumParams; ++j)
            {
                pRemParams[j - 1] = pParams[j];
            }

            itlAiActor pActor = null;
            Fixture pFixture = null;
            for (int i = 0; i < iNumBodies; ++i)
            {
                pFixture = lBodies[i]._fixtureList;
                while (pFixture != null)
                {
                    pActor = pLevel.GetActorManager().GetActor(lBodies[i], pFixture);
                    if (pActor != null && pParams != null)
                    {
                        pLevel.GetMessageDispatcher().DispatchMessage(0, -1, pActor.UniqueId, -1, -1, (int)pParams[0], pRemParams, iNumParams - 1, false);
                    }

                    pFixture = pFixture.GetNext();
                }
            }

            pRemParams = null;
        }

        public override Boolean IsActorDead(itlPhysicsLevel pLevel, Body pBody, Shape pShape)
        {
            return false;
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// One frame of the RETURNING swing. Normally it steps the angle around the touch by 0.5
        /// radians (about 28.6 degrees), takes that off m_fDegreesTravelled and places the lens by
        /// rotating (−175, 87) about the touch; when the count reaches zero it switches to NONE.
        /// With m_bFlipReverseAngle it instead moves Y 20 pixels a frame until reaching
        /// m_fFinalPosX. Example: 180 degrees to travel ends on the seventh frame, since 6 × 28.6 =
        /// 171.9. The result is clamped to the screen.
        /// </summary>
        private Vector2 ReverseMagnifier(float fMagnifyRadius, float fMaxOffsetY, Vector2 vMagnifierPos)
        {
            float fAngle = 0.5f;

            if (m_bFlipButtons == true)
            {
                if (m_bFlipReverseAngle == false)
                {
                    float fNewRad = MathHelper.ToDegrees(m_fMagCurAngle + fAngle);
                    if (fNewRad >= 360.0f)
                    {
                        fNewRad = 360.0f - fNewRad;
                    }
                    m_fDegreesTravelled -= MathHelper.ToDegrees(fAngle);
                    m_fMagCurAngle = MathHelper.ToRadians(fNewRad);

                    if (m_fDegreesTravelled <= 0)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;
                        m_fMagCurAngle = m_fMagFinalAngle;
                    }

                    // Rotates the local offset (−m_fMagnifierOffsetY, radius) by the current angle
                    // and moves it to the touch point.
                    m_tempXForm.Position = m_vMousePos;
                    m_tempXForm.R.Set(m_fMagCurAngle);
                    m_vTempMagVec = new Vector2(-m_fMagnifierOffsetY, fMagnifyRadius);
                    m_vCurMagnifierPos = MathUtils.Multiply(ref m_tempXForm, m_vTempMagVec);
                }
                else
                {
                    m_vCurMagnifierPos.Y += 20.0f;
                    if (m_vCurMagnifierPos.Y >= m_fFinalPosX)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;
                        m_bFlipReverseAngle = false;
                        m_vCurMagnifierPos.Y = m_fFinalPosX;
                    }
                }

                if (m_vCurMagnifierPos.Y < fMagnifyRadius)
                {
                    m_vCurMagnifierPos.Y = fMagnifyRadius;
                }
                if (m_vCurMagnifierPos.X > fMaxOffsetY)
                {
                    m_vCurMagnifierPos.X = fMaxOffsetY;
                }

                vMagnifierPos = m_vCurMagnifierPos;
            }
            else
            {
                if (m_bFlipReverseAngle == false)
                {
                    float fNewRad = MathHelper.ToDegrees(m_fMagCurAngle - fAngle);
                    if (fNewRad < 0.0f)
                    {
                        fNewRad = 360.0f + fNewRad;
                    }
                    m_fDegreesTravelled -= MathHelper.ToDegrees(fAngle);
                    m_fMagCurAngle = MathHelper.ToRadians(fNewRad);
                    if (m_fDegreesTravelled <= 0)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;
                        m_fMagCurAngle = m_fMagFinalAngle;
                    }

                    m_tempXForm.Position = m_vMousePos;
                    m_tempXForm.R.Set(m_fMagCurAngle);
                    m_vTempMagVec = new Vector2(-m_fMagnifierOffsetY, fMagnifyRadius);
                    m_vCurMagnifierPos = MathUtils.Multiply(ref m_tempXForm, m_vTempMagVec);
                }
                else
                {
                    m_vCurMagnifierPos.Y -= 20.0f;
                    if (m_vCurMagnifierPos.Y <= m_fFinalPosX)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;
                        m_bFlipReverseAngle = false;
                        m_vCurMagnifierPos.Y = m_fFinalPosX;
                    }
                }

                if (m_vCurMagnifierPos.Y < fMagnifyRadius)
                {
                    m_vCurMagnifierPos.Y = fMagnifyRadius;
                }
                if (m_vCurMagnifierPos.X > fMaxOffsetY)
                {
                    m_vCurMagnifierPos.X = fMaxOffsetY;
                }

                vMagnifierPos = m_vCurMagnifierPos;
            }

            return vMagnifierPos;
        }

        /// <summary>
        /// One frame of the FLIPPING swing, mirroring ReverseMagnifier but turning the other way
        /// for each button side. In the rotating branch the target angle is recomputed every frame
        /// from the mirrored position, so the swing follows a moving touch. It ends in FLIPPED.
        /// </summary>
        private Vector2 SwingMagnifier(float fMagnifyRadius, float fMaxOffsetY, float fMaxOffsetX, Vector2 vMagnifierPos)
        {
            float fAngle = 0.5f;
            if (m_bFlipButtons == true)
            {
                if (m_bFlipReverseAngle == false)
                {
                    vMagnifierPos.Y = m_vMousePos.Y - m_fMagnifierOffsetY + m_fMagnifierBuffer;
                    vMagnifierPos.X = fMaxOffsetY;

                    // We want how far we're going to go around
                    // current radial position - magnifier radial position.
                    Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                    m_fMagFinalAngle = (float)Math.PI * 2.0f + (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                    m_fDegreesTravelled -= MathHelper.ToDegrees(fAngle);

                    float fNewRad = MathHelper.ToDegrees(m_fMagCurAngle - fAngle);
                    if (fNewRad < 0.0f)
                    {
                        fNewRad = 360.0f + fNewRad;
                    }
                    m_fMagCurAngle = MathHelper.ToRadians(fNewRad);

                    if (m_fDegreesTravelled <= 0)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_FLIPPED;
                        m_bFlipReverseAngle = false;
                        m_fMagCurAngle = m_fMagFinalAngle;
                    }

                    m_tempXForm.Position = m_vMousePos;
                    m_tempXForm.R.Set(m_fMagCurAngle);
                    m_vTempMagVec = new Vector2(-m_fMagnifierOffsetY, fMagnifyRadius);
                    m_vCurMagnifierPos = MathUtils.Multiply(ref m_tempXForm, m_vTempMagVec);
                }
                else
                {
                    m_vCurMagnifierPos.Y -= 20.0f;
                    if (m_vCurMagnifierPos.Y <= m_fFinalPosX)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_FLIPPED;
                        m_bFlipReverseAngle = false;
                        m_vCurMagnifierPos.Y = m_fFinalPosX;
                    }
                }

                if (m_vCurMagnifierPos.Y > fMaxOffsetX)
                {
                    m_vCurMagnifierPos.Y = fMaxOffsetX;
                }
                if (m_vCurMagnifierPos.X > fMaxOffsetY)
                {
                    m_vCurMagnifierPos.X = fMaxOffsetY;
                }

                vMagnifierPos = m_vCurMagnifierPos;
            }
            else
            {
                if (m_bFlipReverseAngle == false)
                {
                    vMagnifierPos.Y = m_vMousePos.Y + m_fMagnifierOffsetY + m_fMagnifierBuffer;
                    vMagnifierPos.X = fMaxOffsetY;

                    // We want how far we're going to go around
                    // current radial position - magnifier radial position.
                    Vector2 vRadVec = vMagnifierPos - m_vMousePos;
                    m_fMagFinalAngle = (float)Math.Atan2(vRadVec.Y, vRadVec.X);

                    m_fDegreesTravelled -= MathHelper.ToDegrees(fAngle);

                    float fNewRad = MathHelper.ToDegrees(m_fMagCurAngle + fAngle);
                    if (fNewRad >= 360.0f)
                    {
                        fNewRad = 360.0f - fNewRad;
                    }
                    m_fMagCurAngle = MathHelper.ToRadians(fNewRad);

                    if (m_fDegreesTravelled <= 0)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_FLIPPED;
                        m_fMagCurAngle = m_fMagFinalAngle;
                    }

                    m_tempXForm.Position = m_vMousePos;
                    m_tempXForm.R.Set(m_fMagCurAngle);
                    m_vTempMagVec = new Vector2(-m_fMagnifierOffsetY, fMagnifyRadius);
                    m_vCurMagnifierPos = MathUtils.Multiply(ref m_tempXForm, m_vTempMagVec);
                }
                else
                {
                    m_vCurMagnifierPos.Y += 20.0f;
                    if (m_vCurMagnifierPos.Y >= m_fFinalPosX)
                    {
                        m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_FLIPPED;
                        m_bFlipReverseAngle = false;
                        m_vCurMagnifierPos.Y = m_fFinalPosX;
                    }
                }

                if (m_vCurMagnifierPos.Y < fMagnifyRadius)
                {
                    m_vCurMagnifierPos.Y = fMagnifyRadius;
                }
                if (m_vCurMagnifierPos.X > fMaxOffsetY)
                {
                    m_vCurMagnifierPos.X = fMaxOffsetY;
                }

                vMagnifierPos = m_vCurMagnifierPos;
            }

            return vMagnifierPos;
        }

        /// <summary>
        /// Engine hook for show-screen actions: options (only when the physics view is on top),
        /// create level (the custom project list), and downloads (which only records the return
        /// view and loads menu assets).
        /// </summary>
        public override void ShowScreen(int iScreenIndex, int numParams, Single[] pActionParams, int numIntParams, UInt32[] pIntActionParams)
        {
            switch (iScreenIndex)
            {
                case ShowScreenConstants.SHOWSCREEN_OPTIONS:
                    // go to option screen
                    if (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())
                    {
                        return;
                    }

                    soundMenuForward();
                    m_pCommon.Paused = true;
                    ViewManager.getInstance().pushView(m_pOptionsView, true);
                    break;
                case ShowScreenConstants.SHOWSCREEN_CREATELEVEL:
                    soundMenuForward();
                    {
                        m_iReturnView = eReturnView.RETURN_VIEW_PROJ_SELECT;
                        loadMenuAssets();
                        m_pProjectSelectView.switchToCustomList();
                        ViewManager.getInstance().pushView(m_pProjectSelectView, true);
                    }
                    break;
                case ShowScreenConstants.SHOWSCREEN_DOWNLOADS:
                    soundMenuForward();
                    m_iReturnView = eReturnView.RETURN_VIEW_DOWNLOAD_LIST;
                    loadMenuAssets();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Engine hook for custom physics actions, with the action id in pActionParams[0]. A
        /// building hit during normal physics starts a failure: the win state is set unless
        /// cheating, the 1000 delay starts renderFailAnim, and the explosion moves to the first
        /// contact point. PLAYGAME opens the official project list from the menu level.
        /// </summary>
        public override void CustomAction(int numFloatParams, Single[] pActionParams, int numIntParams, UInt32[] pIntActionParams, Body pSensorBody, Body pOtherBody, Contact pPoint)
        {
            short iAction = (short)pActionParams[0];
            switch (iAction)
            {
                case CustomActionConstants.CUSTOMACTION_BUILDINGHIT:
                    // fail case - touched a building
                    if (PhysicsView.getInstance().isNormalState() == false)
                    {
                        return;
                    }

                    if (m_pCommon.CheatModeOn == false)
                    {
                        m_pCommon.WinState = dcCommon.eWinState.WIN_STATE_FAIL_HIT_BUILDING;
                    }
                    // The delay starts even in cheat mode, so the explosion still plays.
                    m_fFailDelayTime = 1000.0f;

                    WorldManifold worldManifold;
                    pPoint.GetWorldManifold(out worldManifold);

                    // show where the explosion is
                    playBuildingHitExplosion(worldManifold._points[0]);
                    break;
                case CustomActionConstants.CUSTOMACTION_PLAYGAME:
                    if (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())
                    {
                        return;
                    }

                    soundMenuForward();
                    m_iReturnView = eReturnView.RETURN_VIEW_PROJ_SELECT;
                    loadMenuAssets();

                    m_pProjectSelectView.switchToOfficialList();
                    ViewManager.getInstance().pushView(m_pProjectSelectView, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Queues the next level by hash and restarts the game timer.
        /// </summary>
        public override void EndLevel(uint nextLevel, Boolean resetVars, uint sActionBodyName, itlPhysicsLevel pLevel)
        {
            PhysicsView.getInstance().setLoadLevelHash(nextLevel, resetVars);
            m_pCommon.RestartGameTime();
        }

        /// <summary>
        /// Loads a view config, with a cache for the main HUD: it reloads only when the id differs
        /// from m_iCurrentHud and returns false otherwise, but turns its game buttons on either
        /// way. Other base views remember the id in m_iConfigFilename, which SetupLoadedLevel
        /// compares before reloading. Passing 0, as the unload methods do, updates these records
        /// too.
        /// </summary>
        public override Boolean LoadHudView(itrHudView pHudView, uint iConfigFilename)
        {
            if (pHudView == m_pHudView)
            {
                // only reload if it's different
                if (iConfigFilename != m_iCurrentHud)
                {
                    bool bReturn = base.LoadHudView(pHudView, iConfigFilename);
                    m_pHudView.toggleGameButtons(true);
                    m_iCurrentHud = iConfigFilename;
                    return bReturn;
                }

                m_pHudView.toggleGameButtons(true);
                return false;
            }
            else if (pHudView is itrBaseView)
            {
                ((itrBaseView)pHudView).m_iConfigFilename = iConfigFilename;
            }

            return base.LoadHudView(pHudView, iConfigFilename);
        }

        /// <summary>
        /// In play and test nothing happens while paused in game. After detonation, or outside a
        /// level, the base resumes physics and Paused is cleared; before detonation only the music
        /// fades in. The editor only clears Paused.
        /// </summary>
        public override void ResumePhysics()
        {
            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_NORMAL:
                case eGameMode.GAME_MODE_TEST:
                    if (m_pCommon.Paused == true && m_bInGame)
                    {
                        return;
                    }

                    if (m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE || m_bInGame == false)
                    {
                        base.ResumePhysics();
                        m_pCommon.Paused = false;
                    }
                    else
                    {
                        if (EngineManager.Instance.GetAudioManager() != null)
                        {
                            EngineManager.Instance.GetAudioManager().initFadeInMusic();
                        }
                    }
                    break;
                case eGameMode.GAME_MODE_EDITOR:
                    m_pCommon.Paused = false;
                    break;
            }
        }

        /// <summary>
        /// Does nothing while the magnifier is on top. In play and test the base pause happens only
        /// after detonation or outside a level; otherwise only the music fades out. The editor
        /// always pauses.
        /// </summary>
        public override void PausePhysics()
        {
            if (ViewManager.getInstance().getCurrentView() == m_pMagnifyingGlass)
            {
                return;
            }

            switch (m_eGameMode)
            {
                case eGameMode.GAME_MODE_NORMAL:
                case eGameMode.GAME_MODE_TEST:
                    if (m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_COMPLETE || m_bInGame == false)
                    {
                        base.PausePhysics();

                        if (m_pCommon != null)
                        {
                            m_pCommon.Paused = true;
                        }
                    }
                    else
                    {
                        if (EngineManager.Instance.GetAudioManager() != null)
                        {
                            EngineManager.Instance.GetAudioManager().initFadeOutMusic();
                        }
                    }
                    break;
                case eGameMode.GAME_MODE_EDITOR:
                    base.PausePhysics();
                    if (m_pCommon != null)
                    {
                        m_pCommon.Paused = true;
                    }
                    break;
            }
        }

        public override Boolean canUpdateAiWhenPaused()
        {
            return true;
        }

        public override int getSkippedUnloadTexture()
        {
            if (m_eGameMode == eGameMode.GAME_MODE_EDITOR)
            {
                return (int)SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_EDITORBAR);
            }

            return -1;
        }

        /// <summary>
        /// False until SetupLong has created dcCommon.
        /// </summary>
        public override Boolean getPaused()
        {
            return m_pCommon != null && m_pCommon.Paused;
        }

        public override Boolean useGlobalMusic()
        {
            return true;
        }

        public override void soundMenuBack()
        {
            EngineManager.Instance.GetAudioManager().PlaySound(1);
        }

        public override void soundMenuForward()
        {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
        }

        public override void soundMenuBack2()
        {
            EngineManager.Instance.GetAudioManager().PlaySound(3);
        }

        /// <summary>
        /// Plays the next soft-hit sound for contacts of force 70 or more, cycling through the
        /// shuffled table. The index starts at 0 and is incremented before use, so the first sound
        /// is slot 1; after slot 14 it wraps to 0.
        /// </summary>
        public override void soundContact(float fContactForce, Shape pShape1, Shape pShape2)
        {
            if (fContactForce < MIN_SOUND_CONTACT_FORCE)
            {
                return;
            }

            if (m_iLastSoftHitSound == SOFT_SOUND_COUNT - 1)
            {
                m_iLastSoftHitSound = 0;
            }
            else
            {
                ++m_iLastSoftHitSound;
            }

            EngineManager.Instance.GetAudioManager().PlaySound(m_iSoftSoundRandArray[m_iLastSoftHitSound]);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Shuffles the 15 master ids into m_iSoftSoundRandArray. The temp list gets every id; each
        /// slot then takes index fastRandFloat(0, count − 1) rounded by adding 0.5 and truncating,
        /// and that id is removed, so each id is used once and the list is empty again afterwards.
        /// Example: with one id left the index is (int)(0 + 0.5) = 0.
        /// </summary>
        private void randomizeSoftHitSounds()
        {
            int iTempIndex = 0;
            int iCounter;
            for (iCounter = 0; iCounter < SOFT_SOUND_COUNT; iCounter++)
            {
                m_vSoftSoundTempArray.Add(m_iSoftSoundMasterArray[iCounter]);
            }

            itlRandomNumber pRandNum = EngineManager.Instance.GetRandomNumber();

            for (int i = 0; i < SOFT_SOUND_COUNT; i++)
            {
                iTempIndex = (int)(pRandNum.fastRandFloat(0.0f, m_vSoftSoundTempArray.Count - 1) + 0.5f); // get random int between 0 and size of vector array
                m_iSoftSoundRandArray[i] = m_vSoftSoundTempArray[iTempIndex];
                m_vSoftSoundTempArray.RemoveAt(iTempIndex);
            }
        }

        /// <summary>
        /// Writes dc_options.dat: version, flip-buttons flag, bomb placement and fail popup type,
        /// in the order loadGameOptions reads them; the length of 5 covers a two-byte version and
        /// three one-byte fields.
        /// </summary>
        public void saveGameOptions()
        {
            uint uiLength = 5;
            FileIO io = FileIO.createInstance(uiLength, "dc_options.dat");

            io.writeShort(saveOptionsVersion);
            io.writeBool(m_bFlipButtons);
            io.writeByte((byte)m_eBombPlacement);
            io.writeByte((byte)m_eFailPopup);

            FileIO.close(io);
        }

        /// <summary>
        /// Reads the options written by saveGameOptions. Version 3 supplies all three fields,
        /// version 2 lacks the fail popup type so it keeps WAIT, and any other version keeps the
        /// defaults. A missing or empty file also keeps the defaults.
        /// </summary>
        public void loadGameOptions()
        {
            FileIO pIO = FileIO.createInstance("dc_options.dat");

            if (pIO == null || pIO.getLength() == 0)
            {
                return;
            }

            ushort sVersion = pIO.readShort();
            if (sVersion == saveOptionsVersion)
            {
                m_bFlipButtons = pIO.readBool();
                m_eBombPlacement = (eBombPlacement)pIO.readByte();
                m_eFailPopup = (eFailPopupType)pIO.readByte();
            }
            else if (sVersion == 2)
            {
                m_bFlipButtons = pIO.readBool();
                m_eBombPlacement = (eBombPlacement)pIO.readByte();
            }

            FileIO.close(pIO);
        }

        /// <summary>
        /// Starts a fresh save, writes it, asks for difficulty again and clears stored bomb
        /// positions.
        /// </summary>
        public void ResetSaveData()
        {
            m_pCommon.m_pSaveGame.InitSave();
            SaveGameData();
            m_bShowChooseDifficulty = true;
            m_pCommon.ResetBombPosData();
        }

        public void SaveGameData()
        {
            m_pCommon.m_pSaveGame.Save(m_pSaveFilename);
        }

        public void loadFunctions()
        {
        }

        /// <summary>
        /// Loads a fixed set of engine images into their sprite sets at startup, then the global
        /// textures named in m_iTextureSkipList.
        /// </summary>
        private void loadImages()
        {
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(7680), SpriteConstants.SP_SETID(7680));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(7936), SpriteConstants.SP_SETID(7936));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(5632), SpriteConstants.SP_SETID(5632));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(6912), SpriteConstants.SP_SETID(6912));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(8448), SpriteConstants.SP_SETID(8448));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(5120), SpriteConstants.SP_SETID(5120));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(7424), SpriteConstants.SP_SETID(7424));

            EngineManager.Instance.GetSpriteLibrary().loadGlobalTexturesFromList(m_iTextureSkipList);
        }

        /// <summary>
        /// Loads menu images and menu view configs once; m_bMenuAssetsLoaded makes later calls
        /// return early until unloadMenuAssets clears it. The music fade-in starts each time the
        /// assets actually load.
        /// </summary>
        public void loadMenuAssets()
        {
            if (m_bMenuAssetsLoaded == true)
            {
                return;
            }

            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(8960), SpriteConstants.SP_SETID(8960));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(4864), SpriteConstants.SP_SETID(4864));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(9216), SpriteConstants.SP_SETID(9216));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(9472), SpriteConstants.SP_SETID(9472));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(9728), SpriteConstants.SP_SETID(9728));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(9984), SpriteConstants.SP_SETID(9984));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(10240), SpriteConstants.SP_SETID(10240));
            EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(10496), SpriteConstants.SP_SETID(10496));

            LoadHudView(m_pMainMenu, EngineManager.Instance.getUiConfigFilename(19));
            LoadHudView(m_pProjectSelectView, EngineManager.Instance.getUiConfigFilename(13));
            LoadHudView(m_pMyRecordsView, EngineManager.Instance.getUiConfigFilename(15));
            LoadHudView(m_pRecordsView, EngineManager.Instance.getUiConfigFilename(14));
            LoadHudView(m_pReportConcernView, EngineManager.Instance.getUiConfigFilename(17));
            LoadHudView(m_pDownloadListView, EngineManager.Instance.getUiConfigFilename(24));
            LoadHudView(m_pZoneSelectorView, EngineManager.Instance.getUiConfigFilename(26));
            LoadHudView(m_pAchievementsView, EngineManager.Instance.getUiConfigFilename(27));

            m_bMenuAssetsLoaded = true;

            EngineManager.Instance.GetAudioManager().initFadeInMusic();
        }

        /// <summary>
        /// Undoes loadMenuAssets: releases the same sprite sets, loads each menu view with config 0
        /// and clears the flag so they can load again.
        /// </summary>
        private void unloadMenuAssets()
        {
            if (m_bMenuAssetsLoaded == false)
            {
                return;
            }

            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(8960));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(4864));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(9216));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(9472));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(9728));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(9984));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(10240));
            EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(10496));

            LoadHudView(m_pMainMenu, 0);
            LoadHudView(m_pProjectSelectView, 0);
            LoadHudView(m_pMyRecordsView, 0);
            LoadHudView(m_pRecordsView, 0);
            LoadHudView(m_pReportConcernView, 0);
            LoadHudView(m_pDownloadListView, 0);
            LoadHudView(m_pZoneSelectorView, 0);
            LoadHudView(m_pAchievementsView, 0);

            m_bMenuAssetsLoaded = false;
        }

        /// <summary>
        /// Tears down the current level. It stops buffer swapping, remembers the mode and enters
        /// UNLOADING_LEVEL, which Update reverts on its next call, unloads physics and the in-game
        /// views, releases global textures and loads menu assets.
        /// </summary>
        public void unloadLevel()
        {
            PhysicsView.getInstance().SwapBuffers = false;
            m_eLastGameMode = m_eGameMode;

            m_eGameMode = eGameMode.GAME_MODE_UNLOADING_LEVEL;
            m_pHudView.hideHelpText();

            PhysicsView.getInstance().unload();

            LoadHudView(m_pHudView, 0);
            LoadHudView(m_pPauseView, 0);
            LoadHudView(m_pFailedView, 0);
            LoadHudView(m_pClearedView, 0);
            LoadHudView(m_pCheckRubbleView, 0);

            EngineManager.Instance.GetSpriteLibrary().unloadGlobalTextures(m_iTextureSkipList);

            loadMenuAssets();
        }

        /// <summary>
        /// Tries to snap the selected frame onto a neighbouring dynamic body when frame snapping is
        /// on. It tests the current position and, if that fails, one unit back along the last move;
        /// the normalised step has length 1, so the loop runs at most twice. On failure the body
        /// returns to its old position; on success it stays where SnapToObject moved it.
        /// </summary>
        public bool SnapToObjectPrecise()
        {
            if (!m_pLevelEditor.SnapToFrames)
            {
                return false;
            }

            if (m_pSelectedFrame != null)
            {
                Body pSelectedBody = m_pSelectedFrame.GetBody();
                Vector2 vOldPosition = pSelectedBody.GetPosition();

                Vector2 vTouchMove = m_vTouchMove;
                Vector2 vTouchDown = m_vTouchDown;
                Vector2 vTestPosition = vOldPosition;

                // Snap the object to if near a wall using precise measurements.
                Vector2 vDiff = vTouchDown - vTouchMove;
                Vector2 normal = Vector2.Zero;

                vDiff.Normalize();
                float length = vDiff.Length();
                bool bCollided = false;
                while (bCollided == false && length >= 0.0f)
                {
                    bCollided = SnapToObject(vTestPosition, ref normal);
                    vTestPosition -= vDiff;
                    length -= 1.0f;
                }

                // Should we revert back to the original location, to maintain the smooth drag.
                if (bCollided == false)
                {
                    pSelectedBody.SetTransform(vOldPosition, pSelectedBody.GetAngle());
                }

                return bCollided;
            }

            return false;
        }

        /// <summary>
        /// Moves the selected body to testPosition and queries at most 10 fixtures in its bounds
        /// grown by one unit. For the first fixture of another dynamic body that overlaps the
        /// frame's middle shape, only the first contact point decides: with separation of −3 or
        /// more the body is pushed along the manifold normal by that separation and true is
        /// returned with the normal; deeper overlap returns false. If nothing overlaps the body
        /// stays at the test position.
        /// </summary>
        public bool SnapToObject(Vector2 testPosition, ref Vector2 rNormal)
        {
            if (m_pSelectedFrame != null)
            {
                // force setup for AABB query
                Body pSelectedBody = m_pSelectedFrame.GetBody();

                // test the position
                Vector2 vTestPosition = testPosition;
                pSelectedBody.SetTransform(vTestPosition, pSelectedBody.GetAngle());

                AABB bounds = m_pSelectedFrame.GetBounds();

                bounds.lowerBound.X -= 1.0f;
                bounds.lowerBound.Y -= 1.0f;
                bounds.upperBound.X += 1.0f;
                bounds.upperBound.Y += 1.0f;

                List<Fixture> pRetList = new List<Fixture>();
                int iNumSelect = (PhysicsView.getInstance().m_pCurrentLevel.GetShapes(bounds, ref pRetList, 10));

                for (int i = 0; i < iNumSelect; ++i)
                {
                    Manifold manifold;
                    manifold = new Manifold();

                    // no selecting yourself
                    if (m_pSelectedFrame.GetMiddleShape() != pRetList[i] && pRetList[i].GetBody() != pSelectedBody && pRetList[i].GetBody()._type == BodyType.Dynamic && itlPhysicsShape.isShapesCollided(ref manifold, m_pSelectedFrame.GetMiddleShape(), pRetList[i]))
                    {
                        for (int j = 0; j < manifold._pointCount; ++j)
                        {
                            if (manifold._points[j].Separation >= -3.0f) // only if we're worth it.
                            {
                                vTestPosition.X += manifold._localNormal.X * manifold._points[j].Separation;
                                vTestPosition.Y += manifold._localNormal.Y * manifold._points[j].Separation;
                                pSelectedBody.SetTransform(vTestPosition, pSelectedBody.GetAngle());

                                rNormal = manifold._localNormal;

                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rounds each coordinate to the nearest 0.5: 3.26 gives 3.5 and 3.2 gives 3.0. Math.Round
        /// rounds exact halves to even, so 0.25 becomes 0 and 0.75 becomes 1.0.
        /// </summary>
        public Vector2 GridSnap(Vector2 worldPos)
        {
            Vector2 vNewPos = new Vector2((float)(Math.Round((double)(worldPos.X / 0.5f)) * 0.5f),
                                          (float)(Math.Round((double)(worldPos.Y / 0.5f)) * 0.5f));

            return vNewPos;
        }

        /// <summary>
        /// Hides both edge-button sets, the material buttons and the duplicate button and clears
        /// their show flags, so ShowEdges shows nothing until those flags are set again.
        /// </summary>
        public void HideEdges()
        {
            if (m_bAdvancedFrameBtnsOpen == true)
            {
                soundMenuBack2();
            }
            m_bAdvancedFrameBtnsOpen = false;
            HideLeftEdges();
            HideRightEdges();
            HideMaterials();
            m_pHudView.BtnDuplicate.setHidden(true);
            m_bEdgesShown = false;
        }

        public void HideLeftEdges()
        {
            m_pHudView.BtnLeftEdge1.setHidden(true);
            m_pHudView.BtnLeftEdge2.setHidden(true);
            m_pHudView.BtnLeftEdge3.setHidden(true);
            m_bShowLeftEdge = false;
        }

        public void HideRightEdges()
        {
            m_pHudView.BtnRightEdge1.setHidden(true);
            m_pHudView.BtnRightEdge2.setHidden(true);
            m_pHudView.BtnRightEdge3.setHidden(true);
            m_bShowRightEdge = false;
        }

        public void HideMaterials()
        {
            m_pHudView.BtnChangeConcrete.setHidden(true);
            m_pHudView.BtnChangeSteel.setHidden(true);
            m_bShowMaterial = false;
        }

        /// <summary>
        /// Shows the frame buttons whose show flags are set, plus the duplicate button; it does
        /// nothing during the tutorial before the end-cap step. The material button offers the
        /// other material: steel frames get the concrete button, other frames the steel one, so a
        /// selected frame is needed when m_bShowMaterial is set.
        /// </summary>
        public void ShowEdges(Vector2 worldPos, Vector2 frameOffset)
        {
            if (m_pLevelEditor.isTutorialActive() == true && m_pLevelEditor.getTutorialState() < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CHANGE_ENDCAPS)
            {
                return;
            }

            if (m_bShowLeftEdge == true)
            {
                m_pHudView.BtnLeftEdge1.setHidden(false);
                m_pHudView.BtnLeftEdge2.setHidden(false);
                m_pHudView.BtnLeftEdge3.setHidden(false);
            }

            if (m_bShowRightEdge == true)
            {
                m_pHudView.BtnRightEdge1.setHidden(false);
                m_pHudView.BtnRightEdge2.setHidden(false);
                m_pHudView.BtnRightEdge3.setHidden(false);
            }

            if (m_bShowMaterial == true)
            {
                if (m_pSelectedFrame.Material == dcLeFrame.eMaterial.MATERIAL_STEEL)
                {
                    m_pHudView.BtnChangeConcrete.setHidden(false);
                }
                else
                {
                    m_pHudView.BtnChangeSteel.setHidden(false);
                }
            }

            m_pHudView.BtnDuplicate.setHidden(false);
        }

        /// <summary>
        /// Grows the given box so it covers the button's extents. Example: bounds (0,0)-(10,10) and
        /// a button spanning X −2 to 4 give a lower X of −2.
        /// </summary>
        public void CheckBounds(itrUIObjectButton pButton, ref Vector2 LowerBound, ref Vector2 UpperBound)
        {
            if (pButton.GetMinX() < LowerBound.X)
            {
                LowerBound.X = pButton.GetMinX();
            }
            if (pButton.GetMinY() < LowerBound.Y)
            {
                LowerBound.Y = pButton.GetMinY();
            }
            if (pButton.GetMaxX() > UpperBound.X)
            {
                UpperBound.X = pButton.GetMaxX();
            }
            if (pButton.GetMaxY() > UpperBound.Y)
            {
                UpperBound.Y = pButton.GetMaxY();
            }
        }

        /// <summary>
        /// Clears every editor gesture, hold and magnifier flag, and only in editor mode; paint
        /// stays enabled except at the tutorial's welcome step.
        /// </summary>
        public void ResetEditorVars()
        {
            // okay editor you're all done
            if (m_eGameMode == eGameMode.GAME_MODE_EDITOR)
            {
                m_bLeScale = false;
                m_bLeMove = false;
                m_bEdgesShown = false;
                m_bEdgePressed = false;
                m_bLeRotate = false;
                m_bMoveHeightLine = false;
                m_bMoveZoomLine = false;
                m_bPaintFrame = false;
                m_bRenderCross = false;
                m_bMagnifyFrame = false;
                m_bMagnifierSkipFrame = false;
                m_bFrameSelectedOnMouseDown = false;
                m_fMagnifierDelay = 0.0f;
                m_iFrameCountBeforePaint = 0;

                if (m_pLevelEditor.getTutorialState() != dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_WELCOME)
                {
                    m_bPaintActive = true;
                }

                m_fHoldTime = 0.0f;
                m_bTouchDown = false;
                m_bHoldValid = false;
                m_bLeDrag = false;
                m_bActionTriggered = false;
                m_bSwapMaterialValid = false;
            }
        }

        /// <summary>
        /// One step of a duplicate flash pass. While m_fDuplicateStateTimer is below 100 it adds
        /// the elapsed time, passes both colours, the timer and 100 to ChangeSelected, and returns
        /// false; once the timer has reached 100 it returns true without touching it, so callers
        /// reset it. The colours run old to new when exactly one of m_bDuplicateFlash and bReverse
        /// is true. Example at 33 per step: 33, 66, 99 and 132 return false, the fifth call true.
        /// </summary>
        public bool FlashFrame(dcLeFrame pFrame, float fElapsedTime, bool bReverse)
        {
            if (m_fDuplicateStateTimer < DUPLICATE_FLASH_TIME)
            {
                m_fDuplicateStateTimer += fElapsedTime;
                if (m_bDuplicateFlash == true)
                {
                    if (bReverse == false)
                    {
                        // from old color to red
                        pFrame.ChangeSelected(m_fDuplicateOldColor, m_fDuplicateNewColor, m_fDuplicateStateTimer, DUPLICATE_FLASH_TIME);
                    }
                    else
                    {
                        pFrame.ChangeSelected(m_fDuplicateNewColor, m_fDuplicateOldColor, m_fDuplicateStateTimer, DUPLICATE_FLASH_TIME);
                    }
                }
                else
                {
                    if (bReverse == false)
                    {
                        pFrame.ChangeSelected(m_fDuplicateNewColor, m_fDuplicateOldColor, m_fDuplicateStateTimer, DUPLICATE_FLASH_TIME);
                    }
                    else
                    {
                        pFrame.ChangeSelected(m_fDuplicateOldColor, m_fDuplicateNewColor, m_fDuplicateStateTimer, DUPLICATE_FLASH_TIME);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a world point to screen pixels for a view 2 × 24 × zoom units tall and aspect times
        /// that wide. The offset from the camera is rotated a quarter turn, so (x, y) becomes (−y,
        /// x), and then turned into fractions of the view size. It is static but writes scratch
        /// fields on getInstance(), so createInstance must have run. Example: the camera centre
        /// gives fractions 0 and 1, i.e. screen X at half width and Y at half height.
        /// </summary>
        public static void ConvertWorldToScreenCoords(Vector2 currCameraPos, float currCameraZoom, float fWorldPosX, float fWorldPosY, ref int screenX, ref int screenY)
        {
            syveTiaManager instance = getInstance();

            float fScreenWidth = MainApp.getInstance.getActualScreenWidth();
            float fScreenHeight = MainApp.getInstance.getActualScreenHeight();

            float fScreenWidthHalfed = MainApp.getInstance.getActualScreenWidthHalf();
            float fScreenHeightHalfed = MainApp.getInstance.getActualScreenHeightHalf();

            instance.m_vTempWorldPos = new Vector2(fWorldPosX, fWorldPosY);
            instance.m_vTempWorldPos.X -= currCameraPos.X;
            instance.m_vTempWorldPos.Y -= currCameraPos.Y;

            instance.m_tempRotMat.Set(-MathHelper.PiOver2);
            instance.m_vTempWorldPos = MathUtils.MultiplyT(ref instance.m_tempRotMat, instance.m_vTempWorldPos);
            float aspectRatio = fScreenWidth / fScreenHeight;
            instance.m_vTempExtents = new Vector2(aspectRatio * 24.0f, 24.0f);
            instance.m_vTempExtents *= currCameraZoom;

            float fWorldWidth = instance.m_vTempExtents.X + instance.m_vTempExtents.X;
            float fWorldHeight = instance.m_vTempExtents.Y + instance.m_vTempExtents.Y;

            float fRatioX = instance.m_vTempWorldPos.X / fWorldWidth;
            float fRatioY = (fWorldHeight - instance.m_vTempWorldPos.Y) / fWorldHeight;

            // For X the last two lines negate the interpolated value, giving half width − 2 × half
            // width × fRatioX; for Y the two subtractions cancel.
            screenX = (int)((1.0f - fRatioX) * -fScreenWidthHalfed + fRatioX * fScreenWidthHalfed);
            screenX = (int)(fScreenWidth + screenX);
            screenX = (int)(fScreenWidth - screenX);

            screenY = (int)((1.0f - fRatioY) * -fScreenHeightHalfed + fRatioY * fScreenHeightHalfed);
            screenY = (int)(fScreenHeight - screenY);
            screenY = (int)(fScreenHeight - screenY);
        }

        /// <summary>
        /// Tints every render quad of the body's fixtures in the physics layer. Channel values from
        /// 0 to 1 become bytes by × 255 with truncation, so 0.5 gives 127. A null body is ignored.
        /// </summary>
        public void SetHighlight(float red, float green, float blue, Body pBodyToHighlight)
        {
            if (pBodyToHighlight == null)
            {
                return;
            }

            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
            itlPhysicsLayer pPhysLayer = pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()];

            if (pPhysLayer != null)
            {
                m_pListOfRenderObjects.Clear();
                for (Fixture pFixture = pBodyToHighlight._fixtureList; pFixture != null; pFixture = pFixture.GetNext())
                {
                    pPhysLayer.getRenderObjects(pBodyToHighlight, pFixture, ref m_pListOfRenderObjects);
                }

                itlRenderQuad pRenderQuad = null;

                byte r = (byte)(red * 255.0f);
                byte g = (byte)(green * 255.0f);
                byte b = (byte)(blue * 255.0f);

                for (int iCounter = 0; iCounter < m_pListOfRenderObjects.Count; ++iCounter)
                {
                    pRenderQuad = (itlRenderQuad)m_pListOfRenderObjects[iCounter];
                    if (pRenderQuad != null)
                    {
                        pRenderQuad.m_rMaterial.m_rColour[0] = r;
                        pRenderQuad.m_rMaterial.m_rColour[1] = g;
                        pRenderQuad.m_rMaterial.m_rColour[2] = b;
                        pRenderQuad.Mesh.setRenderColorData(pRenderQuad.m_rMaterial.m_rColour);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a replay of the last attempt. It sets m_bReplayImplosion so Reset, LoadStart and
        /// the result flows act for a replay, resets detonation and fail state, keeps a non-NONE
        /// win state in m_iOldWinState, asks for saved bomb positions and reloads the level by
        /// type. SetupLoadedLevel then detonates automatically.
        /// </summary>
        public void replayImplosion()
        {
            m_bReplayImplosion = true;

            m_eDetonateState = eDetonateState.DEMOLITION_DETONATE_STATE_NONE;
            m_eMagnifierState = eMagnifierState.MAGNIFIER_STATE_NONE;
            m_fFailDelayTime = 0.0f;
            m_bBuildingHitAnimStarted = false;
            m_pCommon.RestartGameTime();

            if (m_pCommon.WinState != dcCommon.eWinState.WIN_STATE_NONE)
            {
                m_iOldWinState = m_pCommon.WinState;
            }
            PhysicsView.getInstance().togglePause(true, false);

            m_pCommon.LoadBombPos = true;

            if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                PhysicsView.getInstance().setLoadLevelHash(PhysicsView.getInstance().getLevelHash(), true);
            }
            else if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
            {
                dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentCustomZone - 1);
                m_pLevelEditor.Load(czone.getLevelName(m_pCommon.CurrentCustomLevelId - 1), czone.getDirectoryName(), m_eGameMode == eGameMode.GAME_MODE_TEST);
            }
            else if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
            {
                dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                m_pLevelEditor.LoadDownload(czone.getLevelName(m_pCommon.CurrentDownloadLevelId - 1), czone.getDirectoryName());
            }

            // audio can only be unfaded when the level is loaded...
            EngineManager.Instance.GetAudioManager().setFadeManual(false);
        }

        /// <summary>
        /// Reloads the current level for a new attempt with saved bomb positions. Reset runs first,
        /// so it does a full reset unless a replay is still flagged.
        /// </summary>
        public void retryLevel()
        {
            PhysicsView.getInstance().togglePause(true, false);

            m_pCommon.LoadBombPos = true;

            Reset();

            if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                PhysicsView.getInstance().setLoadLevelHash(PhysicsView.getInstance().getLevelHash(), true);
            }
            else if (m_pCommon.LevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
            {
                dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentCustomZone - 1);
                m_pLevelEditor.Load(czone.getLevelName(m_pCommon.CurrentCustomLevelId - 1), czone.getDirectoryName(), m_eGameMode == eGameMode.GAME_MODE_TEST);
            }
            else
            {
                dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                m_pLevelEditor.LoadDownload(czone.getLevelName(m_pCommon.CurrentDownloadLevelId - 1), czone.getDirectoryName());
            }

            // audio can only be unfaded when the level is loaded...
            EngineManager.Instance.GetAudioManager().setFadeManual(false);
        }

        /// <summary>
        /// Loads the level after the current one. Official levels follow nextLevelHash except at
        /// level 10 of the last unlocked zone or of zone 15 (also zone 2 in a trial), where play
        /// restarts at level 01 of the same zone; the new zone and level ids come from the save
        /// record for the chosen hash. Custom and downloaded levels step the 1-based level id while
        /// below the zone's count, otherwise ending at level 1 unless the zone-count comparison
        /// holds.
        /// </summary>
        public void nextLevel()
        {
            Reset();

            switch (m_pCommon.LevelType)
            {
                case dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL:
                    dcSaveGame.dcSaveLevel curLevel = m_pCommon.m_pSaveGame.UnlockLevel(PhysicsView.getInstance().getLevelHash());
                    uint iHash = 0;

                    if (MainApp.getInstance.IsTrialMode() == false)
                    {
                        // Example: finishing level 10 of zone 4 with 4 zones unlocked loads
                        // "project_4_01.phys".
                        if ((curLevel.zoneId == m_pCommon.m_pSaveGame.getZoneUnlockCount() && curLevel.levelId == 10) ||
                            (curLevel.levelId == 10 && curLevel.zoneId == 15))
                        {
                            // end of game, beginning again
                            iHash = ELVEVIO.elvevioHash.hashValue("project_" + curLevel.zoneId + "_" + "01" + ".phys");
                        }
                        else
                        {
                            iHash = curLevel.nextLevelHash;
                        }
                    }
                    else
                    {
                        if (((curLevel.zoneId == 2 || curLevel.zoneId == (m_pCommon.m_pSaveGame.getZoneUnlockCount())) && curLevel.levelId == 10) ||
                           (curLevel.levelId == 10 && curLevel.zoneId == 15))
                        {
                            // end of game, beginning again
                            iHash = ELVEVIO.elvevioHash.hashValue("project_" + curLevel.zoneId + "_" + "01" + ".phys");
                        }
                        else
                        {
                            iHash = curLevel.nextLevelHash;
                        }
                    }

                    PhysicsView.getInstance().setLoadLevelHash(iHash, true);

                    // update next level
                    dcSaveGame.dcSaveLevel loadLevel = m_pCommon.m_pSaveGame.UnlockLevel(iHash);
                    m_pCommon.CurrentOfficialZone = loadLevel.zoneId;
                    m_pCommon.CurrentOfficialLevelId = loadLevel.levelId;
                    break;
                case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
                    dcCustomZone cZone = m_pZoneManager.getCustomZone(m_pCommon.CurrentCustomZone - 1);
                    if (m_pCommon.CurrentCustomLevelId < cZone.getLevelCount())
                    {
                        m_pCommon.CurrentCustomLevelId += 1;
                    }
                    else if (m_pZoneManager.getNumZones() < m_pCommon.CurrentCustomZone)
                    {
                        m_pCommon.CurrentCustomZone += 1;
                    }
                    else
                    {
                        m_pCommon.CurrentCustomLevelId = 1;
                    }

                    cZone = m_pZoneManager.getCustomZone(m_pCommon.CurrentCustomZone - 1);
                    m_pLevelEditor.Load(cZone.getLevelName(m_pCommon.CurrentCustomLevelId - 1), cZone.getDirectoryName());
                    break;
                case dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD:
                    dcCustomZone dZone = m_pZoneManager.getCustomZone(m_pCommon.CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                    if (m_pCommon.CurrentDownloadLevelId < dZone.getLevelCount())
                    {
                        m_pCommon.CurrentDownloadLevelId += 1;
                    }
                    else if (m_pZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) < m_pCommon.CurrentDownloadZone)
                    {
                        m_pCommon.CurrentDownloadZone += 1;
                    }
                    else
                    {
                        m_pCommon.CurrentDownloadLevelId = 1;
                    }

                    dZone = m_pZoneManager.getCustomZone(m_pCommon.CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                    m_pLevelEditor.LoadDownload(dZone.getLevelName(m_pCommon.CurrentDownloadLevelId - 1), dZone.getDirectoryName());
                    break;
            }

            // audio can only be unfaded when the level is loaded...
            EngineManager.Instance.GetAudioManager().setFadeManual(false);
        }

        /// <summary>
        /// Only official levels move on: the zone id rises by one and its
        /// "project_&lt;zone&gt;_01.phys" is loaded, e.g. zone 5 gives "project_5_01.phys".
        /// </summary>
        public void nextZone()
        {
            Reset();

            switch (m_pCommon.LevelType)
            {
                case dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL:
                    m_pCommon.CurrentOfficialZone += 1;
                    m_pCommon.CurrentOfficialLevelId = 1;
                    PhysicsView.getInstance().setLoadLevelHash(ELVEVIO.elvevioHash.hashValue("project_" + m_pCommon.CurrentOfficialZone + "_" + "01" + ".phys"), true);
                    break;
                case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
                    break;
                case dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD:
                    break;
            }

            // audio can only be unfaded when the level is loaded...
            EngineManager.Instance.GetAudioManager().setFadeManual(false);
        }

        /// <summary>
        /// Resets and shows the main menu in NORMAL mode.
        /// </summary>
        public void returnToMain()
        {
            Reset();
            m_eGameMode = eGameMode.GAME_MODE_NORMAL;

            SetupLoadedMenuLevel();
            ViewManager.getInstance().pushView(m_pMainMenu, true);
        }

        /// <summary>
        /// Leaves a test run: bomb positions are not restored and any saved bomb file is deleted,
        /// then the current custom level goes back into the editor. The Load flag is read before
        /// setGameMode switches to EDITOR, so it still reflects the test mode.
        /// </summary>
        public void returnToEditor()
        {
            if (m_pLevelEditor == null)
            {
                // something is broken...
                return;
            }

            m_pCommon.LoadBombPos = false;

            if (m_pCommon.canUseSavedBombPos() == true)
            {
                FileIO.remove("ImplodeBombPosData.dat");
            }

            dcCustomZone czone = m_pZoneManager.getCustomZone(m_pCommon.CurrentCustomZone - 1);
            m_pLevelEditor.Load(czone.getLevelName(m_pCommon.CurrentCustomLevelId - 1), czone.getDirectoryName(), m_eGameMode == eGameMode.GAME_MODE_TEST);
            setGameMode(eGameMode.GAME_MODE_EDITOR);
        }

        public void setGameMode(eGameMode eMode)
        {
            m_eGameMode = eMode;
        }

        public bool commonExists()
        {
            return m_pCommon != null;
        }

        /// <summary>
        /// Moves the building-hit explosion quad to the given world point and makes it visible;
        /// renderFailAnim later hides it.
        /// </summary>
        public void playBuildingHitExplosion(Vector2 vPos)
        {
            m_pListOfRenderObjects.Clear();
            PhysicsView.getInstance().m_pCurrentLevel.GetGraphicObjects(m_pCommon.BuildingHitExplName, ref m_pListOfRenderObjects);
            if (m_pListOfRenderObjects.Count > 0)
            {
                itlRenderQuad pExplosionRenderObject = (itlRenderQuad)m_pListOfRenderObjects[0];
                pExplosionRenderObject.CommandMove(vPos.X, vPos.Y);
                pExplosionRenderObject.CommandVisible();
            }
            m_pListOfRenderObjects.Clear();
        }

        /// <summary>
        /// Sets the alpha of every render object of the actors returned for type 1, each cast to
        /// dcAiBomb, fixture by fixture. 0.5 is used while a bomb is held and 1.0 after release.
        /// </summary>
        public void fadeBombBuildingFrames(itlPhysicsLevel pLevel, float fAlpha)
        {
            dcAiBomb pBomb = null;
            itlRenderObject pSprite = null;
            Fixture pFixture = null;

            List<itlAiActor> pBombs = PhysicsView.getInstance().m_pCurrentLevel.GetActorManager().GetActorsFromType(1);

            int iBombCount = pBombs.Count;
            for (int j = 0; j < iBombCount; ++j)
            {
                pBomb = (dcAiBomb)pBombs[j];
                if (pBomb.GetBody() != null)
                {
                    pFixture = pBomb.GetBody()._fixtureList;
                    while (pFixture != null)
                    {
                        // for all the sprites of the bomb, change the alpha.
                        m_pListOfRenderObjects.Clear();
                        pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].getRenderObjects(pBomb.GetBody(), pFixture, ref m_pListOfRenderObjects);
                        int iRenderCount = m_pListOfRenderObjects.Count;

                        for (int iCounter = 0; iCounter < iRenderCount; ++iCounter)
                        {
                            pSprite = m_pListOfRenderObjects[iCounter];
                            pSprite.SetAlpha(fAlpha);
                        }
                        pFixture = pFixture.GetNext();
                    }
                }
            }

            m_pListOfRenderObjects.Clear();
        }

        /// <summary>
        /// Back button: pause, clear HUD input and editor gestures, save bomb positions if no
        /// detonation has started, then show the exit dialog.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            PausePhysics();

            if (m_pHudView != null)
            {
                m_pHudView.ResetInput();
            }

            ResetEditorVars();

            if (m_eDetonateState == eDetonateState.DEMOLITION_DETONATE_STATE_NONE)
            {
                m_pCommon.saveBombPositions();
            }

            ViewManager.getInstance().pushView(m_pExitGameView, true);
        }

        public override void onPurchasesDisabled()
        {
            m_pGenericPopupView.setPopupType(ePopupType.POPUP_PURCHASES_DISABLED);
            ViewManager.getInstance().pushView(m_pGenericPopupView, true);
        }

        /// <summary>
        /// Shows the unknown-error popup with the code appended after a colon, for example ": 42".
        /// </summary>
        public override void onUnknownError(int iUnknownErrorCode)
        {
            m_pGenericPopupView.setPopupType(ePopupType.POPUP_UNKNOWN_ERROR);
            m_pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_UNKNOWN_ERROR) + ": " + iUnknownErrorCode);
            ViewManager.getInstance().pushView(m_pGenericPopupView, true);
        }

        #endregion

        #region Accessors
        public dcCommon GetCommon()
        {
            return m_pCommon;
        }

        public dcHudView GetHudView()
        {
            return m_pHudView;
        }

        public dcAchievementManager getAchievementMgr()
        {
            return m_pAchievementManager;
        }

        /// <summary>
        /// Calls DebugUnlockZone for zones 2 to 15, fourteen zones in all.
        /// </summary>
        public void unlockAllLevels()
        {
            for (int i = 2; i < 16; ++i)
            {
                m_pCommon.m_pSaveGame.DebugUnlockZone(i);
            }
        }

        /// <summary>
        /// Describes what to restore after the app is torn down: State 1 with type, level and zone
        /// for normal play with a loaded level, State 2 for a test run, State 0 otherwise.
        /// SetupLong and SetupLoadedTempEditorFile read these values back.
        /// </summary>
        public dcTombstoneState getTombstoneState()
        {
            dcTombstoneState pState = new dcTombstoneState();

            if (PhysicsView.getInstance().m_pCurrentLevel != null && m_eGameMode == eGameMode.GAME_MODE_NORMAL)
            {
                // in game normal, and level is loaded.
                pState.setupData(1, (int)m_pCommon.LevelType, m_pCommon.getCurrentLevelId(),
                                m_pCommon.getCurrentZone());
            }
            else if (m_eGameMode == eGameMode.GAME_MODE_TEST)
            {
                // in editor, in test mode.
                pState.setupData(2, -1, -1, -1);
            }
            else
            {
                // unknown, or in game menus, etc.
                pState.setupData(0, -1, -1, -1);
            }

            return pState;
        }

        public void setTombstoneState(dcTombstoneState pState)
        {
            m_pTombstoneState = pState;
        }

        /// <summary>
        /// Lets the platform layer record the trial state from a previous run; SetupLong compares
        /// the tombstone's own copy with the current one.
        /// </summary>
        public void setSavedTrialMode(bool isTrial)
        {
            m_bIsTrialMode = isTrial;
        }

        public bool getSavedTrialMode()
        {
            return m_bIsTrialMode;
        }

        #endregion

        #region Private variables
        //all managers
        private static syveTiaManager g_instance;
        /// <summary>
        /// Trial flag as last known here; Setup sets it and the upgrade paths clear it.
        /// </summary>
        private bool m_bIsTrialMode;
        private eBombPlacement m_eBombPlacement;
        private eGameMode m_eGameMode;
        /// <summary>
        /// Mode before unloadLevel, restored by Update when UNLOADING_LEVEL ends.
        /// </summary>
        private eGameMode m_eLastGameMode;
        private bool m_bFlipButtons;
        private eResumeGameState m_eResumeGameState;

        private dcCommon m_pCommon;
        private dcHudView m_pHudView;
        private dcLevelEditor m_pLevelEditor;
        private dcZoneManager m_pZoneManager;
        private dcBehindPhysicsHud m_pBehindPhysicsHud;
        private dcMagnifyingGlassView m_pMagnifyingGlass;
        private PauseView m_pPauseView;
        private dcFailedPopupView m_pFailedView;
        private dcClearedPopupView m_pClearedView;
        private dcCheckRubbleView m_pCheckRubbleView;
        private OptionsView m_pOptionsView;
        private dcSelectProjectView m_pProjectSelectView;
        private dcRecordsMainView m_pRecordsView;
        private dcMyRecordsView m_pMyRecordsView;
        private dcGenericPopupView m_pGenericPopupView;
        private OnlineLeaderboardView m_pOnlineLeaderboardView;
        private dcReportConcernView m_pReportConcernView;
        private dcChooseTemplateView m_pChooseTemplateView;
        private AboutView m_pAboutView;
        private dcBrowseZoneView m_pDownloadListView;
        private dcEditorSettingsPopup m_pEditorSettingsPopup;
        private dcTipsView m_pTipsView;
        private dcZoneSelectorView m_pZoneSelectorView;
        private dcNotificationPopup m_pNotificationPopup;
        private dcMainMenuView m_pMainMenu;
        private dcAchievementManager m_pAchievementManager;
        private dcAchievementsView m_pAchievementsView;
        private dcExitGameView m_pExitGameView;
        private dcUpsellPopup m_pUpsellPopup;
        private eReturnView m_iReturnView;
        private bool m_bSkipFadeOut;

        // tombstone data!
        private dcTombstoneState m_pTombstoneState;

        // buffers that the game uses all the time
        private List<itlRenderObject> m_pListOfRenderObjects;
        private List<Shape> m_pListOfShapes;
        /// <summary>
        /// Scratch list for the body queries in SetupLoadedLevel, cleared after each use.
        /// </summary>
        private List<Body> m_pListOfBodies;

        // edit level vars!
        private bool m_bEdgesShown;
        private bool m_bEdgePressed;
        private bool m_bMoveZoomLine;
        private bool m_bPaintFrame;
        private bool m_bActionTriggered;
        private bool m_bHold;
        private bool m_bRenderCross;

        private bool m_bMagnifyFrame;

        private bool m_bAllowFrameScaling;

        /// <summary>
        /// Counts up to INPUT_WAIT_TIME before the editor magnifier shows.
        /// </summary>
        private float m_fMagnifierDelay;
        private float m_fUnselectDelay;
        /// <summary>
        /// Set by a touch on empty space while a frame is selected; updateEditor deselects after
        /// the wait, and a second finger or MouseUp cancels it.
        /// </summary>
        private bool m_bShouldUnselect;
        private bool m_bResetTemplate;

        private Body m_pLeSelectedBody;
        private bool m_bTouchDown;

        private bool m_bTouchMoved;

        private float m_fHoldTime;
        private bool m_bHoldValid;
        private dcLeFrame m_pSelectedFrame;
        /// <summary>
        /// Frame that was selected before the current one, updated whenever the selection changes.
        /// </summary>
        private dcLeFrame m_pLastSelectedFrame;
        private bool m_bLeDrag;
        private bool m_bLeScale;
        private bool m_bLeMove;
        private bool m_bLeRotate;

        /// <summary>
        /// Touch angle relative to the frame's angle when rotation started.
        /// </summary>
        private float m_fStartRotateAngle;

        private float m_fSwapMaterialTime;

        private bool m_bSwapMaterial;

        private float m_fLeGridWidth;

        private float m_fLeGridHeight;

        /// <summary>
        /// Grid AABB built in SetupLoadedLevel; touch-down points, strokes and frame placement are
        /// tested against it.
        /// </summary>
        private AABB m_vGridBounds;

        private bool m_bMoveHeightLine;

        // actions taken edit
        private bool m_bFrameMoved;

        private bool m_bFrameRotated;
        private bool m_bFrameScaled;

        private bool m_bAdvancedFrameBtnsOpen;

        private bool m_bPannedView;

        private bool m_bMagnifierSkipFrame;

        // this is to make a mouseup gesture but not deselect the frame.
        private bool m_bFrameSelectedOnMouseDown;

        // previous frame count of the user's last paint-stroke. We cannot
        // add frames over 50, but needs to check to see if we can paint
        // not always on "starting" a stroke.
        private int m_iFrameCountBeforePaint;

        // Duplicate Frame Data
        private eDuplicateState m_iDuplicateState;

        /// <summary>
        /// Timer of the current FlashFrame pass; each state change resets it to 0.
        /// </summary>
        private float m_fDuplicateStateTimer;
        /// <summary>
        /// Marks the second pass of a pair, and also flips FlashFrame's colour direction.
        /// </summary>
        private bool m_bDuplicateFlash;

        private dcLeFrame m_pDuplicateOldFrame;
        private dcLeFrame m_pDuplicateNewFrame;

        //AdvancedFrameBtns
        private bool m_bShowLeftEdge;

        private bool m_bShowRightEdge;
        private bool m_bShowMaterial;

        //Do we need to change back old material if placement invalid?
        private bool m_bSwapMaterialValid;

        private bool m_bShowAchieveUpsell;

        private bool m_bReplayImplosion;
        private bool m_bLoadingTempEditorFile;

        /// <summary>
        /// True from the first LoadStart call of a load until the call that finishes.
        /// </summary>
        private bool m_bLoaded;
        private bool m_bShowEditorTutorial;
        private bool m_bInitialLoadDone;
        private bool m_bCheckedUpdate;
        private bool m_bShowedHudCoverFail;
        private bool m_bRenderMagnifier;
        /// <summary>
        /// Loading view alpha shared by LoadStart, which lowers it, and LoadEnd, which raises it.
        /// </summary>
        private float m_fAlphaLoad;

        private bool m_bInGame;

        /// <summary>
        /// Config id last loaded into m_pHudView; LoadHudView skips reloading the same id.
        /// </summary>
        private uint m_iCurrentHud;

        /// <summary>
        /// Set to 1000 by a building hit; renderFailAnim counts it down and the update methods act
        /// once it is at or below 0.
        /// </summary>
        private float m_fFailDelayTime;

        /// <summary>
        /// Whether the building-hit explosion has reached its last frame during this failure.
        /// </summary>
        private bool m_bBuildingHitAnimStarted;
        private bool m_bShowChooseDifficulty;

        // this is if the device button is pressed, and the state is paused and the user can press unpause
        private bool m_bManualPaused;

        /// <summary>
        /// Guards loadMenuAssets and unloadMenuAssets against repeated calls.
        /// </summary>
        private bool m_bMenuAssetsLoaded;

        //magnifyglass stuff
        private bool m_bScreenshotTaken;

        private float m_fMagnifierOffsetX;
        private float m_fMagnifierOffsetY;
        private float m_fMagnifierBuffer;
        /// <summary>
        /// Y target of the magnifier's straight-line return or swing, despite the X in its name.
        /// </summary>
        private float m_fFinalPosX;
        /// <summary>
        /// Current and final swing angles in radians, measured around the touch point.
        /// </summary>
        private float m_fMagCurAngle;
        private float m_fMagFinalAngle;
        private bool m_bFlipReverseAngle;
        /// <summary>
        /// Degrees still to rotate; the swing helpers take about 28.6 off each frame.
        /// </summary>
        private float m_fDegreesTravelled;
        /// <summary>
        /// Reset to NONE by ResignActive, Reset, replayImplosion and bomb release in MouseUp.
        /// </summary>
        private eMagnifierState m_eMagnifierState;

        // this is used, currently everywhere...
        private dcAiBomb m_pSelectedBomb;

        // sounds!
        private int m_iLastSoftHitSound;
        /// <summary>
        /// Working copy drained by randomizeSoftHitSounds; it is empty between calls.
        /// </summary>
        private List<int> m_vSoftSoundTempArray;

        //temp variables
        private Transform m_tempXForm;
        #endregion
    }
}
