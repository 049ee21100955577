using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    /// <summary>
    /// The game host. It creates the engine and the game, then each frame passes the touches and
    /// the Back button to the views, runs PhysicsView's update (which runs SetupLong and the load
    /// state machine) and draws through PhysicsView. The back buffer is the phone's 800x480
    /// landscape screen; the game lays out in portrait, so the "actual screen" width is 480 and
    /// the height 800.
    /// </summary>
    public class MainApp : Game
    {
        public enum eMainAppState
        {
            MAINAPP_STATE_NORMAL
        }

        public const int FRAME_RATE = 30;

        // Half the view width in world units at zoom 1; the camera's projection is built on it.
        private const float WORLD_VIEW_HALF_WIDTH = 24.0f;

        public static GraphicsDeviceManager graphics;
        // true: the network features reach the level-share server.
        public static bool bNetworkCallsAllowed = true;

        private static MainApp g_instance;

        private BasicEffect m_pEffect;
        private BasicEffect m_pHudEffect;
        private RenderTarget2D m_pRenderTarget;

        private bool m_bBackWasDown = false;
        private bool m_bMouseWasDown = false;
        private int m_iTouchId = 0;
        private bool m_bWasTrialMode;

        public static MainApp getInstance
        {
            get { return g_instance; }
        }

        public BasicEffect getEffect
        {
            get { return m_pEffect; }
        }

        public BasicEffect getHudEffect
        {
            get { return m_pHudEffect; }
        }

        public RenderTarget2D getRenderTarget
        {
            get { return m_pRenderTarget; }
        }

        public SamplerState getNonPowerOfTwoSampler
        {
            get { return SamplerState.LinearClamp; }
        }

        public MainApp()
        {
            g_instance = this;

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            graphics.IsFullScreen = false;

            Content = new FlexibleContentManager(Services, "Content");
            Components.Add(new GamerServicesComponent(this));
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / FRAME_RATE);
            IsMouseVisible = true;

            // TextLibrary and AboutView pick files by the first two letters of the culture name.
            if (String.IsNullOrEmpty(CultureInfo.CurrentCulture.Name))
            {
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            }
        }

        protected override void LoadContent()
        {
            m_pEffect = new BasicEffect(GraphicsDevice);
            m_pEffect.VertexColorEnabled = true;
            m_pEffect.TextureEnabled = true;

            // The same matrices itrHudView.Render sets; the HUD draws before any view sets them.
            m_pHudEffect = new BasicEffect(GraphicsDevice);
            m_pHudEffect.VertexColorEnabled = true;
            m_pHudEffect.TextureEnabled = true;
            m_pHudEffect.Projection = Matrix.CreateOrthographicOffCenter(-getActualScreenHeightHalf(), getActualScreenHeightHalf(),
                                                                         -getActualScreenWidthHalf(), getActualScreenWidthHalf(), 0.0f, 10.0f);
            m_pHudEffect.World = Matrix.CreateTranslation(-getActualScreenWidthHalf(), -getActualScreenHeightHalf(), 0.0f) * Matrix.CreateRotationZ(MathHelper.PiOver2);

            m_pRenderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);

            EngineManager.createInstance(FRAME_RATE);
            syveTiaManager.createInstance();
            EngineManager.Instance.Setup(syveTiaManager.getInstance());
        }

        protected override void Update(GameTime gameTime)
        {
            PhysicsView pPhysicsView = PhysicsView.getInstance();

            // Escape is the phone's Back button. The views can take it once SetupLong has built
            // them.
            bool bBackDown = Keyboard.GetState().IsKeyDown(Keys.Escape);
            if (bBackDown && !m_bBackWasDown && pPhysicsView.isNormalState() && syveTiaManager.getInstance().commonExists())
            {
                ViewManager.getInstance().onDeviceButtonBack();
            }
            m_bBackWasDown = bBackDown;

            // The mouse gives one touch; only the handler for its state gets it, as the phone's
            // touch events come: the views' End handlers (OptionsView's sliders, the HUD's
            // gestures) take every call as a lift, and dcHudView turns the in-game buttons off on
            // a Began call that no button takes.
            TouchCollection touches = getMouseTouches();
            if (touches.Count > 0)
            {
                bool bValid = false;
                TouchLocationState eState = touches[0].State;
                if (eState == TouchLocationState.Pressed)
                {
                    pPhysicsView.HandleInputBegan(touches, ref bValid);
                }
                else if (eState == TouchLocationState.Moved)
                {
                    pPhysicsView.HandleInputMove(touches);
                }
                else
                {
                    pPhysicsView.HandleInputEnd(touches);
                }
            }

            pPhysicsView.update();

            base.Update(gameTime);
        }

        /// <summary>
        /// The left mouse button is the touch screen: one touch, Pressed on the frame the button
        /// goes down, Moved while it is held and Released on the frame it comes up. Each press
        /// gets a new id.
        /// </summary>
        private TouchCollection getMouseTouches()
        {
            MouseState mouse = Mouse.GetState();
            bool bMouseDown = mouse.LeftButton == ButtonState.Pressed;
            Vector2 vPosition = new Vector2(mouse.X, mouse.Y);

            TouchLocationState eState = TouchLocationState.Invalid;
            if (bMouseDown && !m_bMouseWasDown)
            {
                ++m_iTouchId;
                eState = TouchLocationState.Pressed;
            }
            else if (bMouseDown)
            {
                eState = TouchLocationState.Moved;
            }
            else if (m_bMouseWasDown)
            {
                eState = TouchLocationState.Released;
            }
            m_bMouseWasDown = bMouseDown;

            if (eState == TouchLocationState.Invalid)
            {
                return new TouchCollection(new TouchLocation[0]);
            }
            return new TouchCollection(new TouchLocation[] { new TouchLocation(m_iTouchId, eState, vPosition) });
        }

        protected override void Draw(GameTime gameTime)
        {
            // Vertex colours are premultiplied; quads are drawn from either side.
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            PhysicsView.getInstance().Render();

            base.Draw(gameTime);
        }

        // The window also gets these at start, before SetupLong; the game hears them only once
        // its views exist.
        protected override void OnActivated(object sender, EventArgs args)
        {
            if (syveTiaManager.getInstance() != null && syveTiaManager.getInstance().commonExists())
            {
                syveTiaManager.getInstance().BecomeActive(m_bWasTrialMode && !IsTrialMode());
            }
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // BecomeActive unlocks the full game when the trial was bought meanwhile.
            m_bWasTrialMode = IsTrialMode();
            if (syveTiaManager.getInstance() != null && syveTiaManager.getInstance().commonExists())
            {
                syveTiaManager.getInstance().ResignActive();
            }
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            if (syveTiaManager.getInstance() != null)
            {
                syveTiaManager.getInstance().Terminate();
            }
            base.OnExiting(sender, args);
        }

        // This host shows no splash screen of its own, so the app is always in its normal state.
        public eMainAppState getMainAppState()
        {
            return eMainAppState.MAINAPP_STATE_NORMAL;
        }

        public bool IsTrialMode()
        {
            return Guide.IsTrialMode;
        }

        public void ShowMarketplace()
        {
            Guide.ShowMarketplace(PlayerIndex.One);
        }

        public void ShowSignIn()
        {
            Guide.ShowSignIn(1, true);
        }

        public SignInState getSignInState()
        {
            if (Gamer.SignedInGamers.Count > 0)
            {
                return SignInState.SignedIn;
            }
            return SignInState.NotSignedIn;
        }

        /// <summary>
        /// Tells the player, in the generic popup, that the game needs an update to use the Live
        /// services.
        /// </summary>
        public void HandleGameUpdateRequired()
        {
            dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
            pPopup.setPopupType(ePopupType.POPUP_UNKNOWN_ERROR);
            pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPDATE_REQUIRED));
            ViewManager.getInstance().pushView(pPopup, true);
        }

        /// <summary>
        /// Loads a texture from the title content by asset name (no extension). Returns null when
        /// the asset is missing. The texture is not cached: the caller owns it.
        /// </summary>
        public Texture2D LoadImage(string assetName)
        {
            try
            {
                return ((FlexibleContentManager)Content).LoadExclusive<Texture2D>(assetName);
            }
            catch (ContentLoadException)
            {
                return null;
            }
        }

        public Rectangle getDefaultScissorRectangle()
        {
            return new Rectangle(0, 0, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
        }

        // The portrait size of the screen in pixels: 480 wide, 800 high.
        public float getActualScreenWidth()
        {
            return GraphicsDevice.PresentationParameters.BackBufferHeight;
        }

        public float getActualScreenHeight()
        {
            return GraphicsDevice.PresentationParameters.BackBufferWidth;
        }

        public float getActualScreenWidthHalf()
        {
            return getActualScreenWidth() * 0.5f;
        }

        public float getActualScreenHeightHalf()
        {
            return getActualScreenHeight() * 0.5f;
        }

        // The view size in world units at zoom 1: 48 by 28.8, the extents of the camera's
        // projection (24 by 24 * 480 / 800 either side of the centre).
        public float getScreenWidth()
        {
            return getScreenWidthHalf() * 2.0f;
        }

        public float getScreenHeight()
        {
            return getScreenHeightHalf() * 2.0f;
        }

        public float getScreenWidthHalf()
        {
            return WORLD_VIEW_HALF_WIDTH;
        }

        public float getScreenHeightHalf()
        {
            return WORLD_VIEW_HALF_WIDTH * getActualScreenWidth() / getActualScreenHeight();
        }
    }

    /// <summary>
    /// The phone app: the game the start creates.
    /// </summary>
    public class MainPhoneApp : MainApp
    {
    }
}
