/*
 * Implements a touchable HUD button on top of the image object: it draws a quad with a normal or a
 * press-down texture, tracks which touches are holding it, and fires callbacks. Touch handlers
 * fill m_vPressDownIds, and that list decides both which texture Render draws and when the end
 * callbacks fire. RebuildVerts turns the touch size, touch offset and snapped rotation into
 * screen-space touch corners. SetupMinMax reduces those corners to the bounds that PointInside
 * tests against. Press-down quads use their own vertex array whose positions are copied from the
 * base render vertices, with texture coordinates set by setupTextureCoords and setupPrecision.
 * Buttons come from the static factories, either from explicit sizes or from a FileIO stream
 * through LoadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using XnaColor = Microsoft.Xna.Framework.Color;
using Box2D.XNA;

namespace Implode
{
    /// <summary>
    /// Button with separate normal and press-down images, a touch rectangle that can differ from
    /// the drawn quad, and five optional callbacks.
    /// </summary>
    public class itrUIObjectButton : itrUIObjectImage
    {
        /// <summary>
        /// NORMAL and PRESS_DOWN choose an image slot in setImage, setupTextureCoords and
        /// ClearAnimationSpriteCoords. BEGAN through END_OUTSIDE choose a callback slot in
        /// setEvent.
        /// </summary>
        public enum EventType
        {
            NORMAL,
            PRESS_DOWN,
            DEACTIVE,
            COOLDOWN,
            BEGAN,
            MOVE,
            END,
            END_INSIDE,
            END_OUTSIDE
        }

        /// <summary>
        /// Private, so instances are made only through the createInstance factories, which also
        /// allocate the lists and dictionaries the other methods need.
        /// </summary>
        private itrUIObjectButton(itrHudView pParent)
            : base(pParent)
        {
        }

        /// <summary>
        /// Uses the drawn dimensions as the touch size and applies no touch offset.
        /// </summary>
        public static itrUIObjectButton createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center)
        {
            return createInstance(pParent, dimensions, center, dimensions, new Vector2(0.0f, 0.0f));
        }

        /// <summary>
        /// Passes a zero offset. A zero touchSize here still falls back to the dimensions.
        /// </summary>
        public static itrUIObjectButton createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center, Vector2 touchSize)
        {
            return createInstance(pParent, dimensions, center, touchSize, new Vector2(0.0f, 0.0f));
        }

        /// <summary>
        /// Builds the button in a fixed order: geometry fields, the touch list, vertices, the
        /// title, the animation caches, then default vertex colours.
        /// </summary>
        public static itrUIObjectButton createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center,
            Vector2 touchSize, Vector2 touchOffset)
        {
            itrUIObjectButton pButton = new itrUIObjectButton(pParent);
            if (null == pButton)
            {
                return null;
            }

            pButton.m_vDimensions = dimensions;
            pButton.m_vCenter = center;
            // A zero touch size on both axes means "same as the drawn size". For example,
            // dimensions (200, 80) with touchSize (0, 0) give a 200×80 hit area. A size of (0, 50)
            // is kept as given, because only an all-zero size is replaced.
            if (touchSize.X == 0.0f && touchSize.Y == 0.0f)
            {
                pButton.m_vTouchSize = dimensions;
            }
            else
            {
                pButton.m_vTouchSize = touchSize;
            }
            pButton.m_vTouchOffset = touchOffset;

            // Must exist before any input or Render call, since both read its Count.
            pButton.m_vPressDownIds = new List<TouchLocation>();
           
            // Runs after the centre and touch fields are set, because RebuildVerts reads
            // m_vTouchSize, m_vTouchOffset and m_vCenter.
            pButton.RebuildVerts();

            //title
            pButton.m_pTitleText = itrUIObjectText.createInstance(25, pParent);
            // The title starts at the button centre. setTextCenter can move it afterwards.
            pButton.m_pTitleText.setCenter(pButton.m_vCenter.X, pButton.m_vCenter.Y);
            pButton.m_pTitleText.setAlignment(Font.Alignment.ALIGN_CENTER);
            pButton.m_pTitleText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

            // Per-sprite-id caches of the six texture coordinates, one cache for each image slot.
            // Render reads them for animated images.
            pButton.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();
            pButton.m_pPressDownAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            // Gives every vertex in both arrays the current colour and a zero texture coordinate
            // until setImage fills in real ones.
            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                pButton.m_renderVertexData[i].Color = new XnaColor(pButton.m_fRed, pButton.m_fGreen, pButton.m_fBlue, pButton.m_fAlpha);
                pButton.m_renderVertexData[i].TextureCoordinate = new Vector2(0.0f, 0.0f);

                pButton.m_pPressDownRenderVertexData[i].Color = new XnaColor(pButton.m_fRed, pButton.m_fGreen, pButton.m_fBlue, pButton.m_fAlpha);
                pButton.m_pPressDownRenderVertexData[i].TextureCoordinate = new Vector2(0.0f, 0.0f);
            }

            return pButton;
        }

        /// <summary>
        /// Builds a button from a stream: it prepares the same collections as the other factory,
        /// then lets LoadData read geometry, state and callbacks.
        /// </summary>
        public static itrUIObjectButton createInstance(FileIO pFile, itrHudView pParent)
        {
            itrUIObjectButton pButton = new itrUIObjectButton(pParent);
            if (null == pButton)
            {
                return null;
            }

            // Created before LoadData, because LoadData ends with Update, and Update reads this
            // list.
            pButton.m_vPressDownIds = new List<TouchLocation>();

            pButton.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();
            pButton.m_pPressDownAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                pButton.m_renderVertexData[i].Color = new XnaColor(pButton.m_fRed, pButton.m_fGreen, pButton.m_fBlue, pButton.m_fAlpha);
                pButton.m_renderVertexData[i].TextureCoordinate = new Vector2(0.0f, 0.0f);

                pButton.m_pPressDownRenderVertexData[i].Color = new XnaColor(pButton.m_fRed, pButton.m_fGreen, pButton.m_fBlue, pButton.m_fAlpha);
                pButton.m_pPressDownRenderVertexData[i].TextureCoordinate = new Vector2(0.0f, 0.0f);
            }

            // The stream is read here, so the caller must have positioned pFile at this button's
            // record.
            pButton.LoadData(pFile, pParent);

            return pButton;
        }

        /// <summary>
        /// Draws one of three ways: the press-down texture while a touch holds the button and that
        /// texture exists, else the normal texture, else an untextured quad. Alpha is lowered only
        /// for the draw and put back afterwards.
        /// </summary>
        public override void Render(BasicEffect pEffect)
        {
            if (null != m_pTextureNormal)
            {
                if (!m_bHidden)
                {
                    // Picks the dimmed alpha for this frame. For example, with alpha 0.8, a
                    // highlighted button that has no press-down texture draws at 0.4. An enabled,
                    // unhighlighted button keeps 0.8, and a disabled one at 0.8 draws at 0.4.
                    float newAlpha = m_fAlpha;
                    if (m_bHighlight && null == m_pTexturePressDown)
                    {
                        newAlpha = m_fAlpha / 2f;
                    }
                    else if (m_bEnabled)
                    {
                        newAlpha = m_fAlpha;
                    }
                    else if (false == m_bEnabled && m_fAlpha <= 0.5f)
                    {
                        newAlpha = m_fAlpha;
                    }
                    else
                    {
                        newAlpha = m_fAlpha / 2f;
                    }
                    // Remembers the real alpha so the restore after drawing leaves the stored
                    // colour unchanged between frames.
                    float currentAlpha = m_fAlpha;

                    // setAlpha rewrites the vertex colours of both arrays, so it runs only when
                    // the alpha really changes.
                    if (newAlpha != m_fAlpha)
                    {
                        setAlpha(newAlpha);
                    }

                    // The press-down image is shown only while at least one tracked touch holds
                    // the button and a press-down texture is set.
                    if (m_vPressDownIds.Count > 0 && null != m_pTexturePressDown)
                    {
                        pEffect.Texture = m_pTexturePressDown.m_texture;
                        // For animated press-down images, copies the six cached coordinates for
                        // the current sprite id into the vertices. The cache is filled by
                        // setupTextureCoords(PRESS_DOWN).
                        if (m_bPressDownAnimated)
                        {
                            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
                            {
                                m_pPressDownRenderVertexData[i].TextureCoordinate.X = m_pPressDownAnimCoordsDictionary[m_pPressDownAnimationInfo.iSpriteId][i].X;
                                m_pPressDownRenderVertexData[i].TextureCoordinate.Y = m_pPressDownAnimCoordsDictionary[m_pPressDownAnimationInfo.iSpriteId][i].Y;
                            }

                        }
                        // Applies the effect pass before drawing. The TriangleList of 2 primitives
                        // consumes the six vertices.
                        pEffect.CurrentTechnique.Passes[0].Apply();
                        MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList,
                            m_pPressDownRenderVertexData, 0, 2);

                        // Restores the alpha saved before dimming, so the next frame starts from
                        // the stored value.
                        if (newAlpha != currentAlpha)
                        {
                            setAlpha(currentAlpha);
                        }
                    }
                    else
                    {
                        // Normal image. When the button is animated, this copies the cached
                        // coordinates for the current sprite id; if no cache entry exists for that
                        // id, the copy is skipped.
                        pEffect.Texture = m_pTextureNormal.m_texture;
                        // The ContainsKey test avoids a KeyNotFoundException when the current
                        // sprite id has no cached coordinates yet.
                        if (m_bAnimated && m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.iSpriteId))
                        {
                            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
                            {
                                m_renderVertexData[i].TextureCoordinate.X = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][i].X;
                                m_renderVertexData[i].TextureCoordinate.Y = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][i].Y;
                            }
                        }
                        pEffect.CurrentTechnique.Passes[0].Apply();
                        MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList,
                            m_renderVertexData, 0, 2);

                        if (newAlpha != currentAlpha)
                        {
                            setAlpha(currentAlpha);
                        }
                    }
                }
            }
            else
            {
                if (!m_bHidden)
                {
                    // Untextured fallback. Holding the button halves the alpha, so a plain quad
                    // still shows press feedback. For example, alpha 0.6 draws at 0.3 while
                    // pressed.
                    float newAlpha = m_fAlpha;
                    if (m_vPressDownIds.Count > 0)
                    {
                        newAlpha = m_fAlpha / 2f;
                    }
                    else if (m_bEnabled)
                    {
                        newAlpha = m_fAlpha;
                    }
                    else if (false == m_bEnabled && m_fAlpha > 0.5f)
                    {
                        newAlpha = m_fAlpha;
                    }
                    else
                    {
                        newAlpha = m_fAlpha / 2f;
                    }
                    float currentAlpha = m_fAlpha;

                    if (newAlpha != m_fAlpha)
                    {
                        setAlpha(newAlpha);
                    }

                    // Texturing is turned off for this draw and turned back on afterwards, because
                    // the effect is shared with other objects drawn later.
                    pEffect.TextureEnabled = false;
                    pEffect.Texture = null;
                    pEffect.CurrentTechnique.Passes[0].Apply();
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList,
                        m_renderVertexData, 0, 2);
                    pEffect.TextureEnabled = true;

                    if (newAlpha != currentAlpha)
                    {
                        setAlpha(currentAlpha);
                    }
                }
            }
            // The title is drawn after the quad, so it appears on top of the button image.
            m_pTitleText.Render( pEffect );
        }

        /// <summary>
        /// Advances the base animation, then advances the press-down animation only while the
        /// button is held. The press-down animation therefore pauses whenever it is not visible.
        /// </summary>
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);

            if (m_vPressDownIds.Count > 0 && m_bPressDownAnimated && null != m_pPressDownAnimationInfo)
            {
                m_pPressDownAnimationInfo.Update();
            }
        }

        /// <summary>
        /// Starts tracking a new press. Only Pressed touches inside a visible, enabled button
        /// count, and only when no touch already holds it. A second finger landing on an already
        /// held button is ignored.
        /// </summary>
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            // The base handler runs first, then this handler may set bValid.
            base.HandleInputBegan(touches, ref bValid);
            int i = 0;
            for (int c = touches.Count; i < c; ++i)
            {
                TouchLocation pTouch = touches[i];
                if (pTouch.State == TouchLocationState.Pressed)
                {
                    Vector2 vWorldCoords = pTouch.Position;

                    if (false == m_bHidden && m_bEnabled && PointInside(vWorldCoords.Y, vWorldCoords.X))
                    {
                        // Tracks a single initial touch. Later touches can join only through
                        // HandleInputMove when m_bHighlightOnMove is set.
                        if (0 == m_vPressDownIds.Count)
                        {
                            m_vPressDownIds.Add(pTouch);
                            m_bHighlight = true;
                            if (null != m_functionCallbackBegan)
                            {
                                m_functionCallbackBegan(this);
                            }
                            // Tells the caller this touch was taken by the button.
                            bValid = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows Moved touches. A touch sliding onto the button may start tracking, and a tracked
        /// touch sliding off stops tracking. Touches are matched by TouchLocation.Id, because the
        /// stored TouchLocation holds old position data.
        /// </summary>
        public override void HandleInputMove(TouchCollection touches)
        {
            base.HandleInputMove(touches);
            int i = 0;
            for (int c = touches.Count; i < c; ++i)
            {
                TouchLocation pTouch = touches[i];
                if (pTouch.State == TouchLocationState.Moved)
                {
                    Vector2 vWorldCoords = pTouch.Position;
                    // Touch positions are passed as (Y, X); PointInside depends on that order.
                    if (false == m_bHidden && m_bEnabled && PointInside(vWorldCoords.Y, vWorldCoords.X))
                    {
                        // Linear search of the held touches by Id. The list usually holds one or
                        // two entries.
                        bool bFound = false;

                        int j = 0;
                        for (int d = m_vPressDownIds.Count; j < d; ++j)
                        {
                            if (pTouch.Id == m_vPressDownIds[j].Id)
                            {
                                bFound = true;
                                break;
                            }
                        }

                        // A finger dragged onto the button highlights it only when
                        // m_bHighlightOnMove is true. Otherwise the move callback below still
                        // fires, but the button does not become pressed.
                        if (false == bFound && true == m_bHighlightOnMove)
                        {
                            m_vPressDownIds.Add(pTouch);
                            m_bHighlight = true;
                        }

                        // Fires for every Moved touch inside the button, whether or not that touch
                        // is tracked.
                        if (null != m_functionCallbackMove)
                        {
                            m_functionCallbackMove(this);
                        }
                    }
                    else
                    {
                        // The touch is outside, or the button is hidden or disabled, so a tracked
                        // touch is released without reaching the end-inside path.
                        int iFoundId = -1;
                        int j = 0;
                        for (int d = m_vPressDownIds.Count; j < d; ++j)
                        {
                            if (pTouch.Id == m_vPressDownIds[j].Id)
                            {
                                iFoundId = j;
                                break;
                            }
                        }

                        if (iFoundId != -1)
                        {
                            m_vPressDownIds.RemoveAt(iFoundId);
                            // END fires only when the last holding touch leaves, so a two-finger
                            // hold produces one END.
                            if (0 == m_vPressDownIds.Count)
                            {
                                if (null != m_functionCallbackEnd)
                                {
                                    m_functionCallbackEnd(this);
                                }
                            }
                            // Highlight is cleared whenever a tracked touch slides off, even if
                            // other tracked touches remain.
                            m_bHighlight = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles Released touches. Removing the last holding touch fires END, and then also
        /// END_INSIDE when the release point is still inside a visible, enabled button.
        /// </summary>
        public override void HandleInputEnd(TouchCollection touches)
        {
            base.HandleInputEnd(touches);
            int i = 0;
            for (int c = touches.Count; i < c; ++i)
            {
                TouchLocation pTouch = touches[i];
                // Only Released touches are handled. The release position decides between END
                // alone and END plus END_INSIDE.
                if (pTouch.State == TouchLocationState.Released)
                {
                    Vector2 vWorldCoords = pTouch.Position;

                    // Finds the released touch among the held ones by Id. Untracked touches fall
                    // through to the highlight check.
                    int iFoundId = -1;
                    int j = 0;
                    for (int d = m_vPressDownIds.Count; j < d; ++j)
                    {
                        if (pTouch.Id == m_vPressDownIds[j].Id)
                        {
                            iFoundId = j;
                            break;
                        }
                    }
                    if (iFoundId != -1)
                    {
                        m_vPressDownIds.RemoveAt(iFoundId);
                        // END_INSIDE is tested only after END, and only for the final released
                        // touch, so it acts as the "click" signal.
                        if (0 == m_vPressDownIds.Count)
                        {
                            if (null != m_functionCallbackEnd)
                            {
                                m_functionCallbackEnd(this);
                            }

                            // Uses the release position, so dragging off and back on before
                            // lifting still counts as inside.
                            if (false == m_bHidden && m_bEnabled && PointInside(vWorldCoords.Y, vWorldCoords.X))
                            {
                                if (null != m_functionCallbackEndInside)
                                {
                                    m_functionCallbackEndInside(this);
                                }
                            }
                        }
                    }
                    // Runs for every Released touch, including ones the button never tracked, and
                    // drops the highlight once nothing holds the button.
                    if (0 == m_vPressDownIds.Count)
                    {
                        m_bHighlight = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reports through bValid whether any Moved touch is currently over a visible, enabled
        /// button. It changes no button state and fires no callbacks.
        /// </summary>
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
            int i = 0;
            for (int c = touches.Count; i < c; ++i)
            {
                TouchLocation pTouch = touches[i];
                if (pTouch.State == TouchLocationState.Moved)
                {
                    Vector2 vWorldCoords = pTouch.Position;
                    if (false == m_bHidden && m_bEnabled && PointInside(vWorldCoords.Y, vWorldCoords.X))
                    {
                        bValid = true;
                    }
                }
            }
        }

        /// <summary>
        /// Drops all held touches and the highlight without firing any callbacks, so END and
        /// END_INSIDE are skipped for touches in progress.
        /// </summary>
        public override void ResetInput()
        {
            m_vPressDownIds.Clear();
            m_bHighlight = false;
        }

        /// <summary>
        /// Only stores the offset. Call RebuildVerts or setPosition afterwards so the touch corners
        /// and bounds use it.
        /// </summary>
        public void setTouchOffset(float x, float y)
        {
            m_vTouchOffset.X = x;
            m_vTouchOffset.Y = y;
        }

        /// <summary>
        /// Same as the overload below with animation off.
        /// </summary>
        public void setImage(itlTexture pTexture, itrUIObjectButton.EventType pEvent, byte iSpriteSet, byte iSpriteId)
        {
            setImage(pTexture, pEvent, iSpriteSet, iSpriteId, false);
        }

        /// <summary>
        /// Assigns a texture supplied by the caller to the NORMAL or PRESS_DOWN slot; other event
        /// types do nothing. The slot is marked unmanaged because the button did not create the
        /// texture.
        /// </summary>
        public void setImage(itlTexture pTexture, itrUIObjectButton.EventType pEvent, byte iSpriteSet, byte iSpriteId, bool bAnimated)
        {
            switch (pEvent)
            {
                case itrUIObjectButton.EventType.NORMAL:
                    {
                        // Drops the old reference before replacing it, so a texture this button
                        // created is no longer held by it.
                        if (true == m_bManageTexture && null != m_pTextureNormal)
                        {
                            m_pTextureNormal = null;
                        }
                        m_pTextureNormal = pTexture;
                        m_bManageTexture = false;
                        // The animation info is created only on first use and then reused; Init
                        // restarts it as an always-looping animation on the given set and id.
                        if (bAnimated)
                        {
                            if (null == m_pAnimationInfo)
                            {
                                m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                            }
                            m_pAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
                        }
                        // Sprite ids are stored even when not animated, since setupTextureCoords
                        // reads them to pick the texture region.
                        m_iSpriteSet = iSpriteSet;
                        m_iSpriteId = iSpriteId;
                        m_bAnimated = bAnimated;

                        // Recomputes texture coordinates at once, so the new image draws with the
                        // correct region on the next frame.
                        setupTextureCoords(itrUIObjectButton.EventType.NORMAL);
                    }
                    break;

                case EventType.PRESS_DOWN:
                    {
                        if (true == m_bManageTexturePressDown && null != m_pTexturePressDown)
                        {
                            m_pTexturePressDown = null;
                        }
                        m_pTexturePressDown = pTexture;
                        m_bManageTexturePressDown = false;
                        if (bAnimated)
                        {
                            if (null == m_pPressDownAnimationInfo)
                            {
                                m_pPressDownAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                            }
                            m_pPressDownAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
                        }
                        m_iPressDownSpriteSetId = iSpriteSet;
                        m_iPressDownSpriteId = iSpriteId;
                        m_bPressDownAnimated = bAnimated;

                        setupTextureCoords(itrUIObjectButton.EventType.PRESS_DOWN);
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwards to the base image loader with animation off.
        /// </summary>
        public void setImage(uint iFileHash, string pszArchive, bool bCompressed,
            itrUIObjectButton.EventType pEvent, byte iSpriteSet, byte iSpriteId)
        {
            base.setImage(iFileHash, pszArchive, bCompressed, iSpriteSet, iSpriteId, false);
        }

        /// <summary>
        /// Loads an image by sprite-set id for the NORMAL or PRESS_DOWN slot. A null archive clears
        /// that slot's texture but still records the sprite ids and rebuilds the coordinates.
        /// </summary>
        public void setImage(uint iFileHash, string pszArchive, bool bCompressed,
            itrUIObjectButton.EventType pEvent, byte iSpriteSet, byte iSpriteId, bool bAnimated)
        {
            // NORMAL is handled fully by the base image. Only PRESS_DOWN needs this class's own
            // texture and vertex handling.
            if (null != pszArchive)
            {
                switch (pEvent)
                {
                    case itrUIObjectButton.EventType.NORMAL:
                        {
                            base.setImage(iFileHash, pszArchive, bCompressed, iSpriteSet, iSpriteId, bAnimated);
                        }
                        break;

                    case EventType.PRESS_DOWN:
                        {
                            // Releases the reference to a texture this button created before
                            // loading a new one.
                            if (true == m_bManageTexturePressDown && null != m_pTexturePressDown)
                            {
                                m_pTexturePressDown = null;
                            }

                            // Animated press-down images resolve the sprite set through the
                            // animation library, then take the texture from the sprite library's
                            // cache.
                            if (bAnimated)
                            {
                                if (null == m_pPressDownAnimationInfo)
                                {
                                    m_pPressDownAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                                }
                                m_pPressDownAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);

                                //get the corresponding sprite id
                                m_pPressDownAnimationInfo.iSpriteSetId = EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSpriteSet);

                                //get the right sprite
                                m_pTexturePressDown = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pPressDownAnimationInfo.iSpriteSetId);
                                // When the sprite library has no cached texture, the texture is
                                // loaded from the engine's pak file and marked as managed, meaning
                                // owned by this button.
                                if (null == m_pTexturePressDown)
                                {
                                    m_pTexturePressDown = itlTexture.createInstance(EngineManager.Instance.GetSpriteLibrary().getFileName(m_pPressDownAnimationInfo.iSpriteSetId), EngineManager.Instance.g_szPakFile, bCompressed);
                                    m_bManageTexturePressDown = true;
                                }
                                else
                                {
                                    // A cached texture belongs to the sprite library, so the
                                    // button does not manage it.
                                    m_bManageTexturePressDown = false;
                                }
                            }
                            else
                            {
                                // A byte of 255 read as sbyte is -1, which means "no sprite". In
                                // that case the press-down texture stays null, so Render falls
                                // back to the normal image.
                                if (-1 != (sbyte)iSpriteSet && -1 != (sbyte)iSpriteId)
                                {
                                    m_pTexturePressDown = EngineManager.Instance.GetSpriteLibrary().getTexture( iSpriteSet );
                                    if (null == m_pTexturePressDown)
                                    {
                                        m_pTexturePressDown = itlTexture.createInstance(EngineManager.Instance.GetSpriteLibrary().getFileName(iSpriteSet), EngineManager.Instance.g_szPakFile, bCompressed);
                                        m_bManageTexturePressDown = true;
                                    }
                                    else
                                    {
                                        m_bManageTexturePressDown = false;
                                    }
                                }
                            }
                            // These ids feed setupTextureCoords on the next line, so they must be
                            // set first.
                            m_iPressDownSpriteSetId = iSpriteSet;
                            m_iPressDownSpriteId = iSpriteId;
                            m_bPressDownAnimated = bAnimated;

                            // Recomputes press-down coordinates from the new ids.
                            setupTextureCoords(itrUIObjectButton.EventType.PRESS_DOWN);
                        }
                        break;
                }
            }
            else
            {
                // No archive: the slot loses its texture, but the ids and animation flag are still
                // stored.
                switch (pEvent)
                {
                    case itrUIObjectButton.EventType.NORMAL:
                        {
                            // Both branches end with the texture reference set to null.
                            if(true == m_bManageTexture)
                            {
                                if (null != m_pTextureNormal)
                                {
                                    m_pTextureNormal = null;
                                }
                            }
                            else
                            {
                                m_pTextureNormal = null;
                            }
                            // Stored so a later setupTextureCoords call can still compute
                            // coordinates.
                            m_iSpriteSet = iSpriteSet;
                            m_iSpriteId = iSpriteId;
                            m_bAnimated = bAnimated;

                            setupTextureCoords(itrUIObjectButton.EventType.NORMAL);
                        }
                        break;

                    case EventType.PRESS_DOWN:
                        {
                            // Same clearing as the NORMAL case, applied to the press-down slot.
                            if (true == m_bManageTexturePressDown)
                            {
                                if (null != m_pTexturePressDown)
                                {
                                    m_pTexturePressDown = null;
                                }
                            }
                            else
                            {
                                m_pTexturePressDown = null;
                            }
                            // Coordinates are rebuilt for the new ids even though no texture is
                            // attached.
                            m_iPressDownSpriteSetId = iSpriteSet;
                            m_iPressDownSpriteId = iSpriteId;
                            m_bPressDownAnimated = bAnimated;

                            setupTextureCoords(itrUIObjectButton.EventType.PRESS_DOWN);
                        }
                        break;
                }
            }
        }

        //setEnable
        public void setEnable(bool enable)
        {
            // The title alpha changes only when the state really flips, so repeated calls do not
            // keep halving it. For example, title alpha 0.8 becomes 0.4 when disabled and 0.8
            // again when re-enabled.
            if (m_bEnabled != enable)
            {
                if (true == enable)
                {
                    m_pTitleText.setAlpha(m_pTitleText.getAlpha() * 2f);
                }
                else
                {
                    m_pTitleText.setAlpha(m_pTitleText.getAlpha() / 2f);
                }
            }
            m_bEnabled = enable;
        }

        /// <summary>
        /// Stores a callback for BEGAN, MOVE, END, END_INSIDE or END_OUTSIDE. Passing null clears
        /// that slot.
        /// </summary>
        public void setEvent(FUNC_PTR FunctionCallback, itrUIObjectButton.EventType pEvent)
        {
            switch (pEvent)
            {
                // Image-slot event types such as NORMAL and PRESS_DOWN leave every callback
                // unchanged.
                default:
                    return;

                case EventType.BEGAN:
                    {
                        m_functionCallbackBegan = FunctionCallback;
                    }
                    break;

                case EventType.MOVE:
                    {
                        m_functionCallbackMove = FunctionCallback;
                    }
                    break;

                case EventType.END:
                    {
                        m_functionCallbackEnd = FunctionCallback;
                    }
                    break;

                case EventType.END_INSIDE:
                    {
                        m_functionCallbackEndInside = FunctionCallback;
                    }
                    break;

                case EventType.END_OUTSIDE:
                    {
                        m_functionCallbackEndOutside = FunctionCallback;
                    }
                    break;
            }
        }

        /// <summary>
        /// Updates the base colours, then writes premultiplied colour bytes into the press-down
        /// vertices.
        /// </summary>
        public override void setColor(float red, float green, float blue)
        {
            base.setColor(red, green, blue);
            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                // Premultiplies by alpha and truncates. For example, red 1.0 at alpha 0.5 gives
                // (byte)127.5 = 127.
                m_pPressDownRenderVertexData[i].Color.R = (byte)(m_fRed * m_fAlpha * 255f);
                m_pPressDownRenderVertexData[i].Color.G = (byte)(m_fGreen * m_fAlpha * 255f);
                m_pPressDownRenderVertexData[i].Color.B = (byte)(m_fBlue * m_fAlpha * 255f);
            }
        }

        /// <summary>
        /// Sets alpha on the base vertices and the press-down A byte, then calls setColor again so
        /// the RGB bytes are premultiplied by the new alpha. Render's temporary dimming relies on
        /// this.
        /// </summary>
        public override void setAlpha(float alpha)
        {
            base.setAlpha(alpha);
            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                // Alpha 0.5 gives (byte)127.5 = 127. Values outside 0–1 overflow in the byte
                // conversion.
                m_pPressDownRenderVertexData[i].Color.A = (byte)(m_fAlpha * 255f);
            }

            setColor(m_fRed, m_fGreen, m_fBlue);
        }

        //NOTE: Set the position for text. Outside of the constructor is so that the text
        //      can be modified even after the constructor.
        public void setTextCenter( float x, float y )
        {
            m_pTitleText.setCenter( x, y );
        }

        /// <summary>
        /// Changes only the title font; its position and alignment stay as set.
        /// </summary>
        public void setTitleFont( int iFont )
        {
            m_pTitleText.setFont( iFont );
        }

        /// <summary>
        /// Ownership flags: true when this button created the texture itself from the pak file,
        /// false when it came from a cache or from the caller.
        /// </summary>
        private bool m_bManageTextureCooldown;
        private bool m_bManageTextureDeactive;
        private bool m_bManageTexturePressDown;
        /// <summary>
        /// Sprite id and sprite-set id for the press-down image. 255 means none and makes
        /// setupTextureCoords skip the image.
        /// </summary>
        private byte m_iPressDownSpriteId;
        private byte m_iPressDownSpriteSetId;
        /// <summary>
        /// Drives Render's coordinate lookup and Update's animation step for the press-down image.
        /// </summary>
        private bool m_bPressDownAnimated;
        private itlAnimationInfo m_pPressDownAnimationInfo;
        /// <summary>
        /// Maps sprite id to six texture coordinates for the press-down animation, filled by
        /// setupTextureCoords.
        /// </summary>
        protected Dictionary<byte, Vector2[]> m_pPressDownAnimCoordsDictionary;

        /// <summary>
        /// Reads this button's part of the stream after the base fields. The order is fixed:
        /// enabled flag, touch size X and Y, touch offset X and Y, then five callback indices for
        /// BEGAN, MOVE, END, END_INSIDE and END_OUTSIDE.
        /// </summary>
        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Cleared while the base fields load and set again just before the single RebuildVerts
            // call below, which runs once all touch fields are read.
            m_bCalcVerts = false;
            base.LoadData(pFile, pParent);
            // setEnable halves the title alpha when a disabled button is loaded.
            setEnable(pFile.readBool());

            m_vTouchSize.X = pFile.readFloat();
            m_vTouchSize.Y = pFile.readFloat(); 
            m_vTouchOffset.X = pFile.readFloat();
            m_vTouchOffset.Y = pFile.readFloat(); 

            // Each int is resolved to a callback by the parent view's getFunction. The result is
            // stored as-is.
            setEvent(m_pParent.getFunction(pFile.readInt()), EventType.BEGAN);
            setEvent(m_pParent.getFunction(pFile.readInt()), EventType.MOVE);
            setEvent(m_pParent.getFunction(pFile.readInt()), EventType.END);
            setEvent(m_pParent.getFunction(pFile.readInt()), EventType.END_INSIDE);
            setEvent(m_pParent.getFunction(pFile.readInt()), EventType.END_OUTSIDE);
            // Vertices are rebuilt only after the touch size and offset are known, since both
            // affect the touch corners.
            m_bCalcVerts = true;
            RebuildVerts();
            // A zero-time update refreshes animation state so the first Render has valid data.
            Update(0.0f);
        }

        /// <summary>
        /// Lets callers tell a button apart from other UI objects without type tests.
        /// </summary>
        public override eUIObjectType getType()
        {
            return itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON;
        }
        /// <summary>
        /// When true, a finger dragged onto the button from elsewhere starts holding it.
        /// </summary>
        public bool m_bHighlightOnMove;
        /// <summary>
        /// Touches currently holding the button, matched by Id. A non-empty list selects the
        /// press-down image.
        /// </summary>
        private List<TouchLocation> m_vPressDownIds;
        /// <summary>
        /// True while a touch holds the button. It dims the textured image when no press-down
        /// texture exists.
        /// </summary>
        private bool m_bHighlight = false;
        /// <summary>
        /// Null means no press-down image, in which case Render uses the normal texture.
        /// </summary>
        private itlTexture m_pTexturePressDown;
        /// <summary>
        /// Each callback receives the button. Null slots are skipped.
        /// </summary>
        private FUNC_PTR m_functionCallbackBegan;
        private FUNC_PTR m_functionCallbackMove;
        private FUNC_PTR m_functionCallbackEnd;
        private FUNC_PTR m_functionCallbackEndInside;
        private FUNC_PTR m_functionCallbackEndOutside;
        /// <summary>
        /// Disabled buttons ignore touches and are drawn at reduced alpha.
        /// </summary>
        private bool m_bEnabled = true;

        /// <summary>
        /// True from an accepted press until release, slide-off or ResetInput.
        /// </summary>
        public bool GetIsHighlighted()
        {
            return m_bHighlight;
        }

        /// <summary>
        /// An integer callers can attach to the button; the button itself never reads it.
        /// </summary>
        private int m_iTag;
        public int Tag
        {
            get { return m_iTag; }
            set { m_iTag = value; }
        }

        /// <summary>
        /// Axis-aligned bounds of the touch corners including m_vOffset, kept by SetupMinMax and
        /// tested by PointInside.
        /// </summary>
        protected float m_fMinX;
        protected float m_fMaxX;
        protected float m_fMinY;
        protected float m_fMaxY;
        public float GetMinX()
        {
            return m_fMinX;
        }

        public float GetMinY()
        {
            return m_fMinY;
        }

        public float GetMaxX()
        {
            return m_fMaxX;
        }

        public float GetMaxY()
        {
            return m_fMaxY;
        }
        /// <summary>
        /// Fills texture coordinates for one image slot. NORMAL is left to the base class, and
        /// PRESS_DOWN is computed here.
        /// </summary>
        protected void setupTextureCoords(itrUIObjectButton.EventType pEvent)
        {
            elvevioSpriteLibrary pSpriteLibrary = EngineManager.Instance.GetSpriteLibrary();

            switch (pEvent)
            {
                case itrUIObjectButton.EventType.NORMAL:
                    {
                        setupTextureCoords();
                    }
                    break;

                case EventType.PRESS_DOWN:
                    {
                        // For animated press-down images, coordinates are calculated once per
                        // distinct sprite id and cached, so Render only copies them.
                        if (m_bPressDownAnimated)
                        {
                            // An animation id or set id of 255 means no animation has been set, so
                            // nothing is computed.
                            if (m_bPressDownAnimated && (byte.MaxValue == m_pPressDownAnimationInfo.m_iAnimationId || byte.MaxValue == m_pPressDownAnimationInfo.m_iAnimationSetId))
                            {
                                break;
                            }

                            Vector2[] vAnimCoords = null;
                            // Clears old entries so sprite ids from a previous animation do not
                            // remain.
                            ClearAnimationSpriteCoords(EventType.PRESS_DOWN);
                            // Walks every frame so all sprite ids the animation can show get
                            // cached.
                            byte iMaxFrames = EngineManager.Instance.GetAnimationLibrary().getFrameCount(m_pPressDownAnimationInfo.m_iAnimationSetId, m_pPressDownAnimationInfo.m_iAnimationId);
                            for (byte i = 0; i < iMaxFrames; ++i)
                            {
                                // Setting the frame index changes what getSpriteId returns for
                                // this iteration.
                                m_pPressDownAnimationInfo.m_iAnimationFrame = i;
                                vAnimCoords = null;
                                // Frames that share a sprite id are computed once. For example,
                                // frames 0 and 2 both using sprite 5 produce one entry.
                                if (false == m_pPressDownAnimCoordsDictionary.ContainsKey(m_pPressDownAnimationInfo.getSpriteId()))
                                {
                                    // setupPrecision writes into the press-down vertices, which
                                    // are then copied out as this sprite's coordinates.
                                    setupPrecision(m_u1, m_u2, m_v1, m_v2, m_pPressDownAnimationInfo.iSpriteSetId, m_pPressDownAnimationInfo.getSpriteId(), EventType.PRESS_DOWN);

                                    vAnimCoords = new Vector2[UI_IMAGE_VERTEX_COUNT];
                                    for (int j = 0; j < UI_IMAGE_VERTEX_COUNT; ++j)
                                    {
                                        vAnimCoords[j] = new Vector2(m_pPressDownRenderVertexData[j].TextureCoordinate.X,
                                            m_pPressDownRenderVertexData[j].TextureCoordinate.Y);
                                    }
                                    // The copy is stored under the sprite id, which is the key
                                    // Render uses with iSpriteId.
                                    m_pPressDownAnimCoordsDictionary.Add(m_pPressDownAnimationInfo.getSpriteId(), vAnimCoords);
                                }
                            }
                            // Returns the animation to its first frame after the frame loop above
                            // moved it.
                            m_pPressDownAnimationInfo.m_iAnimationFrame = 0;
                        }
                        else
                        {
                            // 255 in either id means no press-down sprite, so the coordinates stay
                            // as they were.
                            if (byte.MaxValue == m_iPressDownSpriteSetId || byte.MaxValue == m_iPressDownSpriteId)
                            {
                                break;
                            }
                            // A static press-down image gets its coordinates written directly into
                            // the vertices.
                            setupPrecision(m_u1, m_u2, m_v1, m_v2, m_iPressDownSpriteSetId, m_iPressDownSpriteId, EventType.PRESS_DOWN);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps the quad's u1–u2 and v1–v2 range into one sprite's region of its sheet using that
        /// sprite's scale and translation. NORMAL defers to the base overload, and PRESS_DOWN
        /// writes the press-down vertices.
        /// </summary>
        protected void setupPrecision(float u1, float u2, float v1, float v2, byte iSpriteSet, byte iSpriteId, itrUIObjectButton.EventType pEvent)
        {
            elvevioSpriteLibrary pSpriteLibrary = EngineManager.Instance.GetSpriteLibrary();
            elvevioSpriteSetData pSpriteSet = pSpriteLibrary.getSpriteSet(iSpriteSet);

            // For example, u1 = 0, u2 = 1, scaleU = 0.25 and transformU = 0.5 give U from 0.5 to
            // 0.75.
            float suppliedScaleU = pSpriteSet.getScaleU(iSpriteId);
            float suppliedScaleV = pSpriteSet.getScaleV(iSpriteId);
            
            float suppliedTransformU = pSpriteSet.getTransformU(iSpriteId);
            float suppliedTransformV = pSpriteSet.getTransformV(iSpriteId);

            // Corner 1 is (u1, v2), corner 2 is (u1, v1), corner 3 is (u2, v1) and corner 4 is
            // (u2, v2).
            Vector2 _1 = new Vector2(u1 * suppliedScaleU + suppliedTransformU, v2 * suppliedScaleV + suppliedTransformV);
            Vector2 _2 = new Vector2(u1 * suppliedScaleU + suppliedTransformU, v1 * suppliedScaleV + suppliedTransformV);
            Vector2 _3 = new Vector2(u2 * suppliedScaleU + suppliedTransformU, v1 * suppliedScaleV + suppliedTransformV);
            Vector2 _4 = new Vector2(u2 * suppliedScaleU + suppliedTransformU, v2 * suppliedScaleV + suppliedTransformV);

            if( pEvent == itrUIObjectButton.EventType.NORMAL )
            {
                setupPrecision( u1, u2, v1, v2, iSpriteSet, iSpriteId );
            }
            else
            {
                // Vertices 0–2 form the triangle 1-2-3 and vertices 3–5 form 1-3-4. Both share the
                // diagonal from corner 1 to corner 3.
                m_pPressDownRenderVertexData[0].TextureCoordinate.X = _1.X;
                m_pPressDownRenderVertexData[0].TextureCoordinate.Y = _1.Y;

                m_pPressDownRenderVertexData[1].TextureCoordinate.X = _2.X;
                m_pPressDownRenderVertexData[1].TextureCoordinate.Y = _2.Y;

                m_pPressDownRenderVertexData[2].TextureCoordinate.X = _3.X;
                m_pPressDownRenderVertexData[2].TextureCoordinate.Y = _3.Y;

                m_pPressDownRenderVertexData[3].TextureCoordinate.X = _1.X;
                m_pPressDownRenderVertexData[3].TextureCoordinate.Y = _1.Y;

                m_pPressDownRenderVertexData[4].TextureCoordinate.X = _3.X;
                m_pPressDownRenderVertexData[4].TextureCoordinate.Y = _3.Y;

                m_pPressDownRenderVertexData[5].TextureCoordinate.X = _4.X;
                m_pPressDownRenderVertexData[5].TextureCoordinate.Y = _4.Y;
            }
        }
        
        /// <summary>
        /// Builds the touch rectangle from m_vTouchSize, rotates it by a right-angle multiple,
        /// places it at centre minus touch offset, updates the bounds, then rebuilds the render
        /// vertices and copies their positions to the press-down array.
        /// </summary>
        protected override void RebuildVerts()
        {
            // The touch rectangle is centred on the origin before rotation. A 200×80 touch size
            // gives corners at (±100, ±40).
            float halfWidth = m_vTouchSize.X / 2;
            float halfHeight = m_vTouchSize.Y / 2;

            //bottom left
            Vector2 vBottomLeft = new Vector2(-halfWidth, -halfHeight);

            //top left
            Vector2 vTopLeft = new Vector2(-halfWidth, halfHeight);

            //top right
            Vector2 vTopRight = new Vector2(halfWidth, halfHeight);

            //bottom right
            Vector2 vBottomRight = new Vector2(halfWidth, -halfHeight);

            //store the local vertex locations
            m_localVertices[0] = vBottomLeft;
            // The six entries list two triangles, (BL, TR, TL) and (BL, BR, TR), which share the
            // BL–TR diagonal.
            m_localVertices[1] = vTopRight;
            m_localVertices[2] = vTopLeft;
            m_localVertices[3] = vBottomLeft;
            m_localVertices[4] = vBottomRight;
            m_localVertices[5] = vTopRight;

            int rotationCount = 0;
            float angle = m_fRotatedAngle;
            // The integer cast truncates toward zero. For example, 2.0 / 1.5708 ≈ 1.27 gives 1,
            // while −2.0 gives −1.
            rotationCount = (int)(angle / MathHelper.PiOver2);
            // Snaps the rotation to a right-angle multiple, so the rotated touch rectangle stays
            // axis-aligned and min/max bounds describe it exactly.
            angle = MathHelper.PiOver2 * rotationCount;
            // Subtracting the offset moves the touch area the opposite way. An offset of (10, 0)
            // shifts it 10 units toward −X.
            ConvertLocalToWorldTouch( m_vCenter - m_vTouchOffset,  angle );

            // Must run after the touch corners are updated, since the bounds are taken from them.
            SetupMinMax();

            // The base rebuild fills m_renderVertexData, which must happen before the positions
            // are copied below.
            base.RebuildVerts();
            // Only X and Y are copied, so both images draw at the same place.
            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                m_pPressDownRenderVertexData[i].Position.X = m_renderVertexData[i].Position.X;
                m_pPressDownRenderVertexData[i].Position.Y = m_renderVertexData[i].Position.Y;
            }
        }

        /// <summary>
        /// Rotates each local touch corner about the origin with a Box2D rotation matrix, then adds
        /// vPosition.
        /// </summary>
        public void ConvertLocalToWorldTouch(Vector2 vPosition, float fRadAngle)
        {
            // The Transform has zero translation, so Multiply applies only the rotation.
            Mat22 R = new Mat22(fRadAngle); ;
            Transform C = new Transform(Vector2.Zero, ref R);

            Vector2 v = new Vector2(0.0f, 0.0f);
            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                v = vPosition + MathUtils.Multiply(ref C, new Vector2(m_localVertices[i].X, m_localVertices[i].Y));
                m_worldTouchVertices[i] = v;
            }
        }

        /// <summary>
        /// Moves the button and its title together, then rebuilds both vertex arrays and the touch
        /// bounds.
        /// </summary>
        public override void setPosition(Vector2 vPos)
        {
            m_vCenter = vPos;
            m_pTitleText.setCenter(m_vCenter.X, m_vCenter.Y);
            RebuildVerts();
        }

        /// <summary>
        /// Shifts the drawn quad and the touch bounds by vOffset without recomputing rotation.
        /// </summary>
        public override void setOffset(Vector2 vOffset)
        {
            m_vOffset = vOffset;
            for (int i = 0; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                // Both arrays get the same positions from the base world vertices plus the offset.
                m_renderVertexData[i].Position = new Vector3(m_worldVertices[i].X + m_vOffset.X, m_worldVertices[i].Y + m_vOffset.Y, 0.0f);
                m_pPressDownRenderVertexData[i].Position = new Vector3(m_worldVertices[i].X + m_vOffset.X, m_worldVertices[i].Y + m_vOffset.Y, 0.0f);
            }
            // Touch bounds include the offset, so hit tests follow the shifted quad.
            SetupMinMax();
            SetupRenderMinMax();
        }

        /// <summary>
        /// Takes min and max over all six touch corners, with the offset added, starting from
        /// corner 0.
        /// </summary>
        protected void SetupMinMax()
        {
            Vector2 vert = m_worldTouchVertices[0] + m_vOffset;
            m_fMinX = vert.X;
            m_fMaxX = vert.X;
            m_fMinY = vert.Y;
            m_fMaxY = vert.Y;
            // Every corner is compared for all four bounds.
            for (int i = 1; i < UI_IMAGE_VERTEX_COUNT; ++i)
            {
                vert = m_worldTouchVertices[i] + m_vOffset;
                if (vert.X < m_fMinX)
                {
                    m_fMinX = vert.X;
                }
                if (vert.X > m_fMaxX)
                {
                    m_fMaxX = vert.X;
                }
                if (vert.Y < m_fMinY)
                {
                    m_fMinY = vert.Y;
                }
                if (vert.Y > m_fMaxY)
                {
                    m_fMaxY = vert.Y;
                }
            }
        }

        /// <summary>
        /// NORMAL defers to the base cache; every other value clears the press-down cache.
        /// </summary>
        protected void ClearAnimationSpriteCoords(itrUIObjectButton.EventType pEvent)
        {
            switch (pEvent)
            {
                case EventType.NORMAL:
                    {
                        ClearAnimationSpriteCoords();
                    }
                    break;

                default:
                    {
                        m_pPressDownAnimCoordsDictionary.Clear();
                    }
                    break;
            }
        }
        /// <summary>
        /// Touch area size and offset; these can differ from the drawn dimensions and position.
        /// </summary>
        private Vector2 m_vTouchSize;
        private Vector2 m_vTouchOffset;
        /// <summary>
        /// Rotated and positioned touch corners in the same order as m_localVertices, read by
        /// SetupMinMax.
        /// </summary>
        protected Vector2[] m_worldTouchVertices = new Vector2[UI_IMAGE_VERTEX_COUNT];
        /// <summary>
        /// A second vertex set for the press-down image, sharing positions with the normal one but
        /// holding its own texture coordinates and colours.
        /// </summary>
        protected VertexPositionColorTexture[] m_pPressDownRenderVertexData = new VertexPositionColorTexture[UI_IMAGE_VERTEX_COUNT];

        /// <summary>
        /// Callers pass the touch's Y as x1 and X as y1. The test checks width − x1 against the X
        /// bounds and height − y1 against the Y bounds, with the edges counting as inside.
        /// </summary>
        private bool PointInside(float x1, float y1)
        {
            // For example, with a screen width of 480 and a touch Y of 100, the tested X is 380,
            // so it must lie in [m_fMinX, m_fMaxX].
            return (m_fMinX > MainApp.getInstance.getActualScreenWidth() - x1 ? false
                : (m_fMaxX < MainApp.getInstance.getActualScreenWidth() - x1 ? false
                : (m_fMinY > MainApp.getInstance.getActualScreenHeight() - y1 ? false
                : (m_fMaxY < MainApp.getInstance.getActualScreenHeight() - y1 ? false
                : true))));
        }
    }
}
