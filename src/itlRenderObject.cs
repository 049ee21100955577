/*
 * Base render object that can follow a Box2D body and fixture. Load reads its state from a level
 * file in a fixed field order and resolves body and fixture indices. Update runs each step: it
 * advances any alpha fade, then recomputes the centre and angle from a moving body.
 * UpdateRegionInfo and UpdateBucket keep the object's render region and layer bucket current.
 * Texture, scale, move, render and alpha hooks are empty here and are meant to be overridden.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;

namespace Implode 
{ 


public class itlRenderObject
	{
		/// <summary>
		/// NONE is -1, so QUAD is 0 and FONT is 1.
		/// </summary>
		public enum eRenderObjType
		{
			eRenderObjType_NONE = -1,
			eRenderObjType_QUAD,
			eRenderObjType_FONT, 
		};
		
        public itlRenderObject()
        {}
        /// <summary>
        /// Copies visibility, flags, centre, offset, angle, name, layer and render and bucket
        /// indices. Body, fixture, region, fade state and m_fAngleFromObject are not copied, so the
        /// copy starts detached.
        /// </summary>
        public itlRenderObject(itlRenderObject copy)
        {
            m_bIsVisible = copy.m_bIsVisible;
            m_bUseBodyPosition = copy.m_bUseBodyPosition;
            m_bUseAngleFromBody = copy.m_bUseAngleFromBody;
            m_vCenter = copy.m_vCenter;
            m_vOffset = copy.m_vOffset;
			m_fAngle = copy.m_fAngle;
            m_sName = copy.m_sName;
            m_iLayer = copy.m_iLayer;
            m_iRenderIndex = copy.m_iRenderIndex;
            m_iBucketIndex = copy.m_iBucketIndex;
        }
		public virtual Object Copy()
        {
            return new itlRenderObject(this);
        }
		
		/// <summary>
		/// Read order must match the file: three bools, centre X and Y, angle, render index, name,
		/// body and fixture indices as shorts, then offset X and Y.
		/// </summary>
		public virtual void Load(FileIO pFile, itlPhysicsLevel pLevel) 
		{
            m_bIsVisible = pFile.readBool();
            m_bUseBodyPosition = pFile.readBool();
            m_bUseAngleFromBody = pFile.readBool();

            m_vCenter.X = pFile.readFloat();
            m_vCenter.Y = pFile.readFloat();
			m_fAngle = pFile.readFloat();
            m_iRenderIndex = (int)pFile.readInt();
            m_sName = pFile.readInt();

            short bodyIndex = (short) pFile.readShort();

            short shapeIndex = (short) pFile.readShort();

            // A -1 in either index means the object is not attached to any physics shape.
            if (bodyIndex != -1 && shapeIndex != -1)
            {
                m_pBody = pLevel.GetBody(bodyIndex);

                // The fixtures are counted, then walked while counting down, so shapeIndex counts
                // from the end of the list. For A, B, C, index 0 is C and index 2 is A. An index
                // out of range leaves m_pShape null.
                int count = 0;
                Fixture currShape = m_pBody._fixtureList;
                while (currShape  != null)
                {
                    count++;
                    currShape = currShape.GetNext();
                }
                currShape = m_pBody._fixtureList;
                bool found = false;
                while (!found && currShape != null)
                {
                    count--;
                    if (count == shapeIndex)
                    {
                        found = true;
                    }
                    else
                    {
                        currShape = currShape.GetNext();
                    }
                }
                m_pShape = currShape;
            }
            m_vOffset.X = pFile.readFloat();
            m_vOffset.Y = pFile.readFloat();

            // The starting body angle is captured so it is valid before the first Update.
            if (m_bUseAngleFromBody && m_pBody != null)
            {
				m_fAngleFromObject = m_pBody.GetAngle();
			}
		}
		
		public virtual eRenderObjType GetRenderType()
        {
            return eRenderObjType.eRenderObjType_NONE;
        }
		
		public virtual int GetTextureName()
        {
            return -1;
        }
		
		public bool Match(Body body, Fixture shape)
        {
            return (body == m_pBody && shape == m_pShape);
			
        }
		
		public virtual void Update()
        {
			// The fade advances even for objects that have no body.
			if(m_bFadeAlpha){
				UpdateAlpha();
			}
			
			// Static bodies, or objects without a body or fixture, keep their loaded centre.
			if(m_pBody==null || m_pShape == null || m_pBody._type==Box2D.XNA.BodyType.Static)
				return;
			
			// Without body position, the centre is the fixture's local centre mapped to world
			// space: the circle position or polygon centroid. Other shape types use the local
			// origin.
			if (!m_bUseBodyPosition)
			{
				Vector2 worldPoint = new Vector2(0.0f, 0.0f);
				
			    if (m_pShape.ShapeType == Box2D.XNA.ShapeType.Circle)
			    {
			        worldPoint.X = ((CircleShape)m_pShape.GetShape())._p.X;
			        worldPoint.Y = ((CircleShape)m_pShape.GetShape())._p.Y;
			    }
			    else if (m_pShape.ShapeType == ShapeType.Polygon) 
			    {
			        worldPoint.X = ((PolygonShape)m_pShape.GetShape())._centroid.X;
			        worldPoint.Y = ((PolygonShape)m_pShape.GetShape())._centroid.Y;
			    }        

				m_vCenter = m_pBody.GetWorldPoint(worldPoint);
				// The offset is rotated by the body angle before being added. At an angle of pi/2,
				// offset (1,0) becomes (0,1).
				if (m_vOffset.X != 0.0f || m_vOffset.Y != 0.0f)
				{
					Mat22 tempRotMat = new Mat22(m_pBody.GetAngle());
					Vector2 worldOff = MathUtils.Multiply(ref tempRotMat,m_vOffset);
					m_vCenter.X += worldOff.X;
					m_vCenter.Y += worldOff.Y;
				}
			}
			else 
			{
				m_vCenter = m_pBody.GetWorldCenter();
				if (m_vOffset.X != 0.0f || m_vOffset.Y != 0.0f)
				{
					Mat22 tempRotMat = new Mat22(m_pBody.GetAngle());
					Vector2 worldOff = MathUtils.Multiply(ref tempRotMat,m_vOffset);
					m_vCenter.X += worldOff.X;
					m_vCenter.Y += worldOff.Y;
				}
			}
			if (m_bUseAngleFromBody) 
			{ 
				// Only m_fAngleFromObject follows the body; m_fAngle keeps the loaded value.
				m_fAngleFromObject = m_pBody.GetAngle();
			}
		}
		
		/// <summary>
		/// If the object has left its region, it is removed and moved to the first attached region
		/// containing it, which needs a valid layer; otherwise its region becomes null. If it is
		/// still inside and bNewTexture is set, it is removed and re-added on its layer. With no
		/// region, the layer is found and the object is added through the region manager.
		/// </summary>
		public void UpdateRegionInfo(bool bNewTexture)
        {
            if (m_pRegionInside != null)
            {
                itlRenderRegion pCurrentRegion = m_pRegionInside;
                if (!m_pRegionInside.ObjectInside(this))
                {
                    m_pRegionInside.RemoveFromRegion(this);
                    int count = m_pRegionInside.m_lAttachedRenderRegions.Count;
                    itlRenderRegion pAttachedSearchRegion = null;
                    for (int j = 0; j < count; j++)
                    {
                        pAttachedSearchRegion = m_pRegionInside.m_lAttachedRenderRegions[j];
                        if (pAttachedSearchRegion.ObjectInside(this) && m_iLayer != -1)
                        {
                            pAttachedSearchRegion.MoveToRegion(this, m_iLayer);
                            m_pRegionInside = pAttachedSearchRegion;
                            break;
                        }
                    }
                    if (pCurrentRegion == m_pRegionInside)
                    {
                        m_pRegionInside = null;
                    }
                }
                else if (bNewTexture)
                {
                    m_pRegionInside.RemoveFromRegion(this);
                    m_pRegionInside.AddToRegion(this, m_iLayer);
                }
            }
            else
            {
                itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
                int layers = pLevel.m_pLayerList.Count;
                int count = 0;
                // The break leaves only the inner loop, so the scan continues through later
                // layers. m_iLayer keeps its old value if no graphics list holds this object.
                for (int i = 0; i < layers; i++)
                {
                    count = pLevel.m_pLayerList[i].GraphicsList.Count;
                    for (int j = 0; j < count; j++)
                    {
                        if (pLevel.m_pLayerList[i].GraphicsList[j] == this)
                        {
							m_iLayer = i;
                            break;
                        }
                    }
                }
                pLevel.GetRenderRegionManager().AddObject(this, m_iLayer);
            }
        }

        public void UpdateBucket()
        {
            itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
            // An unassigned layer (-1) or an index past the layer list leaves the bucket
            // untouched.
            if (m_iLayer < 0 || m_iLayer >= pLevel.m_pLayerList.Count)
            {
                return;
            }
            
            itlPhysicsLayer pLayer = pLevel.m_pLayerList[m_iLayer];
            if (pLayer != null)
            {
                pLayer.UpdateBucket(this);
            }
        }
		
        public void CommandVisible()
        {
            m_bIsVisible = true;
        }
		
        public void CommandNotVisible()
        {
            m_bIsVisible = false;
        }
		
        public void CommandToggleVisible()
        {
            m_bIsVisible = !m_bIsVisible;
        }
		
		public virtual void CommandMove(float x, float y)
        {}
		
		public void CommandAttachShape(Fixture pShape)
        {
            // Attaching takes the body from the fixture itself. A null fixture detaches instead.
            if (pShape != null) 
            {
                m_pShape = pShape;
                m_pBody = pShape.GetBody();
            }
            else 
            {
                CommandDetachShape();
            }
        }
		
        public bool CommandDetachShape()
        {
			m_pShape = null;
			m_pBody = null;
            return true;
        }
		
        public bool CommandDetachShape(Fixture pShape)
        {
            // Detaches only when the given fixture is the attached one; the && skips the detach
            // otherwise.
            return (m_pShape == pShape && CommandDetachShape());
        }
		
        public virtual void CommandModifyTexture(byte iSetId, byte iId, bool bAnimated)
        {
            // By default a texture change also updates the bucket.
            CommandModifyTexture(iSetId, iId, bAnimated, true);
        }
		
        public virtual void CommandModifyTexture(byte iSetId, byte iId, bool bAnimated, bool bUpdateBucket)
        {}
		
        public virtual void CommandScale(float fScale)
        {}
		
        public virtual void RenderFast(ref int fVertexCount, ref int iVertexOffset, ref itlRenderRegion.RenderingData rData)
        {  
        }
        public itlRenderRegion GetRegion()
        {
            return m_pRegionInside;
        }

        public void SetRegion(itlRenderRegion value)
        {
            m_pRegionInside = value;
        }
		
        public Vector2 GetOffset()
        {
            return m_vOffset;
        }
		
        public Vector2 GetPosition()
        {
            return m_vCenter;
        }

        public uint GetName()
        {
            return m_sName;
        }
		
        public Body GetBody()
        {
            return m_pBody;
        }
		
        public Fixture GetShape()
        {
            return m_pShape;
        }
		
        //returns upper left position                
        public Vector2 TopLeftPos()
        {
            // Computes the fixture's bounding box under the body transform. Top-left is
            // lower-bound X with upper-bound Y. Both body and fixture must be set.
            AABB tmpAABB;
            Vector2 rValue;
            m_pShape.GetShape().ComputeAABB(out tmpAABB, ref m_pBody._xf);
            rValue.X = (tmpAABB.lowerBound.X); rValue.Y = (tmpAABB.upperBound.Y);
            return rValue;
        }

        //returns upper right position                
        public Vector2 TopRightPos()
        {
            AABB tmpAABB;
            m_pShape.GetShape().ComputeAABB(out tmpAABB, ref m_pBody._xf);
            return tmpAABB.upperBound;
        }
		
		public bool IsVisible
		{
			get
				{ return m_bIsVisible; }
			
			set
				{ m_bIsVisible = value; }
		}

        public virtual void UpdateAlpha()
        {
            // Each call subtracts one physics step in milliseconds and adds m_fDeltaAlpha. When
            // the time runs out, alpha snaps to the target and fading stops.
            if(m_iFadeDuration>0){
                m_iFadeDuration-=(int)PhysicsView.getInstance().getTimeStepMS();
                IncrementAlpha(m_fDeltaAlpha);
            }else{
                m_bFadeAlpha = false;
                SetAlpha(m_fFinalAlpha);
            }
        }

        public virtual void FadeAlpha(float fAlpha, int duration)
        {
            m_bFadeAlpha = true;
            m_fFinalAlpha = fAlpha;
            m_iFadeDuration = duration;
            // The per-step change is (target - current) divided by (duration / step). From 1.0 to
            // 0 over 500 ms at 20 ms steps gives 25 steps of -0.04.
            float timeDeltas = ((float)duration)/PhysicsView.getInstance().getTimeStepMS();
            float deltaAlpha = fAlpha - this.GetAlpha();
            m_fDeltaAlpha = deltaAlpha/timeDeltas;
        }
        /// <summary>
        /// SetAlpha and IncrementAlpha do nothing and GetAlpha returns 1, so fading has a visible
        /// effect only in subclasses that override them.
        /// </summary>
        public virtual void SetAlpha(float fAlpha)
        {

        }
        public virtual void IncrementAlpha(float fAlpha)
        {

        }
        public virtual float GetAlpha()
        {
            return 1.0f;
        }
		
		public virtual void setOffsetX(float offsetX)
		{
			m_vOffset.X = offsetX;
		}	

		public virtual void setOffsetY(float offsetY)
		{
			m_vOffset.Y = offsetY;
		}
		
		public virtual void RenderFast()
        {
        }
		

		#region Variables
		protected Body m_pBody = null;
		protected Fixture m_pShape = null;
		
		protected bool m_bIsVisible = true;
		
		protected bool m_bUseBodyPosition = true; 
		protected bool m_bUseAngleFromBody = true;
		protected Vector2 m_vCenter = new Vector2();
		protected Vector2 m_vOffset = new Vector2();
		
		protected float m_fAngle = 0.0f;
		protected float m_fAngleFromObject = 0.0f;
		
		protected uint m_sName;
		/// <summary>
		/// -1 means no layer has been assigned; UpdateBucket skips it and region moves need a valid
		/// layer.
		/// </summary>
		protected int m_iLayer = -1;
		protected int m_iRenderIndex = -1;
		protected int m_iBucketIndex = -1;
        protected itlRenderRegion m_pRegionInside;

        protected bool m_bFadeAlpha;
        protected int m_iFadeDuration;
        protected float m_fDeltaAlpha;
        protected float m_fFinalAlpha;

        protected Vector2 m_tempLocalCentre = Vector2.Zero;
        protected Mat22 m_tempRotMat = new Mat22(0.0f);
		#endregion
		#region Get/Set
		public int Layer
		{
			get
				{ return m_iLayer; }
			
			set
				{ m_iLayer = value;}
		}
		
		public int RenderIndex
		{
			get
				{ return m_iRenderIndex; }
			
			set
				{ m_iRenderIndex = value;}
		}
		
		public int BucketIndex
		{
			get
				{ return m_iBucketIndex; }
			
			set
				{ m_iBucketIndex = value;}
		}
		
		public Vector2 Center
		{
			get
				{ return m_vCenter; }
			
			set
				{ m_vCenter = value;}
		}
		
		public uint Name
		{
			get
				{ return m_sName; }
		}
		
        #endregion
    }; 

} // namespace
