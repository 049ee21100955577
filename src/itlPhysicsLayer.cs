using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Implode
{
    /// <summary>
    /// Contains a set of render objects for a level layer, grouped
    /// into render buckets by texture.
    /// </summary>
    public class itlPhysicsLayer
    {
        #region Properties
        protected List<itlRenderObject> m_pGraphicsList;

        /// <summary> Property returns graphics </summary>
        public List<itlRenderObject> GraphicsList { get { return m_pGraphicsList; } }

        public List<itlRenderBucket> m_pRenderBuckets;

        /// <summary> Property returns the render buckets </summary>
        public List<itlRenderBucket> RenderBuckets { get { return m_pRenderBuckets; } }
        #endregion

        public enum eLayerType
        {
            LAYER_TYPE_PHYSICS,                                //GIN_LAYERTYPE_PHYSICS
            LAYER_TYPE_GRAPHICS                                //GIN_LAYERTYPE_GRAPHICS
        }

        /// <summary>
        /// Constructor for a physics layer.
        /// </summary>
        protected itlPhysicsLayer()
        {
        }

        /// <summary> Creates an instance of this class </summary>
        public static itlPhysicsLayer createInstance( FileIO pFile, itlPhysicsLevel pLevel )
        {
            //allocate memory for this class
            itlPhysicsLayer pPhysicsLayer = new itlPhysicsLayer();

            //make sure it worked.
            if( pPhysicsLayer == null )
            {
                return null;
            }

            //load the data from the file
            pPhysicsLayer.LoadData( pFile, pLevel );

            return pPhysicsLayer;
        }

        /// <summary>
        /// Loads the graphics of the layer from the file and builds the render buckets.
        /// </summary>
        /// <param name="pFile"></param>
        public virtual void LoadData( FileIO pFile, itlPhysicsLevel pLevel )
        {

            #region Parse Graphics
            //get the number of graphics in this layer.
            int iNumGraphics = pFile.readShort();

            //check
            if( iNumGraphics > 0 )
            {
                //allocate for the graphics
                m_pGraphicsList = new List<itlRenderObject>( iNumGraphics );
            }
            else
            {
                m_pGraphicsList = new List<itlRenderObject>();
            }

            //get  a blank graphic pointer
            itlRenderObject pCurGraph = null;

            //create each of the graphic types in the list
            itlRenderObject.eRenderObjType myRenderObjType;

            // An unknown render type reaches no case and leaves pCurGraph null, so nothing
            // is added for that entry.
            for( int iGraphIndex = 0; iGraphIndex < iNumGraphics; iGraphIndex++ )
            {
                pCurGraph = null;
                //<GIN_TEXTURETYPE>
                myRenderObjType = (itlRenderObject.eRenderObjType)pFile.readInt();
                switch( myRenderObjType )
                {
                    case itlRenderObject.eRenderObjType.eRenderObjType_QUAD:
                        {
                            //<GIN_TEXTURE>
                            pCurGraph = itlRenderQuad.createInstance( pFile, pLevel );
                        }
                        break;
                }
                //append it to the list
                if( pCurGraph != null )
                {
                    AddRenderObject( pCurGraph, pLevel );
                }
            }

            // Buckets are built by scanning objects in file order. A new bucket starts only when
            // the texture differs from the one before it, so objects that share a texture but are
            // not adjacent end up in separate buckets.
            m_pRenderBuckets = new List<itlRenderBucket>();

            // -2 is a starting value chosen so the first object always opens a new bucket.
            int iCurrentBucketTexId = -2;
            int iCurrentBucket = -2;
            int iSize = m_pGraphicsList.Count;
            itlRenderBucket tBucket;

            for( int i = 0; i < iSize; i++ )
            {
                pCurGraph = m_pGraphicsList[ i ];

                if( iCurrentBucketTexId != pCurGraph.GetTextureName() )
                {
                    tBucket = itlRenderBucket.createInstance();
                    tBucket.m_iTextureId = pCurGraph.GetTextureName();
                    // A bucket takes the render index of the first object that opened it.
                    tBucket.m_iRenderIndex = pCurGraph.RenderIndex;

                    iCurrentBucketTexId = tBucket.m_iTextureId;

                    m_pRenderBuckets.Add( tBucket );
                    iCurrentBucket = m_pRenderBuckets.Count - 1;

                    pCurGraph.BucketIndex = iCurrentBucket;
                }
                else
                {
                    pCurGraph.BucketIndex = iCurrentBucket;
                }
            }
            #endregion
        }

        /// <summary>
        /// Updates every graphic in the layer.
        /// </summary>
        public virtual void update( Vector2 cameraPosition, bool bPaused )
        {
            int iGraphicSize = m_pGraphicsList.Count;

            for( int iGraphIndex = 0; iGraphIndex < iGraphicSize; iGraphIndex++ )
            {
                m_pGraphicsList[ iGraphIndex ].Update();
            }
        }

        /// <summary>
        /// The object is registered with both the layer's list and the level's map. Removing it
        /// from this layer does not touch the level map.
        /// </summary>
        public virtual void AddRenderObject( itlRenderObject rObj, itlPhysicsLevel pLevel )
        {
            m_pGraphicsList.Add( rObj );
            pLevel.AddGraphicObjectToMap( rObj );
        }

        /// <summary>
        /// Removes only the first matching reference. Bucket indexes held by other objects are left
        /// as they are.
        /// </summary>
        public virtual void RemoveRenderObject( itlRenderObject rObj )
        {
            int iIndex = -1;

            int iSize = m_pGraphicsList.Count;

            for( int i = 0; i < iSize; i++ )
            {
                if( m_pGraphicsList[ i ] == rObj )
                {
                    iIndex = i;
                    break;
                }
            }

            if( iIndex != -1 )
            {
                m_pGraphicsList.RemoveAt( iIndex );
            }
        }

        public virtual List<itlRenderObject> GetGraphicList()
        {
            return m_pGraphicsList;
        }

        public virtual itlRenderObject getGraphic( Body body, Fixture pShape )
        {
            itlRenderObject pGraphic = null;
            int listsize = m_pGraphicsList.Count;
            itlRenderObject temp = null;

            for( int i = 0; i < listsize; i++ )
            {
                temp = m_pGraphicsList[ i ];
                if( temp != null && temp.Match( body, pShape ) )
                {
                    pGraphic = temp;
                    break;
                }

            }
            return pGraphic;
        }

        /// <summary>
        /// Points the object at the first bucket with its texture, creating a bucket at the end if
        /// none exists. Existing bucket indexes never shift.
        /// </summary>
        public virtual void UpdateBucket( itlRenderObject rObj )
        {
            itlRenderBucket pBucket = null;
            int iSize = m_pRenderBuckets.Count;
            for( int i = 0; i < iSize; i++ )
            {
                pBucket = m_pRenderBuckets[ i ];

                if( pBucket.m_iTextureId == rObj.GetTextureName() )
                {
                    rObj.BucketIndex = i;
                    return;
                }
            }

            pBucket = itlRenderBucket.createInstance();
            pBucket.m_iTextureId = rObj.GetTextureName();
            pBucket.m_iRenderIndex = rObj.RenderIndex;

            m_pRenderBuckets.Add( pBucket );

            rObj.BucketIndex = m_pRenderBuckets.Count - 1;
        }

        /// <summary>
        /// Appends every match to the caller's list without clearing it first. A null entry in the
        /// graphics list would throw here, unlike getGraphic, which skips nulls.
        /// </summary>
        public void getRenderObjects( Body pBody, Fixture pShape, ref List<itlRenderObject> rObjects )
        {
            int listsize = m_pGraphicsList.Count;
            for( int i = 0; i < listsize; i++ )
            {
                if( m_pGraphicsList[ i ].Match( pBody, pShape ) )
                {
                    rObjects.Add( m_pGraphicsList[ i ] );
                }
            }
        }

        public List<itlRenderBucket> GetRenderBuckets()
        {
            return m_pRenderBuckets;
        }
    }
}
