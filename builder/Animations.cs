using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// gameanimation.dat, read by elvevioAnimationLibrary: u8 set count; per set u8 sprite set,
    /// u8 animation count; per animation u8 flags (bits 0-5 sprites per frame, bit 6 flip byte,
    /// bit 7 duration byte), i16 top-left x, y, i16 extend width, height, u8 frame count; per frame
    /// [u8 duration / 10 ms], per sprite u8 sprite id, i16 x, i16 y, then u8 point count (0 here).
    /// The sets and their animation counts are AnimationConstants' (id = set &lt;&lt; 8 | animation).
    /// </summary>
    public static class Animations
    {
        private const byte FLAG_DURATION = 0x80;
        private const byte FRAME_DURATION = 10;     // 100 ms

        /// <summary>
        /// The sprite the animations other than the activity indicator show; data/sprites.txt
        /// gives it the darkest cell of the blank texture, so bombs and explosions stand out on
        /// a level's white background.
        /// </summary>
        private const byte ANIMATION_SPRITE = 4;

        /// <summary>
        /// The sprite set whose texture each animation set draws with. The code hands the
        /// activity indicator (set 14) the image of sprite set 20 (SP_SETID(5120)); the other sets
        /// use sprite set 0. All game sets share the blank texture.
        /// </summary>
        private static byte getSpriteSet(int iAnimSet)
        {
            return (byte)(iAnimSet == 14 ? 20 : 0);
        }

        /// <summary>
        /// Number of animations per set, from AnimationConstants: one more than the highest index
        /// named in each set.
        /// </summary>
        public static int[] getAnimationCounts()
        {
            SortedDictionary<string, int> constants = DataFiles.getConstants(typeof(Implode.AnimationConstants));
            int iSetCount = 0;
            foreach (int iId in constants.Values)
            {
                iSetCount = System.Math.Max(iSetCount, (iId >> 8) + 1);
            }
            int[] counts = new int[iSetCount];
            foreach (int iId in constants.Values)
            {
                counts[iId >> 8] = System.Math.Max(counts[iId >> 8], (iId & 0xFF) + 1);
            }
            for (int i = 0; i < iSetCount; ++i)
            {
                if (counts[i] == 0)
                {
                    throw new InvalidDataException("AnimationConstants names no animation in set " + i);
                }
            }
            return counts;
        }

        /// <summary>
        /// Every animation draws one sprite centred on its anchor, 100 ms a frame. The activity
        /// indicator runs through the four light shades of the blank texture; the others show two
        /// frames of ANIMATION_SPRITE, so an animation played once ends after 200 ms.
        /// </summary>
        public static byte[] build()
        {
            int[] counts = getAnimationCounts();
            int iHalf = SpriteSets.SPRITE_SIZE / 2;

            ContentFile pFile = ContentFile.createInstance();
            pFile.writeByte((byte)counts.Length);
            for (int iSet = 0; iSet < counts.Length; ++iSet)
            {
                pFile.writeByte(getSpriteSet(iSet));
                pFile.writeByte((byte)counts[iSet]);
                for (int iAnim = 0; iAnim < counts[iSet]; ++iAnim)
                {
                    byte[] frames = iSet == 14 ? new byte[] { 0, 1, 2, 3 } : new byte[] { ANIMATION_SPRITE, ANIMATION_SPRITE };

                    pFile.writeByte((byte)(FLAG_DURATION | 1));
                    pFile.writeSignedShort((short)-iHalf);
                    pFile.writeSignedShort((short)-iHalf);
                    pFile.writeSignedShort((short)SpriteSets.SPRITE_SIZE);
                    pFile.writeSignedShort((short)SpriteSets.SPRITE_SIZE);
                    pFile.writeByte((byte)frames.Length);
                    foreach (byte iSprite in frames)
                    {
                        pFile.writeByte(FRAME_DURATION);
                        pFile.writeByte(iSprite);
                        pFile.writeSignedShort((short)-iHalf);
                        pFile.writeSignedShort((short)-iHalf);
                        pFile.writeByte(0);
                    }
                }
            }
            return pFile.getBytes();
        }
    }
}
