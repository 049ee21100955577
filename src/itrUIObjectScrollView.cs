/*
 * Implements a clipped, touch-scrollable container view: child images, buttons, text boxes, text
 * and HUD views are drawn inside a scissor rectangle and shifted by a shared content offset. A
 * touch that begins inside the frame claims an active touch id, each later move of that id sets a
 * per-frame velocity, and Update blends that into an average velocity, adds it to the offset,
 * clamps it to the content size and re-offsets every rendered child. On release only the current
 * velocity is cleared, so the averaged velocity keeps the content coasting while it decays. Touch
 * positions are turned into view space as (screen width − touch.Y, touch.X), and the view's
 * dimensions are read with X as height and Y as width throughout.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using Box2D.XNA;
#endregion

namespace Implode
{
    public class itrUIObjectScrollView : itrHudView
    {
        #region Attributes

        protected const float SCROLLVIEW_SWIPEMAX = 150f;
        protected const float SCROLL_MAX_VEL = 20f;
		protected const float SCROLL_MIN_VEL = 5f;
        protected const float SCROLL_ACCEL = 0.25f;

        /// <summary>
        /// Frame of the view in view space; Render tests each button and image against it so
        /// children scrolled fully outside are not drawn.
        /// </summary>
        protected AABB m_renderBoxAABB = new AABB();
        /// <summary>
        /// Reused scratch box holding the bounds of the child currently being tested in Render, so
        /// no AABB is allocated per child per frame.
        /// </summary>
        protected AABB m_objRenderBoxAABB = new AABB();

		protected Rectangle m_scissorRectangle;
		protected bool m_bScrollingView = false;

		/// <summary>
		/// Scroll position added to the view's max corner when children are offset; Update clamps
		/// it to the range 0 to content size minus view size on each axis.
		/// </summary>
		protected Vector2 m_vContentOffset = Vector2.Zero;
        protected Vector2 m_vContentSize = Vector2.Zero;
        protected Vector2 m_vTouchDown = Vector2.Zero;
		protected Vector2 m_vTouchMove = Vector2.Zero;
        protected Vector2 m_vTouchMoveLast = Vector2.Zero;
        protected Vector2 m_vTouchUp = Vector2.Zero;

        /// <summary>
        /// Smoothed per-frame scroll step that Update adds to the content offset; while it is
        /// non-zero Update keeps scrolling even after the finger lifts.
        /// </summary>
        protected Vector2 m_vAvgVelocity = Vector2.Zero;
		/// <summary>
		/// Raw step between the last two move positions of the active touch; zeroed on touch begin,
		/// on release and by setContentOffset.
		/// </summary>
		protected Vector2 m_vCurrVelocity = Vector2.Zero;
		/// <summary>
		/// Weight of the raw velocity in the smoothing blend in Update; with 0.3 the average keeps
		/// about 1/1.3 ≈ 0.77 of itself each frame once the raw velocity is zero.
		/// </summary>
		protected float fVelocityDecay = 0.3f;

		/// <summary>
		/// Set by setContentSize; when false HandleInputMove zeroes the matching velocity component
		/// so the content cannot move on that axis.
		/// </summary>
		protected bool m_bAllowScrollHorizontal = false;
		protected bool m_bAllowScrollVertical = true;

		protected bool m_bScrollingEnabled = true;
		public bool ScrollEnabled { get { return m_bScrollingEnabled; } set { m_bScrollingEnabled = value; } }
		
		/// <summary>
		/// Id of the touch that owns the current drag, or -1 when none; only moves and releases
		/// with this id affect scrolling.
		/// </summary>
		protected int m_iActiveTouchId = -1;
        protected bool m_bEnabled = true;
        
		/// <summary>
		/// View-space frame edges built from center and dimensions, used by PointInside, the render
		/// AABB and as the base of every child offset.
		/// </summary>
		protected float m_fMinX;
        protected float m_fMaxX;
        protected float m_fMinY;
        protected float m_fMaxY;

		protected float m_fHalfWidth;
		protected float m_fHalfHeight;

        protected bool m_bHidden = false;

        protected RasterizerState m_pRasterizeState = null;
        #endregion

        #region Constructor

		/// <summary>
		/// dimensions.X is treated as the height and dimensions.Y as the width, so the min/max X
		/// edges come from Y and the min/max Y edges from X. Example: dimensions (400, 300) at
		/// center (200, 500) gives X from 50 to 350 and Y from 300 to 700.
		/// </summary>
		protected itrUIObjectScrollView( itrHudView pParent, Vector2 dimensions, Vector2 center ) : base( pParent )
		{
			m_vDimensions = dimensions;
			m_vCenter = center;

			m_fHalfWidth = dimensions.Y * 0.5f;
			m_fHalfHeight = dimensions.X * 0.5f;

			m_fMinX = center.X - dimensions.Y / 2;
			m_fMaxX = center.X + dimensions.Y / 2;

			m_fMinY = center.Y - dimensions.X / 2;
			m_fMaxY = center.Y + dimensions.X / 2;

            // A dedicated rasterizer state with scissor testing on; Render swaps it in only while
            // children are drawn.
            m_pRasterizeState = new RasterizerState();
            m_pRasterizeState.ScissorTestEnable = true;

            int height = (int)m_vDimensions.X;
            int width = (int)m_vDimensions.Y;
            int x = (int)(MainApp.getInstance.getActualScreenWidth() - m_vCenter.X - width/2);
            int y = (int)(MainApp.getInstance.getActualScreenHeight() - m_vCenter.Y - height/2);

            // The rectangle is built with y as its X and x as its Y, and with height as its width
            // and width as its height, matching the rotated screen mapping used for touches.
            m_scissorRectangle = new Rectangle( y, x, height, width );

            // Base bounding box on frame
            m_renderBoxAABB.lowerBound = new Vector2( m_fMinX, m_fMinY );
            m_renderBoxAABB.upperBound = new Vector2( m_fMaxX, m_fMaxY );
        }

        /// <summary>
        /// Public factory over the protected constructor; callers create scroll views through this.
        /// </summary>
        public static itrUIObjectScrollView createInstance( itrHudView pParent, Vector2 dimensions, Vector2 center )
        {
            itrUIObjectScrollView pInstance = new itrUIObjectScrollView( pParent, dimensions, center );

            if ( pInstance == null )
            {
                return null;
            }

            return pInstance;
        }

        /// <summary>
        /// Recomputes the scissor rectangle from the current center and dimensions and rebuilds the
        /// render AABB from the stored edge fields; it does not itself recompute those edges.
        /// </summary>
        protected void updateRenderInfo()
        {
            int height = (int)m_vDimensions.X;
            int width = (int)m_vDimensions.Y;
            int x = (int)(MainApp.getInstance.getActualScreenWidth() - m_vCenter.X - width / 2);
            int y = (int)(MainApp.getInstance.getActualScreenHeight() - m_vCenter.Y - height/2);

            m_scissorRectangle.Y = x;
            m_scissorRectangle.X = y;
            m_scissorRectangle.Width = height;
            m_scissorRectangle.Height = width;

			m_renderBoxAABB.lowerBound = new Vector2( m_fMinX, m_fMinY );
			m_renderBoxAABB.upperBound = new Vector2( m_fMaxX, m_fMaxY );
        }

        #endregion

        #region Public Functions
        public override itrBaseUIObject.eUIObjectType getType()
        {
            return itrBaseUIObject.eUIObjectType.UI_TYPE_SCROLLVIEW;
        }

        /// <summary>
        /// Both frame and position overrides call updateRenderInfo after the base call so the
        /// clipping follows the moved view.
        /// </summary>
        public override void setFrame( float x, float y )
        {
            base.setFrame( x, y );
            updateRenderInfo( );     
        }

        public override void setPosition( float x, float y )
        {
            base.setPosition( x, y );
            updateRenderInfo();
        }

        /// <summary>
        /// Each frame while dragging or coasting, this smooths the velocity, moves and clamps the
        /// offset, then pushes the new offset to every rendered image, button, text box and text
        /// child.
        /// </summary>
        public override void Update( float fTimeElapsed )
        {
			if ( m_bScrollingView || m_vAvgVelocity.X != 0 || m_vAvgVelocity.Y != 0 )
			{
				// Smooth out velocity
				m_vAvgVelocity = (m_vAvgVelocity + (m_vCurrVelocity * fVelocityDecay)) * ( 1.0f / ( 1.0f + fVelocityDecay ) );
				m_vContentOffset += m_vAvgVelocity;

				// The right clamp only applies when the content is at least as wide as the view;
				// otherwise only the zero lower limit holds.
				if ( m_vContentOffset.X + m_vDimensions.Y >= m_vContentSize.X && m_vContentSize.X >= m_vDimensions.Y )
				{
					m_vContentOffset.X = m_vContentSize.X - m_vDimensions.Y;
				}
				else if ( m_vContentOffset.X < 0 )
				{
					m_vContentOffset.X = 0;
				}

				// Example: content height 1000, view height (dimensions.X) 400 and offset 650
				// clamps to 600; the clamp needs the content to be strictly taller than the view.
				if ( m_vContentOffset.Y + m_vDimensions.X >= m_vContentSize.Y && m_vContentSize.Y > m_vDimensions.X )
				{
					m_vContentOffset.Y = m_vContentSize.Y - m_vDimensions.X;
				}
				else if ( m_vContentOffset.Y < 0 )
				{
					m_vContentOffset.Y = 0;
				}
				
				// Offset content
				Vector2 vOffset = new Vector2( m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y );

				// Calculate Render Data
				int nSize = m_listOfElementsRender.Count;
				for ( int nCount = 0; nCount < nSize; nCount++ )
				{
					itrBaseUIObject pElement = m_listOfElementsRender[ nCount ];

                    // Each child's offset is vOffset minus twice its position. Example: m_fMaxX
                    // 350, scroll X 0 and child position X 50 give offset X 250.
                    if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE)
                    {
                        itrUIObjectImage pElem = (itrUIObjectImage)pElement;
                        Vector2 vCenter = pElem.getPosition();
                        pElem.setOffset(vOffset - vCenter - vCenter);
                    }
                    else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON)
                    {
                        itrUIObjectButton pElem = (itrUIObjectButton)pElement;
                        Vector2 vCenter = pElem.getPosition();
                        pElem.setOffset(vOffset - vCenter - vCenter);
                    }
                    else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXTBOX)
                    {
                        // A text box holds a separate text object, which is offset on its own so
                        // its text scrolls with its frame.
                        itrUIObjectTextBox pElem = (itrUIObjectTextBox)pElement;
                        Vector2 vCenter = pElem.getPosition();
                        pElem.setOffset(vOffset - vCenter - vCenter);

                        itrUIObjectText pTextObj = pElem.getTextObject();
                        vCenter = pTextObj.getPosition();
                        pTextObj.setOffset(vOffset - vCenter - vCenter);
                    }
                    else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXT)
                    {
                        itrUIObjectText pElem = (itrUIObjectText)pElement;
                        Vector2 vCenter = pElem.getPosition();
                        pElem.setOffset(vOffset - vCenter - vCenter);
                    }
				}
			}
        }

        public override void Render( BasicEffect pEffect )
        {
            Render();
        }

        /// <summary>
        /// Draws children clipped to the scissor rectangle, skipping the whole view when hidden,
        /// empty, or when its only child is a text box with neither input nor default text to show.
        /// </summary>
        public override void Render()
        {
            if ( m_bHidden )
            {
                return;
            }

            int nSize = m_listOfElementsRender.Count;

            if ( nSize == 0 )
            {
                return;
            }

            //check for a single text box
            if (nSize == 1 && m_listOfElementsRender[0].getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXTBOX)
            {
                itrUIObjectTextBox elem = (itrUIObjectTextBox)m_listOfElementsRender[0];
                //check if inputed string is empty
                if (elem.getString() == null || elem.getTextObject().getRenderWidth() == 0)
                {
                    //check if default string is empty
                    if (elem.getDefaultString() == null || elem.getDefaultTextObject().getRenderWidth() == 0)
                    {
                        return;
                    }
                }
            }

			// The device rasterizer state is saved here and restored after the loop so the scissor
			// test does not leak into later draws.
			RasterizerState backupRasterizeState = MainApp.graphics.GraphicsDevice.RasterizerState;
			MainApp.graphics.GraphicsDevice.RasterizerState = m_pRasterizeState;
			MainApp.graphics.GraphicsDevice.ScissorRectangle = m_scissorRectangle;
            for (int nCount = 0; nCount < nSize; nCount++)
            {
                switch( m_listOfElementsRender[ nCount ].getType() )
                {
                    case itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON:
                        {
                            itrUIObjectButton pButton = (itrUIObjectButton) m_listOfElementsRender[ nCount ];
                            m_objRenderBoxAABB.lowerBound = new Vector2( pButton.RenderMinX, pButton.RenderMinY );
                            m_objRenderBoxAABB.upperBound = new Vector2( pButton.RenderMaxX, pButton.RenderMaxY );

                            // The continue belongs to the for loop, so a button or image outside
                            // the frame is skipped without drawing.
                            if ( false == AABB.TestOverlap( ref m_renderBoxAABB, ref m_objRenderBoxAABB ) )
                            {
                                continue;
                            }

                            pButton.Render( MainApp.getInstance.getHudEffect );
                            break;
                        }
                    case itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE:
                        {
								itrUIObjectImage pImage = (itrUIObjectImage) m_listOfElementsRender[ nCount ];
								m_objRenderBoxAABB.lowerBound = new Vector2( pImage.RenderMinX, pImage.RenderMinY );
								m_objRenderBoxAABB.upperBound = new Vector2( pImage.RenderMaxX, pImage.RenderMaxY );

								if ( false == AABB.TestOverlap( ref m_renderBoxAABB, ref m_objRenderBoxAABB ) )
								{
									continue;
								}
								
								pImage.Render( MainApp.getInstance.getHudEffect );
                            break;
                        }

                    // Children other than buttons and images are drawn without the overlap test.
                    default:
                        {
                            m_listOfElementsRender[ nCount ].Render( MainApp.getInstance.getHudEffect);
                            break;
                        }
                }
            }
            MainApp.graphics.GraphicsDevice.RasterizerState = backupRasterizeState;
            // The scissor rectangle is reset to the app's default rather than to a saved value.
            MainApp.graphics.GraphicsDevice.ScissorRectangle = MainApp.getInstance.getDefaultScissorRectangle();
        }

		/// <summary>
		/// Scans touches for the first one inside the frame; that touch passes the whole collection
		/// to the base view, then, if scrolling is enabled, becomes the active drag touch.
		/// </summary>
		public override void HandleInputBegan( TouchCollection touches, ref bool bValid )
		{
			if ( !m_bEnabled )
			{
				return;
			}

			// Loop all touches
			int nSize = touches.Count;
			for ( int nCount = 0; nCount < nSize; nCount++ )
			{
                TouchLocation touch = touches[ nCount ];
                Vector2 vTouch = touch.Position;

                // Down, move and last-move positions are all reset to the converted touch, so the
                // first move measures its step from this point; they are written for every touch
                // scanned, including ones outside the frame.
                m_vTouchDown.X = MainApp.getInstance.getActualScreenWidth() - vTouch.Y;
                m_vTouchDown.Y = vTouch.X;

                m_vTouchMove.X = MainApp.getInstance.getActualScreenWidth() - vTouch.Y;
                m_vTouchMove.Y = vTouch.X;

                m_vTouchMoveLast.X = MainApp.getInstance.getActualScreenWidth() - vTouch.Y;
                m_vTouchMoveLast.Y = vTouch.X;

                // Check if point is in this one first.
                if ( PointInside( m_vTouchDown.X, m_vTouchDown.Y ) )
				{
					base.HandleInputBegan( touches, ref bValid );

					if ( !m_bScrollingEnabled )
					{
						return;
					}

					m_bScrollingView = true;

					// Store Active Touch Id for Scrolling updates
					m_iActiveTouchId = touch.Id;
					// Marks the touch as consumed for the caller.
					bValid = true;

					// Stops any coasting so a new touch freezes the content before the drag
					// begins.
					m_vAvgVelocity = Vector2.Zero;
					m_vCurrVelocity = Vector2.Zero;

					// We can break out here, as a touch can't be in 2 areas at once
					return;
				}
			}
		}

		public override void HandleInputMove( TouchCollection touches )
		{
			if ( !m_bEnabled )
			{
				return;
			}

			// Children receive the move even when scrolling is disabled.
			base.HandleInputMove( touches ); // Sub views get first crack at input

			if ( !m_bScrollingEnabled )
			{
				return;
			}

			// Deal with touches only if we are told to be active
			int nSize = touches.Count;
			for ( int nCount = 0; nCount < nSize; nCount++ )
			{
				TouchLocation touch  = touches[ nCount ];
				if ( m_iActiveTouchId == touch.Id && touch.State == TouchLocationState.Moved )
				{
					Vector2 vTouch = touch.Position;

                    // Calculate velocity
					m_vTouchMoveLast = new Vector2(m_vTouchMove.X, m_vTouchMove.Y);
					m_vTouchMove = new Vector2(MainApp.getInstance.getActualScreenWidth() - vTouch.Y, vTouch.X);

					m_vCurrVelocity = m_vTouchMove - m_vTouchMoveLast;

					if ( !m_bAllowScrollHorizontal )
					{
						m_vCurrVelocity.X = 0;
					}
					if ( !m_bAllowScrollVertical )
					{
						m_vCurrVelocity.Y = 0;
					}
					
					// No need to iterate more really.
					return;
				}
			}
		}

		/// <summary>
		/// Ends the drag when the active touch is released; other touches only reach the base view.
		/// </summary>
		public override void HandleInputEnd( TouchCollection touches )
		{
			if ( !m_bEnabled )
			{
				return;
			}
			base.HandleInputEnd( touches ); // Sub views get first crack at input

			if ( !m_bScrollingEnabled )
			{
				return;
			}

			// Deal with touches only if we are told to be active
			int nSize = touches.Count;
            for (int nCount = 0; nCount < nSize; nCount++)
            {
                TouchLocation touch = touches[nCount];

                if ( touch.Id == m_iActiveTouchId && touch.State == TouchLocationState.Released )
                {
                    Vector2 vTouch = touch.Position;

                    m_vTouchUp = new Vector2(MainApp.getInstance.getActualScreenWidth() - vTouch.Y, vTouch.X);

                    // A release outside the frame is replaced by the last move position.
                    if (false == PointInside(m_vTouchUp.X, m_vTouchUp.Y))
                    {
                        m_vTouchUp = m_vTouchMove;
                    }
                    // TouchUp clears only the raw velocity, so the average set during the drag
                    // carries the content on through Update.
                    TouchUp(touch);

                    return;
                }
            }
		}

		public override void HandleInputPersist( TouchCollection touches, ref bool bValid )
		{
		}

        /// <summary>
        /// Adds the child to the view, render and input lists as requested, then re-offsets all
        /// rendered image, button, text box and text children so the new one starts at the current
        /// scroll position.
        /// </summary>
        public override void AddSubview(itrBaseUIObject pView, bool bRender, bool bInput )
        {
            PushView( pView );
            if ( bRender )
            {
                PushViewRender( pView );
            }
            if ( bInput )
            {
                PushViewInput( pView );
            }

			// Calculate offset
			Vector2 vOffset = new Vector2( m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y );

			// Calculate Render Data
			int nSize = m_listOfElementsRender.Count;
			for ( int nCount = 0; nCount < nSize; nCount++ )
			{
				itrBaseUIObject pElement = m_listOfElementsRender[ nCount ];

				if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE)
				{
					itrUIObjectImage pElem = (itrUIObjectImage)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);
				}
				else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON)
				{
					itrUIObjectButton pElem = (itrUIObjectButton)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);
				}
				else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXTBOX)
				{
					itrUIObjectTextBox pElem = (itrUIObjectTextBox)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);

                    itrUIObjectText pText = pElem.getTextObject();
                    vCenter = pText.getPosition();
                    pText.setOffset(vOffset - vCenter - vCenter);
				}
				else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXT)
				{
					itrUIObjectText pElem = (itrUIObjectText)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);
				}
			}
        }

		/// <summary>
		/// Jumps to an offset, dropping any momentum so Update does not move it on; scrollToOffset
		/// applies it to the children at once, without clamping.
		/// </summary>
		public void setContentOffset( float x, float y )
		{
			m_vContentOffset.X = x;
			m_vContentOffset.Y = y;

			// Clear current velocity when externally scrolling.
			m_vAvgVelocity = Vector2.Zero;
			m_vCurrVelocity = Vector2.Zero;

			scrollToOffset();
		}

		/// <summary>
		/// Scrolling on an axis is allowed only when the content is strictly larger than the view
		/// along it, comparing width with dimensions.Y and height with dimensions.X. Example: view
		/// (400, 300) and content (300, 1000) allow vertical scrolling only.
		/// </summary>
		public void setContentSize( float x, float y )
		{
			m_vContentSize.X = x;
			m_vContentSize.Y = y;

			if ( m_vContentSize.X > m_vDimensions.Y )
			{
				m_bAllowScrollHorizontal = true;
			}
			else
			{
				m_bAllowScrollHorizontal = false;
			}

			if ( m_vContentSize.Y > m_vDimensions.X )
			{
				m_bAllowScrollVertical = true;
			}
			else
			{
				m_bAllowScrollVertical = false;
			}
		}

        public void setEnable( bool bEnabled )
        {
            m_bEnabled = bEnabled;
        }

        public void setHidden( bool bHidden )
        {
            m_bHidden = bHidden;
        }

        public Vector2 getContentSize()
        {
            return m_vContentSize;
        }

		#endregion

		#region Protected Functions

		/// <summary>
		/// Same child offsetting as Update and AddSubview, except that HUD children are placed with
		/// setPosition from their local scroll-view center instead of getting an offset.
		/// </summary>
		protected virtual void scrollToOffset()
		{
			// Calculate offset
			Vector2 vOffset = new Vector2( m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y );

			// Calculate Render Data
			int nSize = m_listOfElementsRender.Count;
			for ( int nCount = 0; nCount < nSize; nCount++ )
			{
				itrBaseUIObject pElement = m_listOfElementsRender[ nCount ];

				if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE)
				{
					itrUIObjectImage pElem = (itrUIObjectImage)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);
				}
				else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON)
				{
					itrUIObjectButton pElem = (itrUIObjectButton)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);
				}
				else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXTBOX)
				{
					itrUIObjectTextBox pElem = (itrUIObjectTextBox)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);

                    itrUIObjectText pText = pElem.getTextObject();
                    vCenter = pText.getPosition();
                    pText.setOffset(vOffset - vCenter - vCenter);
				}
				else if (pElement.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXT)
				{
					itrUIObjectText pElem = (itrUIObjectText)pElement;
					Vector2 vCenter = pElem.getPosition();
					pElem.setOffset(vOffset - vCenter - vCenter);
				}
                else if ( pElement.getType() == eUIObjectType.UI_TYPE_HUD )
                {
                    itrHudView pElem = (itrHudView)pElement;

                    // Position Hud OBJECT, not top left but Aligned.
                    Vector2 vCenter = pElem.getLocalScrollViewCenter();
                    pElem.setPosition( vOffset.X - vCenter.X, vOffset.Y - vCenter.Y );
                }
			}
		}

        /// <summary>
        /// Hit test against the frame: x is compared directly, while y is flipped against the
        /// screen height before comparing with the Y edges.
        /// </summary>
        protected bool PointInside(float x1, float y1)
        {
			if ( ( ( m_fMinX <= x1 ) && ( m_fMaxX >= x1 ) ) && ( ( m_fMinY <= (MainApp.getInstance.getActualScreenHeight() - y1) ) && ( m_fMaxY >= (MainApp.getInstance.getActualScreenHeight() - y1) ) ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Input is taken only while the parent is the ViewManager's current view.
        /// </summary>
        public override bool ShouldHandleInput()
        {
            return ( ViewManager.getInstance().getCurrentView() == m_pParent );
        }

		/// <summary>
		/// Ends the drag: clears the raw velocity and the active id, while the average velocity
		/// stays for coasting.
		/// </summary>
		protected void TouchUp( TouchLocation touch )
		{
			m_vCurrVelocity = Vector2.Zero;

			// Clear active touch info
			m_iActiveTouchId = -1;
			m_bScrollingView = false;
		}

		#endregion
    }
}
