/*
 * Draws one string as a textured triangle list on a HUD view, with buffers sized at six vertices
 * per character of capacity. Changing the string, scale or alignment rebuilds the render vertices
 * through the font's FillBuffers. Those unrotated positions are then copied into m_verticesLocal
 * and rotated about m_vCenter into m_verticesWorld, and m_vOffset is added only when writing the
 * render vertices. So setCenter and setRotation reposition from the local copy, and setOffset from
 * the world copy, without rebuilding glyphs. Touch input and Update do nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Box2D.XNA;

namespace Implode
{
    public class itrUIObjectText : itrBaseUIObject
    {

        private Font.Alignment m_eAlignment = Font.Alignment.ALIGN_LEFT;
        private Font.TextAlignment m_eTextAlignment;

        private String m_pString;

        private int m_iFont;
        private Font m_pFont;

        /// <summary>
        /// Holds x,y pairs, so its length is always twice the vertex arrays'; entries 2i and 2i+1
        /// belong to vertex i.
        /// </summary>
        private float[] m_verticesLocal; //the original positions of vertices before transformation
        /// <summary>
        /// Rotated and centred positions without m_vOffset, which lets setOffset change the
        /// translation alone.
        /// </summary>
        private Vector2[] m_verticesWorld; //world coords for checking if screenpress was on it
        private Transform m_xForm;

        protected VertexPositionColorTexture[] m_renderVertexData;

        /// <summary>
        /// Set by FillBuffers; Render draws m_iVertexCount / 3 triangles.
        /// </summary>
        private int m_iVertexCount;
        private int m_iMaxChars;

        /// <summary>
        /// Ellipsizing threshold compared against getTextWidth; zero or negative disables pruning.
        /// </summary>
        private int m_iWidth;

        int m_iRenderWidth;
        int m_iRenderHeight;

        Mat22 m_tempMat22 = new Mat22(0.0f);

        Vector2 m_vTempLocalVert = Vector2.Zero;
        Vector2 m_vTempWorldVert = Vector2.Zero;

        float m_fScale = 1.0f;

        private itrUIObjectText(itrHudView pParent) : base(pParent)
        {
            m_xForm = new Transform(Vector2.Zero, ref m_tempMat22);
        }

        public static itrUIObjectText createInstance(int iMaxChars, itrHudView pParent)
        {
            itrUIObjectText pRet = new itrUIObjectText(pParent);

            if (pRet == null)
            {
                return null;
            }

            pRet.m_iMaxChars = iMaxChars;

            // Capacity is six vertices per character, e.g. iMaxChars 4 gives 48 floats and 24
            // vertices.
            pRet.m_verticesLocal = new float[iMaxChars * 2 * 6];
            pRet.m_renderVertexData = new VertexPositionColorTexture[iMaxChars * 6];
            pRet.m_verticesWorld = new Vector2[iMaxChars * 6];

            int numVertices = iMaxChars * 2 * 6;
            int iVert = 0;
            // i steps over float pairs, so iVert ends at exactly iMaxChars * 6 and every vertex is
            // reset.
            for (int i = 0; i < numVertices; i += 2)
            {

                pRet.m_renderVertexData[iVert].TextureCoordinate.X = 0.0f;
                pRet.m_renderVertexData[iVert].TextureCoordinate.Y = 0.0f;
                pRet.m_renderVertexData[iVert].Position.X = 0.0f;
                pRet.m_renderVertexData[iVert].Position.Y = 0.0f;

                // RGB is premultiplied by alpha, matching what setColor writes later.
                pRet.m_renderVertexData[iVert].Color = new Color(pRet.m_fRed * pRet.m_fAlpha, pRet.m_fGreen * pRet.m_fAlpha, pRet.m_fBlue * pRet.m_fAlpha, pRet.m_fAlpha);

                pRet.m_verticesWorld[iVert] = Vector2.Zero;

                iVert++;

                pRet.m_verticesLocal[i] = 0;
                pRet.m_verticesLocal[i + 1] = 0;
            }
            return pRet;
        }

        public static itrUIObjectText createInstance(FileIO pFile, itrHudView pParent)
        {
            itrUIObjectText pRet = new itrUIObjectText(pParent);

            if (pRet == null)
            {
                return null;
            }

            // LoadData reads the layout, sizes the buffers, picks the font and builds the text.
            pRet.LoadData(pFile, pParent);

            return pRet;
        }

        public override void Render(BasicEffect pEffect)
        {
            // A null string from setText(null), a missing font or an empty buffer all skip
            // drawing.
            if (!m_bHidden && m_pFont != null && m_pString != null && m_iVertexCount > 0)
            {
                pEffect.Texture = m_pFont.m_pTexture.m_texture;

                pEffect.CurrentTechnique.Passes[0].Apply();
                // Only the filled prefix is drawn: a vertex count of 30 draws 10 triangles.
                MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_renderVertexData, 0, m_iVertexCount / 3);
            }
        }

        public override void Update(float fTimeElapsed)
        {
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        { }
        public override void HandleInputMove(TouchCollection touches)
        { }
        public override void HandleInputEnd(TouchCollection touches)
        { }
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        { }



        // Setters
        public override void setOffset(Vector2 vOffset)
        {
            base.setOffset(vOffset);

            m_vOffset = vOffset;

            // Rotation and centre are already in m_verticesWorld, so only the new offset is added
            // here.
            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                m_renderVertexData[i].Position.X = m_verticesWorld[i].X + m_vOffset.X;
                m_renderVertexData[i].Position.Y = m_verticesWorld[i].Y + m_vOffset.Y;
                m_renderVertexData[i].Position.Z = 0.0f;
            }
        }

        public void setText(String pString)
        {

            // Clearing keeps the old vertices; Render skips them because the string is null.
            if (pString == null)
            {
                m_pString = null;
                return;
            }

            // An identical string returns without rebuilding, so a font or width change is not
            // applied by setting the same text again.
            if (m_pString != null && m_pString.CompareTo(pString) == 0)
            { // ie a == b
                return;
            }


            // ellipsize string if needed
            if (0 < m_iWidth && m_iWidth < (m_pFont.getTextWidth(pString)))
            {
                String ellipsized = m_pFont.pruneString(pString, m_iWidth, "...");
                m_pString = ellipsized;
            }
            else
            {
                m_pString = pString;
            }

            // Capacity is checked against the stored, possibly pruned, length and is only ever
            // enlarged here. The new arrays start zeroed, and reloadText refills them.
            if (m_pString != null && m_pString.Length > m_iMaxChars)
            {
                m_iMaxChars = m_pString.Length;

                m_verticesLocal = new float[m_iMaxChars * 2 * 6];
                m_renderVertexData = new VertexPositionColorTexture[m_iMaxChars * 6];
                m_verticesWorld = new Vector2[m_iMaxChars * 6];

                int numVertices = m_iMaxChars * 2 * 6;
                int iVert = 0;
                for (int i = 0; i < numVertices; i += 2)
                {

                    m_renderVertexData[iVert].TextureCoordinate.X = 0.0f;
                    m_renderVertexData[iVert].TextureCoordinate.Y = 0.0f;
                    m_renderVertexData[iVert].Position.X = 0.0f;
                    m_renderVertexData[iVert].Position.Y = 0.0f;

                    m_renderVertexData[iVert].Color = new Color(m_fRed * m_fAlpha, m_fGreen * m_fAlpha, m_fBlue * m_fAlpha, m_fAlpha);

                    m_verticesWorld[iVert] = Vector2.Zero;

                    iVert++;

                    m_verticesLocal[i] = 0;
                    m_verticesLocal[i + 1] = 0;
                }
            }

            reloadText();
        }

        public void setCenter(float x1, float y1)
        {
            m_vCenter.X = x1;
            m_vCenter.Y = y1;
            // Only re-transforms the stored local positions; glyph layout is unchanged.
            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
        }

        public void setScale(float fScale)
        {
            m_fScale = fScale;
            // Scale is passed to FillBuffers, so the vertices must be rebuilt.
            reloadText();
        }

        public void setFont(int iFont)
        {
            // An index outside the font library is ignored and the previous font stays. Vertices
            // are not rebuilt until a later reloadText.
            if (iFont >= 0 && iFont < EngineManager.Instance.GetFontLibrary().Count)
            {
                m_iFont = iFont;
                m_pFont = EngineManager.Instance.GetFontLibrary()[m_iFont];
            }
        }

        public void setAlignment(Font.Alignment eAlignment)
        {
            m_eAlignment = eAlignment;
            reloadText();
        }

        public void setTextAlignment(Font.TextAlignment eTextAlignment)
        {
            m_eTextAlignment = eTextAlignment;
            reloadText();
        }

        public void setHidden(bool bHidden)
        {
            m_bHidden = bHidden;
        }

        public void setRotation(float fDegrees)
        {
            // Stored in radians for ConvertLocalToWorld.
            m_fRotatedAngle = MathHelper.ToRadians(fDegrees);

            // We need to update the position
            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
        }

        public void setWidth(int w)
        {
            // Takes effect only at the next text change or reloadText.
            m_iWidth = w;
        }

        public override void setAlpha(float alpha)
        {
            base.setAlpha(alpha);

            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                // Alpha is written as a byte; 0.5 gives 127.
                m_renderVertexData[i].Color.A = (byte)(m_fAlpha * 255.0f);
            }

            // setColor re-premultiplies RGB by the new alpha, e.g. red 1.0 at alpha 0.5 gives R =
            // (byte)127.5 = 127.
            this.setColor(m_fRed, m_fGreen, m_fBlue);
        }

        public void setColor(float red, float green, float blue)
        {
            m_fRed = red;
            m_fGreen = green;
            m_fBlue = blue;


            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                m_renderVertexData[i].Color.R = (byte)(m_fRed * m_fAlpha * 255.0f);
                m_renderVertexData[i].Color.G = (byte)(m_fGreen * m_fAlpha * 255.0f);
                m_renderVertexData[i].Color.B = (byte)(m_fBlue * m_fAlpha * 255.0f);
            }
        }

        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            base.LoadData(pFile, pParent);

            // Read order is alignment byte, text-alignment byte, int capacity, float scale, then
            // after allocation an int font index and the string.
            m_eAlignment = (Font.Alignment)pFile.readByte();
            m_eTextAlignment = (Font.TextAlignment)pFile.readByte();

            Int32 name = (int)pFile.readInt();

            m_iMaxChars = name;

            m_fScale = pFile.readFloat();

            Int32 numChars = name;
            m_verticesLocal = new float[numChars * 2 * 6];

            m_renderVertexData = new VertexPositionColorTexture[numChars * 6];
            m_verticesWorld = new Vector2[numChars * 6];

            // Arrays here are freshly allocated and already zeroed.
            int numVertices = numChars * 6;
            int iVert = 0;
            int i = 0;
            for (i = 0; i < numVertices; i += 2)
            {
                m_renderVertexData[iVert].TextureCoordinate.X = 0.0f;
                m_renderVertexData[iVert].TextureCoordinate.Y = 0.0f;
                m_renderVertexData[iVert].Position.X = 0.0f;
                m_renderVertexData[iVert].Position.Y = 0.0f;

                m_verticesWorld[iVert] = Vector2.Zero;

                iVert++;

                m_verticesLocal[i] = 0;
                m_verticesLocal[i + 1] = 0;
            }

            // Colour and alpha are applied before the text, so every vertex carries premultiplied
            // colour.
            this.setColor(m_fRed, m_fGreen, m_fBlue);
            this.setAlpha(m_fAlpha);

            // This int is used as an index into the font library.
            Int32 fontNameLen = (int)pFile.readInt();
            this.setFont(fontNameLen);

            String pText = pFile.readString(false);

            // The font is set first so that ellipsizing and reloadText find it.
            setText(pText);
        }



        // Getters
        public Vector2 getCenter()
        {
            return m_vCenter;
        }

        public bool getHidden()
        {
            return m_bHidden;
        }

        public float getAlpha()
        {
            return m_fAlpha;
        }

        /// <summary>
        /// Both render sizes come from the last FillBuffers call.
        /// </summary>
        public int getRenderWidth()
        {
            return m_iRenderWidth;
        }

        public int getRenderHeight()
        {
            return m_iRenderHeight;
        }

        public String getString()
        {
            return m_pString;
        }

        public Font.Alignment getAlignment()
        {
            return m_eAlignment;
        }

        public Font.TextAlignment getTextAlignment()
        {
            return m_eTextAlignment;
        }

        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_TEXT;
        }


        // helper methods
        private void reloadText()
        {
            if (m_pString != null)
            {
                // The font is resolved lazily from m_iFont when none is set yet.
                if (m_pFont == null)
                {
                    this.setFont(m_iFont);
                }

                if (m_pFont != null)
                {

                    // ellipsize string if needed
                    if (0 < m_iWidth && m_iWidth < (m_pFont.getTextWidth(m_pString)))
                    {
                        String ellipsized = m_pFont.pruneString(m_pString, m_iWidth, "...");
                        // Pruning is repeated here because scale or alignment changes reach this
                        // path without going through setText.
                        m_pFont.FillBuffers(ref m_renderVertexData, ellipsized, ref m_iVertexCount, ref m_iRenderWidth, ref m_iRenderHeight, m_eAlignment, m_eTextAlignment, m_fScale, this.m_vDimensions.X);
                    }
                    else
                    {
                        m_pFont.FillBuffers(ref m_renderVertexData, m_pString, ref m_iVertexCount, ref m_iRenderWidth, ref m_iRenderHeight, m_eAlignment, m_eTextAlignment, m_fScale, this.m_vDimensions.X);
                    }


                }
                else
                {
                    // Without a font the count is zero, so Render draws nothing.
                    m_iVertexCount = 0;
                }

                if (0 != m_iVertexCount)
                {
                    int iIndex = 0;
                    // The whole capacity is copied, not just m_iVertexCount, so unused trailing
                    // vertices are transformed too but never drawn.
                    for (int i = 0; i < m_renderVertexData.Length; i++)
                    {
                        m_verticesLocal[iIndex++] = m_renderVertexData[i].Position.X;
                        m_verticesLocal[iIndex++] = m_renderVertexData[i].Position.Y;
                    }

                    ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
                }
            }
        }

        protected void ConvertLocalToWorld(Vector2 vPosition, float fRadAngle)
        {
            m_xForm.Position = vPosition;
            // The angle is negated before building the rotation. At 90 degrees, local (10,0)
            // becomes (0,-10) relative to the centre.
            m_xForm.R.Set(-fRadAngle);

            m_vTempWorldVert.X = 0.0f;
            m_vTempWorldVert.Y = 0.0f;

            m_vTempLocalVert.X = 0.0f;
            m_vTempLocalVert.Y = 0.0f;

            int iIndex = 0;
            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                m_vTempLocalVert.X = m_verticesLocal[iIndex++];
                m_vTempLocalVert.Y = m_verticesLocal[iIndex++];

                // Multiply adds the transform position to the rotation applied to the local
                // vertex.
                m_vTempWorldVert = MathUtils.Multiply(ref m_xForm, m_vTempLocalVert);

                m_verticesWorld[i] = m_vTempWorldVert;
                // The offset goes only into the render copy, keeping m_verticesWorld offset-free
                // for setOffset.
                m_renderVertexData[i].Position.X = m_vTempWorldVert.X + m_vOffset.X;
                m_renderVertexData[i].Position.Y = m_vTempWorldVert.Y + m_vOffset.Y;
                m_renderVertexData[i].Position.Z = 0.0f;
            }
        }
    }
}
