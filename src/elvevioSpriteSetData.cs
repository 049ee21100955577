/*
 * Reads one sprite set's layout from an input stream and keeps, for each sprite, its pixel
 * rectangle plus the matching texture-coordinate scale and offset. createInstance reads, in order:
 * a byte sprite count, a texture hash, the texture width and height, four shorts per sprite, two
 * clamp flags, then the compressed and level-load flags, so the stream must sit at the start of a
 * set. The clamp flags go into the caller's lists rather than into the object, while the getters
 * expose the stored arrays by sprite index.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    public class elvevioSpriteSetData
    {
        /// <summary>
        /// Every entry holds the same value: the set number passed to createInstance.
        /// </summary>
        internal uint[] pSprites;
        internal ushort[] pSpritesX;
        internal ushort[] pSpritesY;
        internal ushort[] pSpritesWidth;
        internal ushort[] pSpritesHeight;

        /// <summary>
        /// Normalized by texture size: scale is the sprite width or height over the texture
        /// dimension, and transform is the sprite's X or Y origin over it.
        /// </summary>
        internal float[] pSpritesScaleU;
        internal float[] pSpritesScaleV;
        internal float[] pSpritesTransformU;
        internal float[] pSpritesTransformV;

        internal uint m_iFileHash;    //hash comes from owning texture

        /// <summary>
        /// A byte, so a set holds at most 255 sprites; every per-sprite array has exactly this
        /// length.
        /// </summary>
        internal byte m_iSpriteCount;
        internal bool m_bCompressed;
        internal bool m_bLevelLoad;

        /// <summary>
        /// Private, so sets are only built by reading a stream through createInstance.
        /// </summary>
        private elvevioSpriteSetData()
        {
        }

        public static elvevioSpriteSetData createInstance(ELVEVIO.elvevioInputStream iis, byte iNumSpriteSets, System.Collections.Generic.List<bool> pClampU, System.Collections.Generic.List<bool> pClampV)
        {
            elvevioSpriteSetData pSpriteSet = new elvevioSpriteSetData();

            

            // With a count of zero the arrays are empty and the loop is skipped, but the hash,
            // size and flags are still read, so the stream stays aligned.
            pSpriteSet.m_iSpriteCount = iis.readByte();
            pSpriteSet.pSprites = new uint[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesX = new ushort[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesY = new ushort[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesWidth = new ushort[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesHeight = new ushort[pSpriteSet.m_iSpriteCount];

            pSpriteSet.pSpritesScaleU = new float[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesScaleV = new float[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesTransformU = new float[pSpriteSet.m_iSpriteCount];
            pSpriteSet.pSpritesTransformV = new float[pSpriteSet.m_iSpriteCount];

            pSpriteSet.m_iFileHash = iis.readInt();

            // Held as floats so the divisions below are floating point.
            float fTexWidth = iis.readShort();
            float fTexHeight = iis.readShort();


            for (uint currSprite = 0; currSprite < pSpriteSet.m_iSpriteCount; ++currSprite)
            {
                pSpriteSet.pSprites[currSprite] = iNumSpriteSets;
                pSpriteSet.pSpritesX[currSprite] = iis.readShort();
                pSpriteSet.pSpritesY[currSprite] = iis.readShort();
                pSpriteSet.pSpritesWidth[currSprite] = iis.readShort();
                pSpriteSet.pSpritesHeight[currSprite] = iis.readShort();

                // Example: in a 512 by 256 texture, a sprite at X 128 with width 64 gets
                // TransformU 0.25 and ScaleU 0.125.
                pSpriteSet.pSpritesScaleU[currSprite] = (float)pSpriteSet.pSpritesWidth[currSprite] / fTexWidth;
                pSpriteSet.pSpritesScaleV[currSprite] = (float)pSpriteSet.pSpritesHeight[currSprite] / fTexHeight;
                pSpriteSet.pSpritesTransformU[currSprite] = (float)pSpriteSet.pSpritesX[currSprite] / fTexWidth;
                pSpriteSet.pSpritesTransformV[currSprite] = (float)pSpriteSet.pSpritesY[currSprite] / fTexHeight;
            }
            bool bClampU = iis.readBool();
            bool bClampV = iis.readBool();

            // The caller's lists gain one entry per set, so their index matches the order in which
            // sets are read.
            pClampU.Add(bClampU);
            pClampV.Add(bClampV);

            pSpriteSet.m_bCompressed = iis.readBool();
            pSpriteSet.m_bLevelLoad = iis.readBool();

            return pSpriteSet;
        }

        /// <summary>
        /// The getters do no bounds check; iIndex must be below m_iSpriteCount.
        /// </summary>
        public ushort getSpriteX(uint iIndex)
        {
            return pSpritesX[iIndex];
        }

        public ushort getSpriteY(uint iIndex)
        {
            return pSpritesY[iIndex];
        }

        public ushort getSpriteWidth(uint iIndex)
        {
            return pSpritesWidth[iIndex];
        }

        public ushort getSpriteHeight(uint iIndex)
        {
            return pSpritesHeight[iIndex];
        }

        public float getScaleU(uint iIndex)
        {
            return pSpritesScaleU[iIndex];
        }

        public float getScaleV(uint iIndex)
        {
            return pSpritesScaleV[iIndex];
        }

        public float getTransformU(uint iIndex)
        {
            return pSpritesTransformU[iIndex];
        }

        public float getTransformV(uint iIndex)
        {
            return pSpritesTransformV[iIndex];
        }

        public bool isCompressed()
        {
            return m_bCompressed;
        }

        public bool isLevelSpecific()
        {
            return m_bLevelLoad;
        }
    }
}
