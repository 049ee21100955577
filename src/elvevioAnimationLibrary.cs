/*
 * Holds sprite animations loaded from an archive stream and steps them over time.
 * elvevioAnimationLibrary.createInstance reads a count of animation sets, then each set's sprite
 * set id and its animations. Each animation's per-frame sprite records go into a flat signed byte
 * array whose layout is fixed by a flags byte, and its per-frame points go into separate packed
 * arrays. Lookups address sets and animations by their position in load order. updateFrame takes a
 * caller-owned elvevioAnimationInfo, advances its frame against elapsed time according to its play
 * type, and reports the first sprite of the current frame.
 */
using System;
using System.Collections.Generic;

namespace Implode
{
        /// <summary>
        /// One animation's frame data, laid out by a flags byte: bits 0-5 give the sprites per
        /// frame, bit 6 adds a flip byte to each sprite record, and bit 7 adds a leading duration
        /// byte to each frame.
        /// </summary>
        public class elvevioAnimationData
        {
            /// <summary>
            /// Byte offsets inside one sprite record. X and Y name the low byte of each high/low
            /// pair, so the offset getters read the high byte one position earlier.
            /// </summary>
            public const Byte ANIM_DATA_SPRITEID	= 0;
	        public const Byte ANIM_DATA_X			= 2;
	        public const Byte ANIM_DATA_Y			= 4;
	        public const Byte ANIM_DATA_FLIP		= 5;

            /// <summary>
            /// Size of a sprite record without the optional flip byte.
            /// </summary>
            public const Byte ANIM_SIZE = 5;
            /// <summary>
            /// Per-frame point capacity; the point arrays are sized frames times this, which covers
            /// any count a byte can hold.
            /// </summary>
            private const Byte MAX_POINTS = 255;

            public Byte m_iNumOfFrames;
            protected Byte m_flags;
            /// <summary>
            /// Bytes per frame in aFrames; frame f starts at f * m_iStride.
            /// </summary>
            protected UInt16 m_iStride;

            /**
            Byte structure is as follows (The list repeats for each frame):
            byte1 - duration - only present if the duration flag is set.
            per sprite:
            byte1 - spriteId
            byte1 - x offset high
            byte1 - x offset low
            byte1 - y offset high
            byte1 - y offset low
            byte1 - Flipped - only present if the flip flag is set.
            **/
            internal SByte[] aFrames;

            /// <summary>
            /// X and Y of all frames' points, stored back to back in frame order, so a frame's
            /// points begin after the sum of the earlier frames' counts.
            /// </summary>
            internal SByte[] m_iPointsX;
            internal SByte[] m_iPointsY;

            internal Byte[] m_iPointsPerFrame;

            /// <summary>
            /// Bounding values read from the stream and only handed back through the accessors
            /// below.
            /// </summary>
            internal Int16 m_iTopLeftX;
            internal Int16 m_iTopLeftY;

            internal Int16 m_iExtendWidth;
            internal Int16 m_iExtendHeight;

            public static elvevioAnimationData createInstance(Byte iNumOfFrames, Byte flags)
            {
                elvevioAnimationData pData = new elvevioAnimationData();

                pData.m_iNumOfFrames = iNumOfFrames;
                pData.m_flags = flags;

                // Stride = sprites * (5 + flip bit) + duration bit. Example: flags 0xC3 gives 3
                // sprites with flip and duration, so 3 * 6 + 1 = 19 bytes per frame; flags 0x02
                // gives 2 * 5 + 0 = 10.
                pData.m_iStride = (UInt16)((flags & 0x3F) * (ANIM_SIZE + ((flags & 0x40) >> 6)) + (flags >> 7));

                pData.aFrames = new SByte[iNumOfFrames * pData.m_iStride];

                // Point data
                pData.m_iPointsPerFrame = new Byte[iNumOfFrames];
                pData.m_iPointsX		= new SByte[iNumOfFrames * MAX_POINTS];
                pData.m_iPointsY		= new SByte[iNumOfFrames * MAX_POINTS];

                return pData;
            }

            public Byte getSpriteId(SByte iFrame, SByte iSpriteNum)
		    {
                // Frame start, plus one if a duration byte leads the frame, plus the earlier
                // sprite records of 5 or 6 bytes each.
                int j = m_iStride * iFrame + (m_flags >> 7) + iSpriteNum * (ANIM_SIZE + ((m_flags & 0x40) >> 6));
                return (Byte)aFrames[j];
		    }
		    public Int16 getXOffset(SByte iFrame, SByte iSpriteNum)
		    {
			    int j = m_iStride * iFrame + (m_flags >> 7) + iSpriteNum * (ANIM_SIZE + ((m_flags & 0x40) >> 6)) + ANIM_DATA_X;

                // The low byte is masked to 0..255 so its sign cannot spread, while the high byte
                // keeps its sign. Example: high 0xFF (-1) and low 0x38 give (-1 << 8) | 56 = -200.
                int ilo = aFrames[j] & 0xFF;
                int ihi = aFrames[(j - 1)];

                return (Int16)((ihi << 8) | (ilo));
		    }
		    public Int16 getYOffset(SByte iFrame, SByte iSpriteNum)
		    {
			    int j = m_iStride * iFrame + (m_flags >> 7) + iSpriteNum * (ANIM_SIZE + ((m_flags & 0x40) >> 6)) + ANIM_DATA_Y;

                int ilo = (int)aFrames[j] & 0xFF;
                int ihi = (int)aFrames[(j - 1)];

                return (Int16)((ihi << 8) | (ilo));
		    }
		    public Byte getFlipped(SByte iFrame, SByte iSpriteNum)
		    {
			    // Without the flip flag the record has no flip byte, so 0 is returned instead of
			    // reading one.
			    if (this.isFlipped() != 0)
			    {
				    int j = m_iStride * iFrame + (m_flags >> 7) + iSpriteNum * (ANIM_SIZE + ((m_flags & 0x40) >> 6)) + ANIM_DATA_FLIP;
                    return (Byte)aFrames[j];
			    }
			    return 0;
		    }
            public UInt16 getDuration(SByte iFrame)
		    {
                int j = (int)(m_iStride * iFrame);
                // The duration byte is the first byte of the frame and is read as unsigned, so
                // stored values 0..255 become 0..2550. Without the duration flag every frame lasts
                // 0.
                if( isDuration() != 0 )
				    return (UInt16)((Byte)aFrames[j] * 10); // Durations here are given as t/10
			    return 0;
		    }

            public Byte getNumOfSprites()
		    {
			    return (Byte)(m_flags & 0x3F);
		    }
		    /// <summary>
		    /// isFlipped and isDuration return the flag bit as 0 or 1.
		    /// </summary>
		    public Byte isFlipped()
		    {
			    return (Byte)((m_flags & 0x40) >> 6);
		    }
		    public Byte isDuration()
		    {
			    return (Byte)(m_flags >> 7);
		    }

            public SByte getPointX(SByte iFrame, SByte iPoint)
		    {
                int j = 0;
                // Prefix sum over earlier frames. Example: counts 3, 0, 2 for frames 0 to 2 put
                // point 1 of frame 2 at index 3 + 0 + 1 = 4.
                for (int i = 0; i < iFrame; i++)
			    {
				    j += (int)m_iPointsPerFrame[i];
			    }				
			    j += iPoint;
			    return m_iPointsX[j];
		    }
		    public SByte getPointY(SByte iFrame, SByte iPoint)
		    {
                int j = 0;
                for (int i = 0; i < iFrame; i++)
			    {
				    j += (int)m_iPointsPerFrame[i];
			    }
			    j += iPoint;
			    return m_iPointsY[j];
		    }
		    public Byte getNumPoints(SByte iFrame)
		    {
			    // A negative frame yields 0 points instead of indexing the array.
			    if( iFrame < 0 ) return 0;
			    return m_iPointsPerFrame[iFrame];
		    }

            public UInt32 getTotalDuration()
		    {
			    UInt32 res = 0;
			
			    // Sum of every frame's duration; 0 when the duration flag is clear.
			    for( SByte i = 0; i < m_iNumOfFrames; i++ )
				    res += getDuration(i);
			    
			    return res;
		    }

		    public Int16 TopLeftX() { return m_iTopLeftX; }
		    public Int16 TopLeftY() { return m_iTopLeftY; }
		    public Int16 ExtendWidth() { return m_iExtendWidth; }
            public Int16 ExtendHeight() { return m_iExtendHeight; }
        }

        /// <summary>
        /// Animations sharing one sprite set; an animation's position in aAnimations is its id.
        /// </summary>
        class elvevioAnimationSetData
        {
            internal List<elvevioAnimationData> aAnimations;
            internal Byte m_iSpriteSetId;

            public static elvevioAnimationSetData createInstance(Byte iAnimationCount, Byte iSpriteSetId)
		    {
                elvevioAnimationSetData pData = new elvevioAnimationSetData();

                pData.aAnimations = new List<elvevioAnimationData>(iAnimationCount);
                pData.m_iSpriteSetId = iSpriteSetId;

                return pData;
		    }
            /// <summary>
            /// The list stays null until createInstance allocates it with the animation count as
            /// capacity.
            /// </summary>
            private elvevioAnimationSetData()
            {
                this.aAnimations = null;
            }
        };

        public class elvevioAnimationLibrary
        {
            private List<elvevioAnimationSetData> m_aAnimationSets;
            private elvevioSpriteLibrary m_pSpriteLibrary;

            /// <summary>
            /// Sprite id meaning no sprite; updateFrame returns -1 when the current frame's first
            /// sprite has it.
            /// </summary>
            const Byte SPRITE_ID_NULL = 	0xFF;

            /// <summary>
            /// Stream layout: set count, then per set a sprite set id and animation count, then the
            /// animations. If no stream can be created, the instance comes back with
            /// m_aAnimationSets still null.
            /// </summary>
            public static elvevioAnimationLibrary createInstance(UInt32 iFileHash, String pszArchiveFilename, elvevioSpriteLibrary pSpriteLibrary)
		    {
			    elvevioAnimationLibrary pInstance = new elvevioAnimationLibrary();
			
			    pInstance.m_pSpriteLibrary = pSpriteLibrary;
			
			    ELVEVIO.elvevioInputStream pInputStream = ELVEVIO.elvevioInputStream.createInstance(iFileHash, pszArchiveFilename);
			    if( pInputStream != null )
			    {
				    Byte i = pInputStream.readByte();
				    pInstance.m_aAnimationSets = new List<elvevioAnimationSetData>();

				    elvevioAnimationSetData pAniSet = null;
                    elvevioAnimationData pAni = null;

				    for( Byte c = 0; c < i; c++ )
				    {
					    Byte iSpriteSetId = pInputStream.readByte();
					    Byte iNumOfAnims = pInputStream.readByte();
					
					    UInt32 j = 0;
					    UInt32 k = 0;

					    pAniSet = elvevioAnimationSetData.createInstance(iNumOfAnims, iSpriteSetId);
					    for( Byte l = 0; l < iNumOfAnims; l++ )
					    {
						    // Per animation: flags, four shorts for top-left X and Y and extent
						    // width and height, the frame count, then the frames.
						    Byte flags = pInputStream.readByte();
						    Int16 iTopLeftX = (Int16) pInputStream.readShort();
						    Int16 iTopLeftY = (Int16) pInputStream.readShort();
						    Int16 iExtendWidth = (Int16) pInputStream.readShort();
						    Int16 iExtendHeight = (Int16) pInputStream.readShort();
						    Byte iNumFrames = pInputStream.readByte();

                            pAni = elvevioAnimationData.createInstance(iNumFrames, flags);
                            pAni.m_iTopLeftX = iTopLeftX;
						    pAni.m_iTopLeftY = iTopLeftY;
						
						    pAni.m_iExtendWidth = iExtendWidth;
						    pAni.m_iExtendHeight = iExtendHeight;
						    // j runs through aFrames and k through the point arrays without
						    // resetting between frames, so frame m starts at m * stride and the
						    // points are packed as getPointX expects.
						    j = 0;
						    k = 0;
						    for( Byte m = 0; m < iNumFrames; m++ )
						    {
							    if( (flags >> 7) == 1 )
							    {
								    pAni.aFrames[j++] = (SByte) pInputStream.readByte();
							    }
							    for( UInt32 i1 = 0; i1 < (flags & 0x3F); ++i1 )
							    {
								    pAni.aFrames[j++] = (SByte) pInputStream.readByte();
								    // Each short is stored high byte then low byte, the order
								    // getXOffset and getYOffset rejoin.
								    Int16 c1 = (Int16) pInputStream.readShort();
								    pAni.aFrames[j++] = (SByte) ((c1 >> 8)	& 0xFF);
								    pAni.aFrames[j++] = (SByte)  (c1 & 0xFF);
								    Int16 l1 = (Int16) pInputStream.readShort();
								    pAni.aFrames[j++] = (SByte) ((l1 >> 8) & 0xFF);
								    pAni.aFrames[j++] = (SByte)  (l1 & 0xFF);
								    if((flags & 0x40) == 0x40 )
								    {
									    pAni.aFrames[j++] = (SByte) pInputStream.readByte();
								    }
							    }

                                // A point count follows the sprite records of every frame, then
                                // that many X and Y byte pairs.
                                Byte iPoints = pInputStream.readByte();
						    
							    pAni.m_iPointsPerFrame[m] = iPoints;
							
							    for( Byte i2 = 0; i2 < iPoints; i2++ )
							    {
								    pAni.m_iPointsX[k	] = (SByte) pInputStream.readByte();
								    pAni.m_iPointsY[k++] = (SByte) pInputStream.readByte();
							    }
						    }
						    // Animations and sets are appended in stream order, so their list
						    // positions become the ids every lookup uses.
						    pAniSet.aAnimations.Add(pAni);
					    }
					    pInstance.m_aAnimationSets.Add(pAniSet);
				    }
				    pInputStream.close();
			    }
			    return pInstance;
		    }

            /// <summary>
            /// Returns the set's sprite set id and writes the current frame's first sprite to
            /// spriteId, or returns -1 for a null info or a null sprite. A stopped animation still
            /// reports its current sprite.
            /// </summary>
            public Int16 updateFrame(UInt32 iElapsedTime, elvevioAnimationInfo AnimationInfo, ref Byte spriteId)
		    {
			    if( AnimationInfo == null ) 
				    return -1;
			
			    if( AnimationInfo.m_bPlay )
			    {
				    // The remaining frame time shrinks by the elapsed time; the frame advances
				    // only once it drops below zero, and by at most one frame per call.
				    AnimationInfo.m_iAnimationFrameDuration -= (int) iElapsedTime;
				    Byte iTotalFrames = getFrameCount(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId);
				    if( AnimationInfo.m_iAnimationFrameDuration < 0 )
				    {
					    AnimationInfo.m_iAnimationFrame++;
					    if( AnimationInfo.m_iAnimationFrame < iTotalFrames )
					    {
						    // Overshoot carries into the next frame: 20 ms left and 50 ms elapsed
						    // give -30, and a 100 ms next frame leaves 70. With no duration flag
						    // every frame lasts 0, so each call with nonzero elapsed time advances
						    // one frame.
						    AnimationInfo.m_iAnimationFrameDuration += getFrameDuration(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId, AnimationInfo.m_iAnimationFrame);
					    }
					    else if( AnimationInfo.m_iAnimationFrame >= iTotalFrames )
					    {
						    // Past the last frame: ALWAYS_LOOP wraps to 0, KEY_PRESS_LOOP wraps
						    // and stops playing, and ONCE_AND_STAY holds the last frame.
						    switch(AnimationInfo.m_playType)
						    {
						    case elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP:
							    AnimationInfo.m_iAnimationFrame = 0;
							    break;
						    case elvevioAnimationInfo.ePlayType.ANIMATION_KEY_PRESS_LOOP:
							    AnimationInfo.m_iAnimationFrame = 0;
							    AnimationInfo.m_bPlay = false;
							    break;
						    case elvevioAnimationInfo.ePlayType.ANIMATION_ONCE_AND_STAY:
							    AnimationInfo.m_iAnimationFrame = (Byte) (iTotalFrames - 1);
							    break;
						    };
						    // After the end is reached, any overshoot is dropped and the chosen
						    // frame gets its full duration.
						    AnimationInfo.m_iAnimationFrameDuration = getFrameDuration(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId, AnimationInfo.m_iAnimationFrame);
					    };
				    }
			    }
			
			    Byte iSpriteSetId = getSpriteSetId(AnimationInfo.m_iAnimationSetId);
		        spriteId = getSpriteId(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId, AnimationInfo.m_iAnimationFrame, 0); 
                if (spriteId == SPRITE_ID_NULL)
				    return -1;
			    
			    return iSpriteSetId;
		    }
            /// <summary>
            /// These lookups index sets and animations by load-order position; an id beyond what
            /// was loaded makes the List indexer throw ArgumentOutOfRangeException.
            /// </summary>
            public UInt16 getFrameDuration(Byte iAnimationSetId, Byte iAnimationId, Byte iFrame)
		    {
			    return (UInt16)(m_aAnimationSets[iAnimationSetId]).aAnimations[iAnimationId].getDuration((SByte) iFrame);
		    }
            public Byte getFrameCount(Byte iAnimationSetId, Byte iAnimationId)
		    {
			    return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId].m_iNumOfFrames;
		    }

            public Byte getSpriteId(Byte iAnimationSetId, Byte iAnimationId, Byte iFrame, Byte iSpriteIndex)
		    {
			    return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId].getSpriteId((SByte) iFrame, (SByte) iSpriteIndex);
		    }
            public Byte getSpriteSetId(Byte iAnimationSetId)
		    {
			    return m_aAnimationSets[iAnimationSetId].m_iSpriteSetId;
		    }

            public elvevioAnimationData getAnimation(Byte iAnimationSetId, Byte iAnimationId)
		    {
			    return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId];
		    }
        }
}
