/*
 * Draws a HUD layer behind the physics scene. In play mode it shows a pass-height line and a
 * building-height marker. In editor mode it shows a grid frame of four edge strips and four corner
 * pieces. createInstance builds all eleven images: the three line images get animated sprites, and
 * the grid pieces start with no image. SetupForEditor then gives the grid its sprites and
 * SetupForInGame clears them. The Setup*Grid methods place each piece from the corner points the
 * caller passes. Update and Render read building and pass heights from the shared common state to
 * choose one of two marker images.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using ELVEVIO;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Implode
{
    public class dcBehindPhysicsHud : itrHudView
    {
        /// <summary>
        /// The building-height marker drawn when building height is at or above pass height.
        /// </summary>
        private itrUIObjectImage m_pBuildingHeightImg;
        /// <summary>
        /// The building-height marker drawn instead of m_pBuildingHeightImg while building height
        /// is still below pass height.
        /// </summary>
        private itrUIObjectImage m_pBuildingHeightPassImg;
        private itrUIObjectImage m_pPassLineImg;
        /// <summary>
        /// These grid edge and corner pieces are drawn only in editor mode, and get sprites only in
        /// SetupForEditor.
        /// </summary>
        private itrUIObjectImage m_pLeftGridImg;
        private itrUIObjectImage m_pRightGridImg;
        private itrUIObjectImage m_pTopGridImg;
        private itrUIObjectImage m_pTopLeftGridImg;
        private itrUIObjectImage m_pTopRightGridImg;
        private itrUIObjectImage m_pBottomGridImg;
        private itrUIObjectImage m_pBottomLeftGridImg;
        private itrUIObjectImage m_pBottomRightGridImg;

        public itrUIObjectImage PassLineImg
        {
            get { return m_pPassLineImg; }
        }

        // Creation
        private dcBehindPhysicsHud() 
        {

        }

        // Destruction
        ~dcBehindPhysicsHud() 
        {
            // Clear Images
            m_pBuildingHeightImg = null;
            m_pBuildingHeightPassImg = null;
            m_pPassLineImg = null;

            m_pLeftGridImg = null;
            m_pRightGridImg = null;
            m_pTopGridImg = null;
            m_pTopLeftGridImg = null;
            m_pTopRightGridImg = null;
            m_pBottomGridImg = null;
            m_pBottomLeftGridImg = null;
            m_pBottomRightGridImg = null;
        }

        public static dcBehindPhysicsHud createInstance()
        {
            dcBehindPhysicsHud pInstance = new dcBehindPhysicsHud();
            if (pInstance == null)
                return null;

            // The 255 defaults are overwritten by the lookups below before they are used.
            byte iSetId = 255;
            byte iAnimId = 255;
            uint iFileName = 0;
            bool bCompressed = false;
            // The packed animation constant is split into a set id and an animation id. The set id
            // is mapped through the animation library to a sprite set, which gives the pak file
            // entry and its compression flag.
            iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_2_GOAL_HEIGHT);
            iAnimId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_2_GOAL_HEIGHT);
            iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId( iSetId ));
            bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSetId));
            // Each line image is 250 wide and 2 tall. setUV gives a U extent of 40 across that
            // width and a V extent of 1.
            pInstance.m_pPassLineImg = itrUIObjectImage.createInstance(new Vector2(250.0f, 2.0f), Vector2.Zero, pInstance);
            pInstance.m_pPassLineImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, true);
            pInstance.m_pPassLineImg.setUV(0, 0, 40.0f, 1);

            iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_HEIGHT_MARKER);
            iAnimId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_HEIGHT_MARKER);
            iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSetId));
            bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSetId));
            pInstance.m_pBuildingHeightImg = itrUIObjectImage.createInstance(new Vector2(250.0f, 2.0f), Vector2.Zero, pInstance);
            pInstance.m_pBuildingHeightImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, true);
            pInstance.m_pBuildingHeightImg.setUV(0, 0, 40.0f, 1);

            iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_3_HEIGHT_M_DOTTED);
            iAnimId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_3_HEIGHT_M_DOTTED);
            iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSetId));
            bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSetId));
            pInstance.m_pBuildingHeightPassImg = itrUIObjectImage.createInstance(new Vector2(250.0f, 2.0f), Vector2.Zero, pInstance);
            pInstance.m_pBuildingHeightPassImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, true);
            pInstance.m_pBuildingHeightPassImg.setUV(0, 0, 40.0f, 1);

            // Edges start with 20x20 frames and corners with 1x1. The Setup*Grid methods resize
            // them from real corner points before they are shown.
            pInstance.m_pLeftGridImg = itrUIObjectImage.createInstance(new Vector2(20.0f, 20.0f), Vector2.Zero, pInstance);
            pInstance.m_pRightGridImg = itrUIObjectImage.createInstance(new Vector2(20.0f, 20.0f), Vector2.Zero, pInstance);
            pInstance.m_pTopGridImg = itrUIObjectImage.createInstance(new Vector2(20.0f, 20.0f), Vector2.Zero, pInstance);
            pInstance.m_pBottomGridImg = itrUIObjectImage.createInstance(new Vector2(20.0f, 20.0f), Vector2.Zero, pInstance);
            pInstance.m_pTopLeftGridImg = itrUIObjectImage.createInstance(new Vector2(1.0f, 1.0f), Vector2.Zero, pInstance);
            pInstance.m_pTopRightGridImg = itrUIObjectImage.createInstance(new Vector2(1.0f, 1.0f), Vector2.Zero, pInstance);
            pInstance.m_pBottomLeftGridImg = itrUIObjectImage.createInstance(new Vector2(1.0f, 1.0f), Vector2.Zero, pInstance);
            pInstance.m_pBottomRightGridImg = itrUIObjectImage.createInstance(new Vector2(1.0f, 1.0f), Vector2.Zero, pInstance);

            return pInstance;
        }

        /// <summary>
        /// Only the pass line and whichever marker Render will draw are animated. The same height
        /// comparison is used in both methods.
        /// </summary>
        public override void Update(float fTimeElapsed) 
        {
            m_pPassLineImg.Update(fTimeElapsed);
            // With building height 8 and pass height 10, the pass-variant marker is updated. At 10
            // or above, the plain marker is.
            if (syveTiaManager.getInstance().GetCommon().m_fBuildingHeight < syveTiaManager.getInstance().GetCommon().m_fPassHeight)
            {
                m_pBuildingHeightPassImg.Update(fTimeElapsed);
            }
            else
            {
                m_pBuildingHeightImg.Update(fTimeElapsed);
            }
        }

        public override void Render()
        {
            BasicEffect pEffect = MainApp.getInstance.getEffect;
            // Editor mode draws the grid and the pass line but no building marker. Play mode draws
            // the pass line and then one marker.
            if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR)
            {
                m_pLeftGridImg.Render(pEffect);
                m_pRightGridImg.Render(pEffect);
                m_pTopGridImg.Render(pEffect);
                m_pBottomGridImg.Render(pEffect);
                m_pTopLeftGridImg.Render(pEffect);
                m_pTopRightGridImg.Render(pEffect);
                m_pBottomLeftGridImg.Render(pEffect);
                m_pBottomRightGridImg.Render(pEffect);
                m_pPassLineImg.Render(pEffect);
            }
            else
            {
                m_pPassLineImg.Render(pEffect);
                if (syveTiaManager.getInstance().GetCommon().m_fBuildingHeight < syveTiaManager.getInstance().GetCommon().m_fPassHeight)
                {
                    m_pBuildingHeightPassImg.Render(pEffect);
                }
                else
                {
                    m_pBuildingHeightImg.Render(pEffect);
                }
            }
        }

        /// <summary>
        /// The input handlers are empty, so this HUD takes no touches and leaves bValid unchanged.
        /// </summary>
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid) 
        {
        }

        public override void HandleInputMove(TouchCollection touches) 
        {
        }

        public override void HandleInputEnd(TouchCollection touches) 
        {
        }

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid) 
        {
        }

        /// <summary>
        /// Both markers move to the current building height, so whichever one the comparison
        /// selects is already in place. Call this again after the building height changes.
        /// </summary>
        public void UpdateBuildingHeight()
        {
            m_pBuildingHeightImg.setPosition(new Vector2(0.0f, syveTiaManager.getInstance().GetCommon().m_fBuildingHeight));
            m_pBuildingHeightPassImg.setPosition(new Vector2(0.0f, syveTiaManager.getInstance().GetCommon().m_fBuildingHeight));
        }

        /// <summary>
        /// Puts the pass line at the common pass height and removes the grid pieces' images with
        /// null and 255 ids.
        /// </summary>
        public void SetupForInGame()
        {
            m_pPassLineImg.setPosition(new Vector2(0.0f, syveTiaManager.getInstance().GetCommon().m_fPassHeight));

            m_pLeftGridImg.setImage(null, 255, 255);
            m_pRightGridImg.setImage(null, 255, 255);
            m_pTopGridImg.setImage(null, 255, 255);
            m_pBottomGridImg.setImage(null, 255, 255);
            m_pTopLeftGridImg.setImage(null, 255, 255);
            m_pTopRightGridImg.setImage(null, 255, 255);
            m_pBottomLeftGridImg.setImage(null, 255, 255);
            m_pBottomRightGridImg.setImage(null, 255, 255);
        }

        /// <summary>
        /// Puts the pass line at worldY and loads the grid sprites. Unlike createInstance, the set
        /// id from SP_SETID goes straight to the sprite library without an animation-library
        /// lookup.
        /// </summary>
        public void SetupForEditor(float worldY)
        {
            m_pPassLineImg.setPosition(new Vector2(0.0f, worldY));

            {
                // All four edges use the grid edge sprite; their UVs tile it along each strip.
                byte iSetId = SpriteConstants.SP_SETID(3078);
                byte iAnimId = SpriteConstants.SP_SPRITEID(3078);
                uint iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(iSetId);
                bool bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(iSetId);
                m_pLeftGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
                m_pRightGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
                m_pTopGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
                m_pBottomGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
            }

            {
                // All four corners share one sprite. The Setup*Grid methods mirror it per corner
                // through swapped UV coordinates.
                byte iSetId = SpriteConstants.SP_SETID(5902);
                byte iAnimId = SpriteConstants.SP_SPRITEID(5902);
                uint iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(iSetId);
                bool bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(iSetId);
                m_pTopLeftGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
                m_pTopRightGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
                m_pBottomLeftGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
                m_pBottomRightGridImg.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iSetId, iAnimId, false);
            }
        }

        /// <summary>
        /// Nothing is done unless the strip and both left corners exist. The strip is centred on
        /// the midpoint, shifted 0.25 left and 0.5 down, made 0.5 wide and as tall as the vertical
        /// span. Its V extent is span/3. For top (0,10) and bottom (0,4) that gives position
        /// (-0.25, 6.5), frame 0.5x6 and V extent 2.
        /// </summary>
        public void SetupLeftGrid(Vector2 top, Vector2 bottom)
        {
            if (m_pLeftGridImg != null && m_pTopLeftGridImg != null && m_pBottomLeftGridImg != null)
            {
                m_pLeftGridImg.setPosition(new Vector2(((top.X + bottom.X) / 2.0f) - 0.25f, ((top.Y + bottom.Y) / 2.0f) - 0.5f));
                m_pLeftGridImg.setFrame(new Vector2(0.5f, System.Math.Abs(top.Y - bottom.Y)));
                m_pLeftGridImg.setUV(0.0f, 0.0f, 1, System.Math.Abs(top.Y - bottom.Y) / 3.0f);

                m_pTopLeftGridImg.setPosition(top);
                m_pTopLeftGridImg.setFrame(1.0f, 1.0f);
                // U runs from 1 to 0, which mirrors the corner sprite horizontally.
                m_pTopLeftGridImg.setUV(1, 0, 0, 1);

                m_pBottomLeftGridImg.setPosition(bottom);
                m_pBottomLeftGridImg.setFrame(new Vector2(1.0f, 1.0f));
                // Both U and V are reversed, which mirrors the corner on both axes.
                m_pBottomLeftGridImg.setUV(1, 1, 0, 0);
            }
        }

        public void SetupRightGrid(Vector2 top, Vector2 bottom)
        {
            if (m_pRightGridImg != null && m_pTopRightGridImg != null && m_pBottomRightGridImg != null)
            {
                // This matches SetupLeftGrid except that the strip is shifted 0.25 right instead
                // of left.
                m_pRightGridImg.setPosition(new Vector2(((top.X + bottom.X) / 2.0f) + 0.25f, ((top.Y + bottom.Y) / 2.0f) - 0.5f));
                m_pRightGridImg.setFrame(new Vector2(0.5f, System.Math.Abs(top.Y - bottom.Y)));
                m_pRightGridImg.setUV(0.0f, 0.0f, 1, System.Math.Abs(top.Y - bottom.Y) / 3.0f);

                m_pTopRightGridImg.setPosition(top);
                m_pTopRightGridImg.setFrame(1.0f, 1.0f);
                m_pBottomRightGridImg.setPosition(bottom);
                m_pBottomRightGridImg.setFrame(new Vector2(1.0f, 1.0f));
                // Only V is reversed here, which flips the bottom-right corner vertically.
                m_pBottomRightGridImg.setUV(0, 1, 1, 0);
            }
        }

        /// <summary>
        /// The strip is centred between the two points and raised 0.25. It is 0.5 tall and one unit
        /// shorter than the horizontal span, with U extent (span-1)/3. For left (0,10) and right
        /// (12,10) that gives position (6,10.25), frame 11x0.5 and U extent about 3.67.
        /// </summary>
        public void SetupTopGrid(Vector2 left, Vector2 right)
        {
            if (m_pTopGridImg != null)
            {
                m_pTopGridImg.setPosition(new Vector2((left.X + right.X) / 2.0f, ((left.Y + right.Y) / 2.0f) + 0.25f));
                m_pTopGridImg.setFrame(new Vector2(System.Math.Abs(left.X - right.X) - 1.0f, 0.5f));
                m_pTopGridImg.setUV(0.0f, 0.0f, (System.Math.Abs(left.X - right.X) - 1.0f) / 3.0f, 1);
            }
        }

        public void SetupBottomGrid(Vector2 left, Vector2 right)
        {
            if (m_pBottomGridImg != null)
            {
                // This matches SetupTopGrid except that the strip is lowered 0.25 instead of
                // raised.
                m_pBottomGridImg.setPosition(new Vector2((left.X + right.X) / 2.0f, ((left.Y + right.Y) / 2.0f) - 0.25f));
                m_pBottomGridImg.setFrame(new Vector2(System.Math.Abs(left.X - right.X) - 1.0f, 0.5f));
                m_pBottomGridImg.setUV(0.0f, 0.0f, (System.Math.Abs(left.X - right.X) - 1.0f) / 3.0f, 1);
            }
        }

        /// <summary>
        /// Returns the same object as the PassLineImg property.
        /// </summary>
        public itrUIObjectImage GetPassLineImg()
        {
            return m_pPassLineImg;
        }
    }
}
