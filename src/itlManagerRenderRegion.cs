using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Box2D.XNA;

namespace Implode
{
    /// <summary>
    /// Holds the level's render regions. Every render object is filed in the region that holds
    /// its position, and the camera draws its own region together with the regions linked to it.
    /// </summary>
    public class itlManagerRenderRegion
    {
        private List<itlRenderRegion> m_lRenderRegions;

        private itlManagerRenderRegion()
            : base()
        {
        }

        /// <summary>
        /// Reads the RENDER_REGIONS section that ends the level's .phys file (FileIO: integers
        /// big-endian, floats 4-byte IEEE little-endian):
        ///   u16 regionCount
        ///   regionCount records of 16 bytes, each read by itlRenderRegion.createInstance:
        ///     f32 centerX, f32 centerY, f32 width, f32 height   (world units)
        /// A region covers center +/- size/2. Regions are numbered 0, 1, ... in file order, and
        /// that number is the region's render index. An object whose position lies in no region
        /// is not drawn, so the regions should cover the whole level.
        /// </summary>
        public static itlManagerRenderRegion createInstance(FileIO pFile)
        {
            itlManagerRenderRegion pObject = new itlManagerRenderRegion();
            if (pObject == null)
                return null;

            int iCount = pFile.readShort();
            pObject.m_lRenderRegions = new List<itlRenderRegion>(iCount);

            for (int i = 0; i < iCount; i++)
            {
                itlRenderRegion pRegion = itlRenderRegion.createInstance(pFile);
                pRegion.m_iRenderIndex = i;
                pObject.m_lRenderRegions.Add(pRegion);
            }

            return pObject;
        }

        /// <summary>
        /// Links every two regions whose bound boxes overlap or touch, in both directions.
        /// </summary>
        public void LinkRegions()
        {
            int count = m_lRenderRegions.Count;
            for (int i = 0; i < count; i++)
            {
                itlRenderRegion pRegion = m_lRenderRegions[i];
                for (int j = i + 1; j < count; j++)
                {
                    itlRenderRegion pOther = m_lRenderRegions[j];
                    if (AABB.TestOverlap(ref pRegion.m_rBoundBox, ref pOther.m_rBoundBox))
                    {
                        pRegion.m_lAttachedRenderRegions.Add(pOther);
                        pOther.m_lAttachedRenderRegions.Add(pRegion);
                    }
                }
            }
        }

        /// <summary>
        /// Files the render objects of every layer, the physics layer included, in the regions
        /// that hold them. Objects that move later refile themselves through UpdateRegionInfo.
        /// </summary>
        public void SetupOptimizeRendering(itlPhysicsLevel pLevel, int iPhysicsLayerIndex)
        {
            int layerCount = pLevel.m_pLayerList.Count;
            for (int iLayer = 0; iLayer < layerCount; iLayer++)
            {
                itlPhysicsLayer pLayer = pLevel.m_pLayerList[iLayer];
                if (pLayer == null)
                    continue;

                List<itlRenderObject> pList = pLayer.GetGraphicList();
                int count = pList.Count;
                for (int i = 0; i < count; i++)
                {
                    if (pList[i] != null)
                    {
                        AddObject(pList[i], iLayer);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first region, in file order, that holds the point, or null.
        /// </summary>
        public itlRenderRegion GetRegion(Vector2 point)
        {
            int count = m_lRenderRegions.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_lRenderRegions[i].PointInside(point))
                    return m_lRenderRegions[i];
            }
            return null;
        }

        /// <summary>
        /// Adds the object to the first region that holds its position; an object outside every
        /// region is left without one.
        /// </summary>
        public void AddObject(itlRenderObject obj, int iLayer)
        {
            int count = m_lRenderRegions.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_lRenderRegions[i].AddToRegion(obj, iLayer))
                    return;
            }
        }

        public void RemoveObject(itlRenderObject obj)
        {
            itlRenderRegion pRegion = obj.GetRegion();
            if (pRegion != null)
            {
                pRegion.RemoveFromRegion(obj);
                obj.SetRegion(null);
            }
        }
    }
}
