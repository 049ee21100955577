using System.Collections.Generic;

namespace ContentBuilder
{
    /// <summary>
    /// font.flb and the glyph texture. font.flb (read by EngineManager.SetupLong and
    /// Font.createInstance, integers big-endian): u8 font count; per font u8 sprite set, u8 line
    /// height, u8 glyph count, then per glyph u16 character, u8 sprite id (255 draws nothing),
    /// u8 advance. The glyphs are sprites of one set of gamesprite.dat whose texture, font.png, the
    /// builder draws from the 5x8 table below twice: at 10x16 pixels (sprites 0 to 94) and at
    /// 7x12 pixels (sprites 95 to 189), white glyphs on transparent pixels, tinted by each text's
    /// colour.
    /// </summary>
    public static class BitmapFont
    {
        public const string TEXTURE = "font.png";

        /// <summary>
        /// Fonts written to font.flb. The code selects fonts 0 to 3 by index (setFont(2),
        /// Font.FONTID, the layouts' font fields); a text whose index is past the list keeps no
        /// font and draws nothing. All use the large glyphs but SMALL_FONT.
        /// </summary>
        public const int FONT_COUNT = 4;

        /// <summary>
        /// Font.FONTID.FONT_GENERIC_UI_12, the small UI font: the code sets list rows, tips and
        /// text boxes in it; My Records puts its rows 20 pixels apart in frames 300 wide.
        /// </summary>
        private const int SMALL_FONT = 2;

        private const int COLUMNS = 5;
        private const int ROWS = 8;
        private const int TEXTURE_COLUMNS = 16;
        private const int TEXTURE_WIDTH = 256;
        private const int TEXTURE_HEIGHT = 256;
        private const char FIRST = ' ';

        /// <summary>
        /// A glyph size: its sprites and the space between letters and lines.
        /// </summary>
        private class GlyphSize
        {
            public int m_iWidth;
            public int m_iHeight;
            public int m_iAdvance;
            public int m_iLineHeight;
        }

        /// <summary>
        /// The large size, then the small one. Each size's sprites and cells (the glyph and 1
        /// transparent pixel around it) follow those of the size before.
        /// </summary>
        private static readonly GlyphSize[] s_sizes =
        {
            new GlyphSize { m_iWidth = 10, m_iHeight = 16, m_iAdvance = 12, m_iLineHeight = 20 },
            new GlyphSize { m_iWidth = 7, m_iHeight = 12, m_iAdvance = 8, m_iLineHeight = 14 },
        };
        private const int LARGE = 0;
        private const int SMALL = 1;

        /// <summary>
        /// Characters ' ' to '~', five columns each, bit 0 the top row and bit 7 the bottom
        /// (descenders), the common 5x7 LCD font.
        /// </summary>
        private static readonly byte[] s_columns =
        {
            0x00,0x00,0x00,0x00,0x00, // ' '
            0x00,0x00,0x5F,0x00,0x00, // !
            0x00,0x07,0x00,0x07,0x00, // "
            0x14,0x7F,0x14,0x7F,0x14, // #
            0x24,0x2A,0x7F,0x2A,0x12, // $
            0x23,0x13,0x08,0x64,0x62, // %
            0x36,0x49,0x55,0x22,0x50, // &
            0x00,0x05,0x03,0x00,0x00, // '
            0x00,0x1C,0x22,0x41,0x00, // (
            0x00,0x41,0x22,0x1C,0x00, // )
            0x14,0x08,0x3E,0x08,0x14, // *
            0x08,0x08,0x3E,0x08,0x08, // +
            0x00,0xA0,0x60,0x00,0x00, // ,
            0x08,0x08,0x08,0x08,0x08, // -
            0x00,0x60,0x60,0x00,0x00, // .
            0x20,0x10,0x08,0x04,0x02, // /
            0x3E,0x51,0x49,0x45,0x3E, // 0
            0x00,0x42,0x7F,0x40,0x00, // 1
            0x42,0x61,0x51,0x49,0x46, // 2
            0x21,0x41,0x45,0x4B,0x31, // 3
            0x18,0x14,0x12,0x7F,0x10, // 4
            0x27,0x45,0x45,0x45,0x39, // 5
            0x3C,0x4A,0x49,0x49,0x30, // 6
            0x01,0x71,0x09,0x05,0x03, // 7
            0x36,0x49,0x49,0x49,0x36, // 8
            0x06,0x49,0x49,0x29,0x1E, // 9
            0x00,0x36,0x36,0x00,0x00, // :
            0x00,0xB6,0x76,0x00,0x00, // ;
            0x08,0x14,0x22,0x41,0x00, // <
            0x14,0x14,0x14,0x14,0x14, // =
            0x00,0x41,0x22,0x14,0x08, // >
            0x02,0x01,0x51,0x09,0x06, // ?
            0x32,0x49,0x79,0x41,0x3E, // @
            0x7E,0x11,0x11,0x11,0x7E, // A
            0x7F,0x49,0x49,0x49,0x36, // B
            0x3E,0x41,0x41,0x41,0x22, // C
            0x7F,0x41,0x41,0x22,0x1C, // D
            0x7F,0x49,0x49,0x49,0x41, // E
            0x7F,0x09,0x09,0x09,0x01, // F
            0x3E,0x41,0x49,0x49,0x7A, // G
            0x7F,0x08,0x08,0x08,0x7F, // H
            0x00,0x41,0x7F,0x41,0x00, // I
            0x20,0x40,0x41,0x3F,0x01, // J
            0x7F,0x08,0x14,0x22,0x41, // K
            0x7F,0x40,0x40,0x40,0x40, // L
            0x7F,0x02,0x0C,0x02,0x7F, // M
            0x7F,0x04,0x08,0x10,0x7F, // N
            0x3E,0x41,0x41,0x41,0x3E, // O
            0x7F,0x09,0x09,0x09,0x06, // P
            0x3E,0x41,0x51,0x21,0x5E, // Q
            0x7F,0x09,0x19,0x29,0x46, // R
            0x46,0x49,0x49,0x49,0x31, // S
            0x01,0x01,0x7F,0x01,0x01, // T
            0x3F,0x40,0x40,0x40,0x3F, // U
            0x1F,0x20,0x40,0x20,0x1F, // V
            0x3F,0x40,0x38,0x40,0x3F, // W
            0x63,0x14,0x08,0x14,0x63, // X
            0x07,0x08,0x70,0x08,0x07, // Y
            0x61,0x51,0x49,0x45,0x43, // Z
            0x00,0x7F,0x41,0x41,0x00, // [
            0x02,0x04,0x08,0x10,0x20, // backslash
            0x00,0x41,0x41,0x7F,0x00, // ]
            0x04,0x02,0x01,0x02,0x04, // ^
            0x80,0x80,0x80,0x80,0x80, // _
            0x00,0x01,0x02,0x04,0x00, // `
            0x20,0x54,0x54,0x54,0x78, // a
            0x7F,0x48,0x44,0x44,0x38, // b
            0x38,0x44,0x44,0x44,0x20, // c
            0x38,0x44,0x44,0x48,0x7F, // d
            0x38,0x54,0x54,0x54,0x18, // e
            0x08,0x7E,0x09,0x01,0x02, // f
            0x18,0xA4,0xA4,0xA4,0x7C, // g
            0x7F,0x08,0x04,0x04,0x78, // h
            0x00,0x44,0x7D,0x40,0x00, // i
            0x40,0x80,0x84,0x7D,0x00, // j
            0x7F,0x10,0x28,0x44,0x00, // k
            0x00,0x41,0x7F,0x40,0x00, // l
            0x7C,0x04,0x18,0x04,0x78, // m
            0x7C,0x08,0x04,0x04,0x78, // n
            0x38,0x44,0x44,0x44,0x38, // o
            0xFC,0x24,0x24,0x24,0x18, // p
            0x18,0x24,0x24,0x28,0xFC, // q
            0x7C,0x08,0x04,0x04,0x08, // r
            0x48,0x54,0x54,0x54,0x20, // s
            0x04,0x3F,0x44,0x40,0x20, // t
            0x3C,0x40,0x40,0x20,0x7C, // u
            0x1C,0x20,0x40,0x20,0x1C, // v
            0x3C,0x40,0x30,0x40,0x3C, // w
            0x44,0x28,0x10,0x28,0x44, // x
            0x1C,0xA0,0xA0,0xA0,0x7C, // y
            0x44,0x64,0x54,0x4C,0x44, // z
            0x00,0x08,0x36,0x41,0x00, // {
            0x00,0x00,0x7F,0x00,0x00, // |
            0x00,0x41,0x36,0x08,0x00, // }
            0x08,0x04,0x08,0x10,0x08, // ~
        };

        private static int getGlyphCount()
        {
            return s_columns.Length / COLUMNS;
        }

        /// <summary>
        /// The glyph sprite set: sprite getFirstSprite(size) + i is character FIRST + i.
        /// </summary>
        public static SpriteSets.SpriteSet getSpriteSet()
        {
            SpriteSets.SpriteSet set = new SpriteSets.SpriteSet();
            set.m_szTexture = TEXTURE;
            set.m_iTextureWidth = TEXTURE_WIDTH;
            set.m_iTextureHeight = TEXTURE_HEIGHT;
            for (int iSize = 0; iSize < s_sizes.Length; ++iSize)
            {
                for (int i = 0; i < getGlyphCount(); ++i)
                {
                    set.m_rects.Add(new int[] { getCellLeft(iSize, i), getCellTop(iSize, i), s_sizes[iSize].m_iWidth, s_sizes[iSize].m_iHeight });
                }
            }
            return set;
        }

        private static int getFirstSprite(int iSize)
        {
            return iSize * getGlyphCount();
        }

        private static int getCellLeft(int iSize, int i)
        {
            return (i % TEXTURE_COLUMNS) * (s_sizes[iSize].m_iWidth + 2) + 1;
        }

        private static int getCellTop(int iSize, int i)
        {
            int iRows = (getGlyphCount() + TEXTURE_COLUMNS - 1) / TEXTURE_COLUMNS;
            int iTop = 0;
            for (int iBefore = 0; iBefore < iSize; ++iBefore)
            {
                iTop += iRows * (s_sizes[iBefore].m_iHeight + 2);
            }
            return iTop + (i / TEXTURE_COLUMNS) * (s_sizes[iSize].m_iHeight + 2) + 1;
        }

        public static byte[] buildTexture()
        {
            byte[] pRgba = new byte[TEXTURE_WIDTH * TEXTURE_HEIGHT * 4];
            for (int iSize = 0; iSize < s_sizes.Length; ++iSize)
            {
                for (int i = 0; i < getGlyphCount(); ++i)
                {
                    drawGlyph(pRgba, iSize, i);
                }
            }
            return PngWriter.encode(TEXTURE_WIDTH, TEXTURE_HEIGHT, pRgba);
        }

        /// <summary>
        /// Each pixel is lit by the share of it that the table's dots cover, sampled 4x4 times, so
        /// the large size (two pixels a dot) is drawn sharp and the small one smoothed.
        /// </summary>
        private static void drawGlyph(byte[] pRgba, int iSize, int i)
        {
            const int SAMPLES = 4;
            GlyphSize size = s_sizes[iSize];
            int iLeft = getCellLeft(iSize, i);
            int iTop = getCellTop(iSize, i);
            for (int x = 0; x < size.m_iWidth; ++x)
            {
                for (int y = 0; y < size.m_iHeight; ++y)
                {
                    int iLit = 0;
                    for (int sx = 0; sx < SAMPLES; ++sx)
                    {
                        byte column = s_columns[i * COLUMNS + (int)((x + (sx + 0.5f) / SAMPLES) * COLUMNS / size.m_iWidth)];
                        for (int sy = 0; sy < SAMPLES; ++sy)
                        {
                            iLit += (column >> (int)((y + (sy + 0.5f) / SAMPLES) * ROWS / size.m_iHeight)) & 1;
                        }
                    }
                    // White in every channel: the colours are premultiplied, so a lit pixel
                    // is (1, 1, 1, 1) and an empty one (0, 0, 0, 0).
                    byte value = (byte)(iLit * 255 / (SAMPLES * SAMPLES));
                    int iAt = ((iTop + y) * TEXTURE_WIDTH + iLeft + x) * 4;
                    pRgba[iAt] = value;
                    pRgba[iAt + 1] = value;
                    pRgba[iAt + 2] = value;
                    pRgba[iAt + 3] = value;
                }
            }
        }

        public static byte[] build(int iSpriteSet)
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeByte(FONT_COUNT);
            for (int iFont = 0; iFont < FONT_COUNT; ++iFont)
            {
                int iSize = iFont == SMALL_FONT ? SMALL : LARGE;
                GlyphSize size = s_sizes[iSize];
                pFile.writeByte((byte)iSpriteSet);
                pFile.writeByte((byte)size.m_iLineHeight);
                pFile.writeByte((byte)getGlyphCount());
                for (int i = 0; i < getGlyphCount(); ++i)
                {
                    char c = (char)(FIRST + i);
                    pFile.writeShort(c);
                    pFile.writeByte((byte)(c == ' ' ? 255 : getFirstSprite(iSize) + i));
                    pFile.writeByte((byte)size.m_iAdvance);
                }
            }
            return pFile.getBytes();
        }
    }
}
