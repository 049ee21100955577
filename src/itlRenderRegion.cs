/*
 * Each region is an axis-aligned rectangle that groups render objects by layer and turns them into
 * vertex batches. createInstance reads the rectangle from the file and builds its bounding box,
 * and AddToRegion or MoveToRegion file an object under its layer, keeping the list sorted by
 * RenderIndex. For a layer, Update must run before UpdateBuckets. Update has each object write
 * vertices into the group's buffer and records runs of consecutive objects that share a bucket id,
 * and UpdateBuckets then appends those runs to the shared bucket buffers. TraverseRegion picks
 * whichever of this region or its attached regions holds a point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using Box2D.XNA;

namespace Implode
{
    public class itlRenderRegion
    {
        /// <summary>
        /// With MAX_TRIANGLES = 600 this is 3594, and RenderingData adds MAX_VERTICES to it, so
        /// each vertex buffer holds 3600 vertices.
        /// </summary>
        public const int MAX_VERTEX_INDEX = 3594; // MAX_TRIANGLES * 6 - 6

        public float m_fWidth;
        public float m_fHeight;
        public Vector2 m_vCenter = Vector2.Zero;

        public AABB m_rBoundBox = new AABB();

        public int m_iRenderIndex = -1;
        public List<RenderingData> m_lRenderingObjects;

        /// <summary>
        /// Only TraverseRegion reads this list, and only one level deep.
        /// </summary>
        public List<itlRenderRegion> m_lAttachedRenderRegions;

        private itlRenderRegion()
            : base()
        {
        }

        /// <summary>
        /// Reads four floats in this order: center X, center Y, width, height. The file must be
        /// positioned at the start of such a record.
        /// </summary>
        public static itlRenderRegion createInstance(FileIO pFile)
        {
            itlRenderRegion pObject = new itlRenderRegion();
            if (pObject == null)
                return null;

            pObject.m_lRenderingObjects = new List<RenderingData>();
            pObject.m_lAttachedRenderRegions = new List<itlRenderRegion>();

            pObject.m_vCenter.X = pFile.readFloat();
            pObject.m_vCenter.Y = pFile.readFloat();
            pObject.m_fWidth = pFile.readFloat();
            pObject.m_fHeight = pFile.readFloat();

            pObject.SetupBoundBox();

            return pObject;
        }

        /// <summary>
        /// For center (10,20), width 8 and height 4, the box runs from (6,18) to (14,22). It must
        /// be called again whenever the center or size changes, because nothing else recomputes the
        /// box.
        /// </summary>
        public void SetupBoundBox()
        {
            float fHalfWidth = m_fWidth / 2;
            float fHalfHeight = m_fHeight / 2;
            m_rBoundBox.lowerBound = new Vector2(m_vCenter.X - fHalfWidth, m_vCenter.Y - fHalfHeight);
            m_rBoundBox.upperBound = new Vector2(m_vCenter.X + fHalfWidth, m_vCenter.Y + fHalfHeight);
        }

        /// <summary>
        /// Only the object's position point is tested, not its extent, so an object counts as
        /// inside once its position is inside.
        /// </summary>
        public bool ObjectInside(itlRenderObject obj)
        {
            return itlPhysicsCommon.TestInside(obj.GetPosition(), m_rBoundBox);
        }

        public bool PointInside(Vector2 point)
        {
            return itlPhysicsCommon.TestInside(point, m_rBoundBox);
        }

        /// <summary>
        /// Returns false and changes nothing when the object's position is outside. Objects are
        /// grouped by layer only, and the texture name passed in is just the first object's value
        /// when a new group is made.
        /// </summary>
        public bool AddToRegion(itlRenderObject obj, int iLayer)
        {
            if (ObjectInside(obj))
            {
                int textureIndex = -1;
                int renderCount;
                int i;

                if (m_lRenderingObjects.Count == 0)
                {
                    m_lRenderingObjects.Add(RenderingData.createInstance(obj.GetTextureName(), iLayer));
                    textureIndex = 0;
                }
                else
                {
                    renderCount = m_lRenderingObjects.Count;
                    // The first group whose layer matches is used, so each layer has at most one
                    // group when objects enter through this method.
                    for (i = 0; i < renderCount; i++)
                    {
                        if (m_lRenderingObjects[i].m_iLayerId == iLayer)
                        {
                            textureIndex = i;
                            break;
                        }
                    }
                    if (textureIndex == -1)
                    {
                        textureIndex = renderCount;
                        m_lRenderingObjects.Add(RenderingData.createInstance(obj.GetTextureName(), iLayer));
                    }
                }

                // Defaults to the end of the list, meaning "append". The loop picks the first
                // entry with a strictly larger RenderIndex, so equal indices keep their arrival
                // order. For indices 1,3,5 and a new 3, the new object goes to position 2, before
                // the 5.
                int index = m_lRenderingObjects[textureIndex].m_lRenderObjects.Count;
                int count = m_lRenderingObjects[textureIndex].m_lRenderObjects.Count;
                for( int j = 0; j < count; j++)
                {
                    if( m_lRenderingObjects[textureIndex].m_lRenderObjects[j].RenderIndex > obj.RenderIndex)
                    {
                        index = j;
                        break;
                    }
                }

                if (index < count)
                {
                    m_lRenderingObjects[textureIndex].m_lRenderObjects.Insert(index, obj);
                }
                else
                {
                    m_lRenderingObjects[textureIndex].m_lRenderObjects.Add(obj);
                }

                // The object records its layer and region, which ties it to this group for later
                // lookups.
                obj.Layer = iLayer;
                obj.SetRegion(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same steps as AddToRegion. It never touches the region the object was filed in
        /// before.
        /// </summary>
        public bool MoveToRegion(itlRenderObject obj, int iLayer)
        {
            if (ObjectInside(obj))
            {
                int textureIndex = -1;
                int renderCount;
                int i;

                if (m_lRenderingObjects.Count == 0)
                {
                    m_lRenderingObjects.Add(RenderingData.createInstance(obj.GetTextureName(), iLayer));
                    textureIndex = 0;
                }
                else
                {
                    renderCount = m_lRenderingObjects.Count;
                    for (i = 0; i < renderCount; i++)
                    {
                        if (m_lRenderingObjects[i].m_iLayerId == iLayer )
                        {
                            textureIndex = i;
                            break;
                        }
                    }
                    if (textureIndex == -1)
                    {
                        textureIndex = renderCount;
                        m_lRenderingObjects.Add(RenderingData.createInstance(obj.GetTextureName(), iLayer));
                    }
                }

                int index = m_lRenderingObjects[textureIndex].m_lRenderObjects.Count;
                int count = m_lRenderingObjects[textureIndex].m_lRenderObjects.Count;
                for (int j = 0; j < count; j++)
                {
                    if (m_lRenderingObjects[textureIndex].m_lRenderObjects[j].RenderIndex > obj.RenderIndex)
                    {
                        index = j;
                        break;
                    }
                }

                if (index < count)
                {
                    m_lRenderingObjects[textureIndex].m_lRenderObjects.Insert(index, obj);
                }
                else
                {
                    m_lRenderingObjects[textureIndex].m_lRenderObjects.Add(obj);
                }

                obj.Layer = iLayer;
                obj.SetRegion(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks through every group and removes the object at its first match within each group. A
        /// group left empty is dropped from the list, so a later add for that layer creates a fresh
        /// group.
        /// </summary>
        public void RemoveFromRegion(itlRenderObject obj)
        {
            RenderingData rendering;
            for (int i = 0; i < m_lRenderingObjects.Count; i++)
            {
                if (m_lRenderingObjects[i] != null)
                {
                    rendering = m_lRenderingObjects[i];
                    for (int j = 0; j < rendering.m_lRenderObjects.Count; j++)
                    {
                        if (rendering.m_lRenderObjects[j] == obj)
                        {
                            rendering.m_lRenderObjects.RemoveAt(j);
                            if (rendering.m_lRenderObjects.Count == 0)
                            {
                                m_lRenderingObjects[i] = null;
                                m_lRenderingObjects.RemoveAt(i);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the group list is emptied. Objects keep whatever region they were given through
        /// SetRegion.
        /// </summary>
        public void ClearRegion()
        {
            int count = m_lRenderingObjects.Count;
            for (int i = 0; i < count; i++)
                m_lRenderingObjects[i] = null;
            m_lRenderingObjects.Clear();
        }

        /// <summary>
        /// Holds one layer's objects in RenderIndex order, plus a vertex buffer. The four parallel
        /// arrays describe up to MAX_TEXTURES runs: start offset, texture id, vertex count and
        /// bucket id. Only the first m_iTextureCount entries are valid.
        /// </summary>
        public class RenderingData
        {
            public const int MAX_VERTICES = 6;
            public const int MAX_TRIANGLES = 600;
            public const int MAX_TEXTURES = 200;

            public int m_iTextureId = -2;
            public int m_iLayerId = -1;
            public List<itlRenderObject> m_lRenderObjects;

            public int m_iTextureCount;
            public VertexPositionColorTexture[] m_pRenderData;
            public int[] m_iVertexOffsets;
            public int[] m_iTextureIds;
            public int[] m_iVertexCounts;
            public int[] m_iBucketIds;

            private RenderingData()
                : base()
            {
            }

            public static RenderingData createInstance(int iTextureId, int iLayerId)
            {
                RenderingData pObject = new RenderingData();
                if (pObject == null)
                    return null;

                pObject.m_iTextureId = iTextureId;
                pObject.m_iLayerId = iLayerId;
                pObject.m_lRenderObjects = new List<itlRenderObject>();

                pObject.m_pRenderData = new VertexPositionColorTexture[MAX_VERTEX_INDEX + MAX_VERTICES];
                pObject.m_iVertexOffsets = new int[MAX_TEXTURES];
                pObject.m_iTextureIds = new int[MAX_TEXTURES];
                pObject.m_iVertexCounts = new int[MAX_TEXTURES];
                pObject.m_iBucketIds = new int[MAX_TEXTURES];

                return pObject;
            }
        }

        /// <summary>
        /// Handles only the first group for the layer, then stops. If that group has no object
        /// list, its run count stays 0.
        /// </summary>
        public void Update(int iLayer)
        {
            int bucketIndex = 0;

            int vertexOffset = 0;
            int renderCount = 0;
            int layerCount = 0;

            RenderingData renderData = null;
            itlRenderObject renderObject = null;
            int textureId = -2;
            // This holds the previous object's bucket id. Starting at -2 means the first object
            // always opens a run unless its BucketIndex is -2.
            int oldTextureId = -2;
            int bucketId = -2;

            renderCount = m_lRenderingObjects.Count;

            for (int i = 0; i < renderCount; i++)
            {
                renderData = m_lRenderingObjects[i];
                if (renderData.m_iLayerId == iLayer)
                {
                    renderData.m_iTextureCount = 0;
                    if (renderData.m_lRenderObjects == null)
                        break;

                    layerCount = renderData.m_lRenderObjects.Count;

                    for (int j = 0; j < layerCount; j++)
                    {
                        renderObject = renderData.m_lRenderObjects[j];
                        if (renderObject != null)
                        {
                            textureId = renderObject.GetTextureName();
                            bucketId = renderObject.BucketIndex;
                            // A new run opens whenever the bucket id changes. For bucket ids 2,2,5
                            // there are two runs: one for bucket 2 starting at 0, and one for
                            // bucket 5 starting wherever bucketIndex stood after the first two
                            // objects. A layer can form at most 200 runs before the arrays are
                            // full.
                            if (oldTextureId != bucketId)
                            {
                                renderData.m_iVertexOffsets[renderData.m_iTextureCount] = bucketIndex;
                                renderData.m_iTextureIds[renderData.m_iTextureCount] = textureId;
                                renderData.m_iBucketIds[renderData.m_iTextureCount] = bucketId;
                                renderData.m_iTextureCount++;
                                oldTextureId = bucketId;
                                // vertexOffset counts vertices within the current run, while
                                // bucketIndex is the running position in the whole buffer. Both
                                // are passed by reference so RenderFast can advance them.
                                vertexOffset = 0;
                            }
                            renderObject.RenderFast(ref vertexOffset, ref bucketIndex, ref renderData);

                            // Rewritten after every object, so the current run's count always
                            // matches the vertices written so far.
                            if( renderData.m_iTextureCount > 0)
                                renderData.m_iVertexCounts[renderData.m_iTextureCount - 1] = vertexOffset;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Reads the runs recorded by the last Update for this layer. Bucket ids are used directly
        /// as indices into lBuckets, so they must be valid positions in that list.
        /// </summary>
        public void UpdateBuckets(int iLayer, ref List<itlRenderBucket> lBuckets)
        {
            RenderingData renderData = null;
            itlRenderBucket bucket = null;
            int renderCount = m_lRenderingObjects.Count;
            int renderDataCount = 0;

            for (int i = 0; i < renderCount; i++)
            {
                renderData = m_lRenderingObjects[i];
                if (renderData.m_iLayerId == iLayer)
                {
                    renderDataCount = renderData.m_iTextureCount;
                    for (int j = 0; j < renderDataCount; j++)
                    {
                        bucket = lBuckets[renderData.m_iBucketIds[j]];
                        // Appends rather than overwrites. A 12-vertex run copied into a bucket
                        // whose offset is 30 fills slots 30 to 41, and the bucket's offset becomes
                        // 42 and its count grows by 12. Bucket offsets and counts have to be reset
                        // by the caller before a frame's first call.
                        Array.Copy(renderData.m_pRenderData, renderData.m_iVertexOffsets[j], bucket.m_pRenderData, bucket.m_iVertexOffset, renderData.m_iVertexCounts[j]);
                        bucket.m_iVertexOffset += renderData.m_iVertexCounts[j];
                        bucket.m_iVertexCount += renderData.m_iVertexCounts[j];
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns this region when it holds the point. Otherwise it returns the first attached
        /// region that holds it, or null when none does.
        /// </summary>
        public itlRenderRegion TraverseRegion(Vector2 point)
        {
            if (PointInside(point) == false)
            {
                int count = m_lAttachedRenderRegions.Count;
                for (int i = 0; i < count; i++)
                {
                    if (m_lAttachedRenderRegions[i].PointInside(point))
                        return m_lAttachedRenderRegions[i];
                }
            }
            else
            {
                return this;
            }
            return null;
        }
    }
}
