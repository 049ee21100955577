using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

#if WINDOWS_PHONE
using MainApp = Implode.MainPhoneApp;
#else
using MainApp = Implode.MainMetroApp;
#endif

namespace Implode
{
    public class itrUIPageView : itrHudView
    {
        private Vector2 m_vTouchDown = Vector2.Zero;
        private Vector2 m_vTouchMove = Vector2.Zero;
        private Vector2 m_vTouchUp = Vector2.Zero;

        private int m_iActiveTouchId = -1;

        private int m_iIndexAt;
        private float m_fOffset;

        private bool m_bSwipe;
        private float m_iSwipeTime;

        private float m_fOffsetPan;
        private float m_fOffsetSpeed;

        private bool m_bPanSwipe;
        private bool m_bPanLeft;
        private bool m_bPanRight;
        private bool m_bPanning;

        private bool m_bClipping;

        private float m_fHalfWidth;
        private float m_fThirdHalfWidth;

        private bool m_bEnabled = true;

        RasterizerState m_pRasterizeState;
        protected Rectangle m_scissorRectangle;

        private const float PAGEVIEW_SWIPEMAX = 300f;

        protected itrUIPageView()
            : base() { }

        public static itrUIPageView createInstance(Vector2 dimensions, Vector2 center)
        {
            itrUIPageView pObject = new itrUIPageView();

            if (pObject == null)
                return null;

            pObject.m_vCenter = center;
            pObject.m_vDimensions = dimensions;

            pObject.m_fHalfWidth = dimensions.X * 0.5f;
            pObject.m_fThirdHalfWidth = pObject.m_fHalfWidth * 0.667f;

            pObject.m_fLeft = center.X - dimensions.Y / 2;
            pObject.m_fRight = center.X + dimensions.Y / 2;
            pObject.m_fTop = center.Y - dimensions.X / 2;
            pObject.m_fBottom = center.Y + dimensions.X / 2;

            pObject.m_pRasterizeState = new RasterizerState();
            pObject.m_pRasterizeState.ScissorTestEnable = true;

            int iWidth  = (int)(pObject.m_vDimensions.X - 16f);
            int iHeight = (int)(pObject.m_vDimensions.Y);

            int originX = (int)(MainApp.getInstance.getActualScreenWidth()  - pObject.m_vCenter.X - iHeight / 2);
            int originY = (int)(MainApp.getInstance.getActualScreenHeight() - pObject.m_vCenter.Y - iWidth / 2);

            pObject.m_scissorRectangle = new Rectangle(
                // X and Y origin
                originY,
                originX, 
                // width
                iWidth,
                // height
                iHeight
            );

            return pObject;
        }

        public override void Render(BasicEffect pEffect)
        {
            RasterizerState oldRasterizerState = MainApp.graphics.GraphicsDevice.RasterizerState;

            MainApp.graphics.GraphicsDevice.RasterizerState = m_pRasterizeState;
            MainApp.graphics.GraphicsDevice.ScissorRectangle = m_scissorRectangle;

            int count = m_listOfElementsRender.Count;
            for (int i = 0; i < count; i++)
            {
                m_listOfElementsRender[i].Render(pEffect);
            }

            MainApp.graphics.GraphicsDevice.RasterizerState = oldRasterizerState;
            MainApp.graphics.GraphicsDevice.ScissorRectangle = MainApp.getInstance.getDefaultScissorRectangle();
        }

        public override void Update(float fTimeElapsed)
        {
            if (m_bSwipe && m_iSwipeTime < PAGEVIEW_SWIPEMAX)
            {
                m_iSwipeTime += PhysicsView.getInstance().getTimeStepMS();
                if (m_iSwipeTime > PAGEVIEW_SWIPEMAX)
                    m_iSwipeTime = PAGEVIEW_SWIPEMAX;
            }

            if( m_bPanSwipe)
            {
                if( (m_bPanLeft && m_fOffsetPan < 0) || (m_bPanRight && m_fOffsetPan > 0) )
                {
                    m_fOffsetPan += m_fOffsetSpeed;
                }
                else
                {
                    m_fOffsetPan = 0;
                    m_fOffsetSpeed = 0;
                    m_bPanSwipe = false;
                    m_bPanLeft = false;
                    m_bPanRight = false;
                }
            }

            Vector2 vNextPos = m_vCenter + new Vector2(0, m_fOffset * m_iIndexAt - m_fOffsetPan);

            int count = m_listOfElementsRender.Count;

            for (int i = 0; i < count; i++)
            {
                itrBaseUIObject pObject = m_listOfElementsRender[i];
                if (pObject.getType() == eUIObjectType.UI_TYPE_IMAGE)
                {
                    itrUIObjectImage pImage = (itrUIObjectImage)pObject;

                    pImage.setPosition(vNextPos);
                    if (m_iIndexAt == i)
                    {
                        pImage.setAlpha(1.0f);
                    }
                    else
                    {
                        pImage.setAlpha(0.5f);
                    }
                    vNextPos.Y = vNextPos.Y - m_fOffset;
                }
                else if (pObject.getType() == eUIObjectType.UI_TYPE_TEXT)
                {
                    itrUIObjectText   pText = (itrUIObjectText)pObject;

                    pText.setCenter(vNextPos.X, vNextPos.Y);
                    if (m_iIndexAt == i)
                    {
                        pText.setAlpha(1.0f);
                    }
                    else
                    {
                        pText.setAlpha(0.5f);
                    }
                    vNextPos.Y = vNextPos.Y - m_fOffset;
                }
            }
        }
        
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
            if( m_bPanSwipe == false && m_bSwipe == false && m_bEnabled == true )
            {
                int count = touches.Count;
                for (int i = 0; i < count; i++)
                {
                    TouchLocation touch = touches[i];

                    Vector2 newPosition = touch.Position;
                    m_vTouchDown = new Vector2( MainApp.getInstance.getActualScreenWidth() - newPosition.Y, newPosition.X );

                    if ( PointInside(m_vTouchDown.X, m_vTouchDown.Y) )
                    {
                        m_iSwipeTime = 0;
                        m_bSwipe = true;

                        m_iActiveTouchId = touch.Id;

                        bValid = true;

                        break;
                    }
                }
            }
        }

        public override void HandleInputMove(TouchCollection touches)
		{
            if (m_bSwipe == true && m_bEnabled == true )
            {
                int count = touches.Count;
                for (int i = 0; i < count; i++)
                {
                    TouchLocation touch = touches[i];
                    if (m_iActiveTouchId == touch.Id)
                    {
                        Vector2 newPosition = touch.Position;
                        m_vTouchMove = new Vector2(MainApp.getInstance.getActualScreenWidth() - newPosition.Y, newPosition.X);

                        if (PointInside(m_vTouchMove.X, m_vTouchMove.Y))
                        {
                            m_fOffsetPan = m_vTouchMove.Y - m_vTouchDown.Y;
                            m_fOffsetPan *= 0.5f;
                        }
                        break;
                    }
                }
            }
        }
        
        public override void HandleInputEnd(TouchCollection touches)
		{
            if (m_bSwipe == true && m_bEnabled == true )
            {
                int count = touches.Count;
                for (int i = 0; i < count; i++)
                {
                    TouchLocation touch = touches[i];
                    if (touch.Id == m_iActiveTouchId)
                    {
                        Vector2 newPosition = touch.Position;
                        m_vTouchUp = new Vector2(MainApp.getInstance.getActualScreenWidth() - newPosition.Y, newPosition.X);
                        
                        if( PointInside(m_vTouchUp.X, m_vTouchUp.Y) == false)
                        {
                            m_vTouchUp = m_vTouchMove;
                        }
                        
                        TouchUp();
                        break;
                    }
                }
            }
        }

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
        }

        public void setEnable(bool enable)
        {
            m_bEnabled = enable;
        }

        public void TouchUp()
        {
            Vector2 direction = m_vTouchUp - m_vTouchDown;
            direction.Normalize();

            float fSpeed = direction.Length();

            int prevIndex = m_iIndexAt;

            m_fOffsetSpeed = fSpeed * (m_iSwipeTime / 600f);
            if (m_fOffsetSpeed < 7)
            {
                m_fOffsetSpeed = 7;
            }
            else if (m_fOffsetSpeed > 14)
            {
                m_fOffsetSpeed = 14;
            }

            if (direction.Y < 0)
            {
                if (m_iIndexAt < m_listOfElementsRender.Count - 1)
                {
                    m_fOffsetPan = m_fHalfWidth + m_fOffsetPan;
                    m_iIndexAt++;
                    m_fOffsetSpeed = -m_fOffsetSpeed;
                    m_bPanSwipe = true;
                    m_bPanRight = true;
                }
                else
                {
                    m_bPanSwipe = true;
                    m_bPanLeft = true;
                    m_fOffsetSpeed = 7;
                }
            }
            else if (direction.Y > 0)
            {
                if (m_iIndexAt > 0)
                {
                    m_fOffsetPan = -m_fHalfWidth + m_fOffsetPan;
                    m_iIndexAt--;
                    m_bPanSwipe = true;
                    m_bPanLeft = true;
                }
                else
                {
                    m_bPanSwipe = true;
                    m_bPanRight = true;
                    m_fOffsetSpeed = -7;
                }
            }

            if ((m_fOffsetPan < 0 && m_fOffsetSpeed < 0) || (m_fOffsetPan > 0 && m_fOffsetSpeed > 0))
            {
                if (m_bPanSwipe == true)
                {
                    m_fOffsetSpeed = -m_fOffsetSpeed;

                    m_bPanLeft  = !m_bPanLeft;
                    m_bPanRight = !m_bPanRight;
                }
            }

            
            if(prevIndex != m_iIndexAt)
            {
                EngineManager.Instance.GetGameManager().soundMenuForward();
            }
            else
            {
                EngineManager.Instance.GetGameManager().soundMenuBack2();
            }
            

            m_bSwipe = false;
            m_bPanning = false;
            m_iActiveTouchId = -1;

            m_iSwipeTime = 0;
        }

        public bool PointInside( float x1, float y1)
        {
            if (m_fLeft > x1 || m_fRight < x1 || m_fTop > MainApp.getInstance.getActualScreenHeight() - y1 || m_fBottom < MainApp.getInstance.getActualScreenHeight() - y1)
                return false;

            return true;
        }

        public int IndexAt
        {
            get
            {
                return m_iIndexAt;
            }
            set
            {
                m_iIndexAt = value;
            }
        }

        public float Offset
        {
            get
            {
                return m_fOffset;
            }
            set
            {
                m_fOffset = value;
            }
        }
    }
}
