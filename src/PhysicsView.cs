/*
 * Owns the physics level being played and drives a per-frame state machine for startup loading,
 * level fade-out, reload, fade-in and unloading. Each update steps the level and advances the game
 * manager by the fixed time step, or by 0 while paused, then the audio manager, and then acts on
 * the current state. Render draws the level through its camera, either straight to the screen or
 * into MainApp's render target. Touches go to the HUD first and, in the normal state, are
 * converted to view coordinates for the level and game manager. setup must run before update so
 * that the time step and loading state are set.
 */
using System;
using ELVEVIO;

using Box2D.XNA;

using XNAColor = Microsoft.Xna.Framework.Color;

namespace Implode
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Graphics;


    public class PhysicsView : itrBaseView
    {
        /// <summary>
        /// True draws each frame straight to the back buffer; false draws it into MainApp's render
        /// target and then shows the HUD loading view on screen.
        /// </summary>
        private bool m_bSwapBuffers = true;
        /// <summary>
        /// Controls whether touches reach the level and game manager; m_bHudInput controls the HUD,
        /// which is reset instead when it is off.
        /// </summary>
        private bool m_bPhysInput = true;
        private bool m_bHudInput = true;

        /// <summary>
        /// Startup: setup sets STATE_LOADING, and the next update moves to STATE_LOADING_NOW, which
        /// calls EngineManager.SetupLong on every update until setState or a level setter changes
        /// the state. Level change: FADE_OUT waits for the game manager's LoadStart, LOAD_LEVEL
        /// unloads and loads, load sets FADE_IN, and FADE_IN waits for LoadEnd before returning to
        /// NORMAL. Touches are handled only in NORMAL.
        /// </summary>
        public enum eGameState
        {
            STATE_LOADING = 0, //initial call
            STATE_LOAD_SKIP_FRAME,
            STATE_LOADING_NOW,
            STATE_NORMAL, //running normally
            STATE_LOAD_LEVEL,
            STATE_UNLOAD_LEVEL,
            STATE_FADE_IN,
            STATE_FADE_OUT,
        };
        private static PhysicsView g_instance = null;

        private const int kIterations = 10;
        private const int kCameraOffsetFactor = 3;
        private const int kCameraSpeed = 10;		//	camera lerping speed
        private const float kCameraMinimumMovement = 0.05f;

        private eGameState m_eGameState = eGameState.STATE_NORMAL;	

        private itlSettings m_settings = new itlSettings();
        
        private int m_iRandomSeed;	
        public itlPhysicsLevel m_pCurrentLevel;

        /// <summary>
        /// Hash of the level last passed to load; restartLevel queues it again.
        /// </summary>
        private uint m_iLevelHash;

        /// <summary>
        /// Visible world rectangle, recomputed on every Render from the camera, or from half the
        /// screen size when no level is loaded.
        /// </summary>
        public AABB m_screenAABB = new AABB();

        private int m_iTargetFramesPerSec;
        /// <summary>
        /// Milliseconds per frame, set in setup; 30 frames per second gives 1000 / 30 = 33.33 ms,
        /// and update passes this to the game manager in place of measured time.
        /// </summary>
        private float m_fTargetTimeStepMS;

        /// <summary>
        /// Pending level hash, set by setLoadLevelHash or restartLevel and used in
        /// STATE_LOAD_LEVEL.
        /// </summary>
        private uint m_iLoadNewLevelName;
        private int m_iTotalLevels = 0;     //NTS: actually the number of levels minus 1

        /// <summary>
        /// Zero rotation, so the world matrix is just the camera translation; m_hudRotMat is a
        /// quarter turn about Z.
        /// </summary>
        Matrix m_rotMat = Matrix.CreateRotationZ(0);
        public Matrix m_hudRotMat = Matrix.CreateRotationZ(MathHelper.PiOver2);

        public DisplayOrientation m_eOrientation = DisplayOrientation.LandscapeLeft;

        //Touch Vars
        float m_fAccelRotation = 0.0f;
        /// <summary>
        /// Seconds between the last press or move and the release.
        /// </summary>
        float m_fTouchTimeStampDiff = 0.0f;
        /// <summary>
        /// DateTime ticks, in 100 ns units, of the last press or move on any touch.
        /// </summary>
        long m_lTouchPrevTicks = 0;

        public PhysicsView()
        {

        }
        //End Touch Vars
        private bool m_bUnloadLevel = false;
        private bool m_bResetVars = false;
        private bool m_bDisableInput = false;

        public bool SwapBuffers
        {
            get { return m_bSwapBuffers; }
            set { m_bSwapBuffers = value; }
        }
        public bool DisableInput
        {
            set { m_bDisableInput = value; }
            get { return m_bDisableInput; }
        }
        public bool PhysInput
        {
            set { m_bPhysInput = value; }
            get { return m_bPhysInput; }
        }
        public bool HudInput
        {
            set { m_bHudInput = value; }
            get { return m_bHudInput; }
        }
        public int TotalLevelCount
        {
            set
            {
                m_iTotalLevels = value;
            }
            get
            {
                return m_iTotalLevels;
            }
        }

        /// <summary>
        /// Set by load when the loaded hash equals the engine's menu hash.
        /// </summary>
        private bool m_bIsInMenu = false;

        public AABB ScreenAABB
        {
            get { return m_screenAABB; }
        }
        public float AccelRotation
        {
            get
            {
                return m_fAccelRotation;
            }
        }
        public float TargetTimeStepMS
        {
            get
            {
                return m_fTargetTimeStepMS;
            }
        }
        public float TouchTimeStampDiff
        {
            get { return m_fTouchTimeStampDiff; }
        }

        public static PhysicsView getInstance()
        {
            return g_instance;
        }
        public static PhysicsView createInstance(Rectangle pFrame)
        {
            PhysicsView pView = new PhysicsView();
            if (pView == null)
                return pView;

            g_instance = pView;

            return pView;
        }

        /// <summary>
        /// Physics stays paused if the app resumes during FADE_OUT or LOAD_LEVEL, so a level swap
        /// already under way does not restart the simulation of the level being left.
        /// </summary>
        public override void resume()
        {
            base.resume();

            if (m_eGameState != eGameState.STATE_FADE_OUT
              && m_eGameState != eGameState.STATE_LOAD_LEVEL)
            {
                EngineManager.Instance.GetGameManager().ResumePhysics();
            }
        }
        public override void suspend()
        {
            base.suspend();

            EngineManager.Instance.GetGameManager().PausePhysics();
        }
        public override void close()
        {
            return;
        }


        public override void onDeviceButtonBack()
        {
            EngineManager.Instance.GetGameManager().onDeviceButtonBack();
        }

        public void onDeviceOrientationChanged(DisplayOrientation orientation)
        {
        }

        /// <summary>
        /// Outside STATE_NORMAL the HUD input is reset and nothing else happens, and bValid is left
        /// as the caller passed it. Otherwise bValid is cleared and the HUD gets the touches first.
        /// If the HUD claims them, the level's MouseDown is skipped, but the game manager still
        /// receives the press with its handled flag set.
        /// </summary>
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            if (m_eGameState != eGameState.STATE_NORMAL)
            {
                if (EngineManager.Instance.GetHud() != null)
                {
                    EngineManager.Instance.GetHud().ResetInput();
                }
                return;
            }
            bool bHUDValid = false;
            bValid = false;

            if (m_bHudInput)
            {
                EngineManager.Instance.GetHud().HandleInputBegan(touches, ref bValid);
                EngineManager.Instance.GetHud().HandleInputPersist(touches, ref bHUDValid);
            }
            else
            {
                EngineManager.Instance.GetHud().ResetInput();
            }

            if (m_bPhysInput)
            {
                int iIndex = 0;
                int iCount = touches.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    TouchLocation touch = touches[i];

                    if (touch.State == TouchLocationState.Pressed && m_pCurrentLevel != null)
                    {
                        Vector2 pos = touch.Position;
                        // The touch is remapped by a quarter turn before conversion: x becomes
                        // screen width minus touch Y and y becomes touch X, so on a 480-wide
                        // screen a touch at (100, 50) becomes (430, 100).
                        Vector2 viewPos = ConvertScreenToView(((MainApp.getInstance.getActualScreenWidth() - pos.Y)), (pos.X));

                        bool bTouchValid = false;
                        if (!bValid)
                            bTouchValid = m_pCurrentLevel.MouseDown(m_settings, viewPos, touch);

                        m_lTouchPrevTicks = DateTime.Now.Ticks;

                        EngineManager.Instance.GetGameManager().MouseDown(new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X),
                            viewPos, bTouchValid || bValid, touch, iIndex);

                        //	for swipes...
                        m_pCurrentLevel.swipeMouseDown(viewPos);
                    }
                    // Counts every touch, not only pressed ones, so the index passed on is the
                    // touch's position in the collection.
                    iIndex++;
                }
            }
        }
        /// <summary>
        /// Same gating as HandleInputBegan; moved touches go to the level, its swipe tracking and
        /// the game manager, and refresh the timestamp.
        /// </summary>
        public override void HandleInputMove(TouchCollection touches)
        {
            if (m_eGameState != eGameState.STATE_NORMAL)
            {
                if (EngineManager.Instance.GetHud() != null)
                {
                    EngineManager.Instance.GetHud().ResetInput();
                }
                return;
            }
            if (m_bHudInput)
            {
                EngineManager.Instance.GetHud().HandleInputMove(touches);
            }
            else
            {
                EngineManager.Instance.GetHud().ResetInput();
            }

            if (m_bPhysInput)
            {
                int iIndex = 0;
                int iCount = touches.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    TouchLocation touch = touches[i];

                    if (touch.State == TouchLocationState.Moved && m_pCurrentLevel != null)
                    {
                        Vector2 pos = touch.Position;
                        
                        m_lTouchPrevTicks = DateTime.Now.Ticks;

                        Vector2 viewPos = ConvertScreenToView((MainApp.getInstance.getActualScreenWidth() - pos.Y), (pos.X));
                        m_pCurrentLevel.MouseMove(viewPos, touch);

                        //	for swipes...
                        m_pCurrentLevel.swipeMouseMove(viewPos);

                        EngineManager.Instance.GetGameManager().MouseMove(new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X), viewPos, touch, iIndex);
                    }
                    iIndex++;
                }
            }
        }
        /// <summary>
        /// Same gating again; released touches go to the level, its swipe tracking and then the
        /// game manager.
        /// </summary>
        public override void HandleInputEnd(TouchCollection touches)
        {
            if (m_eGameState != eGameState.STATE_NORMAL)
            {
                if (EngineManager.Instance.GetHud() != null)
                {
                    EngineManager.Instance.GetHud().ResetInput();
                }
                return;
            }

            if (m_bHudInput)
            {
                EngineManager.Instance.GetHud().HandleInputEnd(touches);
            }
            else
            {
                EngineManager.Instance.GetHud().ResetInput();
            }

            if (m_bPhysInput)
            {
                int iIndex = 0;
                int iCount = touches.Count;
                for (int i = 0; i < iCount; ++i)
                {
                    TouchLocation touch = touches[i];

                    if (touch.State == TouchLocationState.Released && m_pCurrentLevel != null)
                    {
                        Vector2 pos = touch.Position;

                        // Seconds since the last stamp, so 5,000,000 ticks give 0.5 s. The stamp
                        // is shared by all touches, so with several fingers it measures from
                        // whichever one last pressed or moved.
                        m_fTouchTimeStampDiff = (float)TimeSpan.FromTicks(DateTime.Now.Ticks - m_lTouchPrevTicks).TotalSeconds;

                        Vector2 viewPos = ConvertScreenToView((MainApp.getInstance.getActualScreenWidth() - pos.Y), pos.X);
                        m_pCurrentLevel.MouseUp(viewPos, touch);

                        //	for swipes...
                        m_pCurrentLevel.swipeMouseUp(viewPos);

                        EngineManager.Instance.GetGameManager().MouseUp(new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X),
                            viewPos, touch, iIndex);
                    }
                    iIndex++;
                }
            }
        }
        /// <summary>
        /// Persistent touches get no handling in this view.
        /// </summary>
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {

        }
        /// <summary>
        /// Needs a loaded level. The camera is updated first so the bounds use this frame's center
        /// and zoom. Each bound is the center plus or minus half the screen times the zoom, so
        /// center (10, 5), half width 240 and zoom 0.1 give x from -14 to 34. The world matrix then
        /// moves the camera center to the origin.
        /// </summary>
        private void updateScreenBounds()
        {
            itlCamera pCamera = m_pCurrentLevel.GetCamera();
            pCamera.updateCamera(m_pCurrentLevel);

            m_screenAABB.lowerBound.X = pCamera.m_viewCenter.X - (MainApp.getInstance.getScreenWidthHalf() * pCamera.m_fCameraZoom);
            m_screenAABB.lowerBound.Y = pCamera.m_viewCenter.Y - (MainApp.getInstance.getScreenHeightHalf() * pCamera.m_fCameraZoom);
            m_screenAABB.upperBound.X = pCamera.m_viewCenter.X + MainApp.getInstance.getScreenWidthHalf() * pCamera.m_fCameraZoom;
            m_screenAABB.upperBound.Y = pCamera.m_viewCenter.Y + (MainApp.getInstance.getScreenHeightHalf() * pCamera.m_fCameraZoom);

            Matrix trans = Matrix.CreateTranslation(-m_pCurrentLevel.GetCamera().m_viewCenter.X, -m_pCurrentLevel.GetCamera().m_viewCenter.Y, 0f);
            MainApp.getInstance.getEffect.World = Matrix.Multiply(trans, m_rotMat);
        }

        /// <summary>
        /// The game manager gets the fixed time step rather than measured time, and 0 while paused
        /// so it does not advance; with no level loaded it is still updated every frame.
        /// </summary>
        public void update()
        {
            if (m_pCurrentLevel != null)
            {
                m_pCurrentLevel.Step(m_settings, 0.0f, 0.0f);
                // still call game manager update
                // GM has used timestep to update
                if (!m_settings.Pause)
                    EngineManager.Instance.GetGameManager().Update(m_fTargetTimeStepMS);
                else
                    EngineManager.Instance.GetGameManager().Update(0);
                if (m_pCurrentLevel != null)
                {
                    EngineManager.Instance.GetAudioManager().Update(m_pCurrentLevel.GetCamera());
                }
                else
                {
                    EngineManager.Instance.GetAudioManager().Update(null);
                }
            }
            else  
            {
                EngineManager.Instance.GetGameManager().Update(m_fTargetTimeStepMS);
                // Only SetupLong creates the audio manager, so during the first loading updates it
                // can still be null.
                if (EngineManager.Instance.GetAudioManager() != null)
                {
                    EngineManager.Instance.GetAudioManager().Update(null);
                }
            }
            switch(m_eGameState)
            {
                // Passing through this extra state means one whole update goes by before the heavy
                // SetupLong call.
                case eGameState.STATE_LOADING:
                {
                    m_eGameState = eGameState.STATE_LOADING_NOW;
                }
                break;

                case eGameState.STATE_LOADING_NOW:
                    EngineManager.Instance.SetupLong();
                    break;

                case eGameState.STATE_FADE_OUT:
                {
                    // Polled on every update until the game manager reports it is ready; the music
                    // fade-out starts only once, on the frame the state moves on.
                    if( EngineManager.Instance.GetGameManager().LoadStart() == true)
                    {
                        EngineManager.Instance.GetAudioManager().initFadeOutMusic();
                        m_eGameState = eGameState.STATE_LOAD_LEVEL;
                    }
                }
                break;

                case eGameState.STATE_FADE_IN:
                {
                    // Same polling for LoadEnd, after which STATE_NORMAL lets input through again.
                    if (EngineManager.Instance.GetGameManager().LoadEnd() == true)
                    {
                        EngineManager.Instance.GetAudioManager().initFadeInMusic();
                        m_eGameState = eGameState.STATE_NORMAL;
                    }
                }
                break;

                // The old level is unloaded before the game manager is reset and the new level is
                // loaded; load sets STATE_FADE_IN, so this case runs for one update.
                case eGameState.STATE_LOAD_LEVEL:
                {
                    unload();
                    EngineManager.Instance.GetGameManager().Reset();
                    load(m_iLoadNewLevelName);
                }
                break;

                // Leaves no level loaded, so later updates take the no-level branch and Render
                // draws only the game manager.
                case eGameState.STATE_UNLOAD_LEVEL:
                {
                    unload();
                    m_bUnloadLevel = false;
                    m_eGameState = eGameState.STATE_NORMAL;
                }
                break;

                default:
                    break;
            }
        }

        private void stepPhysics()
        {
            m_pCurrentLevel.Step(m_settings, 0.0f, 0.0f);
        }
		public void setState(eGameState eState)
		{
			m_eGameState = eState;
		}
        
        /// <summary>
        /// With a level loaded, m_bSwapBuffers picks the target: on-screen mode clears the back
        /// buffer and then computes bounds, while off-screen mode computes bounds before switching
        /// to MainApp's render target.
        /// </summary>
        public override void Render()
        {
            if (m_pCurrentLevel != null)
            {

               
                if (m_bSwapBuffers)
                {
                    MainApp.graphics.GraphicsDevice.SetRenderTarget(null);
                    MainApp.graphics.GraphicsDevice.Clear(XNAColor.White);
                    updateScreenBounds();
                }
                else
                {
                    updateScreenBounds();
					MainApp.graphics.GraphicsDevice.SetRenderTarget(MainApp.getInstance.getRenderTarget);
					MainApp.graphics.GraphicsDevice.Clear(XNAColor.White);

				 }
				
				//hard braw our transition image to fit into the magnifier
				if (syveTiaManager.getInstance().ShouldRenderMagnifier)
				{
					// Clears the current target to blue, then sends the level and game manager
					// drawing into MainApp's render target for the magnifier.
					MainApp.graphics.GraphicsDevice.Clear(XNAColor.Blue);
					MainApp.graphics.GraphicsDevice.SetRenderTarget(MainApp.getInstance.getRenderTarget);
				}

                m_pCurrentLevel.render();
                EngineManager.Instance.GetGameManager().Render();

                // In off-screen mode the frame just drawn stays in the render target; the screen
                // is cleared, and the HUD loading view is unhidden, set to alpha 0 and rendered.
                if (!m_bSwapBuffers)
				{
					MainApp.graphics.GraphicsDevice.SetRenderTarget(null);
					MainApp.graphics.GraphicsDevice.Clear(XNAColor.White);

                    // draw last buffer image
                    syveTiaManager.getInstance().GetHudView().LoadingView.setHidden(false);
                    syveTiaManager.getInstance().GetHudView().LoadingView.setAlpha(0);
                    syveTiaManager.getInstance().GetHudView().LoadingView.Render();
				}
            }
            else
            {
				// With no level, the orthographic projection spans 24 units each way on one axis
				// and 24 times the aspect ratio on the other. The Y extent is passed as left/right
				// and the X extent as bottom/top, which swaps the axes. The screen rectangle
				// becomes half the screen size around the origin, and the world matrix is just
				// m_rotMat.
				MainApp.graphics.GraphicsDevice.Clear(XNAColor.White);

                float aspectRatio = MainApp.getInstance.getActualScreenWidth() / MainApp.getInstance.getActualScreenHeight();
                Vector2 extents = new Vector2(aspectRatio * 24.0f, 24.0f);

                Vector2 lower = -extents;
                Vector2 upper = extents;

                MainApp.getInstance.getEffect.Projection =  Matrix.CreateOrthographicOffCenter(lower.Y, upper.Y, lower.X, upper.X, 0f, 1f );

                m_screenAABB.lowerBound.X = -MainApp.getInstance.getScreenWidthHalf();
                m_screenAABB.lowerBound.Y = -MainApp.getInstance.getScreenHeightHalf();
                m_screenAABB.upperBound.X = MainApp.getInstance.getScreenWidthHalf();
                m_screenAABB.upperBound.Y = MainApp.getInstance.getScreenHeightHalf();

                Matrix trans = Matrix.CreateTranslation(0f, 0f, 0f);
                Matrix finalTrans = Matrix.Multiply(trans, m_rotMat);
                MainApp.getInstance.getEffect.World = finalTrans;

                EngineManager.Instance.GetGameManager().Render();
            }
        }

        /// <summary>
        /// A call that matches the current pause state returns early, so repeated calls do not
        /// restart music fades. When bFadeMusic is set and the audio manager exists, music fades
        /// out on pause and back in on unpause.
        /// </summary>
        public void togglePause(bool bPaused, bool bFadeMusic)
        {
            if (m_settings.Pause == bPaused)
                return;
            m_settings.Pause = bPaused;
            if (bFadeMusic == true)
            {
                if (bPaused == true)
                {
                    if (EngineManager.Instance.GetAudioManager() != null)
                    {
                        EngineManager.Instance.GetAudioManager().initFadeOutMusic();
                    }
                }
                else
                {
                    if (EngineManager.Instance.GetAudioManager() != null)
                    {
                        EngineManager.Instance.GetAudioManager().initFadeInMusic();
                    }
                }
            }
        }

        /// <summary>
        /// Uses only the seconds within the minute and the milliseconds, so the value runs from 0
        /// to 59999 and drops back each minute; 12.345 s past the minute gives 12345.
        /// </summary>
        private UInt32 getCurrTimeMS()
        {
            DateTime dt = System.DateTime.Now;
            UInt32 iTimeMS = 0;
            iTimeMS = (UInt32)((dt.Second * 1000) + dt.Millisecond);
            return iTimeMS;
        }

        public bool getPaused()
        {
            return m_settings.Pause;
        }
        public float getTimeStepMS()
        {
            return m_fTargetTimeStepMS;
        }
        public uint getLevelHash()
        {
            return m_iLevelHash;
        }
        public itlPhysicsMaterial getMaterial(int materialIndex)
        {
            return m_pCurrentLevel.getMaterial(materialIndex);
        }
        /// <summary>
        /// Needs a loaded level. An index of -1, or one not below the level's material count, gives
        /// -1, so with 4 materials index 4 gives -1.
        /// </summary>
        public int getMaterialTexture(int materialIndex)
        {
            int texture = -1;
            if ((materialIndex != -1) && (materialIndex < m_pCurrentLevel.getMaterialCount()))
                texture = m_pCurrentLevel.getMaterial(materialIndex).Texture;
            return texture;
        }
        public bool isNormalState()
        {
            return (m_eGameState == eGameState.STATE_NORMAL);
        }

        public void turnOnFadeIn() 
        {
            m_eGameState = eGameState.STATE_FADE_IN;
        }
        
        //============================================================
        //	-load level-
        //============================================================
        public void setup(int iFramesPerSec)
        {
            // Called from EngineManager.Setup: clears any pending level and the level, input and
            // buffering flags, and ends in STATE_LOADING so that the next update starts the
            // startup load.
            m_iLoadNewLevelName = 0;      // level name which should be loaded next time in MainMenu()

            m_iRandomSeed = (int)DateTime.Now.Ticks;

            m_iTargetFramesPerSec = iFramesPerSec;
            // iFramesPerSec must be positive; EngineManager.createInstance rejects other rates
            // before they reach this call.
            m_fTargetTimeStepMS = (1000.0f / iFramesPerSec);		        /**< Time step - One FrameSleepTime(millisecs) */

            m_pCurrentLevel = null;
            m_bUnloadLevel = false;
            m_bSwapBuffers = true;

            setAlpha(1);

            m_bPhysInput = true;
            m_bHudInput = true;

            m_eGameState = eGameState.STATE_LOADING;
        }

        /// <summary>
        /// The level is loaded through the physics library and read back from its CurrentLevel.
        /// Only five settings fields are copied, so the pause flag in m_settings carries over.
        /// Whether or not a level came back, input is re-enabled, the state becomes STATE_FADE_IN
        /// and the checkpoint flag is cleared.
        /// </summary>
        private void load(uint iLevelHash)
        {
            if (iLevelHash != EngineManager.Instance.g_iMenuHash)
                m_bIsInMenu = false;
            else
                m_bIsInMenu = true;

            m_iLevelHash = iLevelHash;
            EngineManager.Instance.GetPhysicsLibrary().loadLevel(iLevelHash);
            m_pCurrentLevel = EngineManager.Instance.GetPhysicsLibrary().CurrentLevel;

            if (m_pCurrentLevel != null)
            {
                itlSettings pSettings = EngineManager.Instance.GetPhysicsLibrary().getSettings(m_pCurrentLevel.getSettingsIndex());
                if (pSettings != null)
                {
                    m_settings.Hz = pSettings.Hz;
                    m_settings.MouseJointDampening = pSettings.MouseJointDampening;
                    m_settings.MouseJointMaxForce = pSettings.MouseJointMaxForce;
                    m_settings.Iterations = pSettings.Iterations;
                    m_settings.SingleStep = pSettings.SingleStep;
                }

                m_pCurrentLevel.onDeviceOrientationChanged(m_eOrientation);                
            }

            m_bDisableInput = false;
            m_eGameState = eGameState.STATE_FADE_IN;
            EngineManager.Instance.GetGameManager().LevelLoad();
            EngineManager.Instance.g_bReloadCheckpoint = false;
            if (EngineManager.Instance.GetHud() != null)
            {
                EngineManager.Instance.GetHud().ResetInput();
            }
        }

        /// <summary>
        /// The game manager unloads first. Sprite textures, apart from the one the game manager
        /// asks to keep, are unloaded only when a checkpoint is not being reloaded, so a checkpoint
        /// reload keeps them. load clears that flag, so it covers a single unload-load cycle.
        /// </summary>
        public void unload()
        {
            EngineManager.Instance.GetGameManager().LevelUnload();
            if (EngineManager.Instance.g_bReloadCheckpoint == false)
            {
                EngineManager.Instance.GetSpriteLibrary().unloadTextures(EngineManager.Instance.GetGameManager().getSkippedUnloadTexture());
            }
            EngineManager.Instance.GetPhysicsLibrary().levelUnload();
            m_pCurrentLevel = null;
        }

        /// <summary>
        /// Queues the current level again through the normal fade-out path.
        /// </summary>
        public void restartLevel()
        {
            m_iLoadNewLevelName = m_iLevelHash;
            m_eGameState = eGameState.STATE_FADE_OUT;
        }
        /// <summary>
        /// Queues a level and starts the fade-out; the load itself happens in later updates.
        /// </summary>
        public void setLoadLevelHash(uint iLevelHash, bool bResetVars)
        {
            m_iLoadNewLevelName = iLevelHash;
            m_bResetVars = bResetVars;
            m_eGameState = eGameState.STATE_FADE_OUT;
        }
        // -convert-  
        public Vector2 ConvertScreenToWorld(int x, int y)
        {
            // Needs a loaded level for the zoom. u runs from 0 to 1 left to right, and v is
            // flipped so that 0 is the bottom. The result interpolates between the negative and
            // positive extents scaled by the zoom. On an 800×480 screen at zoom 1, (400, 240) maps
            // to (0, 0) and (0, 480) maps to (-40, -24).
            float w = MainApp.getInstance.getActualScreenWidth();
            float h = MainApp.getInstance.getActualScreenHeight();
            float u = Convert.ToSingle(x) / w;
            float v = (h - Convert.ToSingle(y)) / h;

            float aspectRatio = w / h;
            Vector2 extents = new Vector2(aspectRatio * 24.0f, 24.0f);
            extents *= getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom;	//	zoom

            Vector2 lower = -extents;
            Vector2 upper = extents;
            Vector2 pw = new Vector2(((1.0f - u) * lower.X + u * upper.X), ((1.0f - v) * lower .Y + v * upper.Y));
            return pw;
        }
        /// <summary>
        /// Coordinates are truncated to whole pixels, then the world point is turned a quarter turn
        /// about Z, so (x, y) becomes (-y, x). It is then offset by the camera center, read from
        /// the translation row; world (2, 3) with center (10, 20) gives (7, 22).
        /// </summary>
        public Vector2 ConvertScreenToView(float x, float y)
        {
            Vector2 pos = ConvertScreenToWorld((int)x, (int)y);
            Matrix thetrans = Matrix.CreateTranslation(pos.X, pos.Y, 0f);
            Matrix thezRot = Matrix.CreateRotationZ(MathHelper.PiOver2);
            
            thezRot = Matrix.Multiply(thetrans, thezRot);

            thetrans.Translation = new Vector3(getInstance().m_pCurrentLevel.GetCamera().m_viewCenter.X, getInstance().m_pCurrentLevel.GetCamera().m_viewCenter.Y, 0f);

            thezRot = Matrix.Multiply(thezRot, thetrans);
            return new Vector2(thezRot.M41,thezRot.M42);
        }
        public Vector2 screenToView(float x, float y)
        {
            return ConvertScreenToView(x, y);
        }
    }
}
