using System;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace Implode
{
    /// <summary>
    /// Contains a set of graphics in a game level.  These are 
    /// all of the renderable object that the game will use for a
    /// level.
    /// </summary>
    ///
    /// <remarks>
    /// These are all just renderable objects.
    /// </remarks>
    ///
    public class itlGraphicLayer : itlPhysicsLayer
    {
        #region Properties

        /// <summary>
        /// This is how fast the layer is scrolling right now.
        /// Used by LAYERTYPE_PANNING and LAYERTYPE_PARALLAXING
        /// </summary>
        public Vector2 Speed
        {
            get { return m_vSpeed; }
            set { m_vSpeed = value; }
        }

        /// <summary> Position is how far the background has been panning</summary>
        public Vector2 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }

        /// <summary> Layer type</summary>
        public eGraphicLayerType Type
        {
            get { return m_iType; }
            set { m_iType = value; }
        }

        public itlRenderRegion RegionInside
        {
            get { return m_pRegionInside; }
        }

        public eLoadOptimization LoadOptimization
        {
            get { return m_iLoadOptimization; }
        }
        #endregion

        public enum eGraphicLayerType
        {                                       // GIN_LAYERTYPE_?
            LAYERTYPE_FIXED,                        //FIXED
            LAYERTYPE_PANNING,                  //AUTOSCROLL
            LAYERTYPE_PARALLAXING               //CAMERA
        }

        public enum eLoadOptimization
        {
            LAYERLOAD_NONE,
            LAYERLOAD_PRECOMPUTE_ALL
        }

        #region Private Variables
        /// <summary>
        /// iType is the type of background.
        /// </summary>
        private eGraphicLayerType m_iType;

        /// <summary>
        /// fSpeed is the speed of panning.
        /// </summary>
        private Vector2 m_vSpeed;

        /// <summary>
        /// pos is the position of the backgorund.
        /// </summary>
        private Vector2 m_vPosition;

        private eLoadOptimization m_iLoadOptimization;
        #endregion

        private itlPhysicsLevel m_pLevel;

        private itlRenderRegion m_pRegionInside = null;

        #region Constructor

        /// <summary>
        /// Create a generic background layer.
        /// </summary>
        ///
        /// <remarks>
        /// A background layer, comprises a set of graphics.  These graphics are
        /// always associated with a background layer.
        /// </remarks>
        ///
        protected itlGraphicLayer()
        {
        }

        /// <summary> Creates an instance of this class </summary>
        public static itlGraphicLayer createInstance( FileIO pFile, sbyte layerId, itlPhysicsLevel pLevel )
        {
            //allocate memory for this class
            itlGraphicLayer pGraphicLayer = new itlGraphicLayer();

            //make sure it worked.
            if( pGraphicLayer == null )
            {
                return null;
            }

            pGraphicLayer.m_pLevel = pLevel;

            //load the data from the file
            pGraphicLayer.LoadData( pFile, pLevel );

            return pGraphicLayer;
        }
        #endregion

        #region virtual methods

        public override void LoadData( FileIO pFile, itlPhysicsLevel pLevel )
        {
            // The base class reads the graphics section first. The layer header bytes below follow
            // it in the file, so this read order must match the file layout.
            base.LoadData( pFile, pLevel );

            // type (byte)
            m_iType = (eGraphicLayerType)pFile.readByte();
            float fVecX = pFile.readFloat();
            float fVecY = pFile.readFloat();
            m_vSpeed = new Vector2( fVecX, fVecY );
            // Position always starts at the origin. It is not stored in the file.
            m_vPosition = new Vector2( 0f, 0f );
            m_iLoadOptimization = (eLoadOptimization)pFile.readByte();
        }

        /// <summary>
        /// Updates the layer's graphics and scrolls the layer according to its type.
        /// </summary>
        public override void update( Vector2 cameraPosition, bool bPaused )
        {
            // Layers loaded with LAYERLOAD_PRECOMPUTE_ALL skip the per-object Update call, but
            // panning still moves their objects.
            if( m_iLoadOptimization != eLoadOptimization.LAYERLOAD_PRECOMPUTE_ALL )
            {
                base.update( cameraPosition, bPaused );
            }

            switch( m_iType )
            {
                case eGraphicLayerType.LAYERTYPE_PANNING:          //autoscroll
                    {
                        //Scroll the background while not paused.
                        if( !bPaused )
                        {
                            //get the size
                            int iGraphicSize = m_pGraphicsList.Count;

                            for( int iGraphIndex = 0; iGraphIndex < iGraphicSize; iGraphIndex++ )
                            {
                                if( null != m_pLevel )
                                {
                                    itlRenderObject pGraphic = m_pGraphicsList[ iGraphIndex ];
                                    if( null != pGraphic )
                                    {
                                        // Each object moves by Speed every frame that is not
                                        // paused, so the speed is in units per frame, not per
                                        // second.
                                        float fMoveX = pGraphic.GetPosition().X + m_vSpeed.X;
                                        float fMoveY = pGraphic.GetPosition().Y + m_vSpeed.Y;

                                        // Wraps the object around a band running from minus the
                                        // level width to plus the width (two widths in total).
                                        // With a width of 100 and x at 103, it becomes -97. A
                                        // single step larger than twice the width is not fully
                                        // wrapped.
                                        if( fMoveX > m_pLevel.getWidth() )
                                        {
                                            fMoveX += -( m_pLevel.getWidth() * 2.0f );
                                        }
                                        else if( fMoveX < -m_pLevel.getWidth() )
                                        {
                                            fMoveX += m_pLevel.getWidth() * 2.0f;
                                        }

                                        if( fMoveY > m_pLevel.getHeight() )
                                        {
                                            fMoveY += -( m_pLevel.getHeight() * 2.0f );
                                        }
                                        else if( fMoveY < -m_pLevel.getHeight() )
                                        {
                                            fMoveY += m_pLevel.getHeight() * 2.0f;
                                        }

                                        //Scroll the graphic.
                                        pGraphic.CommandMove( fMoveX, fMoveY );

                                        // The object changed position, so its render region
                                        // membership has to be refreshed.
                                        pGraphic.UpdateRegionInfo( false );
                                    }
                                }
                            }
                        }
                    }
                    break;                    

                case eGraphicLayerType.LAYERTYPE_PARALLAXING:         //camera                    
                        // Speed acts as a parallax factor here. The layer position is camera times
                        // (1 - speed), so a speed of 1 keeps the layer fixed to the world and 0
                        // makes it follow the camera. With camera x at 200 and speed 0.25, the
                        // position is 150.
                        m_vPosition = new Vector2( cameraPosition.X * m_vSpeed.X, cameraPosition.Y * m_vSpeed.Y );

                        m_vPosition = cameraPosition - m_vPosition;

                        // Parallax moves only the layer position used for region lookup. The
                        // objects themselves are not moved.
                        UpdateRegionInfo();

                    break;

                case eGraphicLayerType.LAYERTYPE_FIXED:
                    // fixed layers do not need to be updated at all.
                    break;
            }
        }

        /// <summary>
        /// Walks from the current region to the one containing m_vPosition. When the walk fails, or
        /// there is no current region yet, it falls back to a full lookup through the level's
        /// region manager, which needs m_pLevel set.
        /// </summary>
        public void UpdateRegionInfo()
        {
            if( null != m_pRegionInside )
            {
                m_pRegionInside = m_pRegionInside.TraverseRegion( m_vPosition );

                if( null == m_pRegionInside )
                {
                    m_pRegionInside = m_pLevel.GetRenderRegionManager().GetRegion( m_vPosition );
                }
            }
            else
            {
                m_pRegionInside = m_pLevel.GetRenderRegionManager().GetRegion( m_vPosition );
            }
        }
        #endregion
    }
}
