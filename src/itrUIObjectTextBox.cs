/*
 * A HUD text box that opens the system on-screen keyboard when tapped and shows what was typed.
 * Two text objects sit at the same spot: m_pText holds the entered text, and m_pDefaultText holds
 * a grey placeholder that is hidden once text exists. The hit area comes from RebuildVerts, which
 * turns the dimensions into two triangles, rotates them by the angle snapped to quarter turns and
 * places them at the centre. SetupMaxMin then takes their bounding box plus the offset. A press
 * inside records the touch id, a release of that touch inside starts Guide.BeginShowKeyboardInput,
 * and the static KeyboardCallback writes the result back.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Implode
{
    public class itrUIObjectTextBox : itrBaseUIObject
    {
        /// <summary>
        /// Carries the box through the keyboard call's async state, since KeyboardCallback is
        /// static and has no instance of its own.
        /// </summary>
        private class TextBoxState
        {
            public itrUIObjectTextBox m_pTextBox;
        }
	
	    public override itrBaseUIObject.eUIObjectType getType()					{ return itrBaseUIObject.eUIObjectType.UI_TYPE_TEXTBOX; }
        
        private bool m_bEnabled = true;
        /// <summary>
        /// Hit-test bounds in world-vertex space plus offset, filled by SetupMaxMin.
        /// </summary>
        private float m_fMinX;
        private float m_fMaxX;
        private float m_fMinY;
        private float m_fMaxY;
        private itrUIObjectText m_pText;
        private itrUIObjectText m_pDefaultText;
        /// <summary>
        /// True while the keyboard is open; it blocks a second keyboard request until
        /// KeyboardCallback clears it.
        /// </summary>
        private bool m_bKeyboardVisible;
        private string m_sTitle = "";
        /// <summary>
        /// Passed as the keyboard's starting text and replaced by each accepted entry, so the
        /// keyboard reopens with the last value. setDefaultText does not touch it.
        /// </summary>
        private string m_sDefaultText = "";
        private string m_sDescriptionText = "";
        private int m_iMaxChars = 25;
        /// <summary>
        /// -1 means no press inside the box is pending.
        /// </summary>
        private int m_iActiveTouchId = -1;

        /// <summary>
        /// Six vertices forming two triangles that cover the box.
        /// </summary>
        protected Vector2[] m_localVertices = new Vector2[6];
        protected Vector2[] m_worldVertices = new Vector2[6];

        public itrUIObjectTextBoxDelegate m_pCallback;

        private itrUIObjectTextBox(itrHudView pParent) : base(pParent)
        {
        }

        public static itrUIObjectTextBox createInstance(itrHudView pParent, int iMaxChars, Vector2 vDimensions, Vector2 vCenter)
        {
            itrUIObjectTextBox obj = new itrUIObjectTextBox(pParent);
		
		    if( obj == null ) 
			    return null;
		
		    // Both labels share size, position, alignment and font so the placeholder and the
		    // entry overlap exactly; only the placeholder is tinted grey.
		    obj.m_pText = itrUIObjectText.createInstance(iMaxChars, pParent);
		    obj.m_pText.setAlignment(Font.Alignment.ALIGN_CENTER);
            obj.m_pText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
            obj.m_pText.setFrame(vDimensions.X, vDimensions.Y);
            obj.m_pText.setCenter(vCenter.X, vCenter.Y);
            obj.m_pText.setFont(2);

            obj.m_pDefaultText = itrUIObjectText.createInstance(iMaxChars, pParent);
            obj.m_pDefaultText.setAlignment(Font.Alignment.ALIGN_CENTER);
            obj.m_pDefaultText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
            obj.m_pDefaultText.setFrame(vDimensions.X, vDimensions.Y);
            obj.m_pDefaultText.setCenter(vCenter.X, vCenter.Y);
            obj.m_pDefaultText.setColor(0.7f, 0.7f, 0.7f);
            obj.m_pDefaultText.setFont(2);

            obj.m_vDimensions = vDimensions;
            obj.m_vCenter = vCenter;
            obj.m_iMaxChars = iMaxChars;

            // Builds the hit bounds now so the box can be tapped before any position or rotation
            // call.
            obj.RebuildVerts();
		
		    return obj;
        }

        public override void Update(float fTimeElapsed)
        {
            if (m_bKeyboardVisible)
            {
                KeyboardState pKeyboardState = Keyboard.GetState();
            }
        }

        /// <summary>
        /// Both labels are drawn every time; their hidden flags decide which one shows.
        /// </summary>
        public override void Render(BasicEffect pEffect)
        {
            base.Render(pEffect);
            m_pText.Render(pEffect);
            m_pDefaultText.Render(pEffect);
        }
	
	    public override void HandleInputBegan(TouchCollection touches, ref bool bValid) 
	    {
            base.HandleInputBegan(touches, ref bValid);

            int iCount = touches.Count;
            for (int i = 0; i < iCount; i++)
            {
                TouchLocation touch = touches[i];
                if (touch.State == TouchLocationState.Pressed)
                {
                    Vector2 v = touch.Position;

                    // The touch's Y is passed as x1 and its X as y1, matching the mirrored axes
                    // PointInside tests.
                    if (!m_bHidden && m_bEnabled && this.PointInside(v.Y, v.X))
                    {
                        bValid = true;
                        m_iActiveTouchId = touch.Id;
                    }
                } 
	        }
	    }

	    public override void HandleInputMove(TouchCollection touches) 
	    {
            base.HandleInputMove(touches);
	    }

	    public override void HandleInputEnd( TouchCollection touches)
        {
		    base.HandleInputEnd( touches);

            int iCount = touches.Count;
            for (int i = 0; i < iCount; i++)
            {
                TouchLocation touch = touches[i];
            // Only the release of the touch that was pressed inside counts, so a touch pressed
            // elsewhere and released over the box does nothing.
            if( touch.State == TouchLocationState.Released && touch.Id == m_iActiveTouchId ) {
				    Vector2 v = touch.Position;
				
				if( !m_bHidden && m_bEnabled && this.PointInside( v.Y, v.X ) ) {
                    if (!m_bKeyboardVisible)
                    {
                        TextBoxState pState = new TextBoxState();
                        pState.m_pTextBox = this;
                        Guide.BeginShowKeyboardInput(PlayerIndex.One, m_sTitle, m_sDescriptionText, m_sDefaultText, KeyboardCallback, pState);
                        m_bKeyboardVisible = true;
                    }
					    // The stored id is cleared only on a release inside the box.
					    m_iActiveTouchId = -1;
			    }
		    }
            }
	}

	public override void HandleInputPersist(TouchCollection touches, ref bool bValid) 
	{
	}
	
	/// <summary>
	/// Each coordinate is mirrored against the actual screen size before the bounds test. Example:
	/// with a screen width of 800, x1 = 100 tests 700 against m_fMinX and m_fMaxX.
	/// </summary>
	private bool PointInside(float x1, float y1) 
	{
		if( 	m_fMinX <= MainApp.getInstance.getActualScreenWidth() - x1 && 
				m_fMaxX >= MainApp.getInstance.getActualScreenWidth() - x1 && 
				m_fMinY <= MainApp.getInstance.getActualScreenHeight() - y1 && 
				m_fMaxY >= MainApp.getInstance.getActualScreenHeight() - y1 )
			return true;
		return false;
    }

    /// <summary>
    /// Runs when the keyboard closes and writes the result into the box carried in the async state.
    /// </summary>
    public static void KeyboardCallback(System.IAsyncResult result)
    {
        TextBoxState pState = (TextBoxState)result.AsyncState;

        if (result.IsCompleted)
        {
            string sText = Guide.EndShowKeyboardInput(result);
            // A null result leaves the text and placeholder unchanged. Otherwise the text is cut
            // to m_iMaxChars, so "abcdefgh" with a limit of 5 becomes "abcde".
            if (sText != null)
            {
                pState.m_pTextBox.m_pText.setText(sText.Substring(0, (Math.Min(pState.m_pTextBox.m_iMaxChars, sText.Length))));
                pState.m_pTextBox.m_sDefaultText = pState.m_pTextBox.m_pText.getString();

                pState.m_pTextBox.m_pDefaultText.setHidden(true);
            }

            // Cleared on both accept and cancel so the next tap can reopen the keyboard; the
            // delegate receives the current text either way.
            pState.m_pTextBox.m_bKeyboardVisible = false;

            if (pState.m_pTextBox.m_pCallback != null)
                pState.m_pTextBox.m_pCallback.onKeyboardClosed(pState.m_pTextBox, pState.m_pTextBox.m_pText.getString());

            if( pState.m_pTextBox.m_pText.getString() == null )
                pState.m_pTextBox.m_pDefaultText.setHidden(false);
        }
    }
	
	public void SetupMaxMin()
	{
		// Bounding box of the six rotated vertices shifted by m_vOffset. With quarter-turn
		// rotations it matches the rectangle itself.
		Vector2 aB = m_worldVertices[0] + m_vOffset;
		
		m_fMinX = aB.X;
		m_fMaxX = aB.X;
		m_fMinY = aB.Y;
		m_fMaxY = aB.Y;
		for(int i = 1; i < 6; ++i )
		{
			aB = m_worldVertices[i] + m_vOffset;
			if( aB.X < m_fMinX ) m_fMinX = aB.X;
			if( aB.X > m_fMaxX ) m_fMaxX = aB.X;
			
			if( aB.Y < m_fMinY ) m_fMinY = aB.Y;
			if( aB.Y > m_fMaxY ) m_fMaxY = aB.Y;
		}      
	}
	
	public void setAlignment(Font.Alignment alignment)
	{
		m_pText.setAlignment(alignment);
	}
	
	public void setTextAlignment(Font.TextAlignment textAlignment)
	{
		m_pText.setTextAlignment(textAlignment);
	}
	
	public void setText(string text)
	{
		m_pText.setText(text);
		// Null shows the placeholder; any non-null text, even an empty one, hides it.
		if( text == null )
			m_pDefaultText.setHidden(false);
		else
			m_pDefaultText.setHidden(true);
	}

    /// <summary>
    /// Changes only the placeholder label, not the keyboard's starting text.
    /// </summary>
    public void setDefaultText(string text)
    {
        m_pDefaultText.setText(text);
    }
	
	public void setTitle(string title)
	{
		m_sTitle = title;
	}
	
	public void setDescriptionText(string descText)
	{
		m_sDescriptionText = descText;
	}
	
	public void setRotation(float fAngle)
	{
		m_fRotatedAngle = fAngle;
		m_pText.setRotation( fAngle );
        m_pDefaultText.setRotation(fAngle);
		// Rebuilding keeps the hit area in step with the rotation, though RebuildVerts snaps it to
		// quarter turns.
		RebuildVerts();
    }
	
	public void setPosition(Vector2 vPos)
	{
		m_vCenter = vPos;
	
		m_pText.setCenter( vPos.X, vPos.Y );
        m_pDefaultText.setCenter(vPos.X, vPos.Y);
		RebuildVerts();
    }
	
	/// <summary>
	/// Moves only the labels; the hit area stays at m_vCenter.
	/// </summary>
	public void setTextPosition(float x, float y)
	{
		m_pText.setCenter(x, y);
        m_pDefaultText.setCenter(x, y);
    }
	
	public override void setOffset(Vector2 vOffset)
	{
		m_vOffset.X = vOffset.X;
		m_vOffset.Y = vOffset.Y;
		
		m_pText.setOffset( vOffset );
        m_pDefaultText.setOffset(vOffset);
		// The offset is applied inside SetupMaxMin, so only the bounds need recomputing, not the
		// vertices.
		SetupMaxMin();
	}
	
	public string getString()
	{
		return m_pText.getString();
	}

    public string getDefaultString()
    {
        return m_pDefaultText.getString();
    }
	
	public int getTextRenderHeight()
	{
		return m_pText.getRenderHeight();
	}

    public itrUIObjectText getTextObject()
    {
        return m_pText;
    }

    public itrUIObjectText getDefaultTextObject()
    {
        return m_pDefaultText;
    }

        protected void RebuildVerts()
        {
            float fWidth = m_vDimensions.X / 2.0f;
            float fHeight = m_vDimensions.Y / 2.0f;

            Vector2 v1 = new Vector2(-fWidth, -fHeight);
            Vector2 v2 = new Vector2(-fWidth, fHeight);
            Vector2 v3 = new Vector2(fWidth, fHeight);
            Vector2 v4 = new Vector2(fWidth, -fHeight);

            // Triangles (v1, v3, v2) and (v1, v4, v3), with the box centred on the origin.
            m_localVertices[0] = v1;
            m_localVertices[1] = v3;
            m_localVertices[2] = v2;

            m_localVertices[3] = v1;
            m_localVertices[4] = v4;
            m_localVertices[5] = v3;

            int iNumberOfQuarterTurns = 0;
            float fWrappedAngle = m_fRotatedAngle;
            // The cast truncates toward zero, snapping the angle to a multiple of π/2. For
            // example, 2.0 rad / 1.571 ≈ 1.27 gives π/2, -2.0 gives -π/2, and 1.5 gives 0.
            iNumberOfQuarterTurns = (int)(fWrappedAngle / ((float)Math.PI * 0.5f));
            fWrappedAngle = (float)Math.PI * 0.5f * iNumberOfQuarterTurns;

            ConvertLocalToWorld(m_vCenter, fWrappedAngle);

            SetupMaxMin();
        }

        /// <summary>
        /// Rotates each local vertex by fRadAngle, then translates it by vPosition through a Box2D
        /// transform.
        /// </summary>
        protected void ConvertLocalToWorld(Vector2 vPosition, float fRadAngle)
        {
            Box2D.XNA.Mat22 rotationMatrix = new Box2D.XNA.Mat22(fRadAngle);
            Box2D.XNA.Transform trans = new Box2D.XNA.Transform(vPosition, ref rotationMatrix);

            Vector2 vDotProduct = new Vector2(0, 0);

            for (int i = 0; i < 6; ++i)
            {
                vDotProduct = Box2D.XNA.MathUtils.Multiply(ref trans, new Vector2(m_localVertices[i].X, m_localVertices[i].Y));
                m_worldVertices[i] = new Vector2(vDotProduct.X, vDotProduct.Y);
            }
        }
    }
}
