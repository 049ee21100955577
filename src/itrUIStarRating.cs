/*
 * A touch control that draws a row of star images with width and height swapped and lets the
 * player set a rating from 1 to 5 by pressing and dragging. createInstance computes swapped bounds
 * and stacks the stars from m_fMaxY toward smaller Y. A press inside the bounds claims its touch
 * id, moves on that id keep updating the rating, and its release plays a menu sound and frees the
 * id. Each rating change calls updateScreen, which picks the full or empty sprite per star, so
 * both sprites should be set before the first change.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;


namespace Implode
{
    public class itrUIStarRating : itrBaseUIObject
    {
        private int m_iRating;
        private float m_fStarOffset;
        private float m_fStarWidth;
        private float m_fStarHeight;
        private int m_iStarCount;

        protected float m_fMinX;
        protected float m_fMaxX;
        protected float m_fMinY;
        protected float m_fMaxY;
        /// <summary>
        /// Id of the touch that began on the control; -1 means none, and moves or releases from
        /// other touches are ignored.
        /// </summary>
        protected int m_iActiveTouchId = -1;

        List<itrUIObjectImage> m_pStarImages;

        itlTexture m_pStarFullTexture;
        /// <summary>
        /// 255 marks a sprite not yet chosen; setFullImage and setEmptyImage fill these in.
        /// </summary>
        byte m_iStarFullSpriteSet = 255;
        byte m_iStarFullSpriteId = 255;

        itlTexture m_pStarEmptyTexture;
        byte m_iStarEmptySpriteSet = 255;
        byte m_iStarEmptySpriteId = 255;

        public static itrUIStarRating createInstance( itrHudView pParent, Vector2 dimensions, Vector2 center, int iStarCount, float fStarWidth, float fStarHeight )
        {
            itrUIStarRating pStarRating = new itrUIStarRating(pParent);
            if ( pStarRating == null )
            {
                return null;
            }

            pStarRating.m_vDimensions = dimensions;
            pStarRating.m_vCenter = center;

            // X bounds use dimensions.Y and Y bounds use dimensions.X, matching the swapped star
            // images below.
            pStarRating.m_fMinX = center.X - dimensions.Y / 2.0f;
            pStarRating.m_fMaxX = center.X + dimensions.Y / 2.0f;
            pStarRating.m_fMinY = center.Y - dimensions.X / 2.0f;
            pStarRating.m_fMaxY = center.Y + dimensions.X / 2.0f;

            pStarRating.m_iStarCount = iStarCount;
            pStarRating.m_fStarWidth = fStarWidth;
            pStarRating.m_fStarHeight = fStarHeight;
            // The star pitch is the star width plus a 5-unit gap; the rating math divides by this
            // same value.
            pStarRating.m_fStarOffset = fStarWidth + 5.0f;

            pStarRating.m_pStarImages = new List<itrUIObjectImage>();

            itrUIObjectImage pStarImage = null;
            Vector2 StarCenter = Vector2.Zero;
            for (int iCurrentStar = 0; iCurrentStar < iStarCount; ++iCurrentStar)
            {
                // Star i sits at m_fMaxY - (w/2 + i * pitch); with m_fMaxY 300 and width 40 (pitch
                // 45), the stars fall at 280, 235 and 190.
                StarCenter = new Vector2(center.X, pStarRating.m_fMaxY - (fStarWidth / 2.0f + iCurrentStar * pStarRating.m_fStarOffset));
                pStarImage = itrUIObjectImage.createInstance(new Vector2(fStarWidth, fStarHeight), StarCenter, pParent);

                //since the image width and height is backwards set the image rotation backwards
                pStarImage.setRotation(-90.0f);
                pStarRating.m_pStarImages.Add(pStarImage);
            }
            
            return pStarRating;
        }

        protected itrUIStarRating(itrHudView pParent) : base(pParent)
        {
        }

        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_STAR_RATING;
        }

        public override void Update(float fTimeElapsed)
        {
        }

        public override void Render(BasicEffect pEffect)
        {
            for (int i = 0; i < m_iStarCount; ++i)
            {
                m_pStarImages[i].Render(pEffect);
            }
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            int iNumTouches = touches.Count;
            for (int iCurrentTouch = 0; iCurrentTouch < iNumTouches; ++iCurrentTouch)
            {
                TouchLocation pLocation = touches[iCurrentTouch];

                // Is the touch inside the button? If so, we're done
                if (pLocation.State == TouchLocationState.Pressed)
                {
                    Vector2 vPosition = pLocation.Position;
                    // PointInside takes the touch's Y, then its X, and mirrors both against the
                    // screen size, matching the swapped bounds.
                    if (PointInside(vPosition.Y, vPosition.X))
                    {
                        // Only the Y of vLocalPosition feeds the rating: it is how far the
                        // converted coordinate lies below m_fMaxY.
                        float fConvertedY = MainApp.getInstance.getActualScreenHeight() - vPosition.X;

                        // convert the touch coordinate to local coordinates
                        Vector2 vLocalPosition = new Vector2(
                            MainApp.getInstance.getActualScreenWidth() - vPosition.Y - m_fMinX,
                            m_fMaxY - fConvertedY );

                        int iOldRating = m_iRating;

                        // set the rating
                        m_iRating = (int)(vLocalPosition.Y / m_fStarOffset);
                        if ( m_iRating < 0 )
                        {
                            m_iRating = 1;
                        }
                        else if ( m_iRating > 4 )
                        {
                            m_iRating = 5;
                        }
                        else
                        {
                            m_iRating += 1;
                        }

                        if ( iOldRating != m_iRating )
                        {
                            updateScreen();
                        }
                        // Claiming the id lets HandleInputMove and HandleInputEnd follow only this
                        // finger.
                        m_iActiveTouchId = pLocation.Id;
                        bValid = true;

                        // We're done with the button
                        return;
                    }
                }
            }

            // Return if the button was found, otherwise continue
            return;
        }
        /// <summary>
        /// There is no bounds check here, so dragging outside the control still changes the rating,
        /// clamped to 1 to 5.
        /// </summary>
        public override void HandleInputMove(TouchCollection touches)
        {
            int iNumTouches = touches.Count;
            for (int iCurrentTouch = 0; iCurrentTouch < iNumTouches; ++iCurrentTouch)
            {
                TouchLocation pLocation = touches[iCurrentTouch];

                if (pLocation.State == TouchLocationState.Moved && pLocation.Id == m_iActiveTouchId)
                {
                    Vector2 vPosition = pLocation.Position;

                    float fConvertedY = MainApp.getInstance.getActualScreenHeight() - vPosition.X;

                    // convert the touch coordinate to local coordinates
                    Vector2 vLocalPosition = new Vector2(
                        MainApp.getInstance.getActualScreenWidth() - vPosition.X - m_fMinX,
                        m_fMaxY - fConvertedY );

                    int iOldRating = m_iRating;

                    // set the rating
                    m_iRating = (int)(vLocalPosition.Y / m_fStarOffset);
                    if ( m_iRating < 0 )
                    {
                        m_iRating = 1;
                    }
                    else if ( m_iRating > 4 )
                    {
                        m_iRating = 5;
                    }
                    else
                    {
                        m_iRating += 1;
                    }

                    if ( iOldRating != m_iRating )
                    {
                        updateScreen();
                    }

                    return;
                }
            }
        }
        public override void HandleInputEnd(TouchCollection touches)
        {
            int iNumTouches = touches.Count;
            for (int iCurrentTouch = 0; iCurrentTouch < iNumTouches; ++iCurrentTouch)
            {
                TouchLocation pLocation = touches[iCurrentTouch];

                // Is the touch inside the button? If so, we're done
                if (pLocation.State == TouchLocationState.Released && pLocation.Id == m_iActiveTouchId)
                {
                    // The sound plays once per release of the claimed touch, whether or not the
                    // rating changed.
                    EngineManager.Instance.GetGameManager().soundMenuForward();
                    m_iActiveTouchId = -1;

                    return;
                }
            }
        }
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
        }

        /// <summary>
        /// x1 and y1 are mirrored against the actual screen size before being compared with the
        /// bounds; points on an edge count as inside.
        /// </summary>
        protected bool PointInside( float x1, float y1 )
        {
            if (m_fMinX > MainApp.getInstance.getActualScreenWidth() - x1)
            {
                return false;
            }
            if (m_fMaxX < MainApp.getInstance.getActualScreenWidth() - x1)
            {
                return false;
            }
            if (m_fMinY > MainApp.getInstance.getActualScreenHeight() - y1)
            {
                return false;
            }
            if (m_fMaxY < MainApp.getInstance.getActualScreenHeight() - y1)
            {
                return false;
            }

			return true;
        }

        public void setEmptyImage( itlTexture pTexture, byte iSpriteSet, byte iSpriteId )
        {
            m_pStarEmptyTexture = pTexture;
            m_iStarEmptySpriteSet = iSpriteSet;
            m_iStarEmptySpriteId = iSpriteId;
        }
        public void setFullImage(itlTexture pTexture, byte iSpriteSet, byte iSpriteId)
        {
            m_pStarFullTexture = pTexture;
            m_iStarFullSpriteSet = iSpriteSet;
            m_iStarFullSpriteId = iSpriteId;
        }
        public void setHidden( bool bHidden )
        {
            m_bHidden = bHidden;
        }
        /// <summary>
        /// No clamping here, and the stars refresh only when the value changes; after swapping
        /// sprites while keeping the same rating, call updateScreen directly.
        /// </summary>
        public void setRating(int iRating)
        {
            int iOldRating = m_iRating;
            m_iRating = iRating;

            if (iOldRating != m_iRating)
            {
                updateScreen();
            }
        }
        public int getRating()
        {
            return m_iRating;
        }

        /// <summary>
        /// Always walks five stars, so it needs at least five images. Star i is full when i + 1
        /// &lt;= rating; for example, rating 3 fills stars 0 to 2 and empties 3 and 4.
        /// </summary>
        public void updateScreen()
        {
            for (int i = 0; i < 5; ++i)
            {
                if (i + 1 <= m_iRating)
                {
                    m_pStarImages[ i ].setImage( m_pStarFullTexture, m_iStarFullSpriteSet, m_iStarFullSpriteId );
                }
                else
                {
                    m_pStarImages[ i ].setImage( m_pStarEmptyTexture, m_iStarEmptySpriteSet, m_iStarEmptySpriteId );
                }
            }
        }
    }
}
