/*
 * Runs the heads-up display for play, test and level-editor modes. Setup builds pooled help,
 * points and height labels plus two overlays. LoadData binds fields to layout objects by hashed
 * name and sets titles and sprites. Game code then calls the public setters to change text, bomb
 * buttons and highlights. Touches pass through HandleInputBegan, HandleInputMove and
 * HandleInputEnd, which keep up to two pinch ids plus every pressed id, and then hand drags to
 * editorPanZoom or inGamePanZoom to pan, zoom or scale a frame. Shared game state lives on the
 * syveTiaManager singleton and its common object, which the static Button_ callbacks read and
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    /// <summary>
    /// State is held in instance fields, and game state is reached through
    /// syveTiaManager.getInstance(). The static Button_ handlers reach this object through
    /// GetHudView(), not through their sender argument.
    /// </summary>
    public class dcHudView : itrHudView
    {
        /// <summary>
        /// Protected, so instances come from createInstance, which also makes the loading view,
        /// splash image and touch-id lists. Here only the name hashes are computed, once, so each
        /// later LoadData can match layout objects by hash without hashing the strings again.
        /// </summary>
        protected dcHudView()
            : base()
        {
            // Each string must match an object name in the HUD layout that LoadData reads. A
            // mismatch leaves the matching object field null, which many later uses check for.
            m_iDetonateName = ELVEVIO.elvevioHash.hashValue("Detonate");
            m_iBomb1Name = ELVEVIO.elvevioHash.hashValue("BombNormal");
            m_iBomb2Name = ELVEVIO.elvevioHash.hashValue("BombBlast");
            m_iBomb1TextName = ELVEVIO.elvevioHash.hashValue("BombNormalText");
            m_iBomb2TextName = ELVEVIO.elvevioHash.hashValue("BombBlastText");
            m_iProjectTextName = ELVEVIO.elvevioHash.hashValue("projectText");
            m_iBestScoreTextName = ELVEVIO.elvevioHash.hashValue("bestScoreText");
            m_iTimerTextName = ELVEVIO.elvevioHash.hashValue("timerText");
            m_iPanTextName = ELVEVIO.elvevioHash.hashValue("Pan");
            m_iPanHighlightName = ELVEVIO.elvevioHash.hashValue("PanHighlight");
            m_iNormalHighlightName = ELVEVIO.elvevioHash.hashValue("NormalHighlight");
            m_iBlastHighlightName = ELVEVIO.elvevioHash.hashValue("BlastHighlight");
            m_iDifficultyTextName = ELVEVIO.elvevioHash.hashValue("difficultyText");
            m_iTimerBgName = ELVEVIO.elvevioHash.hashValue("timerBg");
            m_iBestDemoBgName = ELVEVIO.elvevioHash.hashValue("BestDemoBg");
            m_iProjectBgName = ELVEVIO.elvevioHash.hashValue("projectBg");
            m_iDelayCount1Name = ELVEVIO.elvevioHash.hashValue("delayCount");
            m_iDelayCount2Name = ELVEVIO.elvevioHash.hashValue("delayCount2");
            m_iAPlusScoreTextName = ELVEVIO.elvevioHash.hashValue("aplusScore");
            m_iRemoveBombsName = ELVEVIO.elvevioHash.hashValue("RemoveBombs");

            // The zoom centre and the three help-text world positions start at the origin; the
            // pinch code and setHelpTextPosition overwrite them.
            m_vZoomCentre = Vector2.Zero;
            m_vHelpText1Pos = Vector2.Zero;
            m_vHelpText2Pos = Vector2.Zero;
            m_vHelpText3Pos = Vector2.Zero;

            // Level-editor object names. LoadData looks these up only when the game mode is
            // GAME_MODE_EDITOR, so in play and test modes their object fields stay null.
            m_iLeBtChangeBomb = ELVEVIO.elvevioHash.hashValue("m_btChangeBomb");
            m_iLeBtTrashCan = ELVEVIO.elvevioHash.hashValue("m_btTrashCan");
            m_iLeImgTrashCan = ELVEVIO.elvevioHash.hashValue("m_imgTrashCan");
            m_iLeBtHeightLine = ELVEVIO.elvevioHash.hashValue("m_btHeightLine");
            m_iLeTxtFramesUsed = ELVEVIO.elvevioHash.hashValue("m_txtFramesUsed");
            m_iLeImgRotationCircle = ELVEVIO.elvevioHash.hashValue("m_imgRotationCircle");
            m_iLeBtTogglePaintMode = ELVEVIO.elvevioHash.hashValue("m_btTogglePaintMode");
            m_iLeBtDuplicate = ELVEVIO.elvevioHash.hashValue("m_btDuplicate");
            m_iLeBtLeftEdge1 = ELVEVIO.elvevioHash.hashValue("m_btLeftEdge1");
            m_iLeBtLeftEdge2 = ELVEVIO.elvevioHash.hashValue("m_btLeftEdge2");
            m_iLeBtLeftEdge3 = ELVEVIO.elvevioHash.hashValue("m_btLeftEdge3");
            m_iLeBtRightEdge1 = ELVEVIO.elvevioHash.hashValue("m_btRightEdge1");
            m_iLeBtRightEdge2 = ELVEVIO.elvevioHash.hashValue("m_btRightEdge2");
            m_iLeBtRightEdge3 = ELVEVIO.elvevioHash.hashValue("m_btRightEdge3");
            // The exit field binds to the layout object named m_btMenu. Renaming either side
            // breaks the lookup.
            m_iLeBtExit = ELVEVIO.elvevioHash.hashValue("m_btMenu");
            m_iLeBtTemplates = ELVEVIO.elvevioHash.hashValue("m_btTemplates");
            m_iLeBtSettings = ELVEVIO.elvevioHash.hashValue("m_btSettings");
            m_iLeBtTest = ELVEVIO.elvevioHash.hashValue("m_btTestLevel");
            m_iLeBtEndTutorial = ELVEVIO.elvevioHash.hashValue("m_btEndTutorial");
        }

        /// <summary>
        /// The read-only accessors below expose objects assigned in LoadData. Editor objects such
        /// as this rotation circle are assigned only in the editor branch, so outside editor mode
        /// they return null, and ClearObjects sets them back to null.
        /// </summary>
        public itrUIObjectImage ImgRotatedCircle
        {
            get { return m_pLeImgRotationCircle; }
        }

        public itrUIObjectButton BtnTrashCan
        {
            get { return m_pBtTrashCan; }
        }

        public itrUIObjectButton BtnTogglePaintMode
        {
            get { return m_pBtTogglePaintMode; }
        }

        public itrUIObjectText TxtFramesUsed
        {
            get { return m_pBtTxtFramesUsed; }
        }

        public itrUIObjectButton BtnHeightLine
        {
            get { return m_pBtHeightLine; }
        }

        public itrUIObjectButton BtnDuplicate
        {
            get { return m_pBtDuplicate; }
        }

        public itrUIObjectButton BtnLeftEdge1
        {
            get { return m_pBtLeftEdge1; }
        }

        public itrUIObjectButton BtnLeftEdge2
        {
            get { return m_pBtLeftEdge2; }
        }

        public itrUIObjectButton BtnLeftEdge3
        {
            get { return m_pBtLeftEdge3; }
        }

        public itrUIObjectButton BtnRightEdge1
        {
            get { return m_pBtRightEdge1; }
        }

        public itrUIObjectButton BtnRightEdge2
        {
            get { return m_pBtRightEdge2; }
        }

        public itrUIObjectButton BtnRightEdge3
        {
            get { return m_pBtRightEdge3; }
        }

        public itrUIObjectButton BtnSliderTop
        {
            get { return m_pBtSliderTop; }
        }

        public itrUIObjectButton BtnSliderBottom
        {
            get { return m_pBtSliderBottom; }
        }

        public itrUIObjectButton BtnChangeConcrete
        {
            get { return m_pBtChangeConcrete; }
        }

        public itrUIObjectButton BtnChangeSteel
        {
            get { return m_pBtChangeSteel; }
        }

        /// <summary>
        /// Created in LoadData only in editor mode. updateEditorBombImage and updateEditorBombCount
        /// forward to it, so they need an editor-mode load to have happened first.
        /// </summary>
        public dcChooseBombsView ChangeBombsView
        {
            get { return m_pChangeBombsView; }
        }

        /// <summary>
        /// Assigned once by createInstance. ClearObjects here does not reset it, so it lasts across
        /// level loads.
        /// </summary>
        public itrLoadingView LoadingView
        {
            get { return pLoadingView; }
        }

        public itrUIObjectButton PauseButton
        {
            get { return m_pPauseButton; }
        }

        /// <summary>
        /// Finalizer: calls ClearObjects, which outside editor mode also unloads editor graphics
        /// through the engine. It then drops the references held to the pooled labels, backgrounds,
        /// overlays and touch-id lists.
        /// </summary>
        ~dcHudView()
        {
            ClearObjects();
            m_pTimerText = null;
            pBlackBg = null;
            pBlackHudCover = null;
            pLoadingView = null;
            m_pHeightBg = null;
            m_pHeightText = null;
            m_vPressDownIds = null;
            m_vAllPressDownIds = null;
            // Each pooled list is null-checked because Setup, which creates them, may not have
            // run. Entries are nulled one by one before the list itself is dropped.
            if (m_pPointsStrings != null)
            {
                int iCount = m_pPointsStrings.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    m_pPointsStrings[i] = null;
                }
                m_pPointsStrings = null;
            }
            if (m_pPointsImages != null)
            {
                int iCount = m_pPointsImages.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    m_pPointsImages[i] = null;
                }
                m_pPointsImages = null;
            }
            if (m_pHelpTextStrings != null)
            {
                int iCount = m_pHelpTextStrings.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    m_pHelpTextStrings[i] = null;
                }
                m_pHelpTextStrings = null;
            }
            if (m_pHelpBgImages != null)
            {
                int iCount = m_pHelpBgImages.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    m_pHelpBgImages[i] = null;
                }
                m_pHelpBgImages = null;
            }
            m_pChangeBombsView = null;
        }

        /// <summary>
        /// Factory: builds the view, loads the loading-screen sprite set and creates the loading
        /// view and the splash image. Setup and LoadData still have to run before the HUD labels,
        /// buttons and input paths can be used.
        /// </summary>
        public static dcHudView createInstance()
        {
            dcHudView pHudView = new dcHudView();
            byte bSpriteSetId = 0;
            uint dwFileNameHash = 0;
            bool bCompressed = false;
            if (pHudView == null)
                return (null);
            // Load Loading screen
            bSpriteSetId = SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_LOADING_SCREEN);
            // The file-name hash and compressed flag of the loading-screen sprite set are read
            // first and handed to itrLoadingView.createInstance together with the set id.
            dwFileNameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(bSpriteSetId);
            bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(bSpriteSetId);
            // The loading-screen texture is loaded here, before the loading view that uses the
            // same sprite set id is created.
            EngineManager.Instance.GetSpriteLibrary().loadTexture(SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_LOADING_SCREEN));
            // The size is passed as (screen height, screen width), swapped against the centre's
            // (half width, half height) order. The splash image below uses the same swapped size
            // and the same centre.
            pHudView.pLoadingView = itrLoadingView.createInstance(dwFileNameHash, bCompressed, bSpriteSetId,
                0, new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth()),
                new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()));

            // Load Splash Screen
            pHudView.m_pSplashImage = itrUIObjectImage.createInstance(
                new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth()),
                new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()), pHudView);
            // The splash image is turned by -90 degrees, while the HUD elements built in Setup use
            // +90.
            pHudView.m_pSplashImage.setRotation(-90.0f);
            // Pushed onto the render list, so it draws with the HUD until clearSplashImage removes
            // it.
            pHudView.PushViewRender(pHudView.m_pSplashImage);

            // Both touch-id lists start with room for 10 ids. They must exist before any input
            // call or ResetInput, which clear, add to and index them.
            pHudView.m_vPressDownIds = new List<int>(10);
            pHudView.m_vAllPressDownIds = new List<int>(10);
            return (pHudView);
        }

        /// <summary>
        /// Runs each frame. After the base update it keeps the pause overlay in step with the
        /// manager's paused flag. While not paused, it fades the floating points labels once their
        /// shared display time has run out.
        /// </summary>
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);
            // m_bPaused holds the last pause state seen, so the overlay is shown or hidden only
            // when that state changes, not on every frame.
            if (syveTiaManager.getInstance().getPaused())
            {
                if (!m_bPaused)
                {
                    m_bPaused = true;
                    pBlackBg.setHidden(false);
                }
            }
            else
            {
                if (m_bPaused)
                {
                    m_bPaused = false;
                    pBlackBg.setHidden(true);
                }

                // Update Points Text
                if (m_pPointsStrings != null)
                {
                    // m_iCurPointText counts the points slots used since the last Reset. With no
                    // slot in use there is nothing to count down or fade.
                    if (m_iCurPointText > 0)
                    {
                        // setPointsText sets the countdown to POINTS_FADE_TIME (2000). Each update
                        // lowers it by the whole-number part of fTimeElapsed, and fading starts
                        // once it reaches 0 or below.
                        if (m_iPointsFadeTime > 0)
                        {
                            m_iPointsFadeTime -= (int)(fTimeElapsed);
                        }
                        else
                        {
                            // Fade Out
                            itrUIObjectText pText = null;
                            itrUIObjectImage pImage = null;
                            float fAlpha = 0;
                            // Each update lowers the alpha of every visible used slot by 0.1, so a
                            // label at alpha 1.0 reaches about 0 after ten updates. Once its alpha
                            // is 0 or less it stops changing.
                            for (int i = 0; i < m_iCurPointText; ++i)
                            {
                                pText = m_pPointsStrings[i];
                                pImage = m_pPointsImages[i];
                                fAlpha = pText.getAlpha();
                                // The text's alpha is the reference. Hidden labels and labels
                                // already at zero are skipped, and the background gets the same
                                // value as its text so the pair fades together.
                                if (!pText.getHidden() && fAlpha > 0)
                                {
                                    pText.setAlpha(fAlpha - 0.1f);
                                    pImage.setAlpha(fAlpha - 0.1f);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Pause()
        {
        }
        /// <summary>
        /// Only rewinds the points slot counter. The next setPointsText call reuses slot 0, and
        /// Update stops fading slots past the counter.
        /// </summary>
        public override void Reset()
        {
            m_iCurPointText = 0;
        }

        /// <summary>
        /// Creates the pooled HUD objects that later methods index without checks: help pairs, 20
        /// points pairs, the height pair, the pause overlay and the side cover. It then binds the
        /// button callbacks. In play and test modes Setup must run before LoadData, and it must run
        /// before the setupFor methods.
        /// </summary>
        public void Setup()
        {
            byte bSpriteSetId = 0, bSpriteId = 0;
            uint iFilenameHash = 0;
            bool bCompressed = false;

            // Load General UI Background Images
            bSpriteSetId = SpriteConstants.SP_SETID(SpriteConstants.SP_UIGENERIC);
            // Every background made here uses the same generic UI sprite from this set. LoadData
            // rebinds it later and ClearObjects releases it.
            bSpriteId = SpriteConstants.SP_SPRITEID(SpriteConstants.SP_UIGENERIC);
            iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(bSpriteSetId);
            bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(bSpriteSetId);

            // Help Text - Setup
            m_pHelpTextStrings = new List<itrUIObjectText>(NUMBER_HELP_TEXT_STRINGS);
            m_pHelpBgImages = new List<itrUIObjectImage>(NUMBER_HELP_TEXT_STRINGS);
            // One texture lookup is shared by all the backgrounds created below.
            itlTexture pTexture = EngineManager.Instance.GetSpriteLibrary().getTexture(bSpriteSetId);
            for (int i = 0; i < NUMBER_HELP_TEXT_STRINGS; i++)
            {
                // Help backgrounds start at 128 by 64 at the origin. setHelpText resizes them and
                // setHelpTextPosition moves them. The 90-degree rotation matches the rest of the
                // HUD.
                itrUIObjectImage pHelpBg = itrUIObjectImage.createInstance(new Vector2(128, 64), Vector2.Zero, this);
                pHelpBg.setImage(pTexture, bSpriteSetId, bSpriteId, false);
                pHelpBg.setRotation(90.0f);
                m_pHelpBgImages.Add(pHelpBg);
                PushViewRender(pHelpBg);

                // Help labels use centred text in the 12-point generic UI font and the same
                // rotation as their backgrounds. Each background and its label are pushed onto the
                // render list as a pair, background first.
                itrUIObjectText pHelpText = itrUIObjectText.createInstance(150, this);
                pHelpText.setFont((int)Font.FONTID.FONT_GENERIC_UI_12);
                pHelpText.setAlignment(Font.Alignment.ALIGN_CENTER);
                pHelpText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
                pHelpText.setCenter(0, 0);
                pHelpText.setRotation(90.0f);
                m_pHelpTextStrings.Add(pHelpText);
                PushViewRender(pHelpText);
            }

            // Points Text - Setup
            m_pPointsStrings = new List<itrUIObjectText>(20);
            m_pPointsImages = new List<itrUIObjectImage>(20);
            // Twenty points slots are made here. setPointsText, Update, LoadData, ClearObjects,
            // PushCommonElementsBack and the setupFor methods all assume that same count of 20.
            for (int i = 0; i < 20; i++)
            {
                itrUIObjectImage pPointsBg = itrUIObjectImage.createInstance(new Vector2(50f, 20f), Vector2.Zero, this);
                pPointsBg.setImage(pTexture, bSpriteSetId, bSpriteId, false);
                pPointsBg.setRotation(90.0f);
                m_pPointsImages.Add(pPointsBg);
                PushViewRender(pPointsBg);

                itrUIObjectText pPointsText = itrUIObjectText.createInstance(10, this);
                pPointsText.setFont((int)Font.FONTID.FONT_GENERIC_UI_12);
                pPointsText.setAlignment(Font.Alignment.ALIGN_CENTER);
                pPointsText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
                pPointsText.setCenter(0, 0);
                pPointsText.setRotation(90.0f);
                // Points labels start hidden; each setPointsText call reveals one slot.
                pPointsText.setHidden(true);
                m_pPointsStrings.Add(pPointsText);
                PushViewRender(pPointsText);
            }

            // The building-height background and label start hidden until showHeightText.
            // updateHeightText moves both.
            Vector2 vBgDimensions = new Vector2(50f, 20f);
            m_pHeightBg = itrUIObjectImage.createInstance(vBgDimensions, Vector2.Zero, this);
            m_pHeightBg.setImage(pTexture, bSpriteSetId, bSpriteId, false);
            m_pHeightBg.setRotation(90.0f);
            m_pHeightBg.setHidden(true);
            PushViewRender(m_pHeightBg);

            m_pHeightText = itrUIObjectText.createInstance(10, this);
            m_pHeightText.setFont((int)Font.FONTID.FONT_GENERIC_UI_12);
            m_pHeightText.setAlignment(Font.Alignment.ALIGN_CENTER);
            m_pHeightText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
            m_pHeightText.setCenter(0, 0);
            m_pHeightText.setRotation(90.0f);
            m_pHeightText.setHidden(true);
            PushViewRender(m_pHeightText);

            // Pause Background
            pBlackBg = itrUIObjectImage.createInstance(new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth()),
                new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()), this);
            // Full-screen black overlay at alpha 0.7. It stays hidden until Update sees the game
            // paused or toggleBlackBg shows it.
            pBlackBg.setRotation(90.0f);
            pBlackBg.setAlpha(0.7f);
            pBlackBg.setColor(0.0f, 0.0f, 0.0f);
            pBlackBg.setHidden(true);
            PushViewRender(pBlackBg);

            // HELP_TEXT_WIDTH_PADDING (30) serves as the side cover's half width. Its dimension
            // pair is (screen height, 60), and its centre sits at X = 30, half the screen height
            // up.
            float fHudBackgroundWidth = dcHudView.HELP_TEXT_WIDTH_PADDING;
            pBlackHudCover = itrUIObjectImage.createInstance(new Vector2(MainApp.getInstance.getActualScreenHeight(), fHudBackgroundWidth * 2), new Vector2(fHudBackgroundWidth, MainApp.getInstance.getActualScreenHeightHalf()), this);
            pBlackHudCover.setRotation(90.0f);
            pBlackHudCover.setAlpha(0.7f);
            pBlackHudCover.setColor(0.0f, 0.0f, 0.0f);
            pBlackHudCover.setHidden(true);
            PushViewRender(pBlackHudCover);

            // Callbacks are bound last, after every pooled element exists.
            loadFunctions();
        }

        /// <summary>
        /// Draws the HUD render list with the app's HUD effect unless screenshot mode is on. The
        /// loading view is then drawn when the app is in its normal state.
        /// </summary>
        public override void Render()
        {
            // In GAME_MODE_SCREENSHOT the whole HUD list is skipped, splash image included.
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_SCREENSHOT)
            {
                for (int i = 0, iCount = m_listOfElementsRender.Count; i < iCount; ++i)
                {
                    m_listOfElementsRender[i].Render(MainApp.getInstance.getHudEffect);
                }
            }
            
            // The loading view is drawn after the HUD list, and only in MAINAPP_STATE_NORMAL.
            if (MainApp.getInstance.getMainAppState() == MainApp.eMainAppState.MAINAPP_STATE_NORMAL)
            {
                pLoadingView.Render();
            }
        }
        /// <summary>
        /// Returns every touch-tracking field to its idle value, as if no finger were down.
        /// Button_Pause and Button_LeChangeBombs call it when they push another view, so touch
        /// state from before that view is dropped.
        /// </summary>
        public override void ResetInput()
        {
            base.ResetInput();
            m_vPressDownIds.Clear();
            m_vAllPressDownIds.Clear();
            m_fZoomTouchDist = 0.0f;
            m_fZoomStartDist = 0.0f;
            m_bZoomStarted = false;
            m_vZoomCentre = Vector2.Zero;
            m_bSecondTouchValid = false;
            m_lTouch1StartTicks = 0;
            m_eEditorInputType = eEditorInputType.EDITOR_INPUT_NONE;
            m_iTotalTouchCount = 0;
            // The common object may not exist yet, so its zoom-centre flag is cleared only when it
            // does.
            if (syveTiaManager.getInstance().commonExists())
            {
                syveTiaManager.getInstance().GetCommon().ZoomCentreSet = false;
            }
            // Resets the manager's editor flags: painting back on, frame scaling off, and the
            // tutorial pan marker cleared.
            syveTiaManager.getInstance().PaintActive = true;
            syveTiaManager.getInstance().AllowFrameScaling = false;
            syveTiaManager.getInstance().PannedView = false;
        }

        /// <summary>
        /// Loads the layout through the base class, then binds fields to layout objects by hashed
        /// name and sets localized titles and the detonate animation. Play and test modes then
        /// rebind background sprites. Editor mode instead binds the editor controls and stores
        /// their offsets in the manager.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            // Check if any graphics need to be loaded post-compression
            if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR)
            {
                // In editor mode the editor bar texture and the circle-rings image are loaded when
                // absent, before base.LoadData runs. ClearObjects unloads both again outside
                // editor mode.
                if (EngineManager.Instance.GetSpriteLibrary().getTexture(SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_EDITORBAR)) == null)
                {
                    EngineManager.Instance.GetSpriteLibrary().loadTexture(SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_EDITORBAR));
                }
                if (EngineManager.Instance.getImage(SpriteConstants.SP_SETID(SpriteConstants.SP_I_CIRCLERINGS)) == null)
                {
                    EngineManager.Instance.setImage(EngineManager.Instance.imageWithId(SpriteConstants.SP_I_CIRCLERINGS),
                        SpriteConstants.SP_SETID(SpriteConstants.SP_I_CIRCLERINGS));
                }
            }

            // The name lookups below run after the base load. A name that is not found leaves its
            // field null, and the checks that follow allow for that.
            base.LoadData(pFile);

            // Get Buttons and Text from name
            m_pBtnBomb1 = getButtonByName(m_iBomb1Name);
            m_pBtnBomb2 = getButtonByName(m_iBomb2Name);
            m_pBtnDetonate = getButtonByName(m_iDetonateName);
            m_pBomb1Text = getTextByName(m_iBomb1TextName);
            m_pBomb2Text = getTextByName(m_iBomb2TextName);
            m_pProjectText = getTextByName(m_iProjectTextName);
            m_pBestScoreText = getTextByName(m_iBestScoreTextName);
            m_pTimerText = getTextByName(m_iTimerTextName);
            m_pBtnPan = getButtonByName(m_iPanTextName);
            m_pPanHighlight = getImageByName(m_iPanHighlightName);
            m_pBombBtn1Highlight = getImageByName(m_iNormalHighlightName);
            m_pBombBtn2Highlight = getImageByName(m_iBlastHighlightName);
            m_pDifficultyText = getTextByName(m_iDifficultyTextName);
            m_pTimerBg = getImageByName(m_iTimerBgName);
            m_pBestDemoBg = getImageByName(m_iBestDemoBgName);
            m_pProjectBg = getImageByName(m_iProjectBgName);
            m_pDelayCount1Img = getImageByName(m_iDelayCount1Name);
            m_pDelayCount2Img = getImageByName(m_iDelayCount2Name);
            m_pAPlusScoreText = getTextByName(m_iAPlusScoreTextName);
            m_pBtnRemoveBombs = getButtonByName(m_iRemoveBombsName);

            // Localize everything
            if (m_pBtnPan != null) { m_pBtnPan.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PAN_ZOOM)); }
            // Titles come from the localized string table through EngineManager.GetString.
            if (m_pBtnRemoveBombs != null) { m_pBtnRemoveBombs.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_REMOVE_BOMBS)); }
            
            // Get Buttons and Text from name
            m_pBtnRetry = getButtonByName(ELVEVIO.elvevioHash.hashValue("Retry"));
            // Retry and pause titles are upper-cased. In GAME_MODE_TEST the pause button takes the
            // edit title instead of the pause title.
            if (m_pBtnRetry != null) { m_pBtnRetry.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RETRY).ToUpper()); }
            m_pPauseButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("Pause"));
            if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_TEST)
            {
                if (m_pPauseButton != null)
                {
                    m_pPauseButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EDIT).ToUpper());
                }
            }
            else
            {
                if (m_pPauseButton != null) { m_pPauseButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PAUSE).ToUpper()); }
            }

            byte bSpriteSetId = 0, bSpriteId = 0;
            uint iFilenameHash = 0;
            bool bCompressed = false;

            // Detonate
            if (m_pBtnDetonate != null)
            {
                // The detonate button gets the plunger animation. Its file hash and compression
                // flag come from the sprite set that the animation library maps the animation set
                // to, and the button reacts on PRESS_DOWN.
                bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_PLUNGER_PUSH);
                bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_PLUNGER_PUSH);
                iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                    EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                    EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                m_pBtnDetonate.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                    itrUIObjectButton.EventType.PRESS_DOWN, bSpriteSetId, bSpriteId, true);
            }

            // The layout height and X of the best-score background are stored once per load.
            // setupForInGame resizes from these stored values each time, so repeated calls do not
            // compound their changes.
            if (m_pBestDemoBg != null)
            {
                m_fBestDemoBgHeight = m_pBestDemoBg.getDimensions().Y;
                m_fBestDemoBgX = m_pBestDemoBg.getPosition().X;
            }

            // Background images
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_EDITOR)
            {
                // Outside the editor, the generic UI sprite is bound again to every help, points
                // and height background, because ClearObjects sets their images to null.
                bSpriteSetId = 0; bSpriteId = 0; iFilenameHash = 0; bCompressed = false;
                bSpriteSetId = SpriteConstants.SP_SETID(SpriteConstants.SP_UIGENERIC);
                bSpriteId = SpriteConstants.SP_SPRITEID(SpriteConstants.SP_UIGENERIC);
                iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(bSpriteSetId);
                bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(bSpriteSetId);
                itlTexture pTexture = EngineManager.Instance.GetSpriteLibrary().getTexture(bSpriteSetId);
                itrUIObjectImage pHelpImage = null;
                for (int i = 0; i < NUMBER_HELP_TEXT_STRINGS; ++i)
                {
                    if (m_pHelpBgImages[i] != null)
                    {
                        pHelpImage = m_pHelpBgImages[i];
                        pHelpImage.setImage(pTexture, bSpriteSetId, bSpriteId, false);
                    }
                }
                for (int i = 0; i < 20; ++i)
                {
                    pHelpImage = m_pPointsImages[i];
                    pHelpImage.setImage(pTexture, bSpriteSetId, bSpriteId, false);
                }
                m_pHeightBg.setImage(pTexture, bSpriteSetId, bSpriteId, false);
            }
            // Level Editor
            else
            {
                // Editor controls are looked up only here; outside editor mode their fields stay
                // null.
                m_pBtChangeBomb = getButtonByName(m_iLeBtChangeBomb);
                m_pBtTrashCan = getButtonByName(m_iLeBtTrashCan);
                m_pImgTrashCan = getImageByName(m_iLeImgTrashCan);
                m_pBtHeightLine = getButtonByName(m_iLeBtHeightLine);
                m_pBtTxtFramesUsed = getTextByName(m_iLeTxtFramesUsed);
                m_pLeImgRotationCircle = getImageByName(m_iLeImgRotationCircle);
                m_pBtTogglePaintMode = getButtonByName(m_iLeBtTogglePaintMode);
                m_pBtDuplicate = getButtonByName(m_iLeBtDuplicate);
                m_pBtLeftEdge1 = getButtonByName(m_iLeBtLeftEdge1);
                m_pBtLeftEdge2 = getButtonByName(m_iLeBtLeftEdge2);
                m_pBtLeftEdge3 = getButtonByName(m_iLeBtLeftEdge3);
                m_pBtRightEdge1 = getButtonByName(m_iLeBtRightEdge1);
                m_pBtRightEdge2 = getButtonByName(m_iLeBtRightEdge2);
                m_pBtRightEdge3 = getButtonByName(m_iLeBtRightEdge3);
                m_pBtExit = getButtonByName(m_iLeBtExit);
                m_pBtTemplates = getButtonByName(m_iLeBtTemplates);
                m_pBtSettings = getButtonByName(m_iLeBtSettings);
                m_pBtTest = getButtonByName(m_iLeBtTest);
                m_pBtEndTutorial = getButtonByName(m_iLeBtEndTutorial);

                m_pBtExit.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXIT));
                m_pBtEndTutorial.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_END));
                m_pBtTemplates.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_TEMPLATES));
                m_pBtSettings.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_SETTINGS));
                m_pBtChangeBomb.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CHANGE_BOMBS));

                // Offsets are measured from the rotation circle's position, or from the origin
                // when the circle is missing.
                Vector2 vCenter = new Vector2(0, 0);
                if (ImgRotatedCircle != null)
                {
                    vCenter = ImgRotatedCircle.getPosition();
                }

                // Each duplicate or edge button is hidden at load, and its layout position minus
                // the centre is stored in the manager. A button at (300, 200) with the circle at
                // (250, 150) gives an offset of (50, 50).
                if (BtnDuplicate != null)
                {
                    BtnDuplicate.setHidden(true);
                    syveTiaManager.getInstance().DuplicateOffset = BtnDuplicate.getPosition() - vCenter;
                }

                if (BtnLeftEdge1 != null)
                {
                    BtnLeftEdge1.setHidden(true);
                    syveTiaManager.getInstance().LeftEdge1Offset = BtnLeftEdge1.getPosition() - vCenter;
                }

                if (BtnLeftEdge2 != null)
                {
                    BtnLeftEdge2.setHidden(true);
                    syveTiaManager.getInstance().LeftEdge2Offset = BtnLeftEdge2.getPosition() - vCenter;
                }

                if (BtnLeftEdge3 != null)
                {
                    BtnLeftEdge3.setHidden(true);
                    syveTiaManager.getInstance().LeftEdge3Offset = BtnLeftEdge3.getPosition() - vCenter;
                }

                if (BtnRightEdge1 != null)
                {
                    BtnRightEdge1.setHidden(true);
                    syveTiaManager.getInstance().RightEdge1Offset = BtnRightEdge1.getPosition() - vCenter;
                }


                if (BtnRightEdge2 != null)
                {
                    BtnRightEdge2.setHidden(true);
                    syveTiaManager.getInstance().RightEdge2Offset = BtnRightEdge2.getPosition() - vCenter;
                }

                if (BtnRightEdge3 != null)
                {
                    BtnRightEdge3.setHidden(true);
                    syveTiaManager.getInstance().RightEdge3Offset = BtnRightEdge3.getPosition() - vCenter;
                }
                
                // The change-bombs view is created on each editor load. The template and settings
                // views are loaded from UI config files 20 and 21, and ClearObjects loads both
                // with 0 outside editor mode.
                m_pChangeBombsView = dcChooseBombsView.createInstance();
                syveTiaManager.getInstance().LoadHudView(syveTiaManager.getInstance().ChooseTemplateView, EngineManager.Instance.getUiConfigFilename(20));
                syveTiaManager.getInstance().LoadHudView(syveTiaManager.getInstance().EditorSettingsPopup, EngineManager.Instance.getUiConfigFilename(21));

                m_pBtSliderTop = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btSliderTop"));
                m_pBtSliderBottom = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btSliderBottom"));

                // The slider end positions become the manager's zoom limits. The top slider button
                // is hidden after its position is read; the bottom one stays visible.
                if (m_pBtSliderTop != null)
                {
                    syveTiaManager.getInstance().ZoomTopMax = m_pBtSliderTop.getPosition();
                    m_pBtSliderTop.setHidden(true);
                }
                if (m_pBtSliderBottom != null)
                {
                    syveTiaManager.getInstance().ZoomBottomMax = m_pBtSliderBottom.getPosition();
                }

                // The material buttons follow the same pattern as the edge buttons: hidden at
                // load, with their offset from the centre stored in the manager.
                m_pBtChangeConcrete = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btChangeConcrete"));
                m_pBtChangeSteel = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btChangeSteel"));

                if (BtnChangeConcrete != null)
                {
                    BtnChangeConcrete.setHidden(true);
                    syveTiaManager.getInstance().ConcreteOffset = BtnChangeConcrete.getPosition() - vCenter;
                }
                if (BtnChangeSteel != null)
                {
                    BtnChangeSteel.setHidden(true);
                    syveTiaManager.getInstance().SteelOffset = BtnChangeSteel.getPosition() - vCenter;
                }
            }
        }

        /// <summary>
        /// Registers each static Button_ handler through setFunction under the hash of its event
        /// name. Changing one of these strings changes which name the handler is filed under.
        /// </summary>
        private void loadFunctions()
        {
            setFunction(Button_Detonate, ELVEVIO.elvevioHash.hashValue("detonate"));
            setFunction(Button_Bomb1, ELVEVIO.elvevioHash.hashValue("normalBomb"));
            setFunction(Button_Bomb2, ELVEVIO.elvevioHash.hashValue("blastBomb"));
            setFunction(Button_Bomb1_End, ELVEVIO.elvevioHash.hashValue("bomb1Up"));
            setFunction(Button_Bomb2_End, ELVEVIO.elvevioHash.hashValue("bomb2Up"));
            setFunction(Button_Pause, ELVEVIO.elvevioHash.hashValue("pause"));
            setFunction(Button_Retry, ELVEVIO.elvevioHash.hashValue("retry"));
            setFunction(Button_Pan, ELVEVIO.elvevioHash.hashValue("pan"));
            setFunction(Button_RemoveBombs, ELVEVIO.elvevioHash.hashValue("removeBombs"));
            setFunction(Button_LeDuplicate, ELVEVIO.elvevioHash.hashValue("leDuplicate"));
            setFunction(Button_LeDuplicateEnd, ELVEVIO.elvevioHash.hashValue("leDuplicateEndInside"));
            setFunction(Button_LeTemplates, ELVEVIO.elvevioHash.hashValue("leTemplates"));
            setFunction(Button_LeTestLevel, ELVEVIO.elvevioHash.hashValue("leTestLevel"));
            setFunction(Button_LeMenu, ELVEVIO.elvevioHash.hashValue("leMenu"));
            setFunction(Button_LeEndTutorial, ELVEVIO.elvevioHash.hashValue("leEndTutorial"));
            setFunction(Button_LeHeightLineBegan, ELVEVIO.elvevioHash.hashValue("leHeightLineBegan"));
            setFunction(Button_LeHeightLineMove, ELVEVIO.elvevioHash.hashValue("leHeightLineMove"));
            setFunction(Button_LeTrashCanBegin, ELVEVIO.elvevioHash.hashValue("leTrashCanBegin"));
            setFunction(Button_LeTrashCanHover, ELVEVIO.elvevioHash.hashValue("leTrashCanHover"));
            setFunction(Button_LeTrashCanEnd, ELVEVIO.elvevioHash.hashValue("leTrashCanEnd"));
            setFunction(Button_LeAdvanced, ELVEVIO.elvevioHash.hashValue("leAdvanced"));
            setFunction(Button_LeLeftEdge1, ELVEVIO.elvevioHash.hashValue("leLeftEdge1"));
            setFunction(Button_LeLeftEdge2, ELVEVIO.elvevioHash.hashValue("leLeftEdge2"));
            setFunction(Button_LeLeftEdge3, ELVEVIO.elvevioHash.hashValue("leLeftEdge3"));
            setFunction(Button_LeRightEdge1, ELVEVIO.elvevioHash.hashValue("leRightEdge1"));
            setFunction(Button_LeRightEdge2, ELVEVIO.elvevioHash.hashValue("leRightEdge2"));
            setFunction(Button_LeRightEdge3, ELVEVIO.elvevioHash.hashValue("leRightEdge3"));
            setFunction(Button_LeZoomSliderBegan, ELVEVIO.elvevioHash.hashValue("leZoomSliderBegan"));
            setFunction(Button_LeChangeConcrete, ELVEVIO.elvevioHash.hashValue("leChangeConcrete"));
            setFunction(Button_LeChangeSteel, ELVEVIO.elvevioHash.hashValue("leChangeSteel"));
            setFunction(Button_LeTest_Edit, ELVEVIO.elvevioHash.hashValue("leEdit"));
            setFunction(Button_LeChangeBombs, ELVEVIO.elvevioHash.hashValue("leChangeBombs"));
        }

        /// <summary>
        /// Drops every reference found by LoadData and detaches the generic sprite from the pooled
        /// backgrounds. Outside editor mode it also releases editor graphics and views. Only then
        /// does the base class clear its own objects.
        /// </summary>
        public override void ClearObjects()
        {
            // Clear references to buttons and text
            m_pBtnBomb1 = null;
            m_pBtnBomb2 = null;
            m_pBtnDetonate = null;
            m_pBomb1Text = null;
            m_pBomb2Text = null;
            m_pProjectText = null;
            m_pBestScoreText = null;
            m_pTimerText = null;
            m_pBtnPan = null;
            m_pPanHighlight = null;
            m_pBombBtn1Highlight = null;
            m_pBombBtn2Highlight = null;
            m_pDifficultyText = null;
            m_pTimerBg = null;
            m_pBestDemoBg = null;
            m_pProjectBg = null;
            m_pDelayCount1Img = null;
            m_pDelayCount2Img = null;
            m_pAPlusScoreText = null;
            m_pBtnRemoveBombs = null;

            // LE buttons & text
            m_pBtChangeBomb = null;
            m_pBtTrashCan = null;
            m_pImgTrashCan = null;
            m_pBtHeightLine = null;
            m_pBtTxtFramesUsed = null;
            m_pLeImgRotationCircle = null;
            m_pBtTogglePaintMode = null;
            m_pBtDuplicate = null;
            m_pBtLeftEdge1 = null;
            m_pBtLeftEdge2 = null;
            m_pBtLeftEdge3 = null;
            m_pBtRightEdge1 = null;
            m_pBtRightEdge2 = null;
            m_pBtRightEdge3 = null;
            m_pBtExit = null;
            m_pBtTemplates = null;
            m_pBtSettings = null;
            m_pBtTest = null;
            m_pBtEndTutorial = null;

            m_pPauseButton = null;
            m_pBtnRetry = null;
            m_pChangeBombsView = null;

            // Only the set and sprite ids are passed on below. The images are cleared by passing a
            // null texture.
            byte bSpriteSetId = 0, bSpriteId = 0;
            uint iFilenameHash = 0;
            bool bCompressed = false;
            // Clear General UI Background Images
            bSpriteSetId = SpriteConstants.SP_SETID(SpriteConstants.SP_UIGENERIC);
            bSpriteId = SpriteConstants.SP_SPRITEID(SpriteConstants.SP_UIGENERIC);
            iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(bSpriteSetId);
            bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(bSpriteSetId);
            itrUIObjectImage pHelpImage = null;
            // Help Text
            for (int i = 0; i < NUMBER_HELP_TEXT_STRINGS; ++i)
            {
                // The null checks allow ClearObjects to run before Setup, while the pooled lists
                // are still null.
                if (m_pHelpBgImages != null && m_pHelpBgImages[i] != null)
                {
                    pHelpImage = m_pHelpBgImages[i];
                    pHelpImage.setImage(null, bSpriteSetId, bSpriteId, false);
                }
            }
            // Points Text
            for (int i = 0; i < 20; ++i)
            {
                if (m_pPointsImages != null && m_pPointsImages[i] != null)
                {
                    pHelpImage = m_pPointsImages[i];
                    pHelpImage.setImage(null, bSpriteSetId, bSpriteId, false);
                }
            }
            if (m_pHeightBg != null)
            {
                m_pHeightBg.setImage(null, bSpriteSetId, bSpriteId, false);
            }

            // Outside the editor, editor-only textures are unloaded. The template and settings
            // views are released by loading them with config 0.
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_EDITOR)
            {
                if (EngineManager.Instance.GetSpriteLibrary().getTexture(SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_EDITORBAR)) != null)
                {
                    EngineManager.Instance.GetSpriteLibrary().unloadTexture((int)SpriteConstants.SP_SETID(SpriteConstants.SP_MISC_EDITORBAR));
                }
                EngineManager.Instance.unloadImage(SpriteConstants.SP_SETID(SpriteConstants.SP_I_CIRCLERINGS));
                // Release click wheel graphics which were used in Level Editor
                syveTiaManager.getInstance().LoadHudView(syveTiaManager.getInstance().ChooseTemplateView, 0);
                syveTiaManager.getInstance().LoadHudView(syveTiaManager.getInstance().EditorSettingsPopup, 0);
            }

            // The base clear runs after the fields above are nulled. m_fLastBuildingHeight goes
            // back to 0 so the next updateHeightText draws again.
            base.ClearObjects();
            m_fLastBuildingHeight = 0f;
        }

        /// <summary>
        /// Pushes the pause overlay and side cover onto the render list again.
        /// </summary>
        public override void PushCommonElementsFront()
        {
            PushViewRender(pBlackBg);
            PushViewRender(pBlackHudCover);
        }

        /// <summary>
        /// Pushes the three help pairs, the 20 points pairs and the height pair again, in that
        /// order. The points loop and the height pushes do not check for null, so Setup must have
        /// run.
        /// </summary>
        public override void PushCommonElementsBack()
        {
            itrUIObjectImage pBgImage = null;
            itrUIObjectText pText = null;
            // Push Help Text
            for (int i = 0; i < 3; ++i)
            {
                if (m_pHelpBgImages[i] != null)
                {
                    pBgImage = m_pHelpBgImages[i];
                    PushViewRender(pBgImage);
                }
                if (m_pHelpTextStrings[i] != null)
                {
                    pText = m_pHelpTextStrings[i];
                    PushViewRender(pText);
                }
            }

            // Push Points Text
            for (int i = 0; i < 20; ++i)
            {
                pBgImage = m_pPointsImages[i];
                PushViewRender(pBgImage);
                pText = m_pPointsStrings[i];
                PushViewRender(pText);
            }
            PushViewRender(m_pHeightBg);
            PushViewRender(m_pHeightText);
        }

        /// <summary>
        /// True only while the physics view or the magnifying-glass view is current. Otherwise each
        /// input handler passes the touches to whatever view is current.
        /// </summary>
        public override bool ShouldHandleInput()
        {
            return ((ViewManager.getInstance().getCurrentView() == PhysicsView.getInstance()) ||
                    (ViewManager.getInstance().getCurrentView() == syveTiaManager.getInstance().MagnifyingGlassView));
        }

        enum eOffsets
        {
            OFFSET_JUMP_X = 30,
            OFFSET_JUMP_Y = 40,
            OFFSET_PAUSE_X = 25,
            OFFSET_PAUSE_Y = 50,
            OFFSET_MOVELEFT_X = 30,
            OFFSET_MOVELEFT_Y = 40,
            OFFSET_MOVERIGHT_X = 30,
            OFFSET_MOVERIGHT_Y = 120,
            OFFSET_TIMER_TEXT = 0
        }

        /// <summary>
        /// Number of pooled help labels; setHelpText and setHelpTextPosition reject indexes outside
        /// 0 to 2.
        /// </summary>
        public const int NUMBER_HELP_TEXT_STRINGS = 3;
        /// <summary>
        /// Camera zoom step applied each time a pinch crosses its squared-distance threshold.
        /// </summary>
        public const float PINCH_ZOOM_INCREMENT = .05f;
        /// <summary>
        /// Seconds a second finger may lag behind the first and still count as a two-finger
        /// gesture.
        /// </summary>
        public const float INPUT_TWO_TOUCH_WAIT_TIME = 0.5f;
        /// <summary>
        /// Pixels added to the height label's screen X after world-to-screen conversion.
        /// </summary>
        public const int HEIGHT_TEXT_SPACING = 15;
        /// <summary>
        /// Padding around help text. It is also the side cover's half width, and some bomb button
        /// cases in setBombButtonAnim use it as an X position.
        /// </summary>
        public const float HELP_TEXT_WIDTH_PADDING = 30f;
        public const float PROJECT_TEXT_WIDTH_PADDING = 25f;
        public const float PROJECT_TEXT_FRAME_OFFSET = 5f;
        /// <summary>
        /// Display time of the points labels before fading; setPointsText loads it into the
        /// countdown that Update lowers.
        /// </summary>
        public const int POINTS_FADE_TIME = 2000;
        /// <summary>
        /// How a two-finger drag was classified. ResetInput, HandleInputEnd and a lost tracked
        /// touch set it back to NONE.
        /// </summary>
        public enum eEditorInputType
        {
            EDITOR_INPUT_NONE = 0,
            EDITOR_INPUT_PAN,
            EDITOR_INPUT_ZOOM
        };

        /// <summary>
        /// Handles new touches. It forwards them when the HUD is not the input target, handles the
        /// editor tutorial's forced return and lets the base class hit-test HUD controls. It then
        /// records touches for panning and pinching. A second press within
        /// INPUT_TWO_TOUCH_WAIT_TIME, or more than one finger down in total, cancels frame painting
        /// and discards any frame being painted.
        /// </summary>
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            // Nothing is done until the common object exists.
            if (!syveTiaManager.getInstance().commonExists()) { return; }

            // Hack to skip logos
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputBegan(touches, ref bValid);
                return;
            }

            dcLevelEditor pEditor = syveTiaManager.getInstance().LevelEditor;
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;

            // Check tutorial stuff.
            if (pEditor != null && pEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_CHANGE_ENDCAPS) {}
            else
            {
                // Force back to physics view when starting tutorial.
                if (ViewManager.getInstance().isCurrentView(PhysicsView.getInstance()) == false)
                {
                    // Unless the editor is in the change-endcaps tutorial step, a press while the
                    // magnifying-glass view is on top plays the back sound and pops back to the
                    // physics view.
                    syveTiaManager.getInstance().soundMenuBack2();
                    ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                    // Handle dummy tutorial input.
                    if (pEditor != null)
                    {
                        // In the welcome and end tutorial steps, the press goes only to the
                        // end-tutorial button. If bValid is false afterwards, the tutorial
                        // advances one step. Either way the touch is not tracked any further.
                        if (pEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_WELCOME ||
                            pEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_END)
                        {
                            // Dummy tutorial input.  If not tapped, advance state.
                            if (m_pBtEndTutorial != null)
                            {
                                m_pBtEndTutorial.HandleInputBegan(touches, ref bValid);
                            }
                            if (!bValid)
                            {
                                pEditor.changeTutorialState();
                            }
                            return;
                        }
                    }
                }
            }

            // The base class hit-tests the HUD controls. If bValid is true afterwards, a control
            // took the touch, and the touch is not recorded for world panning below.
            base.HandleInputBegan(touches, ref bValid);
            int index = 0;
            // Touches reach the world only with a level loaded, the main menu not current and no
            // detonation under way. While a finger is on the world, the in-game HUD buttons stay
            // disabled until HandleInputEnd enables them again.
            if (bValid == false && pLevel != null && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().MainMenu &&
                syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE)
            {
                int c = touches.Count;
                syveTiaManager.getInstance().GetHudView().toggleInGameHud(false);
                for (int i = 0; i < c; ++i)
                {
                    TouchLocation cLocation = touches[i];
                    if (cLocation.State == TouchLocationState.Pressed)
                    {
                        // The first press, or the first touch in a multi-touch batch, stamps
                        // m_lTouch1StartTicks. index counts every touch in the collection, pressed
                        // or not.
                        if ((touches.Count == 1 && m_lTouch1StartTicks == 0) || (touches.Count > 1 && m_lTouch1StartTicks == 0 && index == 0))
                        {
                            m_lTouch1StartTicks = DateTime.Now.Ticks;
                        }
                        else if (m_lTouch1StartTicks != 0 && m_bSecondTouchValid == false)
                        {
                            // A later press is timed against that stamp. A press 0.3 s after the
                            // first finger falls within the 0.5 s window and makes a valid
                            // two-finger gesture. At 0.7 s it does not, and editorPanZoom then
                            // ignores two-finger moves.
                            float scrollTime = (float)TimeSpan.FromTicks(DateTime.Now.Ticks - m_lTouch1StartTicks).TotalSeconds;
                            if (scrollTime <= INPUT_TWO_TOUCH_WAIT_TIME)
                            {
                                m_bSecondTouchValid = true;
                                syveTiaManager.getInstance().PaintActive = false;
                                syveTiaManager.getInstance().ShouldRenderCross = false;
                                // If a frame is being painted, it is removed from the editor and
                                // its body from the level, then the selection and paint flags are
                                // cleared.
                                if (syveTiaManager.getInstance().PaintFrame)
                                {
                                    if (syveTiaManager.getInstance().SelectedFrame != null)
                                    {
                                        pEditor.RemoveFrame(syveTiaManager.getInstance().SelectedFrame);
                                        pLevel.RemoveBody(syveTiaManager.getInstance().SelectedFrame.GetBody());
                                        syveTiaManager.getInstance().HideEdges();
                                    }
                                    syveTiaManager.getInstance().SelectedFrame = null;
                                    syveTiaManager.getInstance().LeSelectedBody = null;
                                    syveTiaManager.getInstance().PaintFrame = false;
                                }
                            }
                        }
                        // Separated to ensure zoom still works
                        if (m_vPressDownIds.Count < 2)
                        {
                            // Only the first two pressed ids are kept for panning and pinching; a
                            // third finger is tracked only in m_vAllPressDownIds.
                            m_vPressDownIds.Add(cLocation.Id);
                        }
                    }
                    ++index;
                }
            }

            // Pinch distances are cleared on every began event that gets this far.
            m_fZoomTouchDist = 0.0f;
            m_fZoomStartDist = 0.0f;
            int iCount = touches.Count;
            for (int i = 0; i < iCount; ++i)
            {
                TouchLocation cLocation = touches[i];
                if (cLocation.State == TouchLocationState.Pressed)
                {
                    // Repeated press events for the same id are ignored, so the list holds each
                    // finger once.
                    if (!m_vAllPressDownIds.Contains(cLocation.Id))
                    {
                        m_vAllPressDownIds.Add(cLocation.Id);
                    }
                }
            }
            // Update after handling
            m_iTotalTouchCount = m_vAllPressDownIds.Count;
            // With more than one finger down in total, painting and the paint cross are turned off
            // and any frame being painted is discarded. This happens whether or not the second
            // finger came within the wait time.
            if (m_iTotalTouchCount > 1)
            {
                syveTiaManager.getInstance().ShouldRenderCross = false;
                syveTiaManager.getInstance().PaintActive = false;
                if (syveTiaManager.getInstance().PaintFrame)
                {
                    if (syveTiaManager.getInstance().SelectedFrame != null)
                    {
                        pEditor.RemoveFrame(syveTiaManager.getInstance().SelectedFrame);
                        pLevel.RemoveBody(syveTiaManager.getInstance().SelectedFrame.GetBody());
                        syveTiaManager.getInstance().HideEdges();
                    }
                    syveTiaManager.getInstance().SelectedFrame = null;
                    syveTiaManager.getInstance().LeSelectedBody = null;
                    syveTiaManager.getInstance().PaintFrame = false;
                }
            }
        }

        /// <summary>
        /// Routes drags. The base class sees moves only while no bomb is selected. Panning or
        /// pinching runs for tracked touches in editor mode. In play it runs only when no bomb is
        /// selected and either pan control or drag placement is active.
        /// </summary>
        public override void HandleInputMove(TouchCollection touches)
        {
            if (!syveTiaManager.getInstance().commonExists()) { return; }

            // Hack to skip logos
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputMove(touches);
                return;
            }
            if (syveTiaManager.getInstance().SelectedBomb == null)
            {
                base.HandleInputMove(touches);
            }

            if (m_vPressDownIds.Count > 0 && ((syveTiaManager.getInstance().SelectedBomb == null &&
                (syveTiaManager.getInstance().GetCommon().ControlState == dcCommon.eControlState.CONTROL_STATE_PAN ||
                 syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG)) ||
                 syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR))
            {
                // The editor path adds frame scaling and tutorial gates; play uses inGamePanZoom.
                if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR)
                {
                    editorPanZoom(touches);
                }
                else
                {
                    inGamePanZoom(touches);
                }
            }
        }

        /// <summary>
        /// Removes released ids from both lists, and resets pinch state when a tracked finger
        /// lifts. Once no finger is tracked, it enables the in-game HUD again unless a detonation
        /// is running.
        /// </summary>
        public override void HandleInputEnd(TouchCollection touches)
        {
            if (!syveTiaManager.getInstance().commonExists()) { return; }

            // Hack to skip logos
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputEnd(touches);
                return;
            }

            // The base class handles the release before the touch lists are updated.
            base.HandleInputEnd(touches);
            int iCount = touches.Count;
            int iEndTouches = 0;
            for (int i = 0; i < iCount; ++i)
            {
                TouchLocation cLocation = touches[i];
                if (cLocation.State == TouchLocationState.Released)
                {
                    ++iEndTouches;
                    // Locate & remove touch id in m_vPressDownIds
                    int index = -1;
                    // Linear search for the released id in the pinch list. A hit resets every
                    // pinch field, so a later pinch starts with a fresh baseline and centre.
                    int iPressDownCount = m_vPressDownIds.Count;
                    for(int j = 0; j < iPressDownCount; j++)
                    {
                        if (cLocation.Id == m_vPressDownIds[j])
                        {
                            index = j;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        m_vPressDownIds.RemoveAt(index);
                        m_fZoomTouchDist = 0.0f;
                        m_fZoomStartDist = 0.0f;
                        m_bZoomStarted = false;
                        m_vZoomCentre = Vector2.Zero;
                        syveTiaManager.getInstance().GetCommon().ZoomCentreSet = false;
                    }
                    // Locate & remove touch id from m_vAllPressDownIds
                    index = -1;
                    // The same id is then removed from the list of all pressed ids, if it is
                    // there.
                    iPressDownCount = m_vAllPressDownIds.Count;
                    for (int j = 0; j < iPressDownCount; j++)
                    {
                        if (cLocation.Id == m_vAllPressDownIds[j])
                        {
                            index = j;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        m_vAllPressDownIds.RemoveAt(index);
                    }
                }
            }
            // Each call that gets this far ends the current two-finger gesture: the second-touch
            // flag and the input type reset even if fingers remain.
            m_bSecondTouchValid = false;
            m_eEditorInputType = eEditorInputType.EDITOR_INPUT_NONE;
            // When every touch in this collection is a release, both lists are cleared outright.
            // For example, two fingers lifting in the same event clear everything.
            if (iEndTouches == iCount)
            {
                m_fZoomTouchDist = 0.0f;
                m_fZoomStartDist = 0.0f;
                m_bZoomStarted = false;
                m_vZoomCentre = Vector2.Zero;
                syveTiaManager.getInstance().GetCommon().ZoomCentreSet = false;
                m_vAllPressDownIds.Clear();
                m_vPressDownIds.Clear();
            }
            // Update after handling
            if (m_vPressDownIds.Count == 0 && m_vAllPressDownIds.Count == 0)
            {
                // Once both lists are empty, the first-touch stamp resets, so the next press opens
                // a new two-touch window.
                m_lTouch1StartTicks = 0;
                m_iTotalTouchCount = 0;
                // The HUD buttons come back only when no detonation is running; Button_Detonate
                // disables them when a detonation starts.
                if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE)
                {
                    syveTiaManager.getInstance().GetHudView().toggleInGameHud(true);
                }
            }
        }

        /// <summary>
        /// Persisting touches go to the base class, or to the current view when the HUD is not the
        /// input target.
        /// </summary>
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
            if (!syveTiaManager.getInstance().commonExists()) { return; }

            // Hack to skip logos
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputPersist(touches, ref bValid);
                return;
            }
            base.HandleInputPersist(touches, ref bValid);
        }

        /// <summary>
        /// Pinch centre in view coordinates: the midpoint of the two fingers when a zoom starts. It
        /// is passed to dcCommon.ChangeZoom on each zoom step.
        /// </summary>
        Vector2 m_vZoomCentre = Vector2.Zero;

        /// <summary>
        /// World positions of the three help labels, stored by setHelpTextPosition and projected
        /// again by updateHelpTextPosition.
        /// </summary>
        Vector2 m_vHelpText1Pos = Vector2.Zero;
        Vector2 m_vHelpText2Pos = Vector2.Zero;
        Vector2 m_vHelpText3Pos = Vector2.Zero;

        /// <summary>
        /// Editor panning, pinch zoom and frame scaling from the two tracked touches. It acts only
        /// on a valid two-finger gesture. Each move either scales the selected frame once LeScale
        /// is set, or classifies the motion as zoom or pan and applies it. Tutorial states block
        /// any step not yet reached.
        /// </summary>
        private void editorPanZoom(TouchCollection touches)
        {
            // One finger with no selected body and painting off returns at once. Other one-finger
            // cases fall through but do nothing, since everything below needs two tracked ids.
            if (m_vPressDownIds.Count == 1 &&
                syveTiaManager.getInstance().LeSelectedBody == null && syveTiaManager.getInstance().PaintActive == false) { return; }
            // Two tracked ids are needed, and the second must have come within
            // INPUT_TWO_TOUCH_WAIT_TIME of the first.
            if (m_vPressDownIds.Count == 2 && m_bSecondTouchValid)
            {
                int iPress1Id = m_vPressDownIds[0];
                int iPress2Id = m_vPressDownIds[1];
                TouchLocation c1Location = new TouchLocation(), c2Location = new TouchLocation();
                int iCount = touches.Count, iPressCount = 0;
                // Finds both tracked ids among the touches that are not released; the loop stops
                // once both are found.
                for (int i = 0; i < iCount; ++i)
                {
                    TouchLocation cLocation = touches[i];
                    if (cLocation.Id == iPress1Id)
                    {
                        if (touches[i].State != TouchLocationState.Released)
                        {
                            c1Location = touches[i];
                            ++iPressCount;
                        }
                    }
                    else if (cLocation.Id == iPress2Id)
                    {
                        if (touches[i].State != TouchLocationState.Released)
                        {
                            c2Location = touches[i];
                            ++iPressCount;
                        }
                    }
                    if (iPressCount == 2)
                    {
                        break;
                    }
                }
                // If either tracked finger is missing or released, the input type resets and
                // nothing moves.
                if (iPressCount != 2)
                {
                    m_eEditorInputType = eEditorInputType.EDITOR_INPUT_NONE;
                    return;
                }
                // The current position is saved before TryGetPreviousLocation overwrites
                // c1Location. Without a previous location, the finger counts as not having moved.
                Vector2 vMove1 = c1Location.Position, vPrevMove1;
                bool bValid = c1Location.TryGetPreviousLocation(out c1Location);
                if (bValid)
                {
                    vPrevMove1 = c1Location.Position;
                }
                else
                {
                    vPrevMove1 = vMove1;
                }

                Vector2 vMove2 = c2Location.Position, vPrevMove2;
                bValid = c2Location.TryGetPreviousLocation(out c2Location);
                if (bValid)
                {
                    vPrevMove2 = c2Location.Position;
                }
                else
                {
                    vPrevMove2 = vMove2;
                }

                // Frame-scaling mode: once it is set, pinching resizes the selected frame instead
                // of zooming the camera.
                if (syveTiaManager.getInstance().LeScale)
                {
                    // Before the scale-frame tutorial step, scaling is switched off and the move
                    // ignored.
                    if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && (syveTiaManager.getInstance().LevelEditor.getTutorialState()
                        < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_SCALE_FRAME))
                    {
                        syveTiaManager.getInstance().LeScale = false;
                        return;
                    }
                    // fTouchDist is the squared distance between the two fingers, not a length.
                    float fDiffY = vMove1.Y - vMove2.Y;
                    float fDiffX = vMove1.X - vMove2.X;
                    float fTouchDist = fDiffY * fDiffY + fDiffX * fDiffX;
                    if (m_fZoomTouchDist == 0.0f)
                    {
                        m_fZoomTouchDist = fTouchDist;
                    }
                    // Each change of more than 5000 in squared distance from the baseline scales
                    // one step and moves the baseline. Fingers going from 20000 (about 141 px
                    // apart) to 14000 give 6000 and one SCALE_DOWN; spreading to 26000 gives -6000
                    // and one SCALE_UP.
                    float fDelta = m_fZoomStartDist - fTouchDist;
                    if (fDelta > 5000.0f)
                    {
                        // When ChangeScale reports a change, the frame's current body becomes the
                        // selected body and the selection is refreshed. FrameScaled is set whether
                        // or not the scale changed.
                        if (syveTiaManager.getInstance().SelectedFrame.ChangeScale(dcLeFrame.eScale.SCALE_DOWN))
                        {
                            syveTiaManager.getInstance().LeSelectedBody = syveTiaManager.getInstance().SelectedFrame.GetBody();
                            syveTiaManager.getInstance().SelectedFrame.ChangeSelected();
                            syveTiaManager.getInstance().SelectedFrame.ChangeSelectedHold();
                        }
                        m_fZoomStartDist = fTouchDist;
                        syveTiaManager.getInstance().FrameScaled = true;
                        return;
                    }
                    else if (fDelta < -5000.0f)
                    {
                        if (syveTiaManager.getInstance().SelectedFrame.ChangeScale(dcLeFrame.eScale.SCALE_UP))
                        {
                            syveTiaManager.getInstance().LeSelectedBody = syveTiaManager.getInstance().SelectedFrame.GetBody();
                            syveTiaManager.getInstance().SelectedFrame.ChangeSelected();
                            syveTiaManager.getInstance().SelectedFrame.ChangeSelectedHold();
                        }
                        m_fZoomStartDist = fTouchDist;
                        syveTiaManager.getInstance().FrameScaled = true;
                        return;
                    }
                }
                else
                {
                    // Squared movement of each finger since its previous location. If both fingers
                    // moved 1 or less, the input type is left as it was.
                    float fDiffY = vPrevMove1.Y - vMove1.Y;
                    float fDiffX = vPrevMove1.X - vMove1.X;
                    float fPrevDiffY = vPrevMove2.Y - vMove2.Y;
                    float fPrevDiffX = vPrevMove2.X - vMove2.X;
                    float fTouchDist = fDiffY * fDiffY + fDiffX * fDiffX;
                    float fPrevTouchDist = fPrevDiffY * fPrevDiffY + fPrevDiffX * fPrevDiffX;
                    if (fTouchDist > 1 || fPrevTouchDist > 1)
                    {
                        // Movement vectors in the rotated layout. X is the change in (screen width
                        // - touch Y), which is the negated change in touch Y; Y is the change in
                        // touch X.
                        Vector2 v1 = new Vector2((MainApp.getInstance.getActualScreenWidth() - vMove1.Y) -
                                                        (MainApp.getInstance.getActualScreenWidth() - vPrevMove1.Y),
                                                         vMove1.X - vPrevMove1.X);
                        Vector2 v2 = new Vector2((MainApp.getInstance.getActualScreenWidth() - vMove2.Y) -
                                                        (MainApp.getInstance.getActualScreenWidth() - vPrevMove2.Y),
                                                         vMove2.X - vPrevMove2.X);
                        // Fingers moving at the same angle, as judged by GameManager.AlmostEquals
                        // with 0.00001, are treated as a pan.
                        float fCheckMove1 = (float)Math.Atan2(v1.Y, v1.X);
                        float fCheckMove2 = (float)Math.Atan2(v2.Y, v2.X);
                        if (GameManager.AlmostEquals(fCheckMove1, fCheckMove2, 0.00001f) == false)
                        {
                            // Otherwise the sign of the dot product decides. v1 (3, 0) and v2 (-3,
                            // 0) give -9, fingers moving apart or together, so a pinch; (3, 1) and
                            // (2, 1) give 7, so a pan.
                            float fDot2 = Vector2.Dot(v1, v2);
                            if (fDot2 <= 0.0f)
                            {
                                // Don't check zoom bounds, just see if one is selected, default to certain properties
                                if (m_eEditorInputType == eEditorInputType.EDITOR_INPUT_NONE &&
                                    syveTiaManager.getInstance().SelectedFrame != null && syveTiaManager.getInstance().AllowFrameScaling)
                                {
                                    // With nothing classified yet, a frame selected and scaling
                                    // allowed, a pinch begins frame scaling. The current squared
                                    // finger distance becomes the baseline, magnify and hold are
                                    // turned off, and the input type stays NONE.
                                    float fScaleDiffY = vMove1.Y - vMove2.Y;
                                    float fScaleDiffX = vMove1.X - vMove2.X;
                                    float fScalTouchDist = fScaleDiffY * fScaleDiffY + fScaleDiffX * fScaleDiffX;
                                    if (syveTiaManager.getInstance().LeScale == false)
                                    {
                                        m_fZoomStartDist = fScalTouchDist;
                                        syveTiaManager.getInstance().LeScale = true;
                                        syveTiaManager.getInstance().MagnifyFrame = false;
                                        syveTiaManager.getInstance().HoldValid = false;
                                    }
                                }
                                else
                                {
                                    // Otherwise a pinch deselects any frame, hides its edge
                                    // buttons and becomes a camera zoom.
                                    if (syveTiaManager.getInstance().SelectedFrame != null)
                                    {
                                        syveTiaManager.getInstance().SelectedFrame.ChangeUnSelected();
                                        syveTiaManager.getInstance().HideEdges();
                                    }
                                    syveTiaManager.getInstance().LeScale = false;
                                    syveTiaManager.getInstance().SelectedFrame = null;
                                    syveTiaManager.getInstance().LeSelectedBody = null;
                                    m_eEditorInputType = eEditorInputType.EDITOR_INPUT_ZOOM;
                                }
                            }
                            else
                            {
                                // A pan deselects any frame and hides its edge buttons before the
                                // view moves.
                                if (syveTiaManager.getInstance().SelectedFrame != null)
                                {
                                    syveTiaManager.getInstance().SelectedFrame.ChangeUnSelected();
                                    syveTiaManager.getInstance().HideEdges();
                                }
                                syveTiaManager.getInstance().LeScale = false;
                                syveTiaManager.getInstance().SelectedFrame = null;
                                syveTiaManager.getInstance().LeSelectedBody = null;
                                m_eEditorInputType = eEditorInputType.EDITOR_INPUT_PAN;
                            }
                        }
                        else
                        {
                            if (syveTiaManager.getInstance().SelectedFrame != null)
                            {
                                syveTiaManager.getInstance().SelectedFrame.ChangeUnSelected();
                                syveTiaManager.getInstance().HideEdges();
                            }
                            syveTiaManager.getInstance().LeScale = false;
                            syveTiaManager.getInstance().SelectedFrame = null;
                            syveTiaManager.getInstance().LeSelectedBody = null;
                            m_eEditorInputType = eEditorInputType.EDITOR_INPUT_PAN;
                        }
                    }
                    // Zooming is blocked entirely before the zoom-in tutorial step.
                    if (m_eEditorInputType == eEditorInputType.EDITOR_INPUT_ZOOM)
                    {
                        if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && (syveTiaManager.getInstance().LevelEditor.getTutorialState()
                            < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_ZOOM_IN))
                        {
                            return;
                        }
                        // On the first zoom move, the squared finger distance becomes the baseline
                        // and the camera zoom is saved in m_fZoomStart. The centre is set to the
                        // fingers' midpoint in view coordinates. Later moves keep that centre
                        // until a finger lifts or a pan clears m_bZoomStarted.
                        float fZoomDiffY = vMove1.Y - vMove2.Y;
                        float fZoomDiffX = vMove1.X - vMove2.X;
                        float fZoomDist = fZoomDiffY * fZoomDiffY + fZoomDiffX * fZoomDiffX;
                        if (m_bZoomStarted == false)
                        {
                            m_fZoomStartDist = fZoomDist;
                            m_fZoomStart = PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom;
                            Vector2 vCenter1 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove1.Y, vMove1.X);
                            Vector2 vCenter2 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove2.Y, vMove2.X);
                            m_vZoomCentre.X = (vCenter1.X + vCenter2.X) / 2;
                            m_vZoomCentre.Y = (vCenter1.Y + vCenter2.Y) / 2;
                            m_bZoomStarted = true;
                        }
                        if (m_fZoomTouchDist == 0.0f)
                        {
                            m_fZoomTouchDist = fZoomDist;
                        }

                        // The same 5000 threshold as scaling applies. Pinching in by more than
                        // 5000 adds PINCH_ZOOM_INCREMENT (0.05) and spreading subtracts it, so
                        // zoom 1.0 plus a pinch in requests 1.05 from dcCommon.ChangeZoom. The
                        // baseline moves only when a step is taken.
                        float fCurZoom = PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom;

                        float fDelta = m_fZoomStartDist - fZoomDist;
                        if (fDelta > 5000)
                        {
                            // Pinching in is blocked before the zoom-out tutorial step, and
                            // spreading before the zoom-in step.
                            if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && syveTiaManager.getInstance().LevelEditor.getTutorialState()
                                < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_ZOOM_OUT)
                            {
                                return;
                            }
                            dcCommon.ChangeZoom(fCurZoom + dcHudView.PINCH_ZOOM_INCREMENT, m_vZoomCentre);
                            m_fZoomStartDist = fZoomDist;
                        }
                        else if (fDelta < -5000)
                        {
                            if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && syveTiaManager.getInstance().LevelEditor.getTutorialState()
                                < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_ZOOM_IN)
                            {
                                return;
                            }
                            dcCommon.ChangeZoom(fCurZoom - dcHudView.PINCH_ZOOM_INCREMENT, m_vZoomCentre);
                            m_fZoomStartDist = fZoomDist;
                        }
                        m_fZoomTouchDist = fZoomDist;
                        
                    }
                    else
                    {
                        // Panning is blocked before the pan tutorial step.
                        if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && syveTiaManager.getInstance().LevelEditor.getTutorialState()
                            < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_PAN)
                        {
                            return;
                        }
                        // The current and previous points of both fingers are converted to view
                        // coordinates. The pan is the average of their (previous - current)
                        // displacements.
                        Vector2 vCurPos1 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove1.Y, vMove1.X);
                        Vector2 vPrevPos1 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vPrevMove1.Y, vPrevMove1.X);
                        Vector2 vCurPos2 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove2.Y, vMove2.X);
                        Vector2 vPrevPos2 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vPrevMove2.Y, vPrevMove2.X);
                        Vector2 vDiff1 = vPrevPos1 - vCurPos1;
                        Vector2 vDiff2 = vPrevPos2 - vCurPos2;
                        // Components whose view coordinate changed by no more than 0.00001 are set
                        // to exactly 0.
                        if (GameManager.AlmostEquals(vCurPos1.X, vPrevPos1.X, 0.00001f)) { vDiff1.X = 0.0f; }
                        if (GameManager.AlmostEquals(vCurPos1.Y, vPrevPos1.Y, 0.00001f)) { vDiff1.Y = 0.0f; }
                        if (GameManager.AlmostEquals(vCurPos2.X, vPrevPos2.X, 0.00001f)) { vDiff2.X = 0.0f; }
                        if (GameManager.AlmostEquals(vCurPos2.Y, vPrevPos2.Y, 0.00001f)) { vDiff2.Y = 0.0f; }
                        // A pan ends any zoom in progress, so the next pinch takes a new centre.
                        m_bZoomStarted = false;
                        syveTiaManager.getInstance().GetCommon().ZoomCentreSet = false;
                        // For example, finger displacements of (4, 0) and (2, 2) give a pan of (3,
                        // 1).
                        Vector2 vPan = new Vector2((vDiff1.X + vDiff2.X) / 2.0f, (vDiff1.Y + vDiff2.Y) / 2.0f);
                        dcCommon.PanView(vPan);
                        // During the pan tutorial step, the manager is told that a pan happened.
                        if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && syveTiaManager.getInstance().LevelEditor.getTutorialState()
                            == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_PAN)
                        {
                            syveTiaManager.getInstance().PannedView = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In-game panning and pinching. One tracked finger pans by its own movement. Two tracked
        /// fingers are classified by the editor's angle and dot-product test, then pan or zoom with
        /// a 2000 threshold and no frame scaling or tutorial gates. Counts other than 1 or 2 do
        /// nothing.
        /// </summary>
        private void inGamePanZoom(TouchCollection touches)
        {
            switch (m_vPressDownIds.Count)
            {
                case 1:
                    int iPress1Id = m_vPressDownIds[0];
                    TouchLocation c1Location = new TouchLocation();
                    int iCount = touches.Count, iPressCount = 0;
                    // Looks for the tracked id among the touches that are not released. A missing
                    // or released finger resets the input type and skips the move.
                    for (int i = 0; i < iCount; ++i)
                    {
                        if (touches[i].Id == iPress1Id)
                        {
                            if (touches[i].State != TouchLocationState.Released)
                            {
                                c1Location = touches[i];
                                ++iPressCount;
                            }
                        }
                        if (iPressCount == 1)
                        {
                            break;
                        }
                    }
                    if (iPressCount != 1)
                    {
                        m_eEditorInputType = eEditorInputType.EDITOR_INPUT_NONE;
                        return;
                    }
                    Vector2 vMove1 = c1Location.Position, vPrevMove1;
                    bool bValid = c1Location.TryGetPreviousLocation(out c1Location);
                    if (bValid)
                    {
                        vPrevMove1 = c1Location.Position;
                    }
                    else
                    {
                        vPrevMove1 = vMove1;
                    }

                    // Get bottom left from point 1 and get prev bottom left from point 1 
                    Vector2 vCurPos1 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove1.Y, vMove1.X);
                    Vector2 vPrevPos1 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vPrevMove1.Y, vPrevMove1.X);
                    // The pan is this finger's previous view position minus its current one, with
                    // tiny components set to 0 as in the editor.
                    Vector2 vDiff1 = vPrevPos1 - vCurPos1;
                    if (GameManager.AlmostEquals(vCurPos1.X, vPrevPos1.X, 0.00001f)) { vDiff1.X = 0.0f; }
                    if (GameManager.AlmostEquals(vCurPos1.Y, vPrevPos1.Y, 0.00001f)) { vDiff1.Y = 0.0f; }
                    dcCommon.PanView(vDiff1);
                    break;
                // Two fingers: both tracked ids must be present and not released, as in the
                // editor.
                case 2:
                    int iPress1BId = m_vPressDownIds[0];
                    int iPress2BId = m_vPressDownIds[1];
                    TouchLocation c1BLocation = new TouchLocation(), c2BLocation = new TouchLocation();
                    int iBCount = touches.Count, iPressBCount = 0;
                    for (int i = 0; i < iBCount; ++i)
                    {
                        if (touches[i].Id == iPress1BId)
                        {
                            if (touches[i].State != TouchLocationState.Released)
                            {
                                c1BLocation = touches[i];
                                ++iPressBCount;
                            }
                        }
                        else if (touches[i].Id == iPress2BId)
                        {
                            if (touches[i].State != TouchLocationState.Released)
                            {
                                c2BLocation = touches[i];
                                ++iPressBCount;
                            }
                        }
                        if (iPressBCount == 2)
                        {
                            break;
                        }
                    }
                    if (iPressBCount != 2)
                    {
                        m_eEditorInputType = eEditorInputType.EDITOR_INPUT_NONE;
                        return;
                    }
                    Vector2 vMove1B = c1BLocation.Position, vPrevMove1B;
                    bool bBValid = c1BLocation.TryGetPreviousLocation(out c1BLocation);
                    if (bBValid)
                    {
                        vPrevMove1B = c1BLocation.Position;
                    }
                    else
                    {
                        vPrevMove1B = vMove1B;
                    }

                    Vector2 vMove2B = c2BLocation.Position, vPrevMove2B;
                    bBValid = c2BLocation.TryGetPreviousLocation(out c2BLocation);
                    if (bBValid)
                    {
                        vPrevMove2B = c2BLocation.Position;
                    }
                    else
                    {
                        vPrevMove2B = vMove2B;
                    }

                    // Squared movement of each finger. The gesture is classified again only when
                    // one finger moved more than 1; otherwise the last classification is used for
                    // this move.
                    float fDiffBy = vPrevMove1B.Y - vMove1B.Y;
                    float fDiffBx = vPrevMove1B.X - vMove1B.X;
                    float fPrevDiffBy = vPrevMove2B.Y - vMove2B.Y;
                    float fPrevDiffBx = vPrevMove2B.X - vMove2B.X;
                    float fTouchBDist = fDiffBy * fDiffBy + fDiffBx * fDiffBx;
                    float fPrevTouchBDist = fPrevDiffBy * fPrevDiffBy + fPrevDiffBx * fPrevDiffBx;
                    if ((fTouchBDist > 1 || fPrevTouchBDist > 1))
                    {
                        Vector2 v1B = new Vector2((MainApp.getInstance.getActualScreenWidth() - vMove1B.Y) - (MainApp.getInstance.getActualScreenWidth() - vPrevMove1B.Y),
                                                        vMove1B.X - vPrevMove1B.X);
                        Vector2 v2B = new Vector2((MainApp.getInstance.getActualScreenWidth() - vMove2B.Y) - (MainApp.getInstance.getActualScreenWidth() - vPrevMove2B.Y),
                                                        vMove2B.X - vPrevMove2B.X);
                        float fCheckMove1 = (float)Math.Atan2(v1B.Y, v1B.X);
                        float fCheckMove2 = (float)Math.Atan2(v2B.Y, v2B.X);
                        if (GameManager.AlmostEquals(fCheckMove1, fCheckMove2, 0.00001f) == false)
                        {
                            // inner product <= 0 == zoom, inner product > 0 == pan
                            float fCheckDot = Vector2.Dot(v1B, v2B);
                            if (fCheckDot <= 0.0f)
                            {
                                m_eEditorInputType = eEditorInputType.EDITOR_INPUT_ZOOM;
                            }
                            else
                            {
                                m_eEditorInputType = eEditorInputType.EDITOR_INPUT_PAN;
                            }
                        }
                        else
                        {
                            m_eEditorInputType = eEditorInputType.EDITOR_INPUT_PAN;
                        }
                    }

                    // Zoom steps here need a change of 2000 in squared distance, against the
                    // editor's 5000. From a baseline of 10000 (100 px apart) to 12500 gives -2500,
                    // one step of -0.05.
                    if (m_eEditorInputType == eEditorInputType.EDITOR_INPUT_ZOOM)
                    {
                        float fZoomDiffBy = vMove1B.Y - vMove2B.Y;
                        float fZoomDiffBx = vMove1B.X - vMove2B.X;
                        float fZoomBDist = fZoomDiffBy * fZoomDiffBy + fZoomDiffBx * fZoomDiffBx;
                        // The first zoom move records the baseline distance, the starting zoom and
                        // the midpoint centre, as in the editor.
                        if (m_bZoomStarted == false)
                        {
                            m_fZoomStartDist = fZoomBDist;
                            m_fZoomStart = PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom;
                            Vector2 vCenter1 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove1B.Y, vMove1B.X);
                            Vector2 vCenter2 = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove2B.Y, vMove2B.X);
                            m_vZoomCentre.X = (vCenter1.X + vCenter2.X) / 2;
                            m_vZoomCentre.Y = (vCenter1.Y + vCenter2.Y) / 2;
                            m_bZoomStarted = true;
                        }
                        if (m_fZoomTouchDist == 0.0f)
                        {
                            m_fZoomTouchDist = fZoomBDist;
                        }

                        float fCurZoom = PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom;
                        float fDelta = m_fZoomStartDist - fZoomBDist;
                        if (fDelta > 2000)
                        {
                            dcCommon.ChangeZoom(fCurZoom + dcHudView.PINCH_ZOOM_INCREMENT, m_vZoomCentre);
                            m_fZoomStartDist = fZoomBDist;
                        }
                        else if (fDelta < -2000)
                        {
                            dcCommon.ChangeZoom(fCurZoom - dcHudView.PINCH_ZOOM_INCREMENT, m_vZoomCentre);
                            m_fZoomStartDist = fZoomBDist;
                        }
                        m_fZoomTouchDist = fZoomBDist;
                    }
                    else
                    {
                        // Any two-finger move not classified as zoom, including NONE, pans by the
                        // averaged finger displacement.
                        Vector2 vCurPos1B = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove1B.Y, vMove1B.X);
                        Vector2 vPrevPos1B = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vPrevMove1B.Y, vPrevMove1B.X);
                        Vector2 vCurPos2B = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vMove2B.Y, vMove2B.X);
                        Vector2 vPrevPos2B = PhysicsView.getInstance().screenToView(MainApp.getInstance.getActualScreenWidth() - vPrevMove2B.Y, vPrevMove2B.X);
                        Vector2 vDiff1B = vPrevPos1B - vCurPos1B;
                        Vector2 vDiff2B = vPrevPos2B - vCurPos2B;
                        if (GameManager.AlmostEquals(vCurPos1B.X, vPrevPos1B.X, 0.00001f)) { vDiff1B.X = 0.0f; }
                        if (GameManager.AlmostEquals(vCurPos1B.Y, vPrevPos1B.Y, 0.00001f)) { vDiff1B.Y = 0.0f; }
                        if (GameManager.AlmostEquals(vCurPos2B.X, vPrevPos2B.X, 0.00001f)) { vDiff2B.X = 0.0f; }
                        if (GameManager.AlmostEquals(vCurPos2B.Y, vPrevPos2B.Y, 0.00001f)) { vDiff2B.Y = 0.0f; }
                        m_bZoomStarted = false;
                        syveTiaManager.getInstance().GetCommon().ZoomCentreSet = false;
                        Vector2 vPan = new Vector2((vDiff1B.X + vDiff2B.X) / 2.0f, (vDiff1B.Y + vDiff2B.Y) / 2.0f);
                        dcCommon.PanView(vPan);
                    }
                    break;
            }
        }

        /// <summary>
        /// Prepares the HUD for a level in play or test mode. It hides the delay counters and
        /// highlights, and refreshes the difficulty and best-score labels, sizing their backgrounds
        /// to the text. It shows or hides the pan button by placement mode and resets the pooled
        /// help, points and height labels. It needs the common object and the lists made by Setup.
        /// </summary>
        public void setupForInGame()
        {
            if (m_pDelayCount1Img != null)
            {
                m_pDelayCount1Img.setHidden(true);
            }
            if (m_pDelayCount2Img != null)
            {
                m_pDelayCount2Img.setHidden(true);
            }
            // The difficulty text is set before the project background is sized, because the size
            // depends on its rendered width.
            updateDifficultyText();

            if (m_pProjectBg != null && m_pProjectText != null && m_pDifficultyText != null)
            {
                // The project background is sized to the wider of the project and difficulty
                // labels plus 25. Widths of 120 and 90 give a 145-wide frame, with Y set to screen
                // height - 72.5 + 5.
                float fMaxFrameWidth = Math.Max(m_pProjectText.getRenderWidth(), m_pDifficultyText.getRenderWidth());
                m_pProjectBg.setPosition(new Vector2(m_pProjectBg.getPosition().X, 
                    MainApp.getInstance.getActualScreenHeight() - (fMaxFrameWidth + PROJECT_TEXT_WIDTH_PADDING) / 2 + 5));
                m_pProjectBg.setFrame(fMaxFrameWidth + PROJECT_TEXT_WIDTH_PADDING, m_pProjectBg.getDimensions().Y);
            }

            // The best-score text depends on the level type. Built-in levels show the saved high
            // score and grade; custom and downloaded levels show the zone's stored score for the
            // level.
            if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                // UnlockLevel is called with the current level hash, and the record it returns
                // supplies the score and grade.
                dcSaveGame.dcSaveLevel pSaveLevel = syveTiaManager.getInstance().GetCommon().m_pSaveGame.UnlockLevel(PhysicsView.getInstance().getLevelHash());
                if (m_pBestScoreText != null)
                {
                    m_pBestScoreText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION) + ": " +
                        syveTiaManager.getInstance().GetCommon().convertToDollarString(pSaveLevel.highestScoreAchieved) + "(" +
                        syveTiaManager.getInstance().GetCommon().getGradeString((dcCommon.eDemolitionGrade)pSaveLevel.levelGrade) + ")");
                }
            }
            else if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
            {
                // CurrentCustomZone and CurrentCustomLevelId are both reduced by 1 before the
                // lookup.
                dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentCustomZone - 1);
                if (m_pBestScoreText != null)
                {
                    m_pBestScoreText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
                        + ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(pCustomZone.getLevelScore(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1)));
                }
            }
            else if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
            {
                // Downloaded levels use CurrentDownloadZone as it is, but reduce the level id by
                // 1.
                dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                if (m_pBestScoreText != null)
                {
                    m_pBestScoreText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
                        + ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(pCustomZone.getLevelScore(syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId - 1)));
                }
            }
            // The best-score background starts from the height and X stored in LoadData, and is
            // made compact when there is no score yet.
            if (m_pBestDemoBg != null && m_pBestScoreText != null)
            {
                float fBgHeight = m_fBestDemoBgHeight;
                float fBgX = m_fBestDemoBgX;
                int iDiffPos = 5;

                if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
                {
                    dcSaveGame.dcSaveLevel pSaveLevel = syveTiaManager.getInstance().GetCommon().m_pSaveGame.UnlockLevel(PhysicsView.getInstance().getLevelHash());
                    // With no high score, the height becomes half plus 5, and X shifts by a
                    // quarter of the height minus 5. A stored height of 40 gives 25 and an X shift
                    // of 5.
                    if (pSaveLevel.highestScoreAchieved == 0)
                    {
                        fBgHeight = m_fBestDemoBgHeight / 2 + 5;
                        fBgX += m_fBestDemoBgHeight / 4 - iDiffPos;
                    }
                }
                else if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
                {
                    // Custom levels use the compact size whatever their score.
                    fBgHeight = m_fBestDemoBgHeight / 2 + 5;
                    fBgX += m_fBestDemoBgHeight / 4 - iDiffPos;
                }
                else if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
                {
                    dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                    if (pCustomZone != null && pCustomZone.getLevelScore(syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId - 1) == 0)
                    {
                        fBgHeight = m_fBestDemoBgHeight / 2 + 5;
                        fBgX += m_fBestDemoBgHeight / 4 - iDiffPos;
                    }
                }

                // Adjust BG position and width based on text rendering width
                const int PADDING = 35;
                const int POSITION_DIFF = 10;
                // The width follows the text. A 200-wide score label gives a 235-wide frame, and
                // the Y centre is 235 / 2 - 10 = 107 in integer arithmetic.
                m_pBestDemoBg.setPosition(new Vector2(fBgX, (m_pBestScoreText.getRenderWidth() + PADDING) / 2 - POSITION_DIFF));
                m_pBestDemoBg.setFrame(m_pBestScoreText.getRenderWidth() + PADDING, fBgHeight);
            }
            // Reset the timer text string.
            if (m_pTimerText != null)
            {
                // The timer text is cleared and its background hidden until showTimerBg.
                m_pTimerText.setText(null);
            }

            if (m_pTimerBg != null)
            {
                m_pTimerBg.setHidden(true);
            }

            // Highlights
            if (m_pPanHighlight != null)
            {
                m_pPanHighlight.setHidden(true);
            }
            if (m_pBombBtn1Highlight != null)
            {
                m_pBombBtn1Highlight.setHidden(true);
            }
            if (m_pBombBtn2Highlight != null)
            {
                m_pBombBtn2Highlight.setHidden(true);
            }

            // In drag placement the pan button is hidden and disabled; in touch placement it is
            // shown and enabled.
            if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG)
            {
                if (m_pBtnPan != null)
                { 
                    m_pBtnPan.setHidden(true);
                }
                togglePanButton(false);
            }
            else
            {
                if (m_pBtnPan != null)
                {
                    m_pBtnPan.setHidden(false);
                }
                togglePanButton(true);
            }
            itrUIObjectText pText = null;
            itrUIObjectImage pBgImage = null;
            // Help Text
            for (int i = 0; i < 3; ++i)
            {
                // Help labels are left unhidden but empty, while their backgrounds stay hidden
                // until setHelpText supplies text.
                pText = m_pHelpTextStrings[i];
                pText.setText(null);
                pText.setHidden(false);
                pBgImage = m_pHelpBgImages[i];
                pBgImage.setHidden(true);
            }
            // Points Text
            for (int i = 0; i < 20; ++i)
            {
                // Points slots get full alpha back after any fade, and are emptied and hidden.
                pText = m_pPointsStrings[i];
                pText.setText(null);
                pText.setAlpha(1.0f);
                pText.setHidden(true);
                pBgImage = m_pPointsImages[i];
                pBgImage.setAlpha(1.0f);
                pBgImage.setHidden(true);
            }
            // The height label stays hidden until showHeightText.
            m_pHeightBg.setHidden(true);
            m_pHeightText.setHidden(true);
            m_pHeightText.setText(null);
        }

        /// <summary>
        /// Hides the pooled help, points and height labels for menus. Unlike setupForInGame, it
        /// resets only the points backgrounds' alpha and leaves the points text alpha as it was.
        /// </summary>
        public void setupForMenu()
        {
            itrUIObjectText pText = null;
            itrUIObjectImage pBgImage = null;
            // Help Text
            for (int i = 0; i < 3; ++i)
            {
                pText = m_pHelpTextStrings[i];
                pText.setText(null);
                pText.setHidden(true);
                if (m_pHelpBgImages[i] != null)
                {
                    pBgImage = m_pHelpBgImages[i];
                    pBgImage.setHidden(true);
                }
            }
            // Points Text
            for (int i = 0; i < 20; ++i)
            {
                pText = m_pPointsStrings[i];
                pText.setText(null);
                pText.setHidden(true);
                pBgImage = m_pPointsImages[i];
                pBgImage.setAlpha(1.0f);
                pBgImage.setHidden(true);
            }
            m_pHeightBg.setHidden(true);
            m_pHeightText.setHidden(true);
        }

        /// <summary>
        /// Prepares editor-only controls and hides every pooled label. The trash-can image is moved
        /// onto its button and hidden, the rotation circle is hidden, and the end-tutorial button
        /// is hidden and disabled.
        /// </summary>
        public void setupForEditor()
        {
            // set up editor HUD stuff
            if (m_pImgTrashCan != null)
            {
                if (m_pBtTrashCan != null)
                {
                    m_pImgTrashCan.setPosition(new Vector2(m_pBtTrashCan.getPosition().X, m_pBtTrashCan.getPosition().Y));
                }
                m_pImgTrashCan.setHidden(true);
            }
            if (m_pLeImgRotationCircle != null)
            {
                m_pLeImgRotationCircle.setHidden(true);
            }

            if (m_pImgTrashCan != null && m_pBtTrashCan != null)
            {
                elvevioSpriteLibrary spriteLibrary = EngineManager.Instance.GetSpriteLibrary();
                // The trash-can button takes the trash-can image's sprite for its PRESS_DOWN event
                // and gets m_bHighlightOnMove set.
                m_pBtTrashCan.setImage(spriteLibrary.getTexture(m_pImgTrashCan.getSpriteSet()), 
                    itrUIObjectButton.EventType.PRESS_DOWN, m_pImgTrashCan.getSpriteSet(),
                    m_pImgTrashCan.getSpriteId(), false);

                m_pBtTrashCan.m_bHighlightOnMove = true;
            }
            if (m_pBtEndTutorial != null)
            {
                m_pBtEndTutorial.setHidden(true);
                m_pBtEndTutorial.setEnable(false);
            }

            itrUIObjectText pText = null;
            itrUIObjectImage pBgImage = null;
            // Help Text
            for (int i = 0; i < 3; ++i)
            {
                pText = m_pHelpTextStrings[i];
                pText.setText(null);
                pText.setHidden(true);
                pBgImage = m_pHelpBgImages[i];
                pBgImage.setHidden(true);
            }
            // Points Text
            for (int i = 0; i < 20; ++i)
            {
                pText = m_pPointsStrings[i];
                pText.setText(null);
                pText.setHidden(true);
                pBgImage = m_pPointsImages[i];
                pBgImage.setAlpha(1.0f);
                pBgImage.setHidden(true);
            }
            m_pHeightBg.setHidden(true);
            m_pHeightText.setHidden(true);
        }

        /// <summary>
        /// Enables or disables editor controls for a tutorial step; states not listed leave the
        /// controls as they are.
        /// </summary>
        public void setupForEditorTutorial(dcLevelEditor.eEditorTutorialState eTutorialState)
        {
            switch (eTutorialState)
            {
                // Welcome step: editing controls are locked, the exit button hidden, the
                // end-tutorial button shown, and painting turned off.
                case dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_WELCOME:
                    if (m_pBtTrashCan != null) { m_pBtTrashCan.setEnable(false); }
                    if (m_pBtSliderTop != null) { m_pBtSliderTop.setEnable(false); }
                    if (m_pBtSliderBottom != null) { m_pBtSliderBottom.setEnable(false); }
                    if (m_pBtExit != null)
                    {
                        m_pBtExit.setHidden(true);
                        m_pBtExit.setEnable(false);
                    }
                    if (m_pBtSettings != null) { m_pBtSettings.setEnable(false); }
                    if (m_pBtTemplates != null) { m_pBtTemplates.setEnable(false); }
                    if (m_pBtTest != null) { m_pBtTest.setEnable(false); }
                    if (m_pBtHeightLine != null) { m_pBtHeightLine.setEnable(false); }
                    if (m_pBtEndTutorial != null)
                    {
                        m_pBtEndTutorial.setHidden(false);
                        m_pBtEndTutorial.setEnable(true);
                    }
                    if (m_pBtChangeBomb != null) { m_pBtChangeBomb.setEnable(false); }
                    syveTiaManager.getInstance().PaintActive = false;
                    break;
                // No tutorial: every control locked in the welcome step is restored, and the
                // end-tutorial button is hidden again.
                case dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_NONE:
                    if (m_pBtTrashCan != null) { m_pBtTrashCan.setEnable(true); }
                    if (m_pBtSliderTop != null) { m_pBtSliderTop.setEnable(true); }
                    if (m_pBtSliderBottom != null) { m_pBtSliderBottom.setEnable(true); }
                    if (m_pBtExit != null) 
                    { 
                        m_pBtExit.setHidden(false);
                        m_pBtExit.setEnable(true);
                    }
                    if (m_pBtSettings != null) { m_pBtSettings.setEnable(true); }
                    if (m_pBtTemplates != null) { m_pBtTemplates.setEnable(true); }
                    if (m_pBtTest != null) { m_pBtTest.setEnable(true); }
                    if (m_pBtHeightLine != null) { m_pBtHeightLine.setEnable(true); }
                    if (m_pBtEndTutorial != null)
                    {
                        m_pBtEndTutorial.setHidden(true);
                        m_pBtEndTutorial.setEnable(false);
                    }
                    if (m_pBtChangeBomb != null) { m_pBtChangeBomb.setEnable(true); }
                    break;
                // The zoom-in step unlocks only the two zoom slider buttons.
                case dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_ZOOM_IN:
                    if (m_pBtSliderTop != null) 
                    { 
                        m_pBtSliderTop.setEnable(true);
                    }
                    if (m_pBtSliderBottom != null) 
                    { 
                        m_pBtSliderBottom.setEnable(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Toggle the in-game hud, pause, retry, detonate etc
        /// </summary>
        public void toggleInGameHud(bool bEnabled)
        {
            if (m_pPauseButton != null)
            {
                m_pPauseButton.setEnable(bEnabled);
            }
            if (m_pBtnRetry != null)
            {
                m_pBtnRetry.setEnable(bEnabled);
            }
            if (m_pBtnRemoveBombs != null)
            {
                m_pBtnRemoveBombs.setEnable(bEnabled);
            }
            // The bomb, detonate, remove-bombs and pan buttons are handled by toggleGameButtons,
            // so remove-bombs is set by both methods.
            toggleGameButtons(bEnabled);
        }

        /// <summary>
        /// Enables or disables the bomb, detonate, remove-bombs and pan buttons. The disabled state
        /// is shown by setting the bomb labels and delay counters to alpha 0.5, and they return to
        /// 1.0 when enabled.
        /// </summary>
        public void toggleGameButtons(bool bEnabled)
        {
            if (m_pDelayCount1Img != null)
            {
                if (bEnabled)
                {
                    m_pDelayCount1Img.setAlpha(1.0f);
                }
                else
                {
                    m_pDelayCount1Img.setAlpha(0.5f);
                }
            }

            if (m_pDelayCount2Img != null)
            {
                if (bEnabled)
                {
                    m_pDelayCount2Img.setAlpha(1.0f);
                }
                else
                {
                    m_pDelayCount2Img.setAlpha(0.5f);
                }
            }

            if (m_pBtnBomb1 != null) { m_pBtnBomb1.setEnable(bEnabled); }
            if (m_pBomb1Text != null)
            {
                if (bEnabled)
                {
                    m_pBomb1Text.setAlpha(1.0f);
                }
                else
                {
                    m_pBomb1Text.setAlpha(0.5f);
                }
            }
            if (m_pBtnBomb2 != null) { m_pBtnBomb2.setEnable(bEnabled); }
            if (m_pBomb2Text != null)
            {
                if (bEnabled)
                {
                    m_pBomb2Text.setAlpha(1.0f);
                }
                else
                {
                    m_pBomb2Text.setAlpha(0.5f);
                }
            }
            if (m_pBtnDetonate != null) { m_pBtnDetonate.setEnable(bEnabled); }
            if (m_pBtnRemoveBombs != null) { m_pBtnRemoveBombs.setEnable(bEnabled); }
            togglePanButton(bEnabled);
        }

        /// <summary>
        /// Shows and enables the first bomb button with its label, or hides and disables them.
        /// </summary>
        public void toggleBomb1Button(bool bVisible)
        {
            if (m_pBtnBomb1 != null)
            {
                m_pBtnBomb1.setEnable(bVisible);
                m_pBtnBomb1.setHidden(!bVisible);
            }
            if (m_pBomb1Text != null)
            {
                m_pBomb1Text.setHidden(!bVisible);
            }
        }

        public void toggleBomb2Button(bool bVisible)
        {
            if (m_pBtnBomb2 != null)
            {
                m_pBtnBomb2.setEnable(bVisible);
                m_pBtnBomb2.setHidden(!bVisible);
            }
            if (m_pBomb2Text != null)
            {
                m_pBomb2Text.setHidden(!bVisible);
            }
        }

        /// <summary>
        /// Sets only whether the pan button is enabled; setupForInGame and updateHudButtons set its
        /// visibility.
        /// </summary>
        public void togglePanButton(bool bEnabled)
        {
            if (m_pBtnPan != null)
            {
                m_pBtnPan.setEnable(bEnabled);
            }
        }

        /// <summary>
        /// A bHidden of true hides the pause overlay.
        /// </summary>
        public void toggleBlackBg(bool bHidden)
        {
            if (pBlackBg != null)
            {
                pBlackBg.setHidden(bHidden);
            }
        }

        /// <summary>
        /// Shows or hides the side cover; Setup must have created it.
        /// </summary>
        public void toggleHudCover(bool bHidden)
        {
            pBlackHudCover.setHidden(bHidden);
        }

        /// <summary>
        /// Places the next free points label and background at a world position converted through
        /// the current camera, sets the text and restarts the fade countdown. At most 20 labels
        /// show until Reset rewinds the counter, and further calls are ignored.
        /// </summary>
        public void setPointsText(float posX, float posY, string pString)
        {
            if (m_iCurPointText >= 20) { return; }
            itrUIObjectText pText = m_pPointsStrings[m_iCurPointText];
            itrUIObjectImage pBg = m_pPointsImages[m_iCurPointText];

            // Translate world to screen position
            int screenPosX = 0, screenPosY = 0;
            // World-to-screen conversion uses the camera's view centre and zoom. The same screen
            // point becomes the text centre and the background position.
            syveTiaManager.ConvertWorldToScreenCoords(PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_viewCenter,
                PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom, posX, posY, ref screenPosX, ref screenPosY);
            pText.setCenter(screenPosX, screenPosY);
            pBg.setPosition(new Vector2(screenPosX, screenPosY));
            pText.setText(pString);
            pText.setHidden(false);
            pBg.setHidden(false);
            ++m_iCurPointText;
            // Each new label restarts the shared countdown, so earlier labels also wait for it
            // before fading.
            m_iPointsFadeTime = POINTS_FADE_TIME;
        }

        /// <summary>
        /// Clears the last height to force a redraw, updates the label, then shows the label and
        /// its background.
        /// </summary>
        public void showHeightText()
        {
            m_fLastBuildingHeight = 0;
            updateHeightText();
            m_pHeightBg.setHidden(false);
            m_pHeightText.setHidden(false);
        }

        /// <summary>
        /// Redraws the building-height label only when common.m_fBuildingHeight has changed. It
        /// formats the height to one decimal with ft appended and places it at the level's
        /// lower-bound X at that height.
        /// </summary>
        public void updateHeightText()
        {
            dcCommon common = syveTiaManager.getInstance().GetCommon();
            float fBuildingHeight = common.m_fBuildingHeight;
            if (m_fLastBuildingHeight == fBuildingHeight) { return; }
            // For 12.34, flooring to tenths and adding 0.01 gives 12.31. Unless
            // GameManager.AlmostEquals finds that equal to the whole-foot floor of 12 within
            // 0.0001, 0.1 is added to give 12.41, which rounds to 12.4.
            float fCeilBuildingHeight = ((float)Math.Floor(fBuildingHeight * 10.0f)) / 10.0f + 0.01f;
            if (!GameManager.AlmostEquals(fCeilBuildingHeight, (float)Math.Floor(fBuildingHeight), 0.0001f))
            {
                fCeilBuildingHeight += 0.1f;
            }
            string pString = Math.Round(fCeilBuildingHeight, 1).ToString();
            // A rounded whole number gets .0 appended: 12.95 becomes 13.01, rounds to 13 and shows
            // as 13.0ft.
            if (!pString.Contains("."))
            {
                pString += ".0";
            }
            m_pHeightText.setText(pString + "ft");

            int screenPosX = 0, screenPosY = 0;
            itlCamera pCamera = PhysicsView.getInstance().m_pCurrentLevel.GetCamera();
            syveTiaManager.ConvertWorldToScreenCoords(pCamera.m_viewCenter, pCamera.m_fCameraZoom,
                common.LevelBounds.lowerBound.X, fBuildingHeight, ref screenPosX, ref screenPosY);
            // The screen Y goes back by half the label's rendered width minus 2, and X increases
            // by HEIGHT_TEXT_SPACING. A 40-wide label at (100, 300) ends at (115, 282).
            screenPosY -= (m_pHeightText.getRenderWidth() >> 1) - 2;
            screenPosX += HEIGHT_TEXT_SPACING;
            m_pHeightText.setCenter(screenPosX, screenPosY);

            m_pHeightBg.setPosition(new Vector2(screenPosX, screenPosY));

            // Stored last, so the early return compares against the height just drawn.
            m_fLastBuildingHeight = fBuildingHeight;
        }
        public void setBomb1Text(string pString)
        {
            if (m_pBomb1Text != null)
            {
                m_pBomb1Text.setText(pString);
            }
        }
        public void setBomb2Text(string pString)
        {
            if (m_pBomb2Text != null)
            {
                m_pBomb2Text.setText(pString);
            }

        }

        /// <summary>
        /// Sets bomb button 1 or 2 to the animation for a bomb type, with a fixed position, touch
        /// offset and label centre for each type. Delay types also show a countdown image beside
        /// the button. Other indexes and unlisted types change nothing.
        /// </summary>
        public void setBombButtonAnim(int iButtonIndex, dcAiBomb.eBombType eBombType)
        {
            byte bSpriteSetId = 0, bSpriteId = 0;
            uint iFilenameHash = 0;
            bool bCompressed = false;
            byte bCSpriteSetId = 0, bCSpriteId = 0;
            uint iCFilenameHash = 0;
            bool bCCompressed = false;

            // Each case resolves the animation's set and id, then the file hash and compression
            // flag of the sprite set the animation library maps it to.
            switch (eBombType)
            {
                case dcAiBomb.eBombType.BOMB_TYPE_NORMAL:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        // Positions are fixed screen coordinates, with PROJECT_TEXT_WIDTH_PADDING
                        // (25) or HELP_TEXT_WIDTH_PADDING (30) as the X value. In this case button
                        // 2 sits at Y 342 against button 1's 472.
                        m_pBtnBomb1.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 472.0f));
                        m_pBtnBomb1.setTouchOffset(0, 5);
                        m_pBomb1Text.setCenter(20, 448);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 342.0f));
                        m_pBtnBomb2.setTouchOffset(0, 5);
                        m_pBomb2Text.setCenter(20, 316);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_BLAST:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_BLAST_BOMB);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_BLAST_BOMB);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(HELP_TEXT_WIDTH_PADDING, 466.0f));
                        m_pBtnBomb1.setTouchOffset(5, 0);
                        m_pBomb1Text.setCenter(20, 453);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(HELP_TEXT_WIDTH_PADDING, 336.0f));
                        m_pBtnBomb2.setTouchOffset(5, 0);
                        m_pBomb2Text.setCenter(20, 321);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_UP_B);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_UP_B);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 472.0f));
                        m_pBtnBomb1.setTouchOffset(0, 5);
                        m_pBomb1Text.setCenter(20, 453);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 342.0f));
                        m_pBtnBomb2.setTouchOffset(0, 5);
                        m_pBomb2Text.setCenter(20, 316);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_DOWN_B);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_DOWN_B);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(HELP_TEXT_WIDTH_PADDING, 472.0f));
                        m_pBtnBomb1.setTouchOffset(5, 0);
                        m_pBomb1Text.setCenter(20, 453);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(HELP_TEXT_WIDTH_PADDING, 342.0f));
                        m_pBtnBomb2.setTouchOffset(5, 0);
                        m_pBomb2Text.setCenter(20, 316);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_LEFT_B);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_LEFT_B);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 472.0f));
                        m_pBtnBomb1.setTouchOffset(0, 5);
                        m_pBomb1Text.setCenter(20, 453);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 342.0f));
                        m_pBtnBomb2.setTouchOffset(0, 5);
                        m_pBomb2Text.setCenter(20, 316);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_RIGHT_B);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_RIGHT_B);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 472.0f));
                        m_pBtnBomb1.setTouchOffset(0, 5);
                        m_pBomb1Text.setCenter(20, 453);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 342.0f));
                        m_pBtnBomb2.setTouchOffset(0, 5);
                        m_pBomb2Text.setCenter(20, 316);
                    }
                    break;
                // The delay bombs share one bomb animation; the 1, 3 and 5 variants differ only in
                // the countdown image loaded into the delay counter.
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_TIME_1);
                    bCSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_TIME_1);
                    iCFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bCSpriteSetId));
                    bCCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bCSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(32.0f, 472.0f));
                        m_pBtnBomb1.setTouchOffset(5, 5);
                        m_pBomb1Text.setCenter(20, 453);
                        // The countdown image is loaded for the chosen button and shown;
                        // setupForInGame hides it again.
                        m_pDelayCount1Img.setImage(iCFilenameHash, EngineManager.Instance.g_szPakFile, bCCompressed,
                            bCSpriteSetId, bCSpriteId, true);
                        m_pDelayCount1Img.setPosition(new Vector2(23.0f, 469.0f));
                        m_pDelayCount1Img.setHidden(false);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(32.0f, 342.0f));
                        m_pBtnBomb2.setTouchOffset(5, 5);
                        m_pBomb2Text.setCenter(20, 321);
                        m_pDelayCount2Img.setImage(iCFilenameHash, EngineManager.Instance.g_szPakFile, bCCompressed,
                            bCSpriteSetId, bCSpriteId, true);
                        m_pDelayCount2Img.setPosition(new Vector2(23.0f, 339.0f));
                        m_pDelayCount2Img.setHidden(false);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_TIME_3);
                    bCSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_TIME_3);
                    iCFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bCSpriteSetId));
                    bCCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bCSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(32.0f, 472.0f));
                        m_pBtnBomb1.setTouchOffset(5, 5);
                        m_pBomb1Text.setCenter(20, 453);
                        m_pDelayCount1Img.setImage(iCFilenameHash, EngineManager.Instance.g_szPakFile, bCCompressed,
                            bCSpriteSetId, bCSpriteId, true);
                        m_pDelayCount1Img.setPosition(new Vector2(23.0f, 469.0f));
                        m_pDelayCount1Img.setHidden(false);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(32.0f, 342.0f));
                        m_pBtnBomb2.setTouchOffset(5, 5);
                        m_pBomb2Text.setCenter(20, 321);
                        m_pDelayCount2Img.setImage(iCFilenameHash, EngineManager.Instance.g_szPakFile, bCCompressed,
                            bCSpriteSetId, bCSpriteId, true);
                        m_pDelayCount2Img.setPosition(new Vector2(23.0f, 339.0f));
                        m_pDelayCount2Img.setHidden(false);
                    }
                    break;
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_TIME_5);
                    bCSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_8_DELAY_TIME_5);
                    iCFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bCSpriteSetId));
                    bCCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bCSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(32.0f, 472.0f));
                        m_pBtnBomb1.setTouchOffset(5, 5);
                        m_pBomb1Text.setCenter(20, 453);
                        m_pDelayCount1Img.setImage(iCFilenameHash, EngineManager.Instance.g_szPakFile, bCCompressed,
                            bCSpriteSetId, bCSpriteId, true);
                        m_pDelayCount1Img.setPosition(new Vector2(23.0f, 469.0f));
                        m_pDelayCount1Img.setHidden(false);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(32.0f, 342.0f));
                        m_pBtnBomb2.setTouchOffset(5, 5);
                        m_pBomb2Text.setCenter(20, 321);
                        m_pDelayCount2Img.setImage(iCFilenameHash, EngineManager.Instance.g_szPakFile, bCCompressed,
                            bCSpriteSetId, bCSpriteId, true);
                        m_pDelayCount2Img.setPosition(new Vector2(23.0f, 339.0f));
                        m_pDelayCount2Img.setHidden(false);
                    }
                    break;
                // The black-hole button uses a touch offset of (0, 10) and a label centre at X 15.
                case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE:
                    bSpriteSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_10_BHB);
                    bSpriteId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_10_BHB);
                    iFilenameHash = EngineManager.Instance.GetSpriteLibrary().getFileName(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(
                        EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(bSpriteSetId));
                    if (iButtonIndex == 1)
                    {
                        m_pBtnBomb1.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb1.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 472.0f));
                        m_pBtnBomb1.setTouchOffset(0, 10);
                        m_pBomb1Text.setCenter(15, 453);
                    }
                    else if (iButtonIndex == 2)
                    {
                        m_pBtnBomb2.setImage(iFilenameHash, EngineManager.Instance.g_szPakFile, bCompressed,
                            itrUIObjectButton.EventType.NORMAL, bSpriteSetId, bSpriteId, true);
                        m_pBtnBomb2.setPosition(new Vector2(PROJECT_TEXT_WIDTH_PADDING, 342.0f));
                        m_pBtnBomb2.setTouchOffset(0, 10);
                        m_pBomb2Text.setCenter(15, 321);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The three highlight setters show their image when bHighlight is true and skip a
        /// highlight missing from the layout.
        /// </summary>
        public void highlightPan(bool bHighlight)
        {
            if (m_pPanHighlight != null)
            {
                m_pPanHighlight.setHidden(!bHighlight);
            }
        }

        public void highlightBomb1(bool bHighlight)
        {
            if (m_pBombBtn1Highlight != null)
            {
                m_pBombBtn1Highlight.setHidden(!bHighlight);
            }
        }

        public void highlightBomb2(bool bHighlight)
        {
            if (m_pBombBtn2Highlight != null)
            {
                m_pBombBtn2Highlight.setHidden(!bHighlight);
            }
        }

        /// <summary>
        /// Shows the timer background that setupForInGame hides.
        /// </summary>
        public void showTimerBg()
        {
            if (m_pTimerBg != null)
            {
                m_pTimerBg.setHidden(false);
            }
        }

        /// <summary>
        /// Retrieve the screen pos of the bomb button(s).
        /// </summary>
        public Vector2 getBombButtonPos(int iButtonIndex)
        {
            if (iButtonIndex == 1)
            {
                if (m_pBtnBomb1 != null)
                {
                    return m_pBtnBomb1.getPosition();
                }
            }
            else if (iButtonIndex == 2)
            {
                if (m_pBtnBomb2 != null)
                {
                    return m_pBtnBomb2.getPosition();
                }
            }
            // Returns Vector2.Zero for any other index or a missing button.
            return Vector2.Zero;
        }

        /// <summary>
        /// Makes the pan button and the highlights match the placement mode and control state.
        /// </summary>
        public void updateHudButtons()
        {
            switch (syveTiaManager.getInstance().BombPlacement)
            {
                // Drag placement has no pan mode: the pan button and all three highlights are
                // hidden, and control goes back to bomb placement.
                case syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG:
                    if (m_pBtnPan != null)
                    { 
                        m_pBtnPan.setEnable(false);
                        m_pBtnPan.setHidden(true);
                    }
                    if (m_pPanHighlight != null)
                    {
                        m_pPanHighlight.setHidden(true);
                    }
                    if (m_pBombBtn1Highlight != null)
                    {
                        m_pBombBtn1Highlight.setHidden(true);
                    }
                    if (m_pBombBtn2Highlight != null)
                    {
                        m_pBombBtn2Highlight.setHidden(true);
                    }
                    syveTiaManager.getInstance().GetCommon().ControlState = dcCommon.eControlState.CONTROL_STATE_BOMB;
                    break;
                case syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH:
                    if (m_pBtnPan != null)
                    {
                        m_pBtnPan.setEnable(true);
                        m_pBtnPan.setHidden(false);
                    }
                    // Touch placement: in pan control only the pan highlight shows.
                    if (syveTiaManager.getInstance().GetCommon().ControlState == dcCommon.eControlState.CONTROL_STATE_PAN)
                    {
                        if (m_pPanHighlight != null)
                        {
                            m_pPanHighlight.setHidden(false);
                        }
                        if (m_pBombBtn1Highlight != null)
                        {
                            m_pBombBtn1Highlight.setHidden(true);
                        }
                        if (m_pBombBtn2Highlight != null)
                        {
                            m_pBombBtn2Highlight.setHidden(true);
                        }
                    }
                    else
                    {
                        if (m_pPanHighlight != null)
                        {
                            m_pPanHighlight.setHidden(true);
                        }
                        // Otherwise the highlight goes to the button whose type matches the
                        // current bomb type and still has bombs left. With none left or no match,
                        // no bomb highlight shows.
                        if (syveTiaManager.getInstance().GetCommon().BombType == syveTiaManager.getInstance().GetCommon().BombTypeButton1 &&
                            syveTiaManager.getInstance().GetCommon().BombCount1 > 0)
                        {
                            if (m_pBombBtn1Highlight != null)
                            {
                                m_pBombBtn1Highlight.setHidden(false);
                            }
                            if (m_pBombBtn2Highlight != null)
                            {
                                m_pBombBtn2Highlight.setHidden(true);
                            }
                        }
                        else if (syveTiaManager.getInstance().GetCommon().BombType == syveTiaManager.getInstance().GetCommon().BombTypeButton2 &&
                            syveTiaManager.getInstance().GetCommon().BombCount2 > 0)
                        {
                            if (m_pBombBtn1Highlight != null)
                            {
                                m_pBombBtn1Highlight.setHidden(true);
                            }
                            if (m_pBombBtn2Highlight != null)
                            {
                                m_pBombBtn2Highlight.setHidden(false);
                            }
                        }
                        else
                        {
                            if (m_pBombBtn1Highlight != null)
                            {
                                m_pBombBtn1Highlight.setHidden(true);
                            }
                            if (m_pBombBtn2Highlight != null)
                            {
                                m_pBombBtn2Highlight.setHidden(true);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the difficulty label, appending the cheat add-on when cheat mode is on.
        /// </summary>
        public void updateDifficultyText()
        {
            // Don't bother trying to update the display here if common doesn't exist.
            // This happens when text/display is enabled but not the prefs menu.
            if (!syveTiaManager.getInstance().commonExists()) { return; }

            if (m_pDifficultyText != null)
            {
                // Test mode shows the expert label whatever difficulty was chosen.
                if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_TEST)
                {
                    m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXPERT));
                }
                else
                {
                    // Difficulties not listed leave the text unchanged.
                    switch (syveTiaManager.getInstance().GetCommon().Difficulty)
                    {
                        case dcCommon.eDifficulty.DIFFICULTY_CASUAL:
                            if (syveTiaManager.getInstance().GetCommon().CheatModeOn)
                            {
                                m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CASUAL) + " " +
                                    EngineManager.Instance.GetString(TextConstants.TEXT_CHEAT_ADDON));
                            }
                            else
                            {
                                m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CASUAL));
                            }
                            break;
                        case dcCommon.eDifficulty.DIFFICULTY_VETERAN:
                            if (syveTiaManager.getInstance().GetCommon().CheatModeOn)
                            {
                                m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_VETERAN) + " " +
                                    EngineManager.Instance.GetString(TextConstants.TEXT_CHEAT_ADDON));
                            }
                            else
                            {
                                m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_VETERAN));
                            }
                            break;
                        case dcCommon.eDifficulty.DIFFICULTY_EXPERT:
                            if (syveTiaManager.getInstance().GetCommon().CheatModeOn)
                            {
                                m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXPERT) + " " +
                                    EngineManager.Instance.GetString(TextConstants.TEXT_CHEAT_ADDON));
                            }
                            else
                            {
                                m_pDifficultyText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXPERT));
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the A-plus target payout only once the level has a positive saved score. Other
        /// level types, and levels without a score, get empty text.
        /// </summary>
        public void setupAPlusScoreText()
        {
            if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
            {
                dcSaveGame.dcSaveLevel pSaveLevel = syveTiaManager.getInstance().GetCommon().m_pSaveGame.UnlockLevel(PhysicsView.getInstance().getLevelHash());
                if (m_pAPlusScoreText != null)
                {
                    if (pSaveLevel.highestScoreAchieved > 0)
                    {
                        m_pAPlusScoreText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HUD_APLUS_SCORE) + ": " +
                            syveTiaManager.getInstance().GetCommon().convertToDollarString(syveTiaManager.getInstance().GetCommon().LevelParPayout));
                    }
                    else
                    {
                        m_pAPlusScoreText.setText(null);
                    }
                }
            }
            else if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
            {
                dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                if (m_pAPlusScoreText != null)
                {
                    // Downloaded levels look up the zone score with the level id reduced by 1; a
                    // missing zone clears the text.
                    if (pCustomZone != null && pCustomZone.getLevelScore(syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId - 1) > 0)
                    {
                        m_pAPlusScoreText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HUD_APLUS_SCORE) + ": " +
                            syveTiaManager.getInstance().GetCommon().convertToDollarString(syveTiaManager.getInstance().GetCommon().LevelParPayout));
                    }
                    else
                    {
                        m_pAPlusScoreText.setText(null);
                    }
                }
            }
            else
            {
                if (m_pAPlusScoreText != null)
                {
                    m_pAPlusScoreText.setText(null);
                }
            }
        }

        /// <summary>
        /// Builds the project label from the localized prefix, the zone and the level id.
        /// </summary>
        public void setupProjectText()
        {
            // Setup project text
            if (m_pProjectText != null)
            {
                // Enhanced levels get a trailing asterisk, so zone 2, level 5 shows as prefix
                // 2-5*.
                if (syveTiaManager.getInstance().GetCommon().Enhanced)
                {
                    m_pProjectText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HUD_PROJECT) + " " +
                        syveTiaManager.getInstance().GetCommon().getCurrentZone() + "-" +
                        syveTiaManager.getInstance().GetCommon().getCurrentLevelId() + "*");
                }
                else
                {
                    if (syveTiaManager.getInstance().GetCommon().LevelType != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
                    {
                        m_pProjectText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HUD_PROJECT) + " " +
                            syveTiaManager.getInstance().GetCommon().getCurrentZone() + "-" +
                            syveTiaManager.getInstance().GetCommon().getCurrentLevelId());
                    }
                    else
                    {
                        // Downloaded levels show the zone plus one, so zone 2, level 5 shows as
                        // prefix 3-5.
                        m_pProjectText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HUD_PROJECT) + " " +
                            (syveTiaManager.getInstance().GetCommon().getCurrentZone() + 1) + "-" +
                            syveTiaManager.getInstance().GetCommon().getCurrentLevelId());
                    }
                }
            }
        }

        /// <summary>
        /// Sets the delay counter alpha for button 1 or 2, only for the three delay bomb types;
        /// other types are ignored.
        /// </summary>
        public void fadeDelayCount(float fAlpha, int iButtonIndex, dcAiBomb.eBombType eBombType)
        {
            switch (eBombType)
            {
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1:
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3:
                case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5:
                    if (iButtonIndex == 1 && m_pDelayCount1Img != null)
                    {
                        m_pDelayCount1Img.setAlpha(fAlpha);
                    }
                    else if (iButtonIndex == 2 && m_pDelayCount2Img != null)
                    {
                        m_pDelayCount2Img.setAlpha(fAlpha);
                    }
                    break;
            }
        }

        /// <summary>
        /// Number of distinct pressed ids after the last began event. The duplicate, edge and
        /// material buttons do nothing while it is above 0.
        /// </summary>
        public int GetTouchCount()
        {
            return m_iTotalTouchCount;
        }
        /// <summary>
        /// Forwards to the change-bombs view, which exists only after an editor-mode LoadData.
        /// </summary>
        public void updateEditorBombImage(int iBombIndex, dcAiBomb.eBombType eBombType)
        {
            m_pChangeBombsView.updateEditorBombImage(iBombIndex, eBombType);
        }

        public void updateEditorBombCount(int iBombIndex, int iBombCount)
        {
            m_pChangeBombsView.updateEditorBombCount(iBombIndex, iBombCount);
        }

        /// <summary>
        /// True while the current two-finger gesture began within the wait window.
        /// </summary>
        public bool isSecondTouchValid()
        {
            return m_bSecondTouchValid;
        }
        
        /// <summary>
        /// Set help text position function that handles all 3 help text objects
        /// </summary>
        public void setHelpTextPosition(int iIndex, float x, float y)
        {
            // The world position is stored for updateHelpTextPosition before it is converted
            // through the camera's view centre and zoom.
            if (iIndex < 0 || iIndex >= NUMBER_HELP_TEXT_STRINGS) { return; }
            switch (iIndex)
            {
                case 0:
                    m_vHelpText1Pos.X = x;
                    m_vHelpText1Pos.Y = y;
                    break;
                case 1:
                    m_vHelpText2Pos.X = x;
                    m_vHelpText2Pos.Y = y;
                    break;
                case 2:
                    m_vHelpText3Pos.X = x;
                    m_vHelpText3Pos.Y = y;
                    break;
            } 
            // Indexes out of range were rejected above, so the list index is valid.
            itrUIObjectText pText = m_pHelpTextStrings[iIndex];
            // Translate world to screen position
            int screenPosX = 0, screenPosY = 0;
            syveTiaManager.ConvertWorldToScreenCoords(PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_viewCenter,
                PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom, x, y, ref screenPosX, ref screenPosY);
            pText.setCenter(screenPosX, screenPosY);
            m_pHelpBgImages[iIndex].setPosition(new Vector2(screenPosX, screenPosY));
        }

        /// <summary>
        /// Sets a help label's text. With text, its background is sized to the rendered text plus
        /// 30 on each axis and shown, so 100 by 20 gives 130 by 50. Null text leaves the background
        /// as it was.
        /// </summary>
        public void setHelpText(int iIndex, string pString)
        {
            if (iIndex < 0 || iIndex >= NUMBER_HELP_TEXT_STRINGS) { return; }
            itrUIObjectText pText = m_pHelpTextStrings[iIndex];
            pText.setText(pString);
            if (pString != null)
            {
                itrUIObjectImage pHelpBgImage = m_pHelpBgImages[iIndex];
                float fWidthPadding = dcHudView.HELP_TEXT_WIDTH_PADDING;
                pHelpBgImage.setFrame(new Vector2(pText.getRenderWidth() + fWidthPadding, pText.getRenderHeight() + fWidthPadding));
                pHelpBgImage.setHidden(false);
            }
        }

        /// <summary>
        /// Hides every help label and background; the text itself is kept.
        /// </summary>
        public void hideHelpText()
        {
            int iHelpCount = m_pHelpTextStrings.Count;
            for (int i = 0; i < iHelpCount; i++)
            {
                m_pHelpTextStrings[i].setHidden(true);
                m_pHelpBgImages[i].setHidden(true);
            }
        }

        /// <summary>
        /// Projects the visible help labels again from their stored world positions; hidden labels
        /// are skipped.
        /// </summary>
        public void updateHelpTextPosition()
        {
            Vector2 vPos = new Vector2(0f, 0f);
            itrUIObjectText pText = null;
            for (int i = 0; i < NUMBER_HELP_TEXT_STRINGS; i++)
            {
                switch (i)
                {
                    case 0:
                        vPos = m_vHelpText1Pos;
                        break;
                    case 1:
                        vPos = m_vHelpText2Pos;
                        break;
                    case 2:
                        vPos = m_vHelpText3Pos;
                        break;
                    default:
                        vPos = Vector2.Zero;
                        break;
                }

                // Skip if text is not currently displayed
                pText = m_pHelpTextStrings[i];
                if (!pText.getHidden())
                {
                    int iScreenPosX = 0, iScreenPosY = 0;
                    syveTiaManager.ConvertWorldToScreenCoords(PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_vCameraOffset,
                        PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom, vPos.X, vPos.Y, ref iScreenPosX, ref iScreenPosY);
                    pText.setCenter(iScreenPosX, iScreenPosY);
                    m_pHelpBgImages[i].setPosition(new Vector2(iScreenPosX, iScreenPosY));
                }
            }
        }

        public itrUIObjectText GetTimerText()
        {
            return m_pTimerText;
        }

        /// <summary>
        /// Wraps a Texture2D in an itlTexture for the splash image. It must be called before
        /// clearSplashImage, which sets the image to null.
        /// </summary>
        public void setSplashImage(Texture2D pImage)
        {
            m_pSplashImage.setImage(itlTexture.createInstance(pImage), 0xFF, 0xFF);
        }

        /// <summary>
        /// Removes the splash image from the view, releases its texture and drops it; calls after
        /// that do nothing.
        /// </summary>
        public void clearSplashImage()
        {
            if (m_pSplashImage != null)
            {
                RemoveSubview(m_pSplashImage);
                m_pSplashImage.setImage(null, 0xFF, 0xFF);
                m_pSplashImage = null;
            }
        }
        /// <summary>
        /// Objects found by name in LoadData; each is null when the layout lacks its name.
        /// </summary>
        itrUIObjectButton m_pBtnBomb1 = null;
        itrUIObjectButton m_pBtnBomb2 = null;
        itrUIObjectButton m_pBtnDetonate = null;
        itrUIObjectText m_pBomb1Text = null;
        itrUIObjectText m_pBomb2Text = null;
        itrUIObjectText m_pProjectText = null;
        itrUIObjectText m_pBestScoreText = null;
        itrUIObjectText m_pTimerText = null;
        itrUIObjectText m_pDifficultyText = null;
        itrUIObjectButton m_pPauseButton = null;
        itrUIObjectButton m_pBtnPan = null;
        itrUIObjectImage m_pPanHighlight = null;
        itrUIObjectImage m_pBombBtn1Highlight = null;
        itrUIObjectImage m_pBombBtn2Highlight = null;
        itrUIObjectImage m_pTimerBg = null;
        itrUIObjectImage m_pBestDemoBg = null;
        itrUIObjectImage m_pProjectBg = null;
        itrUIObjectImage m_pHeightBg = null;
        itrUIObjectImage m_pDelayCount1Img = null;
        itrUIObjectImage m_pDelayCount2Img = null;
        itrUIObjectText m_pHeightText = null;
        itrUIObjectText m_pAPlusScoreText = null;
        itrUIObjectButton m_pBtnRemoveBombs = null;
        itrUIObjectButton m_pBtnRetry = null;
        itrUIObjectImage m_pSplashImage = null;

        /// <summary>
        /// Ids of up to two pressed touches, in press order; entries 0 and 1 are the fingers used
        /// for panning and pinching.
        /// </summary>
        List<int> m_vPressDownIds = null;
        /// <summary>
        /// Every distinct pressed id, used for the total touch count.
        /// </summary>
        List<int> m_vAllPressDownIds = null;
        /// <summary>
        /// Distinct pressed count after the last began event, returned by GetTouchCount.
        /// </summary>
        int m_iTotalTouchCount = 0;
        /// <summary>
        /// True from the first zoom move until a tracked finger lifts or a pan runs; while it is
        /// true the zoom centre stays fixed.
        /// </summary>
        bool m_bZoomStarted = false;
        float m_fZoomTouchDist = 0.0f;
        /// <summary>
        /// Squared finger distance that zoom and scale changes are measured from; it moves to the
        /// current distance after each step.
        /// </summary>
        float m_fZoomStartDist = 0.0f;
        /// <summary>
        /// Camera zoom when the current pinch began.
        /// </summary>
        float m_fZoomStart = 0.0f;
        /// <summary>
        /// Set when a second press came within INPUT_TWO_TOUCH_WAIT_TIME of the first, and cleared
        /// by HandleInputEnd and ResetInput.
        /// </summary>
        bool m_bSecondTouchValid = false;
        /// <summary>
        /// DateTime ticks of a gesture's first press, or 0 when nothing is being timed.
        /// </summary>
        long m_lTouch1StartTicks = 0;
        /// <summary>
        /// Last gesture classification, shared by editorPanZoom and inGamePanZoom.
        /// </summary>
        eEditorInputType m_eEditorInputType = eEditorInputType.EDITOR_INPUT_NONE;

        /// <summary>
        /// Hashes of layout object names, computed in the constructor and matched in LoadData.
        /// </summary>
        uint m_iDetonateName = 0;
        uint m_iBomb1Name = 0;
        uint m_iBomb2Name = 0;
        uint m_iBomb1TextName = 0;
        uint m_iBomb2TextName = 0;
        uint m_iProjectTextName = 0;
        uint m_iBestScoreTextName = 0;
        uint m_iTimerTextName = 0;
        uint m_iPanTextName = 0;
        uint m_iPanHighlightName = 0;
        uint m_iNormalHighlightName = 0;
        uint m_iBlastHighlightName = 0;
        uint m_iDifficultyTextName = 0;
        uint m_iTimerBgName = 0;
        uint m_iBestDemoBgName = 0;
        uint m_iProjectBgName = 0;
        uint m_iDelayCount1Name = 0;
        uint m_iDelayCount2Name = 0;
        uint m_iAPlusScoreTextName = 0;
        uint m_iRemoveBombsName = 0;

        // Level Editor Names
        uint m_iLeBtChangeBomb = 0;
        /// <summary>
        /// Editor layout name hashes, matched only in editor mode.
        /// </summary>
        uint m_iLeBtTrashCan = 0;
        uint m_iLeImgTrashCan = 0;
        uint m_iLeBtHeightLine = 0;
        uint m_iLeTxtFramesUsed = 0;
        uint m_iLeImgRotationCircle = 0;
        uint m_iLeBtTogglePaintMode = 0;
        uint m_iLeBtDuplicate = 0;
        uint m_iLeBtLeftEdge1 = 0;
        uint m_iLeBtLeftEdge2 = 0;
        uint m_iLeBtLeftEdge3 = 0;
        uint m_iLeBtRightEdge1 = 0;
        uint m_iLeBtRightEdge2 = 0;
        uint m_iLeBtRightEdge3 = 0;
        uint m_iLeBtExit = 0;
        uint m_iLeBtTest = 0;
        uint m_iLeBtSettings = 0;
        uint m_iLeBtTemplates = 0;
        uint m_iLeBtEndTutorial = 0;

        /// <summary>
        /// Editor controls bound in LoadData's editor branch and cleared by ClearObjects.
        /// </summary>
        itrUIObjectButton m_pBtChangeBomb = null;
        itrUIObjectButton m_pBtTrashCan = null;
        itrUIObjectImage m_pImgTrashCan = null;
        itrUIObjectButton m_pBtHeightLine = null;
        itrUIObjectText m_pBtTxtFramesUsed = null;
        itrUIObjectImage m_pLeImgRotationCircle = null;
        itrUIObjectButton m_pBtTogglePaintMode = null;
        itrUIObjectButton m_pBtDuplicate = null;
        itrUIObjectButton m_pBtExit = null;
        itrUIObjectButton m_pBtTemplates = null;
        itrUIObjectButton m_pBtSettings = null;
        itrUIObjectButton m_pBtTest = null;
        itrUIObjectButton m_pBtEndTutorial = null;
        itrUIObjectButton m_pBtLeftEdge1 = null;
        itrUIObjectButton m_pBtLeftEdge2 = null;
        itrUIObjectButton m_pBtLeftEdge3 = null;
        itrUIObjectButton m_pBtRightEdge1 = null;
        itrUIObjectButton m_pBtRightEdge2 = null;
        itrUIObjectButton m_pBtRightEdge3 = null;
        itrUIObjectButton m_pBtSliderTop = null;
        itrUIObjectButton m_pBtSliderBottom = null;
        itrUIObjectButton m_pBtChangeConcrete = null;
        itrUIObjectButton m_pBtChangeSteel = null;
        private dcChooseBombsView m_pChangeBombsView = null;

        /// <summary>
        /// Pooled labels and backgrounds made by Setup; entry i of a text list pairs with entry i
        /// of its image list.
        /// </summary>
        List<itrUIObjectText> m_pHelpTextStrings = null;
        List<itrUIObjectImage> m_pHelpBgImages = null;
        List<itrUIObjectText> m_pPointsStrings = null;
        List<itrUIObjectImage> m_pPointsImages = null;
        /// <summary>
        /// Next free points slot, from 0 to 20.
        /// </summary>
        int m_iCurPointText = 0;
        /// <summary>
        /// Countdown before the points labels start fading.
        /// </summary>
        int m_iPointsFadeTime = 0;
        /// <summary>
        /// Height last drawn by updateHeightText; 0 forces a redraw.
        /// </summary>
        float m_fLastBuildingHeight = 0f;
        /// <summary>
        /// Layout height and X of the best-score background, captured in LoadData.
        /// </summary>
        float m_fBestDemoBgHeight = 0f;
        float m_fBestDemoBgX = 0f;

        /// <summary>
        /// Pause callback: marks the game paused, saves bomb positions if no detonation has started
        /// and pushes the pause view. It then drops touch state and turns physics input off.
        /// </summary>
        public static void Button_Pause(object sender)
        {
            EngineManager.Instance.GetGameManager().soundMenuForward();
            syveTiaManager.getInstance().GetCommon().Paused = true;
            if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE)
            {
                syveTiaManager.getInstance().GetCommon().saveBombPositions();
            }
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().PauseView, true);
            syveTiaManager.getInstance().GetHudView().ResetInput();
            PhysicsView.getInstance().PhysInput = false;
        }
        /// <summary>
        /// Retry callback: with a level loaded, plays the retry sound, saves bomb positions unless
        /// a detonation is running, and restarts the level.
        /// </summary>
        public static void Button_Retry(object sender)
        {
            if (PhysicsView.getInstance().m_pCurrentLevel != null)
            {
                EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_RETRY);
                if (syveTiaManager.getInstance().DetonateState == syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE)
                {
                    syveTiaManager.getInstance().GetCommon().saveBombPositions();
                }
                syveTiaManager.getInstance().retryLevel();
            }
        }
        /// <summary>
        /// Detonate callback. A bomb type counts as used when its button's count is below its
        /// initial count, and the first used type found picks the sound, in the order blast,
        /// directional, normal, black hole, delay. Blast, directional, normal or black-hole bombs
        /// start the detonation. If only delay bombs were used, or none, it plays the no-detonation
        /// sound and shows a help popup instead.
        /// </summary>
        public static void Button_Detonate(object sender)
        {
            // Ignored without a level or while a bomb is being dragged.
            if (PhysicsView.getInstance().m_pCurrentLevel != null && syveTiaManager.getInstance().SelectedBomb == null)
            {
                bool bDetonate = true, bDelayHelp = false;
                dcCommon pCommon = syveTiaManager.getInstance().GetCommon();

                pCommon.DelaySoundPlayed = false;
                syveTiaManager.getInstance().GetCommon().saveBombPositions();
                // Example: button 1 holds normal bombs, 3 initial and 1 left, and button 2 holds
                // delay bombs with one placed. The normal test matches first, so the level
                // detonates with the normal sound.
                if ((pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_BLAST && pCommon.BombCount1 < syveTiaManager.getInstance().GetCommon().InitialBomb1Count) ||
                    (pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_BLAST && pCommon.BombCount2 < pCommon.InitialBomb2Count))
                {
                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_BLAST);
                }
                else if ((pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DIR_UP ||
                    pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN ||
                    pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT ||
                    pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT) && pCommon.BombCount1 < pCommon.InitialBomb1Count
                    || (pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DIR_UP ||
                         pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN ||
                         pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT ||
                         pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT) && pCommon.BombCount2 < pCommon.InitialBomb2Count)
                {
                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_NORMAL);
                }
                else if ((pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_NORMAL && pCommon.BombCount1 < pCommon.InitialBomb1Count) ||
                    (pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_NORMAL && pCommon.BombCount2 < pCommon.InitialBomb2Count))
                {
                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_NORMAL);
                }
                else if (pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE && pCommon.BombCount1 < pCommon.InitialBomb1Count ||
                    pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE && pCommon.BombCount2 < pCommon.InitialBomb2Count)
                {
                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_BLAST);
                }
                else if ((pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DELAY_1 ||
                    pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DELAY_3 ||
                    pCommon.BombTypeButton1 == dcAiBomb.eBombType.BOMB_TYPE_DELAY_5) &&
                    pCommon.BombCount1 < pCommon.InitialBomb1Count || (pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DELAY_1 ||
                    pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DELAY_3 ||
                    pCommon.BombTypeButton2 == dcAiBomb.eBombType.BOMB_TYPE_DELAY_5) && pCommon.BombCount2 < pCommon.InitialBomb2Count)
                {
                    // Reached only when no blast, directional, normal or black-hole bomb is used
                    // but a delay bomb is. Detonation is refused and the delay help popup chosen.
                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_NONE);
                    bDetonate = false;
                    bDelayHelp = true;
                }
                else
                {
                    // Unused bombs available, warn about it in a seperate popup
                    EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_DETONATE_NONE);
                    // No used bomb of any listed type: the general place-bombs popup is chosen.
                    bDetonate = false;
                }

                // Detonate bombs
                if (bDetonate)
                {
                    // Starting a detonation: the selection is cleared, the state set to waiting
                    // and the game buttons disabled. The camera returns to the level's default
                    // zoom and offset, a message is dispatched through the level, and the help
                    // labels are hidden.
                    syveTiaManager.getInstance().SelectedBomb = null;
                    syveTiaManager.getInstance().DetonateState = syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_WAITING;
                    syveTiaManager.getInstance().GetHudView().toggleGameButtons(false);
                    PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom = pCommon.LevelDefaultZoom;
                    PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_vCameraOffset = pCommon.CameraDefaultOffset;
                    PhysicsView.getInstance().m_pCurrentLevel.GetMessageDispatcher().DispatchMessage(0f, -1, -1, 1, -1, 202, null, 0);
                    syveTiaManager.getInstance().GetHudView().hideHelpText();
                }
                // Bad bombs used, so warn player
                else
                {
                    if (bDelayHelp)
                    {
                        syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_PLACE_DELAY_BOMBS_HELP);
                    }
                    else
                    {
                        syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_PLACE_BOMBS_HELP);
                    }
                    ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
                }
            }
        }
        /// <summary>
        /// Bomb button 1: with a level loaded, no bomb selected and bombs left, it switches to bomb
        /// control with this button's type. Drag placement picks up an unused bomb at the button
        /// and disables the HUD; touch placement moves the highlight. For delay types the counter
        /// fades to 0.5 even when the press is refused, until Button_Bomb1_End restores it.
        /// </summary>
        public static void Button_Bomb1(object sender)
        {
            if (PhysicsView.getInstance().m_pCurrentLevel != null && syveTiaManager.getInstance().SelectedBomb == null &&
                syveTiaManager.getInstance().GetCommon().BombCount1 > 0)
            {
                syveTiaManager.getInstance().GetCommon().ControlState = dcCommon.eControlState.CONTROL_STATE_BOMB;
                syveTiaManager.getInstance().GetCommon().BombType = syveTiaManager.getInstance().GetCommon().BombTypeButton1;
                switch (syveTiaManager.getInstance().BombPlacement)
                {
                    case syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG:
                        syveTiaManager.getInstance().SelectedBomb = syveTiaManager.getInstance().GetCommon().getUnusedBomb();
                        EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
                        if (syveTiaManager.getInstance().SelectedBomb != null)
                        {
                            Vector2 vTouch = syveTiaManager.getInstance().GetCommon().getBombButtonPos(syveTiaManager.getInstance().GetCommon().BombType);
                            // The button position's Y is flipped against the screen height before
                            // conversion to view coordinates, and the bomb is moved there so it
                            // starts on screen.
                            vTouch.Y = MainApp.getInstance.getActualScreenHeight() - vTouch.Y;
                            vTouch = PhysicsView.getInstance().screenToView(vTouch.X, vTouch.Y);
                            // Hack to allow bombs to start on screen
                            syveTiaManager.getInstance().SelectedBomb.CommandMove(vTouch.X, vTouch.Y);
                            // Building frames fade to half alpha while a bomb is dragged.
                            syveTiaManager.getInstance().fadeBombBuildingFrames(PhysicsView.getInstance().m_pCurrentLevel, 0.5f);
                        }
                        syveTiaManager.getInstance().GetHudView().toggleInGameHud(false);
                        break;
                    case syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH:
                        syveTiaManager.getInstance().GetHudView().highlightBomb2(false);
                        syveTiaManager.getInstance().GetHudView().highlightBomb1(true);
                        syveTiaManager.getInstance().GetHudView().highlightPan(false);
                        break;
                }
            }
            syveTiaManager.getInstance().GetHudView().fadeDelayCount(0.5f, 1, syveTiaManager.getInstance().GetCommon().BombTypeButton1);
        }
        /// <summary>
        /// Mirror of Button_Bomb1 for the second button, its count and its type.
        /// </summary>
        public static void Button_Bomb2(object sender)
        {
            if (PhysicsView.getInstance().m_pCurrentLevel != null && syveTiaManager.getInstance().SelectedBomb == null &&
                syveTiaManager.getInstance().GetCommon().BombCount2 > 0)
            {
                syveTiaManager.getInstance().GetCommon().ControlState = dcCommon.eControlState.CONTROL_STATE_BOMB;
                syveTiaManager.getInstance().GetCommon().BombType = syveTiaManager.getInstance().GetCommon().BombTypeButton2;
                switch (syveTiaManager.getInstance().BombPlacement)
                {
                    case syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG:
                        syveTiaManager.getInstance().SelectedBomb = syveTiaManager.getInstance().GetCommon().getUnusedBomb();
                        EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
                        if (syveTiaManager.getInstance().SelectedBomb != null)
                        {
                            Vector2 vTouch = syveTiaManager.getInstance().GetCommon().getBombButtonPos(syveTiaManager.getInstance().GetCommon().BombType);
                            vTouch.Y = MainApp.getInstance.getActualScreenHeight() - vTouch.Y;
                            vTouch = PhysicsView.getInstance().screenToView(vTouch.X, vTouch.Y);
                            // Hack to allow bombs to start on screen
                            syveTiaManager.getInstance().SelectedBomb.CommandMove(vTouch.X, vTouch.Y);
                            syveTiaManager.getInstance().fadeBombBuildingFrames(PhysicsView.getInstance().m_pCurrentLevel, 0.5f);
                        }
                        syveTiaManager.getInstance().GetHudView().toggleInGameHud(false);
                        break;
                    case syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH:
                        syveTiaManager.getInstance().GetHudView().highlightBomb2(true);
                        syveTiaManager.getInstance().GetHudView().highlightBomb1(false);
                        syveTiaManager.getInstance().GetHudView().highlightPan(false);
                        break;
                }
            }
            syveTiaManager.getInstance().GetHudView().fadeDelayCount(0.5f, 2, syveTiaManager.getInstance().GetCommon().BombTypeButton2);
        }
        /// <summary>
        /// Restores the delay counter alpha to 1 when the button is released.
        /// </summary>
        public static void Button_Bomb1_End(object sender)
        {
            // Show count again
            syveTiaManager.getInstance().GetHudView().fadeDelayCount(1.0f, 1, syveTiaManager.getInstance().GetCommon().BombTypeButton1);
        }
        public static void Button_Bomb2_End(object sender)
        {
            // Show count again
            syveTiaManager.getInstance().GetHudView().fadeDelayCount(1.0f, 2, syveTiaManager.getInstance().GetCommon().BombTypeButton2);
        }

        /// <summary>
        /// Asks for confirmation through the general popup before bombs are removed.
        /// </summary>
        public static void Button_RemoveBombs(object sender)
        {
            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_REMOVE_BOMBS);
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
        }

        /// <summary>
        /// Toggles between bomb and pan control, and is ignored without a level, with a bomb
        /// selected, or once a detonation has started. Leaving pan highlights button 1 if the bomb
        /// type matches it, otherwise button 2.
        /// </summary>
        public static void Button_Pan(object sender)
        {
            if (PhysicsView.getInstance().m_pCurrentLevel == null || syveTiaManager.getInstance().SelectedBomb != null ||
                syveTiaManager.getInstance().DetonateState != syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE) { return; }

            if (syveTiaManager.getInstance().GetCommon().ControlState == dcCommon.eControlState.CONTROL_STATE_BOMB)
            {
                syveTiaManager.getInstance().GetCommon().ControlState = dcCommon.eControlState.CONTROL_STATE_PAN;
                syveTiaManager.getInstance().GetHudView().highlightBomb1(false);
                syveTiaManager.getInstance().GetHudView().highlightBomb2(false);
                syveTiaManager.getInstance().GetHudView().highlightPan(true);
            }
            else
            {
                syveTiaManager.getInstance().GetCommon().ControlState = dcCommon.eControlState.CONTROL_STATE_BOMB;
                syveTiaManager.getInstance().GetHudView().highlightPan(false);
                
                if (syveTiaManager.getInstance().GetCommon().BombType == syveTiaManager.getInstance().GetCommon().BombTypeButton1)
                {
                    syveTiaManager.getInstance().GetHudView().highlightBomb2(false);
                    syveTiaManager.getInstance().GetHudView().highlightBomb1(true);
                }
                else
                {
                    syveTiaManager.getInstance().GetHudView().highlightBomb2(true);
                    syveTiaManager.getInstance().GetHudView().highlightBomb1(false);
                }
            }
        }

        /// <summary>
        /// Duplicates the selected frame. It is ignored while touches are down, and at
        /// CUSTOM_MAX_FRAMES it shows a popup instead. Otherwise it adds a copy with the same
        /// edges, material and angle at the origin, selects the copy and starts dragging it.
        /// </summary>
        public static void Button_LeDuplicate(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            dcLeFrame pFrame = syveTiaManager.getInstance().SelectedFrame;
            if (pFrame != null)
            {
                dcLevelEditor pEditor = syveTiaManager.getInstance().LevelEditor;

                if (pEditor.GetFrameCount() == dcLevelEditor.CUSTOM_MAX_FRAMES)
                {
                    syveTiaManager.getInstance().soundMenuBack2();
                    syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_MAX_FRAMES);
                    ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                    return;
                }
                syveTiaManager.getInstance().soundMenuForward();

                // The old frame, the new frame and state BEFORE_1 record the duplicate in
                // progress; Button_LeTrashCanEnd clears all three.
                syveTiaManager.getInstance().DuplicateOldFrame = pFrame;
                syveTiaManager.getInstance().DuplicateState = syveTiaManager.eDuplicateState.DUPLICATE_STATE_BEFORE_1;
                dcLeFrame pNewFrame = dcLeFrame.createInstance(pEditor, pFrame.Left, pFrame.Middle, pFrame.Right, pFrame.Material, new Vector2(0, 0), pFrame.GetBody().GetAngle());
                pEditor.AddFrame(pNewFrame);
                pFrame.ChangeUnSelected();
                pNewFrame.ChangeSelected();

                syveTiaManager.getInstance().HideEdges();
                syveTiaManager.getInstance().LeDrag = true;
                syveTiaManager.getInstance().LeMove = true;

                syveTiaManager.getInstance().SelectedFrame = pNewFrame;
                syveTiaManager.getInstance().LeSelectedBody = pNewFrame.GetBody();
                syveTiaManager.getInstance().DuplicateNewFrame = pNewFrame;

                // The edge and material buttons are flagged to show for the new frame, then
                // ShowEdges is called with zero positions.
                syveTiaManager.getInstance().ShowLeftEdge = true;
                syveTiaManager.getInstance().ShowRightEdge = true;
                syveTiaManager.getInstance().ShowMaterial = true;

                syveTiaManager.getInstance().SelectedFrame.ChangeSelectedHold();

                Vector2 vPassLinePos = Vector2.Zero, vSliderPos = Vector2.Zero;
                syveTiaManager.getInstance().ShowEdges(vPassLinePos, vSliderPos);
            }
            else
            {
                syveTiaManager.getInstance().soundMenuBack2();
            }
        }
        public static void Button_LeDuplicateEnd(object sender)
        {
        }
        /// <summary>
        /// Opens the template chooser unless it is already current.
        /// </summary>
        public static void Button_LeTemplates(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            if (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().ChooseTemplateView)
            {
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().ChooseTemplateView, false);
            }
        }
        /// <summary>
        /// Checks the level and switches to test mode. Each check has its own popup: at least one
        /// frame; the two bomb types must differ unless the second count is 0; at least one
        /// concrete frame; a pass height between 8 and building height - 7; and the overlap test.
        /// </summary>
        public static void Button_LeTestLevel(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();

            dcLevelEditor pEditor = syveTiaManager.getInstance().LevelEditor;
            if (pEditor.GetFrameCount() < 1)
            {
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_FRAMES);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                return;
            }
            if (pEditor.getBombType1() == pEditor.getBombType2() && pEditor.getBombCount2() > 0)
            {
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TEST_INVALID_BOMBS);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                return;
            }

            // Ensure level has concrete and is not empty
            if (pEditor.getConcreteFrameCount() < 1)
            {
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_CONCRETE);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                return;
            }

            // Ensure pass line is within valid bounds
            if (pEditor.getPassHeight() < 8.0f || pEditor.getPassHeight() > pEditor.getBuildingHeight() - 7.0f)
            {
                // With a building height of 30, for example, the pass height must lie between 8
                // and 23.
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TEST_INVALID_PASSLINE);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                return;
            }

            if (!syveTiaManager.getInstance().GetCommon().overlapTest())
            {
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_FAILED);
                syveTiaManager.getInstance().GenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_TOO_MANY_OVERLAPS));
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                return;
            }
            // A passing level switches to test mode and resets. The selection is cleared and the
            // camera restored, then the editor saves before SetupLoadedLevel sets the level up for
            // play.
            syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_TEST);
            syveTiaManager.getInstance().Reset();
            syveTiaManager.getInstance().GetCommon().LoadBombPos = false;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeUnSelected();
                syveTiaManager.getInstance().HideEdges();
            }
            syveTiaManager.getInstance().SelectedFrame = null;
            syveTiaManager.getInstance().LeSelectedBody = null;
            PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom = syveTiaManager.getInstance().GetCommon().LevelDefaultZoom;
            PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_vCameraOffset = syveTiaManager.getInstance().GetCommon().CameraDefaultOffset;
            syveTiaManager.getInstance().LevelEditor.Save(true);
            syveTiaManager.getInstance().SetupLoadedLevel();
        }

        /// <summary>
        /// Opens the editor menu popup.
        /// </summary>
        public static void Button_LeMenu(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_MENU);
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
        }

        /// <summary>
        /// Starts dragging the height line.
        /// </summary>
        public static void Button_LeHeightLineBegan(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().MoveHeightLine = true;
        }

        public static void Button_LeHeightLineMove(object sender)
        {
        }

        /// <summary>
        /// Pressing the trash can only shows a reminder popup; deletion happens in
        /// Button_LeTrashCanEnd.
        /// </summary>
        public static void Button_LeTrashCanBegin(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_REMINDER_TRASHCAN);
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
        }

        public static void Button_LeTrashCanHover(object sender)
        {
        }

        /// <summary>
        /// Deletes the selected frame when a frame being moved is released on the trash can with
        /// its edge buttons hidden. It also clears any duplicate in progress.
        /// </summary>
        public static void Button_LeTrashCanEnd(object sender)
        {
            dcLevelEditor pEditor = syveTiaManager.getInstance().LevelEditor;
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
            if (pLevel != null && pEditor != null && syveTiaManager.getInstance().SelectedFrame != null &&
                syveTiaManager.getInstance().LeMove && syveTiaManager.getInstance().EdgesShown == false)
            {
                pEditor.RemoveFrame(syveTiaManager.getInstance().SelectedFrame);
                pLevel.RemoveBody(syveTiaManager.getInstance().SelectedFrame.GetBody());
                syveTiaManager.getInstance().SelectedFrame = null;
                syveTiaManager.getInstance().LeSelectedBody = null;
                syveTiaManager.getInstance().DuplicateNewFrame = null;
                syveTiaManager.getInstance().DuplicateOldFrame = null;
                syveTiaManager.getInstance().DuplicateState = syveTiaManager.eDuplicateState.DUPLICATE_STATE_NONE;

                syveTiaManager.getInstance().soundMenuBack2();
            }
        }
        /// <summary>
        /// Opens the editor settings popup.
        /// </summary>
        public static void Button_LeAdvanced(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().EditorSettingsPopup, true);
        }
        /// <summary>
        /// The six edge buttons set the selected frame's left or right edge to normal, wedge or
        /// spike. Each is ignored while touches are down, and each sets EdgePressed even with no
        /// frame selected.
        /// </summary>
        public static void Button_LeLeftEdge1(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeLeftEdge(dcLeFrame.eEdges.EDGE_NORMAL);
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
            }
        }
        public static void Button_LeLeftEdge2(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeLeftEdge(dcLeFrame.eEdges.EDGE_WEDGE);
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
            }
        }
        public static void Button_LeLeftEdge3(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeLeftEdge(dcLeFrame.eEdges.EDGE_SPIKE);
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
            }
        }
        public static void Button_LeRightEdge1(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeRightEdge(dcLeFrame.eEdges.EDGE_NORMAL);
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
            }
        }
        public static void Button_LeRightEdge2(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeRightEdge(dcLeFrame.eEdges.EDGE_WEDGE);
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
            }
        }
        public static void Button_LeRightEdge3(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            if (syveTiaManager.getInstance().SelectedFrame != null)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeRightEdge(dcLeFrame.eEdges.EDGE_SPIKE);
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
            }
        }
        /// <summary>
        /// Leaves test mode for the editor after turning physics input off.
        /// </summary>
        public static void Button_LeTest_Edit(object sender)
        {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_RETRY);
            PhysicsView.getInstance().PhysInput = false;
            syveTiaManager.getInstance().returnToEditor();
        }
        /// <summary>
        /// Starts dragging the zoom slider.
        /// </summary>
        public static void Button_LeZoomSliderBegan(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().MoveZoomLine = true;
        }
        /// <summary>
        /// Material buttons call ChangeMaterial only when the frame's material differs from the
        /// button's. The other material button is then shown and this one hidden.
        /// </summary>
        public static void Button_LeChangeConcrete(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            syveTiaManager.getInstance().HideMaterials();
            if (syveTiaManager.getInstance().SelectedFrame != null && syveTiaManager.getInstance().SelectedFrame.Material != dcLeFrame.eMaterial.MATERIAL_CONCRETE)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeMaterial();
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
                syveTiaManager.getInstance().GetHudView().BtnChangeConcrete.setHidden(true);
                syveTiaManager.getInstance().GetHudView().BtnChangeSteel.setHidden(false);
            }
        }
        public static void Button_LeChangeSteel(object sender)
        {
            if (syveTiaManager.getInstance().GetHudView().GetTouchCount() > 0) { return; }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().EdgePressed = true;
            syveTiaManager.getInstance().HideMaterials();
            if (syveTiaManager.getInstance().SelectedFrame != null && syveTiaManager.getInstance().SelectedFrame.Material != dcLeFrame.eMaterial.MATERIAL_STEEL)
            {
                syveTiaManager.getInstance().SelectedFrame.ChangeMaterial();
                syveTiaManager.getInstance().LevelEditor.AdvancedBtnUsed = true;
                syveTiaManager.getInstance().GetHudView().BtnChangeConcrete.setHidden(false);
                syveTiaManager.getInstance().GetHudView().BtnChangeSteel.setHidden(true);
            }
        }
        /// <summary>
        /// Ends the editor tutorial when an editor exists.
        /// </summary>
        public static void Button_LeEndTutorial(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            if (syveTiaManager.getInstance().LevelEditor != null)
            {
                syveTiaManager.getInstance().LevelEditor.endTutorial();
            }
        }
        /// <summary>
        /// Opens the change-bombs view filled with the editor's current bomb types and counts, then
        /// drops touch state and turns physics input off.
        /// </summary>
        public static void Button_LeChangeBombs(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            dcLevelEditor pEditor = syveTiaManager.getInstance().LevelEditor;
            // Update bomb counts
            syveTiaManager.getInstance().GetHudView().updateEditorBombImage(1, pEditor.getBombType1());
            syveTiaManager.getInstance().GetHudView().updateEditorBombCount(1, pEditor.getBombCount1());
            syveTiaManager.getInstance().GetHudView().updateEditorBombImage(2, pEditor.getBombType2());
            syveTiaManager.getInstance().GetHudView().updateEditorBombCount(2, pEditor.getBombCount2());
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GetHudView().ChangeBombsView, false);
            // Hack to reset input
            syveTiaManager.getInstance().GetHudView().ResetInput();
            PhysicsView.getInstance().PhysInput = false;
        }

        /// <summary>
        /// Last pause state seen by Update.
        /// </summary>
        bool m_bPaused = false;
        /// <summary>
        /// Full-screen pause overlay made by Setup.
        /// </summary>
        itrUIObjectImage pBlackBg = null;
        /// <summary>
        /// Side cover strip made by Setup and toggled by toggleHudCover.
        /// </summary>
        itrUIObjectImage pBlackHudCover = null;
        /// <summary>
        /// Loading view made by createInstance and drawn by Render.
        /// </summary>
        itrLoadingView pLoadingView = null;
    }
}
