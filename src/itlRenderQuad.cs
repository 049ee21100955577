/*
 * Draws a textured rectangle, or one of four right triangles, as part of a batched render. Each
 * quad keeps a local-space mesh and a material, converts the mesh to world space from its center
 * and angles, and copies its vertices into a shared vertex buffer in RenderFast. Texture
 * coordinates come from the U/V sub-rectangle mapped into a sprite's atlas region by
 * setupPrecision. For animated materials, setupTextureCoords precomputes one coordinate set per
 * sprite id the animation uses, and RenderFast swaps them in per frame. Instances are read from a
 * level file, built from a size and sprite ids, or copied; changing the U/V properties needs
 * onUVsChanged to take effect.
 */
using System;
using System.Collections.Generic;

using Box2D.XNA;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Implode
{
    public class itlRenderQuad : itlRenderObject
    {
        /// <summary>
        /// Selects which texture corners setupPrecision writes: QUAD fills six vertices (two
        /// triangles), while each TRI_ value fills only vertices 0 to 2 with three of the four
        /// corners.
        /// </summary>
        public enum eRenderType
        {
            QUAD = 0,
            TRI_LEFT_BOTTOM,
            TRI_LEFT_TOP,
            TRI_RIGHT_BOTTOM,
            TRI_RIGHT_TOP
        }

        /// <summary>
        /// U1..U2 and V1..V2 select a sub-rectangle of the sprite in 0..1 units; the defaults 0 and
        /// 1 cover the whole sprite.
        /// </summary>
        private float m_fU1;
        private float m_fU2 = 1.0f;
        private float m_fV1;
        private float m_fV2 = 1.0f;

        private eRenderType m_renderType;

        public itlRenderMaterial m_rMaterial;
        private itlRenderMesh m_rMesh;
        /// <summary>
        /// Per-frame texture coordinates for animated materials, keyed by sprite id, each array
        /// holding one coordinate per mesh vertex; setupTextureCoords rebuilds it.
        /// </summary>
        protected Dictionary<byte, Vector2[]> m_pAnimCoordsDictionary;

        public const int VERTICES_MAX = 6;
        public const int UNI_VERTICES_MAX = 4;

        /// <summary>
        /// Setting U1, V1, U2 or V2 does not touch the mesh; call onUVsChanged afterwards to
        /// recompute texture coordinates.
        /// </summary>
        public float U1
        {
            get { return m_fU1; }
            set { m_fU1 = value; }
        }

        public float V1
        {
            get { return m_fV1; }
            set { m_fV1 = value; }
        }

        public float U2
        {
            get { return m_fU2; }
            set { m_fU2 = value; }
        }

        public float V2
        {
            get { return m_fV2; }
            set { m_fV2 = value; }
        }
        
        public itlRenderMesh Mesh { get { return m_rMesh; } }
        
        public itlRenderQuad() : base()
        {
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public itlRenderQuad(itlRenderQuad copy) : base(copy)
        {
            m_fU1 = copy.m_fU1;
            m_fU2 = copy.m_fU2;
            m_fV1 = copy.m_fV1;
            m_fV2 = copy.m_fV2;

            m_renderType = copy.m_renderType;

            // Material and mesh get new instances built from the source's, and the animation cache
            // starts empty, so an animated copy refills its own frame coordinates below.
            m_rMaterial = new itlRenderMaterial(copy.m_rMaterial);
            m_rMesh = new itlRenderMesh(copy.m_rMesh);

            m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();


            if (m_rMaterial.m_bAnimated == true)
            {
                setupTextureCoords();
            }

            // World positions are refreshed so the copy is placed at the source's center and angle
            // straight away.
            m_rMesh.ConvertLocalToWorld(m_vCenter, m_fAngle + m_fAngleFromObject);

            // A copy that has a layer but no bucket yet (index -1) is registered with one.
            if (m_iBucketIndex == -1 && m_iLayer != -1)
            {
                UpdateBucket();
            }
        }

        public override Object Copy()
        {
            return new itlRenderQuad(this);
        }

        public static itlRenderQuad createInstance(FileIO pFile, itlPhysicsLevel pLevel)
        {
            itlRenderQuad toReturn = new itlRenderQuad();
            if (toReturn == null)
            {
                return null;
            }

            // The read order must match the file layout: base object data, then U1, U2, V1, V2
            // (the U pair comes first), a render type byte, the material and the mesh.
            toReturn.Load(pFile, pLevel);        

            toReturn.m_fU1 = pFile.readFloat();
            toReturn.m_fU2 = pFile.readFloat();
            toReturn.m_fV1 = pFile.readFloat();
            toReturn.m_fV2 = pFile.readFloat();

            toReturn.m_renderType = (eRenderType)pFile.readByte();

            //Material
            toReturn.m_rMaterial = itlRenderMaterial.createInstance(pFile);

            //Mesh
            toReturn.m_rMesh = itlRenderMesh.createInstance(pFile);
            // The mesh takes its vertex colours from the material's colour bytes.
            toReturn.m_rMesh.setRenderColorData(toReturn.m_rMaterial.m_rColour);

            toReturn.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            // Only animated materials build texture coordinates at load time.
            if (toReturn.m_rMaterial.m_bAnimated == true)
            {
                toReturn.setupTextureCoords();
            }
            
            // World vertices are computed from the loaded center and angles before the quad is
            // returned.
            toReturn.m_rMesh.ConvertLocalToWorld(toReturn.m_vCenter, toReturn.m_fAngle + toReturn.m_fAngleFromObject);

            return toReturn;
        }

        /// <summary>
        /// The shorter overloads pass a name of 0 and bUseBodyPos false.
        /// </summary>
        public static itlRenderQuad createInstance(float fWidth, float fHeight, byte iSetId, byte iId, bool bAnimated)
        {
            return createInstance(fWidth, fHeight, iSetId, iId, bAnimated, 0);
        }

        public static itlRenderQuad createInstance(float fWidth, float fHeight, byte iSetId, byte iId, bool bAnimated, uint sName)
        {
            return createInstance(fWidth, fHeight, iSetId, iId, bAnimated, sName, false);
        }

        public static itlRenderQuad createInstance(float fWidth, float fHeight, byte iSetId, byte iId, bool bAnimated, uint sName, bool bUseBodyPos)
        {
            itlRenderQuad toReturn = new itlRenderQuad();
            if (toReturn == null)
            {
                return null;
            }

            // Quads built from a size are full rectangles; m_renderType is otherwise set only when
            // loading from a file or copying.
            toReturn.m_renderType = eRenderType.QUAD;

            toReturn.m_sName = sName;
            toReturn.m_bUseBodyPosition = bUseBodyPos;

            toReturn.m_rMaterial = itlRenderMaterial.createInstance(iSetId, iId, bAnimated);
            toReturn.m_rMesh = itlRenderMesh.createInstance(fWidth, fHeight);

            toReturn.m_rMesh.setRenderColorData(toReturn.m_rMaterial.m_rColour);

            toReturn.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();
            // Called for both animated and still materials; setupTextureCoords picks the path and
            // returns early when an id is 255.
            toReturn.setupTextureCoords();
            toReturn.m_rMesh.ConvertLocalToWorld(toReturn.m_vCenter, toReturn.m_fAngle + toReturn.m_fAngleFromObject);

            return toReturn;
        }

        public override itlRenderObject.eRenderObjType GetRenderType()
        {
            return eRenderObjType.eRenderObjType_QUAD;
        }

        /// <summary>
        /// An animated quad reports the sprite set of its animation info rather than m_iSpriteSet,
        /// which an animated texture change leaves untouched.
        /// </summary>
        public override int GetTextureName()
        {
            if (m_rMaterial.m_bAnimated == true)
            {
                return m_rMaterial.m_pAnimationInfo.iSpriteSetId;
            }

            return m_rMaterial.m_iSpriteSet;
        }

        public override void CommandMove(float x, float y)
        {
            // Only the center moves; world vertices are recomputed on the next RenderFast,
            // SetAngle, resize or scale.
            m_vCenter = new Vector2(x, y);
        }

        public override void CommandModifyTexture(byte iSetId, byte iId, bool bAnimated)
        {
            CommandModifyTexture(iSetId, iId, bAnimated, true);
        }

        /// <summary>
        /// Returns early when the requested texture is already in place, so repeated calls leave
        /// the animation state alone. Otherwise the tint resets to white with alpha kept, ids of
        /// 255 switch to colour fill and texture coordinates are rebuilt. Unless bUpdateBucket is
        /// false, the bucket and region info are then refreshed; passing false lets a caller batch
        /// several changes.
        /// </summary>
        public override void CommandModifyTexture(byte iSetId, byte iId, bool bAnimated, bool bUpdateBucket)
        {
            bool bWasAnimated = m_rMaterial.m_bAnimated;
            m_rMaterial.m_bAnimated = bAnimated;
            if (bAnimated == true)
            {
                if (m_rMaterial.m_pAnimationInfo == null)
                {
                    // The first switch to animation creates the animation info from the engine's
                    // animation library; later switches reuse it.
                    m_rMaterial.m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                }
                else if (bWasAnimated == true && m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == iSetId && m_rMaterial.m_pAnimationInfo.m_iAnimationId == iId)
                {
                    return;
                }

                m_rMaterial.m_bAnimated = true;
                // An animated change leaves m_iSpriteSet and m_iSpriteId as they were; the
                // animation info carries the set and id from here on.
                m_rMaterial.m_pAnimationInfo.Init(iSetId, iId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
            }
            else
            {
                if (bWasAnimated == false && m_rMaterial.m_iSpriteSet == iSetId && m_rMaterial.m_iSpriteId == iId)
                {
                    return;
                }

                m_rMaterial.m_iSpriteSet = iSetId;
                m_rMaterial.m_iSpriteId = iId;
                m_rMaterial.m_bAnimated = false;
            }
            m_rMaterial.m_fRed = 255;
            m_rMaterial.m_fGreen = 255;
            m_rMaterial.m_fBlue = 255;

            // Only colour bytes 0 to 2 are reset, so a faded quad stays faded after a texture
            // change.
            m_rMaterial.m_rColour[0] = 255;
            m_rMaterial.m_rColour[1] = 255;
            m_rMaterial.m_rColour[2] = 255;

            m_rMesh.setRenderColorData(m_rMaterial.m_rColour);

            // A 255 in either id marks colour fill; setupTextureCoords then returns without
            // changing coordinates.
            if (iSetId == 255 || iId == 255)
                m_rMaterial.m_bColourFilled = true;
            else
                m_rMaterial.m_bColourFilled = false;

            setupTextureCoords();

            if (bUpdateBucket == true)
            {
                UpdateBucket();
                UpdateRegionInfo(true);
            }
        }

        /// <summary>
        /// Scales the local vertices in place, so calls compound: scaling by 2 twice leaves the
        /// mesh four times its size.
        /// </summary>
        public override void CommandScale(float fScale)
        {
            for (int i = 0; i < m_rMesh.m_iNumberOfVerts; i++)
            {
                m_rMesh.m_localVertices[i] *= fScale;
            }

            m_rMesh.ConvertLocalToWorld(m_vCenter, m_fAngle + m_fAngleFromObject);
        }

        /// <summary>
        /// Writes this quad's vertices into the shared buffer at iVertexOffset and advances both
        /// counters by the mesh's vertex count; a six-vertex quad at offset 12 fills slots 12 to 17
        /// and leaves the offset at 18. The caller must size rData.m_pRenderData for every vertex
        /// written.
        /// </summary>
        public override void RenderFast(ref int fVertexCount, ref int iVertexOffset, ref itlRenderRegion.RenderingData rData)
        {
            // Invisible or fully transparent quads write nothing and leave both counters
            // unchanged.
            if (m_bIsVisible == false || m_rMaterial.m_rColour[3] == 0)
            {
                return;
            }

            // World positions are recomputed on every draw, which is what lets CommandMove only
            // set the center.
            m_rMesh.ConvertLocalToWorld(m_vCenter, m_fAngle + m_fAngleFromObject);

            //Animated so copy different texture coord list
            if (m_rMaterial.m_bAnimated == true)
            {
                Vector2[] list = null;
                //Get animated array
                if (m_pAnimCoordsDictionary.ContainsKey(m_rMaterial.m_pAnimationInfo.iSpriteId) == true)
                {
                    // After the whole vertex data is copied, the current frame's cached
                    // coordinates overwrite the texture coordinates; a sprite id with no cache
                    // entry draws with whatever coordinates the mesh holds.
                    list = m_pAnimCoordsDictionary[m_rMaterial.m_pAnimationInfo.iSpriteId];
                    //Direct copy of position
                    m_rMesh.m_pRenderData.CopyTo(rData.m_pRenderData, iVertexOffset);

                    for (int i = 0; i < m_rMesh.m_iNumberOfVerts; i++)
                    {
                        rData.m_pRenderData[i + iVertexOffset].TextureCoordinate = list[i];
                    }
                }
                else
                {
                    m_rMesh.m_pRenderData.CopyTo(rData.m_pRenderData, iVertexOffset);
                }
            }
            else //Not animated - just copy whole mesh
            {
                m_rMesh.m_pRenderData.CopyTo(rData.m_pRenderData, iVertexOffset);
            }

            iVertexOffset += m_rMesh.m_iNumberOfVerts;
            fVertexCount += m_rMesh.m_iNumberOfVerts;
        }

        public override void Update()
        {
            base.Update();
            // The material is updated only while the quad is visible.
            if (m_bIsVisible == true)
            {
                if (m_rMaterial != null)
                {
                    m_rMaterial.Update();
                }
            }
            
            // Region info is refreshed only for dynamic or kinematic bodies; quads with no body or
            // a static one skip it.
            if (m_pBody != null && (m_pBody._type == BodyType.Dynamic || m_pBody._type == BodyType.Kinematic))
            {
                UpdateRegionInfo(false);
            }
        }

        public override void SetAlpha(float fAlpha)
        {
            // fAlpha is a 0..1 fraction; the cast truncates, so 0.5 stores 127.
            m_rMaterial.m_rColour[3] = (byte)(fAlpha * 255.0f);
            m_rMesh.setRenderAlpha(m_rMaterial.m_rColour[3]);

            // Setting alpha directly clears the m_bFadeAlpha flag.
            m_bFadeAlpha = false;
        }

        public override void IncrementAlpha(float fAlpha)
        {
            // Byte addition wraps around, so the result is compared with the previous alpha to
            // detect overflow and clamp: previous 200 plus 0.4 adds 102 and wraps to 46, which is
            // below 200, so alpha becomes 255. A decrease that yields a larger byte is clamped to
            // 0 the same way.
            byte iPreviousAlpha = m_rMaterial.m_rColour[3];
            m_rMaterial.m_rColour[3] += (byte)(fAlpha * 255.0f);

            // Alpha made smaller
            if (fAlpha < 0.0f && iPreviousAlpha < m_rMaterial.m_rColour[3])
            {
                m_rMaterial.m_rColour[3] = 0;
            }
            //Alpha made larger
            else if (fAlpha > 0.0f && iPreviousAlpha > m_rMaterial.m_rColour[3])
            {
                m_rMaterial.m_rColour[3] = 255;
            }

            m_rMesh.setRenderAlpha(m_rMaterial.m_rColour[3]);
        }

        /// <summary>
        /// Returns alpha as a 0..1 fraction; a stored 127 gives about 0.498.
        /// </summary>
        public override float GetAlpha()
        {
            return m_rMaterial.m_rColour[3] / 255.0f;
        }

        /// <summary>
        /// Rewrites the X of all six vertices around the center: 0, 1 and 3 go to the left edge and
        /// 2, 4 and 5 to the right, so a width of 10 places them at -5 and 5. The bucket is
        /// refreshed because the quad's extent changed.
        /// </summary>
        public void SetWidth(float fWidth)
        {
            float fVertexPosition = fWidth / 2.0f;

            m_rMesh.m_localVertices[0].X = -fVertexPosition;
            m_rMesh.m_localVertices[1].X = -fVertexPosition;
            m_rMesh.m_localVertices[2].X = fVertexPosition;
            m_rMesh.m_localVertices[3].X = -fVertexPosition;
            m_rMesh.m_localVertices[4].X = fVertexPosition;
            m_rMesh.m_localVertices[5].X = fVertexPosition;

            m_rMesh.ConvertLocalToWorld(m_vCenter, m_fAngle + m_fAngleFromObject);
            UpdateBucket();
        }

        /// <summary>
        /// Same for Y: vertices 0, 3 and 5 form the bottom edge and 1, 2 and 4 the top.
        /// </summary>
        public void SetHeight(float fHeight)
        {
            float fVertexPosition = fHeight / 2.0f;

            m_rMesh.m_localVertices[0].Y = -fVertexPosition;
            m_rMesh.m_localVertices[1].Y = fVertexPosition;
            m_rMesh.m_localVertices[2].Y = fVertexPosition;
            m_rMesh.m_localVertices[3].Y = -fVertexPosition;
            m_rMesh.m_localVertices[4].Y = fVertexPosition;
            m_rMesh.m_localVertices[5].Y = -fVertexPosition;

            m_rMesh.ConvertLocalToWorld(m_vCenter, m_fAngle + m_fAngleFromObject);
            UpdateBucket();
        }

        /// <summary>
        /// The stored angle is added to m_fAngleFromObject to get the mesh's world rotation.
        /// </summary>
        public void SetAngle(float fAngle)
        {
            m_fAngle = fAngle;
            m_rMesh.ConvertLocalToWorld(m_vCenter, m_fAngle + m_fAngleFromObject);
        }

        /// <summary>
        /// Rebuilds texture coordinates after U1, V1, U2 or V2 change, including the per-frame
        /// cache of an animated quad.
        /// </summary>
        public void onUVsChanged()
        {
            setupTextureCoords();
        }

        /// <summary>
        /// For animated materials, this walks every frame of the animation and reads the sprite id
        /// for that frame. For each id not yet cached, it computes coordinates through
        /// setupPrecision, which writes them into the mesh, and snapshots them per vertex. Frames
        /// sharing a sprite id share one entry, and the mesh is left holding the last computed
        /// coordinates.
        /// </summary>
        void setupTextureCoords()
        {
            if (m_rMaterial.m_bAnimated == true)
            {
                if (m_rMaterial.m_pAnimationInfo.m_iAnimationId == 255 || m_rMaterial.m_pAnimationInfo.m_iAnimationSetId == 255)
                {
                    return;
                }
                byte fTotalFrames = EngineManager.Instance.GetAnimationLibrary().getFrameCount(m_rMaterial.m_pAnimationInfo.m_iAnimationSetId, m_rMaterial.m_pAnimationInfo.m_iAnimationId);

                Vector2[] list = null;
                //Remove all frames before repushing relevant data
                ClearAnimSpriteCoords();
                // The cache was just cleared, so entries left from an earlier animation or UV
                // rectangle do not survive the rebuild.
                for (byte i = 0; i < fTotalFrames; i++)
                {
                    m_rMaterial.m_pAnimationInfo.m_iAnimationFrame = i;
                    list = null;

                    //Re-Calculate frame
                    if (m_pAnimCoordsDictionary.ContainsKey(m_rMaterial.m_pAnimationInfo.getSpriteId()) == false)
                    {
                        setupPrecision(m_fU1, m_fU2, m_fV1, m_fV2, m_rMaterial.m_pAnimationInfo.iSpriteSetId, m_rMaterial.m_pAnimationInfo.getSpriteId());

                        list = new Vector2[m_rMesh.m_iNumberOfVerts];
                        for (int j = 0; j < m_rMesh.m_iNumberOfVerts; j++)
                        {
                            //Copy existing
                            list[j] = new Vector2(m_rMesh.m_pRenderData[j].TextureCoordinate.X, m_rMesh.m_pRenderData[j].TextureCoordinate.Y);
                        }

                        m_pAnimCoordsDictionary.Add(m_rMaterial.m_pAnimationInfo.getSpriteId(), list);
                    }
                }
                // The frame index used by the walk is put back to 0.
                m_rMaterial.m_pAnimationInfo.m_iAnimationFrame = 0;
            }
            else
            {
                // A 255 in the set or sprite id marks colour fill (see CommandModifyTexture), so
                // coordinates are left alone.
                if (m_rMaterial.m_iSpriteSet == 255 || m_rMaterial.m_iSpriteId == 255)
                {
                    return;
                }

                setupPrecision(m_fU1, m_fU2, m_fV1, m_fV2, m_rMaterial.m_iSpriteSet, m_rMaterial.m_iSpriteId);
            }
        }

        /// <summary>
        /// Maps the 0..1 rectangle u1..u2, v1..v2 into the sprite's region of its set by scaling
        /// and offsetting: with scale 0.25 and offset 0.5 on U, u1 0 and u2 1 become 0.5 and 0.75.
        /// </summary>
        void setupPrecision(float u1, float u2, float v1, float v2, byte iSetId, byte iId)
        {
            elvevioSpriteSetData rSprite = EngineManager.Instance.GetSpriteLibrary().getSpriteSet(iSetId);
            float fScaleU = rSprite.getScaleU(iId);
            float fScaleV = rSprite.getScaleV(iId);

            float fTransformU = rSprite.getTransformU(iId);
            float fTransformV = rSprite.getTransformV(iId);

            // Top corners use v2 and bottom corners v1; left corners use u1 and right corners u2.
            Vector2 topLeft = new Vector2(u1 * fScaleU + fTransformU, v2 * fScaleV + fTransformV);
            Vector2 bottomLeft = new Vector2(u1 * fScaleU + fTransformU, v1 * fScaleV + fTransformV);
            Vector2 bottomRight = new Vector2(u2 * fScaleU + fTransformU, v1 * fScaleV + fTransformV);
            Vector2 topRight = new Vector2(u2 * fScaleU + fTransformU, v2 * fScaleV + fTransformV);

            // QUAD fills two triangles, (0,1,2) and (3,4,5), which share the topLeft and
            // bottomRight corners; each triangle type writes only vertices 0 to 2.
            if (m_renderType == eRenderType.QUAD)
            {
                m_rMesh.m_pRenderData[0].TextureCoordinate.X = topLeft.X;
                m_rMesh.m_pRenderData[0].TextureCoordinate.Y = topLeft.Y;
                m_rMesh.m_pRenderData[1].TextureCoordinate.X = bottomLeft.X;
                m_rMesh.m_pRenderData[1].TextureCoordinate.Y = bottomLeft.Y;
                m_rMesh.m_pRenderData[2].TextureCoordinate.X = bottomRight.X;
                m_rMesh.m_pRenderData[2].TextureCoordinate.Y = bottomRight.Y;

                m_rMesh.m_pRenderData[3].TextureCoordinate.X = topLeft.X;
                m_rMesh.m_pRenderData[3].TextureCoordinate.Y = topLeft.Y;
                m_rMesh.m_pRenderData[4].TextureCoordinate.X = bottomRight.X;
                m_rMesh.m_pRenderData[4].TextureCoordinate.Y = bottomRight.Y;
                m_rMesh.m_pRenderData[5].TextureCoordinate.X = topRight.X;
                m_rMesh.m_pRenderData[5].TextureCoordinate.Y = topRight.Y;
            }
            else if (m_renderType == eRenderType.TRI_LEFT_BOTTOM)
            {
                m_rMesh.m_pRenderData[0].TextureCoordinate.X = topLeft.X;
                m_rMesh.m_pRenderData[0].TextureCoordinate.Y = topLeft.Y;
                m_rMesh.m_pRenderData[1].TextureCoordinate.X = bottomLeft.X;
                m_rMesh.m_pRenderData[1].TextureCoordinate.Y = bottomLeft.Y;
                m_rMesh.m_pRenderData[2].TextureCoordinate.X = topRight.X;
                m_rMesh.m_pRenderData[2].TextureCoordinate.Y = topRight.Y;             
            }
            else if (m_renderType == eRenderType.TRI_LEFT_TOP)
            {
                m_rMesh.m_pRenderData[0].TextureCoordinate.X = topLeft.X;
                m_rMesh.m_pRenderData[0].TextureCoordinate.Y = topLeft.Y;
                m_rMesh.m_pRenderData[1].TextureCoordinate.X = bottomLeft.X;
                m_rMesh.m_pRenderData[1].TextureCoordinate.Y = bottomLeft.Y;
                m_rMesh.m_pRenderData[2].TextureCoordinate.X = bottomRight.X;
                m_rMesh.m_pRenderData[2].TextureCoordinate.Y = bottomRight.Y;   
            }
            else if (m_renderType == eRenderType.TRI_RIGHT_BOTTOM)
            {
                m_rMesh.m_pRenderData[0].TextureCoordinate.X = topLeft.X;
                m_rMesh.m_pRenderData[0].TextureCoordinate.Y = topLeft.Y;
                m_rMesh.m_pRenderData[1].TextureCoordinate.X = bottomRight.X;
                m_rMesh.m_pRenderData[1].TextureCoordinate.Y = bottomRight.Y;
                m_rMesh.m_pRenderData[2].TextureCoordinate.X = topRight.X;
                m_rMesh.m_pRenderData[2].TextureCoordinate.Y = topRight.Y;   
            }
            else if (m_renderType == eRenderType.TRI_RIGHT_TOP)
            {
                m_rMesh.m_pRenderData[0].TextureCoordinate.X = bottomLeft.X;
                m_rMesh.m_pRenderData[0].TextureCoordinate.Y = bottomLeft.Y;
                m_rMesh.m_pRenderData[1].TextureCoordinate.X = bottomRight.X;
                m_rMesh.m_pRenderData[1].TextureCoordinate.Y = bottomRight.Y;
                m_rMesh.m_pRenderData[2].TextureCoordinate.X = topRight.X;
                m_rMesh.m_pRenderData[2].TextureCoordinate.Y = topRight.Y;   
            }
        }

        private void ClearAnimSpriteCoords()
        {
            m_pAnimCoordsDictionary.Clear();
        }
        
        /// <summary>
        /// Vertex 2 sits at (+width/2, +height/2) after SetWidth and SetHeight, so doubling its X
        /// gives the full width, e.g. 5 gives 10; this holds while the mesh is centered on its
        /// origin.
        /// </summary>
        public float getWidth()
        {
            return m_rMesh.m_localVertices[2].X * 2;
        }

        public float getHeight()
        {
            return m_rMesh.m_localVertices[2].Y * 2;
        }
    }
}
