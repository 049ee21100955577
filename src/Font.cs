using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    /// <summary>
    /// A bitmap font from font.flb whose glyphs are sprites of one sprite set of gamesprite.dat.
    /// EngineManager.SetupLong reads the file (elvevioInputStream, integers big-endian):
    ///   u8 fontCount, then fontCount font records (createInstance); a font's position in the file
    ///   is its index for itrUIObjectText.setFont and FONTID.
    /// Font record:
    ///   u8  spriteSet    set of gamesprite.dat holding the glyphs (its texture is loaded here)
    ///   u8  lineHeight   pixels from the top of one line to the top of the next
    ///   u8  glyphCount
    ///   glyphCount x { u16 character (UTF-16 code unit), u8 spriteId, u8 advance }
    /// A glyph is drawn as its sprite at the sprite's pixel size, its top on the line's top, its
    /// left at the pen; the pen then moves right by advance pixels. spriteId 255 draws nothing but
    /// still advances (e.g. the space). Characters missing from the table draw nothing and do not
    /// advance.
    /// </summary>
    public class Font
    {
        /// <summary>
        /// Where the text block sits on the text object's centre along the line: ALIGN_LEFT starts
        /// the block at the centre, ALIGN_CENTER centres it there. Vertically the block is always
        /// centred. Stored as a byte in layout files.
        /// </summary>
        public enum Alignment
        {
            ALIGN_LEFT = 0,
            ALIGN_CENTER = 1,
        }

        /// <summary>
        /// How each line sits inside the block, whose width is that of the widest line. Stored as
        /// a byte in layout files.
        /// </summary>
        public enum TextAlignment
        {
            ALIGN_TEXT_LEFT = 0,
            ALIGN_TEXT_CENTER = 1,
        }

        /// <summary>
        /// Indices of fonts in font.flb that the code names.
        /// </summary>
        public enum FONTID
        {
            FONT_GENERIC_UI_12 = 2,
        }

        /// <summary>
        /// Texture of the glyph sprite set; itrUIObjectText draws with it.
        /// </summary>
        public itlTexture m_pTexture;

        private byte m_iLineHeight;

        /// Character to glyph index.
        private Dictionary<char, int> m_pGlyphs;
        private byte[] m_pGlyphSpriteId;
        private byte[] m_pGlyphAdvance;
        // Sprite size in pixels and its place in the texture (UV offset and size).
        private float[] m_pGlyphWidth;
        private float[] m_pGlyphHeight;
        private float[] m_pGlyphU;
        private float[] m_pGlyphV;
        private float[] m_pGlyphScaleU;
        private float[] m_pGlyphScaleV;

        private Font()
        {
        }

        /// <summary>
        /// Reads one font record (see the class comment). Returns null when the record names a
        /// sprite set that gamesprite.dat does not have; the record is read in full either way.
        /// </summary>
        public static Font createInstance(ELVEVIO.elvevioInputStream pStream, elvevioSpriteLibrary pLibrary)
        {
            Font pFont = new Font();

            byte iSpriteSet = pStream.readByte();
            pFont.m_iLineHeight = pStream.readByte();
            int iGlyphCount = pStream.readByte();

            pFont.m_pGlyphs = new Dictionary<char, int>(iGlyphCount);
            pFont.m_pGlyphSpriteId = new byte[iGlyphCount];
            pFont.m_pGlyphAdvance = new byte[iGlyphCount];
            pFont.m_pGlyphWidth = new float[iGlyphCount];
            pFont.m_pGlyphHeight = new float[iGlyphCount];
            pFont.m_pGlyphU = new float[iGlyphCount];
            pFont.m_pGlyphV = new float[iGlyphCount];
            pFont.m_pGlyphScaleU = new float[iGlyphCount];
            pFont.m_pGlyphScaleV = new float[iGlyphCount];

            for (int i = 0; i < iGlyphCount; ++i)
            {
                char c = (char)pStream.readShort();
                pFont.m_pGlyphSpriteId[i] = pStream.readByte();
                pFont.m_pGlyphAdvance[i] = pStream.readByte();
                // A character listed twice keeps its last glyph.
                pFont.m_pGlyphs[c] = i;
            }

            if (iSpriteSet >= pLibrary.getNumSpriteSets())
            {
                return null;
            }

            elvevioSpriteSetData pSet = pLibrary.getSpriteSet(iSpriteSet);
            for (int i = 0; i < iGlyphCount; ++i)
            {
                uint iSprite = pFont.m_pGlyphSpriteId[i];
                if (iSprite != elvevioSpriteLibrary.INVALID_SPRITE_ID)
                {
                    pFont.m_pGlyphWidth[i] = pSet.getSpriteWidth(iSprite);
                    pFont.m_pGlyphHeight[i] = pSet.getSpriteHeight(iSprite);
                    pFont.m_pGlyphU[i] = pSet.getTransformU(iSprite);
                    pFont.m_pGlyphV[i] = pSet.getTransformV(iSprite);
                    pFont.m_pGlyphScaleU[i] = pSet.getScaleU(iSprite);
                    pFont.m_pGlyphScaleV[i] = pSet.getScaleV(iSprite);
                }
            }

            pFont.m_pTexture = pLibrary.loadTexture(iSpriteSet);

            return pFont;
        }

        /// <summary>
        /// Width in unscaled pixels of the widest line of pText (lines end at '\n').
        /// </summary>
        public int getTextWidth(String pText)
        {
            float fWidest = 0.0f;
            string[] pLines = pText.Split('\n');
            for (int i = 0; i < pLines.Length; ++i)
            {
                fWidest = Math.Max(fWidest, getLineWidth(pLines[i]));
            }
            return (int)fWidest;
        }

        /// <summary>
        /// The longest start of pText that, with pSuffix appended, is at most iWidth pixels wide
        /// (getTextWidth), followed by pSuffix. If no start fits, pSuffix alone.
        /// </summary>
        public String pruneString(String pText, int iWidth, String pSuffix)
        {
            for (int iLength = pText.Length; iLength > 0; --iLength)
            {
                String pPruned = pText.Substring(0, iLength) + pSuffix;
                if (getTextWidth(pPruned) <= iWidth)
                {
                    return pPruned;
                }
            }
            return pSuffix;
        }

        /// <summary>
        /// Lays pText out around the origin of the text object's local space (x to the right, y
        /// up) and writes two triangles per drawn glyph into pVertices: position and texture
        /// coordinate only, colours are left as they are. Lines end at '\n'; when fWidth &gt; 0 a
        /// line is also broken at spaces so that no line is wider than fWidth (a single word wider
        /// than fWidth keeps a line of its own). All sizes are multiplied by fScale. Glyphs that do
        /// not fit in pVertices are left out. iVertexCount gets the number of vertices written,
        /// iRenderWidth and iRenderHeight the block's size (widest line, lines x lineHeight).
        /// </summary>
        public void FillBuffers(ref VertexPositionColorTexture[] pVertices, String pText, ref int iVertexCount, ref int iRenderWidth, ref int iRenderHeight,
            Alignment eAlignment, TextAlignment eTextAlignment, float fScale, float fWidth)
        {
            List<String> pLines = splitLines(pText, fScale, fWidth);

            float fLineHeight = m_iLineHeight * fScale;
            float fBlockWidth = 0.0f;
            for (int i = 0; i < pLines.Count; ++i)
            {
                fBlockWidth = Math.Max(fBlockWidth, getLineWidth(pLines[i]) * fScale);
            }
            float fBlockHeight = pLines.Count * fLineHeight;

            float fBlockLeft = 0.0f;
            if (eAlignment == Alignment.ALIGN_CENTER)
            {
                fBlockLeft = -fBlockWidth / 2.0f;
            }
            float fBlockTop = fBlockHeight / 2.0f;

            int iMaxVertices = pVertices.Length - (pVertices.Length % 6);
            iVertexCount = 0;

            for (int iLine = 0; iLine < pLines.Count; ++iLine)
            {
                String pLine = pLines[iLine];
                float fX = fBlockLeft;
                if (eTextAlignment == TextAlignment.ALIGN_TEXT_CENTER)
                {
                    fX += (fBlockWidth - getLineWidth(pLine) * fScale) / 2.0f;
                }
                float fTop = fBlockTop - iLine * fLineHeight;

                for (int i = 0; i < pLine.Length; ++i)
                {
                    int iGlyph;
                    if (!m_pGlyphs.TryGetValue(pLine[i], out iGlyph))
                    {
                        continue;
                    }

                    if (m_pGlyphSpriteId[iGlyph] != elvevioSpriteLibrary.INVALID_SPRITE_ID && iVertexCount + 6 <= iMaxVertices)
                    {
                        float fLeft = fX;
                        float fRight = fX + m_pGlyphWidth[iGlyph] * fScale;
                        float fBottom = fTop - m_pGlyphHeight[iGlyph] * fScale;
                        float fU0 = m_pGlyphU[iGlyph];
                        float fU1 = fU0 + m_pGlyphScaleU[iGlyph];
                        float fVTop = m_pGlyphV[iGlyph];
                        float fVBottom = fVTop + m_pGlyphScaleV[iGlyph];

                        // Same corner order as itrUIObjectImage: bottom-left, top-left, top-right,
                        // then bottom-left, top-right, bottom-right.
                        setVertex(pVertices, iVertexCount++, fLeft, fBottom, fU0, fVBottom);
                        setVertex(pVertices, iVertexCount++, fLeft, fTop, fU0, fVTop);
                        setVertex(pVertices, iVertexCount++, fRight, fTop, fU1, fVTop);
                        setVertex(pVertices, iVertexCount++, fLeft, fBottom, fU0, fVBottom);
                        setVertex(pVertices, iVertexCount++, fRight, fTop, fU1, fVTop);
                        setVertex(pVertices, iVertexCount++, fRight, fBottom, fU1, fVBottom);
                    }

                    fX += m_pGlyphAdvance[iGlyph] * fScale;
                }
            }

            iRenderWidth = (int)fBlockWidth;
            iRenderHeight = (int)fBlockHeight;
        }

        /// <summary>
        /// Sum of the advances of the line's characters, unscaled.
        /// </summary>
        private float getLineWidth(String pLine)
        {
            float fWidth = 0.0f;
            for (int i = 0; i < pLine.Length; ++i)
            {
                int iGlyph;
                if (m_pGlyphs.TryGetValue(pLine[i], out iGlyph))
                {
                    fWidth += m_pGlyphAdvance[iGlyph];
                }
            }
            return fWidth;
        }

        private List<String> splitLines(String pText, float fScale, float fWidth)
        {
            List<String> pLines = new List<String>();
            string[] pParagraphs = pText.Split('\n');

            for (int p = 0; p < pParagraphs.Length; ++p)
            {
                if (fWidth <= 0.0f)
                {
                    pLines.Add(pParagraphs[p]);
                    continue;
                }

                // Words are joined back with single spaces; a line is closed before the word
                // that would make it wider than fWidth.
                string[] pWords = pParagraphs[p].Split(' ');
                String pLine = null;
                for (int w = 0; w < pWords.Length; ++w)
                {
                    String pCandidate = (pLine == null) ? pWords[w] : pLine + " " + pWords[w];
                    if (pLine != null && getLineWidth(pCandidate) * fScale > fWidth)
                    {
                        pLines.Add(pLine);
                        pLine = pWords[w];
                    }
                    else
                    {
                        pLine = pCandidate;
                    }
                }
                pLines.Add(pLine);
            }

            return pLines;
        }

        private static void setVertex(VertexPositionColorTexture[] pVertices, int iIndex, float fX, float fY, float fU, float fV)
        {
            pVertices[iIndex].Position.X = fX;
            pVertices[iIndex].Position.Y = fY;
            pVertices[iIndex].Position.Z = 0.0f;
            pVertices[iIndex].TextureCoordinate.X = fU;
            pVertices[iIndex].TextureCoordinate.Y = fV;
        }
    }
}
