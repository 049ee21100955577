using System.Collections.Generic;

namespace ContentBuilder
{
    /// <summary>
    /// gamesprite.dat, read by elvevioSpriteLibrary / elvevioSpriteSetData: u8 set count; per set
    /// u8 sprite count, u32 texture hash (the archive entry of its PNG), u16 texture width and
    /// height, per sprite u16 x, y, w, h in pixels, then u8 clampU, clampV, compressed and
    /// level-specific. Set index = record order; a sprite id in the code is (set &lt;&lt; 8) | sprite.
    /// </summary>
    public class SpriteSets
    {
        /// <summary>
        /// Sets 0 to 41: the code names sets up to 41 (SP_SETID(10496)) and indexes the list
        /// without a range check.
        /// </summary>
        public const int GAME_SET_COUNT = 42;

        /// <summary>
        /// Every game set has this many sprites; the highest sprite index the code uses is 63
        /// (SP_SPRITEID(319) in set 1).
        /// </summary>
        public const int SPRITES_PER_SET = 64;

        public const string BLANK_TEXTURE = "blank.png";

        /// <summary>
        /// The blank texture is a row of 16x16-pixel cells of grey: four light shades (white to
        /// 165) that the layouts tint, then four dark ones (60, 90, 120, 40) for images the code
        /// draws untinted under white text. Sprite k of a set is the middle 10x10 of cell k % 4
        /// (1 world unit when a level draws it at scale 1), so sprites that code swaps for states
        /// (selected, normal, pressed) differ in shade; data/sprites.txt moves single sprites to
        /// other cells.
        /// </summary>
        private const int CELL = 16;
        private const int LIGHT_CELLS = 4;
        private static readonly byte[] s_cellShades = { 255, 225, 195, 165, 60, 90, 120, 40 };
        public const int SPRITE_SIZE = 10;

        public class SpriteSet
        {
            public string m_szTexture;
            public int m_iTextureWidth;
            public int m_iTextureHeight;
            public List<int[]> m_rects = new List<int[]>();
            public bool m_bLevelSpecific;
        }

        private readonly List<SpriteSet> m_sets = new List<SpriteSet>();

        public SpriteSets()
        {
            for (int iSet = 0; iSet < GAME_SET_COUNT; ++iSet)
            {
                SpriteSet set = new SpriteSet();
                set.m_szTexture = BLANK_TEXTURE;
                set.m_iTextureWidth = CELL * s_cellShades.Length;
                set.m_iTextureHeight = CELL;
                for (int iSprite = 0; iSprite < SPRITES_PER_SET; ++iSprite)
                {
                    set.m_rects.Add(getCellRect(iSprite % LIGHT_CELLS));
                }
                m_sets.Add(set);
            }

            foreach (KeyValuePair<string, string> pair in DataFiles.readPairs("sprites.txt"))
            {
                string[] id = pair.Key.Split(':');
                int iSet, iSprite, iCell;
                if (id.Length != 2 || !int.TryParse(id[0], out iSet) || !int.TryParse(id[1], out iSprite) ||
                    !int.TryParse(pair.Value.Split('#')[0].Trim(), out iCell) ||
                    iSet >= GAME_SET_COUNT || iSprite >= SPRITES_PER_SET || iCell >= s_cellShades.Length)
                {
                    throw new System.IO.InvalidDataException("sprites.txt: expected SET:SPRITE = CELL within range: " + pair.Key);
                }
                m_sets[iSet].m_rects[iSprite] = getCellRect(iCell);
            }
        }

        private static int[] getCellRect(int iCell)
        {
            return new int[] { iCell * CELL + (CELL - SPRITE_SIZE) / 2, (CELL - SPRITE_SIZE) / 2, SPRITE_SIZE, SPRITE_SIZE };
        }

        /// <summary>
        /// Appends a set (the font's glyph set) and returns its index.
        /// </summary>
        public int addSet(SpriteSet set)
        {
            m_sets.Add(set);
            return m_sets.Count - 1;
        }

        public int getCount()
        {
            return m_sets.Count;
        }

        public static byte[] buildBlankTexture()
        {
            int iWidth = CELL * s_cellShades.Length;
            byte[] pRgba = new byte[iWidth * CELL * 4];
            for (int y = 0; y < CELL; ++y)
            {
                for (int x = 0; x < iWidth; ++x)
                {
                    int i = (y * iWidth + x) * 4;
                    byte shade = s_cellShades[x / CELL];
                    pRgba[i] = shade;
                    pRgba[i + 1] = shade;
                    pRgba[i + 2] = shade;
                    pRgba[i + 3] = 255;
                }
            }
            return PngWriter.encode(iWidth, CELL, pRgba);
        }

        public byte[] build()
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeByte((byte)m_sets.Count);
            foreach (SpriteSet set in m_sets)
            {
                pFile.writeByte((byte)set.m_rects.Count);
                pFile.writeInt(ELVEVIO.elvevioHash.hashValue(set.m_szTexture));
                pFile.writeShort((ushort)set.m_iTextureWidth);
                pFile.writeShort((ushort)set.m_iTextureHeight);
                foreach (int[] rect in set.m_rects)
                {
                    pFile.writeShort((ushort)rect[0]);
                    pFile.writeShort((ushort)rect[1]);
                    pFile.writeShort((ushort)rect[2]);
                    pFile.writeShort((ushort)rect[3]);
                }
                pFile.writeBool(false);
                pFile.writeBool(false);
                pFile.writeBool(false);
                pFile.writeBool(set.m_bLevelSpecific);
            }
            return pFile.getBytes();
        }
    }
}
