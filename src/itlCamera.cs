using System;

using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace Implode
{
    /// <summary>
    /// Camera.
    /// 
    /// Camera responsible for smoothly moving towards a specified target.
    /// This camera also handles shaking and smoothing zoom.
    /// </summary>
	public class itlCamera : itlAiActor
    {

        private float m_fTimeStepMS;

		/// The amount of zoom.
		public float m_fCameraZoom;


        
        //------------
        // Camera attributes
		//


		/// <summary>
		/// Camera center. A Vector2 indicating the center of the camera.
		/// </summary>
		private Vector2 m_vCameraCenter;


		/// The target duration.
		private int m_iTargetDuration;
		private int m_iTargetPanDuration;
		private int m_iTargetReturnPanDuration;

		/// <summary>
		/// The duration of the shake effect.
		/// </summary>
		private int m_iShakeDuration;

		/// <summary>
		/// The camera offset.
		/// </summary>
		public Vector2 m_vCameraOffset;

		/// <summary>
		/// The camera shake intensity.
		/// </summary>
		private Vector2 m_vCameraShakeIntensity;

		/// <summary>
		/// The camera shake offset.
		/// </summary>
		private Vector2 m_vCameraShakeOffset;

		/// <summary>
		/// The camera shake offset target.
		/// </summary>
		private Vector2 m_vCameraShakeOffsetTarget;

        /// Should the camera be shaking.
        private bool m_bCameraShake;



		/// <summary>
		/// Render region, this is an abstract of render regions and controls what level elements are to be rendered.
		/// Current span sizes:
		/// 16 x 12 units		1
		/// 16 x 9 units		2
		/// 32 x 24 units		4
		/// 64 x 48 units		8
		/// 128 x 96 units		16
		/// 256 x 192 units		32
		/// Etc...
		/// </summary>
        private itlRenderRegion m_pRenderRegion;



		/// <summary>
		/// Smooth pointer to the target to follow (trailing smooth pointer).
		/// </summary>
        private itlDefaultCamFollow m_pTargetToFollow;



		/// <summary>
		/// Previous target to follow in a multiple target scenario.
		/// </summary>
        private itlDefaultCamFollow m_pPrevTargetToFollow;



		//-------------
		// Viewing attributes
		//

		/// <summary>
		/// The size X of the view.
		/// Normally 24 units
		/// </summary>
        private int m_viewSizeX;


		/// <summary>
		/// The size Y of the view.
		/// Normally 24 units
		/// </summary>
        private int m_viewSizeY;

        /// <summary>
        /// The world (level) width and height
        /// </summary>
        private Vector2 m_worldSize;

        /// <summary>
        /// The world (level) center
        /// </summary>
        private Vector2 m_worldCenter;

        /// <summary>
        /// we need a second view center to not mess with the camera center value 
        /// </summary>
        public Vector2 m_viewCenter;

        /// <summary>
        /// Should the camera jump to the target
        /// </summary>
        private bool m_bCameraJump;

        // enums
        public enum eTargetType
        {
            TARGET_FOLLOW,
            TARGET_FOLLOW_TIMED,
            TARGET_RETURN_TO
        };

        public float TimeStepMS
        {
            get { return m_fTimeStepMS; }
        }

        public Vector2 CameraCenter
        {
            get { return m_vCameraCenter; }
            set { m_vCameraCenter = value; }
        }

        public Vector2 WorldSize
        {
            get { return m_worldSize; }
            set { m_worldSize = value; }
        }

        public Vector2 WorldCenter
        {
            get { return m_worldCenter; }
            set { m_worldCenter = value; }
        }

        public itlDefaultCamFollow TargetToFollow
        {
            get { return m_pTargetToFollow; }
            set { m_pTargetToFollow = value; }
        }

        public itlDefaultCamFollow PrevTargetToFollow
        {
            get { return m_pPrevTargetToFollow; }
            set { m_pPrevTargetToFollow = value; }
        }

        //------------
        // Classes

		/// <summary>
		/// Camera Transitions Table.
		/// </summary>
        private class itlCamTransitionTable : itlAiStateTransitionTable
        {
            private itlCamTransitionTable()
            {
            }

            protected new static itlCamera.itlCamTransitionTable createInstance()
            {
                itlCamera.itlCamTransitionTable pItem = new itlCamera.itlCamTransitionTable();
                if (pItem == null)
                {
                    return pItem;
                }

                return pItem;
            }

            protected override void init()
            {
                base.init();

                m_pTable.Add(new itlTargetFollowState());
                m_pTable.Add(new itlTargetFollowTimedState());
                m_pTable.Add(new itlTargetReturnToState());
            }
        }

        //--------------
		/// <summary>
		/// Target follow state handler.
		/// </summary>
		private class itlTargetFollowState : itlAiState
        {
            public override void Enter(itlAiActor pActor)
            {
            }

            public override void Execute(itlAiActor pActor)
            {
                itlCamera pCamera = (itlCamera) pActor;
                if (pCamera != null)
                {
					//camera needs to track both the target and offset to target

                    pCamera.m_vCameraCenter = pCamera.smoothPan(pCamera.m_pTargetToFollow.GetPosition(), pCamera.m_vCameraCenter, pCamera.m_pTargetToFollow.CameraSpeed);
                    pCamera.m_vCameraOffset = pCamera.smoothPan(pCamera.m_pTargetToFollow.GetOffset(), pCamera.m_vCameraOffset, pCamera.m_pTargetToFollow.CameraSpeed);
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        //--------------
		/// <summary>
		/// Timed target follow state handler.
		/// </summary>
		private class itlTargetFollowTimedState : itlAiState
        {
            public override void Enter(itlAiActor pActor)
            {
            }

            public override void Execute(itlAiActor pActor)
            {
                itlCamera pCamera = (itlCamera)pActor;
                if (pCamera != null)
                {
                    // The timer counts in whole milliseconds; a step of 16.7 ms takes 16 off per
                    // frame.
                    pCamera.m_iTargetDuration -= (int)pCamera.m_fTimeStepMS;

                    if (pCamera.m_iTargetDuration <= 0)
                    {
                        // end camera panning and return to following the player
                        pCamera.setEvent((int)itlCamera.eTargetType.TARGET_RETURN_TO);
                        // When the timed target expires, the return pan uses the duration set
                        // aside for returning, and the camera goes back to the previous target.
                        pCamera.m_iTargetPanDuration = pCamera.m_iTargetReturnPanDuration;
                        if (itlUtil.SAFE_RELEASE_REF(pCamera.m_pTargetToFollow))
                        {
                            pCamera.m_pTargetToFollow = null;
                        }
                        // The previous target takes over as the followed target and gains a
                        // reference before the previous pointer drops its own, so the object keeps
                        // at least one reference across the swap.
                        pCamera.m_pTargetToFollow = pCamera.m_pPrevTargetToFollow;
                        pCamera.m_pTargetToFollow.incRef();

						if(itlUtil.SAFE_RELEASE_REF(pCamera.m_pPrevTargetToFollow))
						{
							pCamera.m_pPrevTargetToFollow = null;
						}
                    }
                    else
                    {
                        pCamera.m_vCameraCenter = pCamera.smoothPan(pCamera.m_pTargetToFollow.GetPosition(), pCamera.m_vCameraCenter, pCamera.m_pTargetToFollow.CameraSpeed);
                        pCamera.m_vCameraOffset = pCamera.smoothPan(pCamera.m_pTargetToFollow.GetOffset(), pCamera.m_vCameraOffset, pCamera.m_pTargetToFollow.CameraSpeed);
                    }
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        //--------------
		/// <summary>
		/// Target return to state handler.
		/// </summary>
		private class itlTargetReturnToState : itlAiState
        {
            public override void Enter(itlAiActor pActor)
            {
            }

            public override void Execute(itlAiActor pActor)
            {
                itlCamera pCamera = (itlCamera)pActor;
                if (pCamera != null)
                {
                    int iTimeStep = (int)pCamera.m_fTimeStepMS;
					// The remaining pan time is reduced before the timed pan so that each frame
					// moves by the fraction elapsed over the time still left.
					pCamera.m_iTargetPanDuration -= iTimeStep;

                    if (pCamera.m_iTargetPanDuration <= 0)
                    {
                        pCamera.setEvent((int)itlCamera.eTargetType.TARGET_FOLLOW);
                    }
					
					// The timed pan runs even on the frame where the duration reached zero or
					// below; smoothPanTimed then snaps straight to the target.
					pCamera.m_vCameraCenter = pCamera.smoothPanTimed(pCamera.m_pTargetToFollow.GetPosition(), pCamera.m_vCameraCenter, pCamera.m_iTargetPanDuration, iTimeStep);
					pCamera.m_vCameraOffset = pCamera.smoothPanTimed(pCamera.m_pTargetToFollow.GetOffset(), pCamera.m_vCameraOffset, pCamera.m_iTargetPanDuration, iTimeStep);
                 
                    //  if camera has finished panning
                    if (Math.Abs(pCamera.m_vCameraCenter.X - pCamera.m_pTargetToFollow.GetPosition().X) < 0.1f && Math.Abs(pCamera.m_vCameraCenter.Y - pCamera.m_pTargetToFollow.GetPosition().Y) < 0.1f)
                    {
                        // A timed duration still left means the pan led into a timed follow, so
                        // that state resumes instead of plain following.
                        if (pCamera.m_iTargetDuration > 0)
                        {
                            //  return to panning existing target
                            pCamera.setEvent((int)itlCamera.eTargetType.TARGET_FOLLOW_TIMED);
                        }
                        else
                        {
                            //  go back to triggered follow target
                            pCamera.setEvent((int)itlCamera.eTargetType.TARGET_FOLLOW);
                        }
                    }
                }
            }

            public override void Exit(itlAiActor pActor)
            {
            }
        }

        // Methods
        public itlCamera()
        {
            m_pTargetToFollow = null;
            m_pPrevTargetToFollow = null;
            m_bCameraJump = false;
        }

        /// <summary>
        /// Only builds the object and its transition table; init must be called before the camera
        /// is updated, because the states read the target to follow.
        /// </summary>
        public static itlCamera createInstance()
        {
            itlCamera pItem = new itlCamera();
            if (pItem == null)
            {
                return pItem;
            }

            pItem.m_pTransitionTable = itlAiStateTransitionTable.createInstance();

            return pItem;
        }

        //---
        /// <summary>
        /// init
        /// Initialises the camera. Sets centre, sizes, duration timers, camera offset (blank at this point), settings 
        /// for camera shake, and sets the first camera target.
        /// </summary>
        /// <param name="vWorldSize"></param>
        /// <param name="vViewSize"></param>
        /// <param name="pTargetToFollow"></param>
        /// <param name="fTimeStep"></param>
        public void init(Vector2 vWorldSize, Vector2 vViewSize, itlDefaultCamFollow pTargetToFollow, float fTimeStep)
        {
            m_vCameraCenter = new Vector2(0, 0);
            m_viewCenter = new Vector2(0, 0); 

            setEvent((int)eTargetType.TARGET_FOLLOW);
            m_fTimeStepMS = fTimeStep;

            m_iShakeDuration = 0;
            m_iTargetDuration = 0;

            m_vCameraOffset = new Vector2(0.0f, 0.0f);
            m_vCameraShakeOffset = new Vector2(0.0f, 0.0f);
            m_vCameraShakeOffsetTarget = new Vector2(0.0f, 0.0f);

            m_fCameraZoom = 1.0f;
            m_worldSize = vWorldSize;
            m_worldCenter = new Vector2(0f, 0f);

            m_viewSizeX = (int)(vViewSize.X);
            m_viewSizeY = (int)(vViewSize.Y);

            m_bCameraShake = false;

            //  make sure we increment the reference count
            m_pTargetToFollow = pTargetToFollow;
            m_pTargetToFollow.incRef();

            // Used for panning back to player after camera zoom transition
            m_pPrevTargetToFollow = pTargetToFollow;
            m_pPrevTargetToFollow.incRef();

            // The camera starts exactly on the target with its zoom, so the first frame does not
            // pan in from the origin.
            m_vCameraCenter = pTargetToFollow.GetPosition();
            m_vCameraOffset = pTargetToFollow.GetOffset();
            m_viewCenter = (m_vCameraCenter + m_vCameraOffset);
            m_fCameraZoom = pTargetToFollow.ZoomTarget;

        }

        //-------
        /// <summary>
        /// Update
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        //---
        public override void RenderFast()
        {
        }


        public override itlRenderObject.eRenderObjType GetRenderType()
        {
            return itlRenderObject.eRenderObjType.eRenderObjType_NONE;
        }

        /// <summary>
        /// Jumps the camera position and zoom to the target
        /// </summary>
        public void JumpToTarget()
        {
            m_vCameraCenter = m_pTargetToFollow.GetPosition();
            m_vCameraOffset = m_pTargetToFollow.GetOffset();
            m_viewCenter = (m_vCameraCenter + m_vCameraOffset);
            m_fCameraZoom = m_pTargetToFollow.ZoomTarget;
        }

        //---
        /// <summary>
        /// updateCamera
        /// This updates the position of the camera (based on it's camera target, position etc):
        ///  * Update method (called every loop)
        ///  * Update on jump to target
        ///  * Camera shaking offset
        ///  * Update camera shaking, CameraSpeed from target camera follow
        /// </summary>

        public Vector2 updateCamera(itlPhysicsLevel pLevel)
        {
            // While paused, state, shake and zoom stay frozen, but the projection, view centre,
            // clamp and render region are still refreshed every call.
            if (!PhysicsView.getInstance().getPaused())
            {
                // Update based on camera position and targets
                Update();

                if (m_bCameraJump)
                {
                    // A jump is a one-shot request set by setCameraTarget; only the centre snaps,
                    // while offset and zoom keep easing.
                    m_bCameraJump = false;
                    m_vCameraCenter = m_pTargetToFollow.GetPosition();
                }

                if (m_bCameraShake)
                {
                    //shake camera
                    m_vCameraShakeOffsetTarget.X = m_vCameraShakeIntensity.X * (EngineManager.Instance.GetRandomNumber().fastRandFloat() - 0.5f) * 2;
                    m_vCameraShakeOffsetTarget.Y = m_vCameraShakeIntensity.Y * (EngineManager.Instance.GetRandomNumber().fastRandFloat() - 0.5f) * 2;
                    m_vCameraShakeOffset = smoothPan(m_vCameraShakeOffsetTarget, m_vCameraShakeOffset, m_pTargetToFollow.CameraSpeed);
                    m_iShakeDuration -= (int)m_fTimeStepMS;
                    // The shake stops only once the duration is below zero, so a duration of
                    // exactly 0 still shakes for one more frame.
                    if (m_iShakeDuration < 0)
                    {
                        m_vCameraShakeOffset = new Vector2(0.0f, 0.0f);
                        m_bCameraShake = false;
                    }
                }

                // zoom amount
                m_fCameraZoom = smoothZoom(m_pTargetToFollow.ZoomTarget, m_fCameraZoom);
            }

            // Update world view
            UpdateView((int)MainApp.getInstance.getActualScreenWidth(), (int)MainApp.getInstance.getActualScreenHeight());

			//  set view center (module stuff)
			m_viewCenter = (m_vCameraCenter + m_vCameraOffset + m_vCameraShakeOffset);

			// Clamping must follow the view centre update so the region lookup below uses the
			// position inside the level.
			clampViewPosition();

            //  [*]  Check and update the render region, fundamental to the level render
            if (m_pRenderRegion != null)
            {
                // this method returns you the new region you're in based on your position!
                m_pRenderRegion = m_pRenderRegion.TraverseRegion(m_viewCenter);

                // if no neighbouring region was found, look the region up from the level again
                if (m_pRenderRegion == null)
                {
                    m_pRenderRegion = pLevel.GetRenderRegionManager().GetRegion(m_viewCenter);
                }
            }
            else
            {
                m_pRenderRegion = pLevel.GetRenderRegionManager().GetRegion(m_viewCenter);
            }

            return m_viewCenter;
            // END of method
        }

        //-------
        protected void UpdateView(int w, int h)
        {
            // Set projection
            float ratio = (float)w / h;

            // Set orthographic projection with unit meters in SET condition (because we're being lazy)
            Vector2 Half = new Vector2(ratio * 24.0f, 24.0f);
            Half *= m_fCameraZoom;

            Vector2 Lower = -Half;
            Vector2 Upper = Half;

            // The X and Y extents are passed swapped into the projection, which matches the -90
            // degree rotated screen.
            MainApp.getInstance.getEffect.Projection = Matrix.CreateOrthographicOffCenter(Lower.Y, Upper.Y,
                                                                                            Lower.X, Upper.X,
                                                                                            0f, 10f);

        }

        public void ResetView()
        {
            UpdateView((int)MainApp.getInstance.getActualScreenWidth(), (int)MainApp.getInstance.getActualScreenHeight());
        }

        public void clampViewPosition()
        {
            float w = MainApp.getInstance.getActualScreenWidth();
            float h = MainApp.getInstance.getActualScreenHeight();

            float ratio = w / h;

            // Set orthographic projection with unit meters in SET condition (lazy dev no. 1)
            float x = 24.0f;
            // Ratio goes on Y here, mirroring the swapped axes of the projection.
            float y = 24.0f * ratio;

            // Allowed half-range of the view centre is half the world minus half the view; world
            // 100 wide at zoom 1 gives 50 - 24 = 26 each side of the world centre.
            float viewUpper_x = (m_worldSize.X / 2) - (x * m_fCameraZoom);
            float viewUpper_y = (m_worldSize.Y / 2) - (y * m_fCameraZoom);


            // When the view is larger than the world, both bounds cross and the later upper checks
            // win.
            if (m_viewCenter.X < -viewUpper_x + m_worldCenter.X)
            {
                m_viewCenter.X = -viewUpper_x + m_worldCenter.X;
            }
            if (m_viewCenter.Y < -viewUpper_y + m_worldCenter.Y)
            {
                m_viewCenter.Y = -viewUpper_y + m_worldCenter.Y;
            }
            if (m_viewCenter.X > viewUpper_x + m_worldCenter.X)
            {
                m_viewCenter.X = viewUpper_x + m_worldCenter.X;
            }
            if (m_viewCenter.Y > viewUpper_y + m_worldCenter.Y)
            {
                m_viewCenter.Y = viewUpper_y + m_worldCenter.Y;
            }

        }

        //---
		/// <summary>
		/// Sets the camera target in three forms, normal following, timed following and return to.
		/// </summary>
		/// <param name="iDuration">I duration.</param>
		/// <param name="iPanSpeed">I pan speed.</param>
		/// <param name="iPanSpeedPrev">I pan speed previous.</param>
        public void setCameraTarget(int iDuration, int iPanSpeed, int iPanSpeedPrev)
        {
            // A pan speed above zero pans to the new target over that many milliseconds; otherwise
            // the camera jumps and then follows, timed when the duration is above zero.
            bool bTimed = (iDuration > 0);
            bool bPan = (iPanSpeed > 0);

            m_iTargetDuration = iDuration;
            m_iTargetPanDuration = iPanSpeed;
            m_iTargetReturnPanDuration = iPanSpeedPrev;

            if (bPan)
            {
                // panning new target
                setEvent((int)itlCamera.eTargetType.TARGET_RETURN_TO);
            }
            else
            {
                // The jump happens on the next updateCamera call, not here.
                m_bCameraJump = true;

                // set new target
                if (bTimed)
                {
                    // follow time
                    setEvent((int)itlCamera.eTargetType.TARGET_FOLLOW_TIMED);
                }
                else
                {
                    // follow just 'cos
                    setEvent((int)itlCamera.eTargetType.TARGET_FOLLOW);
                }
            }
        }

        //---
        public void setCameraShake(float fIntensity, int iDuration)
        {
            m_bCameraShake = true;
            m_iShakeDuration = iDuration;
            // Same intensity on both axes; the previous shake offset is dropped so a new shake
            // starts from the resting view.
            m_vCameraShakeIntensity = new Vector2(fIntensity, fIntensity);
            m_vCameraShakeOffset = new Vector2(0.0f, 0.0f);
        }

        //---
		/// <summary>
		/// Gets the camera boundbox, this is for culling and out of view objects.
		/// </summary>
		/// <param name="offset">Offset.</param>
		/// <param name="boundBox">Bound box.</param>
        public void GetCameraBoundbox(Vector2 offset, ref AABB boundBox)
        {
            // Half extents come from screen half sizes scaled by zoom, not from the 24-unit
            // projection sizes.
            float xhalf = MainApp.getInstance.getScreenWidthHalf() * m_fCameraZoom;
            float yhalf = MainApp.getInstance.getScreenHeightHalf() * m_fCameraZoom;

            boundBox.lowerBound = new Vector2(m_viewCenter.X - xhalf + offset.X, m_viewCenter.Y - yhalf + offset.Y);
            boundBox.upperBound = new Vector2(m_viewCenter.X + xhalf + offset.X, m_viewCenter.Y + yhalf + offset.Y);
        }

        //---
		/// <summary>
		/// Gets the render region, this is for region scenario management.
		/// </summary>
		/// <returns>The render region.</returns>
        public itlRenderRegion GetRenderRegion()
        {
            return m_pRenderRegion;
        }

        //---
		/// <summary>
		/// Smooths the panning of the camera.
		/// </summary>
		/// <returns>The pan.</returns>
		/// <param name="vTarget">Target.</param>
		/// <param name="vCurrent">Current.</param>
        protected Vector2 smoothPan(Vector2 vTarget, Vector2 vCurrent, float fCameraSpeed)
        {
			//this is a pan function that has no tiemd duration but a movement offset, in 
			//effect it is similar to a spring(?), in that it will always be doing something
			//until it reaches the desired target, assumption is that this is multiplied by 
			//some amount of time elapsed.

			//vector to target.
            Vector2 vCur = new Vector2(vTarget.X, vTarget.Y);
            // Each call covers 1/fCameraSpeed of the remaining distance: speed 4 from 0 to 8 gives
            // 2, then 3.5. A speed of 0 divides by zero.
            if (vTarget.X != vCurrent.X || vTarget.Y != vCurrent.Y)
            {
                // X, Y on vector
                Vector2 vDif = vTarget - vCurrent;
                vCurrent.X += vDif.X / fCameraSpeed;
                vCurrent.Y += vDif.Y / fCameraSpeed;
                vCur = vCurrent;
            }

            return vCur;
        }

        //---
		/// <summary>
		/// Timed version of the smooth pan above.
		/// </summary>
		/// <returns>The pan timed.</returns>
		/// <param name="vTarget">Target.</param>
		/// <param name="vCurrent">Current.</param>
		/// <param name="iTimeLeft">I time left.</param>
		/// <param name="iElapsedTime">I elapsed time.</param>
        protected Vector2 smoothPanTimed(Vector2 vTarget, Vector2 vCurrent, int iTimeLeft, int iElapsedTime)
        {
            Vector2 vCur = new Vector2(vTarget.X, vTarget.Y);
            if (vTarget.X != vCurrent.X || vTarget.Y != vCurrent.Y)
            {
                Vector2 vDif = vTarget - vCurrent;
                Vector2 vDirection = vDif;
                float fDifScalar = vDif.Length();
                // Distance divided by the number of steps left; 10 units with 100 ms left at 20 ms
                // steps moves 2 units.
                float fMoveScalar = fDifScalar / ((float)iTimeLeft / (float)iElapsedTime);

                // When the time left is no more than one step, the move would reach or overshoot,
                // so the result snaps to the target instead.
                if (iTimeLeft > 0 && fDifScalar >= fMoveScalar)
                {
                    vDirection.Normalize();
                    vDirection.X = vDirection.X * fMoveScalar;
                    vDirection.Y = vDirection.Y * fMoveScalar;
                    vCur = vCurrent + vDirection;
                }
            }

            return vCur;
        }

        //---
		/// <summary>
		/// Smoothing of the zoom.
		/// </summary>
		/// <returns>The zoom.</returns>
		/// <param name="fValue">Value.</param>
        protected float smoothZoom(float fTarget, float fValue)
        {
            float fFinal = fValue;

            if (fTarget != fValue)
            {
                // X, Y on vector
                float fDif = fTarget - fValue;
                // Zoom closes a quarter of the gap per call: from 1 toward 2 it goes 1.25, then
                // 1.4375.
                fValue += fDif / 4;
                fFinal = fValue;
            }

            return fFinal;
        }
    }

}
