/*
 * Plays sprite animations for entities. itlAnimationController holds per-set data read from a
 * level file: scale, offsets, the animation count, a set id and one transition byte per animation.
 * All per-entity playback state lives in an itlAnimationControllerData made by ControllerData and
 * passed into each call: the active animation, frame and elapsed time per animation, and done,
 * hide and changed flags. Update and SkipUpdate add elapsed time and step frames through UpdateAni
 * or UpdateAniReverse, which apply the transition rule at the end of an animation. A finished
 * PLAY_ONCE_GO_PREVIOUS sets the changed flag, and the caller then resets the frame and switches
 * back to the previous animation. Render culls against the screen box, builds two triangles for
 * each sprite of the current frame, and draws them in one call.
 */
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    /// <summary>
    /// Playback state for one entity; the controller reads and writes it through these accessors.
    /// </summary>
    public class itlAnimationControllerData
    {
        /// <summary>
        /// Always 15 entries, whatever the animation count. The constructor fills them with
        /// consecutive whole numbers.
        /// </summary>
        int[] m_fDepth = new int[15];
        /// <summary>
        /// One frame index per animation, indexed by animation number; the accessors without an
        /// index use the active animation's slot.
        /// </summary>
        sbyte[] m_iFrame;
        /// <summary>
        /// Time built up in the current frame, per animation. Updates add elapsed time to it and
        /// subtract each frame's duration as they step past that frame.
        /// </summary>
        int[] m_iFrameDuration;
        /// <summary>
        /// Public because the controller reads it directly to index its transition table.
        /// </summary>
        public int m_iActiveAnimation;
        /// <summary>
        /// The animation to return to; only SetActiveAnimation writes it, and GoPreviousAnim
        /// restores it.
        /// </summary>
        int m_iLastActiveAnimation;
        /// <summary>
        /// Set by UpdateAni or UpdateAniReverse when a PLAY_ONCE_GO_PREVIOUS animation ends; the
        /// controller's update methods clear it after switching back.
        /// </summary>
        bool m_bChangedAnimation;
        bool m_bDoneAnimation;
        bool m_bHideAnimation;

        /// <summary>
        /// Writes the active animation's slot and returns the value written, so the call can be
        /// used inside an expression.
        /// </summary>
        public sbyte setFrame(sbyte value)
        {
            m_iFrame[m_iActiveAnimation] = value;
            return value;
        }

        public int setFrameDuration(int value)
        {
            m_iFrameDuration[m_iActiveAnimation] = value;
            return value;
        }

        public int setActiveAnimation(int value)
        {
            m_iActiveAnimation = value;
            return value;
        }

        public bool setChangedAnimation(bool value)
        {
            m_bChangedAnimation = value;
            return value;
        }

        /// <summary>
        /// Valid indices are 0 to 14, matching the fixed size of the depth array.
        /// </summary>
        public int setDepth(int index, int value)
        {
            m_fDepth[index] = value;
            return value;
        }

        /// <summary>
        /// These index overloads read or write any animation's slot without changing which
        /// animation is active.
        /// </summary>
        public sbyte setFrame(uint index, sbyte value)
        {
            m_iFrame[index] = value;
            return value;
        }

        public int setFrameDuration(uint index, int value)
        {
            m_iFrameDuration[index] = value;
            return value;
        }

        public bool setDoneAnimation(bool value)
        {
            m_bDoneAnimation = value;
            return value;
        }

        public bool setHideAnimation(bool value)
        {
            m_bHideAnimation = value;
            return value;
        }

        public sbyte Frame()
        {
            return(m_iFrame[m_iActiveAnimation]);
        }

        public int FrameDuration()
        {
            return (m_iFrameDuration[m_iActiveAnimation]);
        }

        public int ActiveAnimation()
        {
            return (m_iActiveAnimation);
        }

        public bool ChangedAnimation()
        {
            return (m_bChangedAnimation);
        }

        public int Depth(int index)
        {
            return (m_fDepth[index]);
        }

        public sbyte Frame(uint index)
        {
            return (m_iFrame[index]);
        }

        public int FrameDuration(uint index)
        {
            return (m_iFrameDuration[index]);
        }

        public bool DoneAnimation()
        {
            return (m_bDoneAnimation);
        }

        public bool HideAnimation()
        {
            return (m_bHideAnimation);
        }

        /// <summary>
        /// Switching resets the new animation's frame and elapsed time to 0 and clears its hide and
        /// done flags, so a finished one-shot animation plays again when it is selected again. The
        /// changed flag is left as it is.
        /// </summary>
        public void SetActiveAnimation(int iActiveAnimation)
        {
            // Requests for -1 or for the animation already active are ignored, so the active
            // animation keeps its frame and the remembered previous animation is kept.
            if (iActiveAnimation != -1 && m_iActiveAnimation != iActiveAnimation)
            {
                // The old id must be saved before it is overwritten. The set calls below must come
                // after the assignment, so that they reset the new animation's slot and not the
                // old one.
                m_iLastActiveAnimation = m_iActiveAnimation;
                m_iActiveAnimation = iActiveAnimation;
                setFrame(0);
                setFrameDuration(0);
                setHideAnimation(false);
                setDoneAnimation(false);
            }
        }

        /// <summary>
        /// Neither the frame nor m_iLastActiveAnimation changes here, so the restored animation
        /// resumes from its own stored frame, and a second call leaves the active animation
        /// unchanged.
        /// </summary>
        public void GoPreviousAnim()
        {
            m_iActiveAnimation = m_iLastActiveAnimation;
        }
        /// 
        /// Constructors All data controls the characters animations
        /// 
        internal itlAnimationControllerData(int iTotalAnimations, float fDepth)
        {
            // Starts on animation 0, with every flag clear and the previous animation also set to
            // 0.
            m_iActiveAnimation = 0;
            m_iLastActiveAnimation = 0;
            m_bChangedAnimation = false;
            m_bDoneAnimation = false;
            m_bHideAnimation = false;

            // Both arrays get one slot per animation. With zero animations they are empty, and the
            // controller's update methods return early because its count is 0.
            m_iFrame = new sbyte[iTotalAnimations];
            m_iFrameDuration = new int[iTotalAnimations];
            for (int i = 0; i < iTotalAnimations; ++i)
            {
                m_iFrame[i] = 0;
                m_iFrameDuration[i] = 0;
            }

            // Place animation on the depth map.
            for (int i = 0; i < 15; ++i)
            {
                // Each value is truncated before it is stored. A starting depth of 3.7 gives 3, 4,
                // 5 and so on up to 17.
                m_fDepth[i] = (int)fDepth;
                fDepth++;
            }
        }

        itlAnimationControllerData() { }
    };
    /// <summary>
    /// /account for active controller data.
    /// 
    /// Animation controller is to control all animation in the engine
    /// each entity is going to have one animation controller.
    /// </summary>
    public class itlAnimationController
    {
        /// <summary>
        /// UpdateAni and UpdateAniReverse compare the transition bytes read from the file against
        /// these values, 0 to 3.
        /// </summary>
        public enum AnimationTransition
        {
            PLAY_ONCE_AND_STAY,
            PLAY_LOOP,
            PLAY_ONCE_GO_PREVIOUS,
            PLAY_ONCE_AND_HIDE
        };

        /// <summary>
        /// Selects this controller's entry in the animation library and, through that, its sprite
        /// set.
        /// </summary>
        byte m_iAnimationSetId;
        /// <summary>
        /// One transition rule per animation, read raw from the file and indexed by the active
        /// animation number.
        /// </summary>
        byte[] m_iTransition;
        int m_iTotalAnimations;
        /// <summary>
        /// Each drawn sprite takes MAX_VERTICES vertices, which make two triangles. The buffer
        /// holds 24 * 6 = 144 vertices, so a frame can draw at most MAX_TRIANGLES sprites.
        /// </summary>
        const int MAX_VERTICES = 6;
        const int MAX_TRIANGLES = 24;

        float m_fScale;
        float m_fXOffset;
        float m_fYOffset;

        /// <summary>
        /// The base texture rectangle, 0 to 1 on both axes; Render maps it into each sprite's
        /// region of the sprite-set texture.
        /// </summary>
        float m_u1;
        float m_v1;
        float m_u2 = 1.0f;
        float m_v2 = 1.0f;

        /// <summary>
        /// Scratch arrays reused for every sprite in every Render call, so drawing builds no new
        /// arrays.
        /// </summary>
        Vector2[] m_tempVert = new Vector2[4];
        Vector2[] m_tempTexCoords = new Vector2[4];
        Vector2[] m_tempWorldVert = new Vector2[4];
        VertexPositionColorTexture[] m_pRenderData = new VertexPositionColorTexture[MAX_TRIANGLES * MAX_VERTICES];
        /// <summary>
        /// Private, so instances come only from createInstance.
        /// </summary>
        private itlAnimationController()
        {
            m_iAnimationSetId = 0;
            m_iTotalAnimations = 0;
            m_fScale = 0;
            m_fXOffset = 0;
            m_fYOffset = 0;
        }
        /// <summary>
        /// Load from the level
        /// </summary>
        public static itlAnimationController createInstance(FileIO pFile)
        {
            // The file order is scale, X offset, Y offset, the animation count as a byte, the set
            // id as a byte, and then one transition byte per animation.
            itlAnimationController pController = new itlAnimationController();
            pController.m_fScale = pFile.readFloat();
            pController.m_fXOffset = pFile.readFloat();
            pController.m_fYOffset = pFile.readFloat();
            pController.m_iTotalAnimations = pFile.readByte();
            pController.m_iAnimationSetId = pFile.readByte();
            pController.m_iTransition = new byte[pController.m_iTotalAnimations];
            pFile.readStream(pController.m_iTransition, (uint)pController.m_iTotalAnimations);

            return pController;
        }

        /// <summary>
        /// Each entity takes its own data object from here, sized to this controller's animation
        /// count.
        /// </summary>
        public itlAnimationControllerData ControllerData(float fDepth)
        {

            return new itlAnimationControllerData(m_iTotalAnimations, fDepth);
        }

        /// <summary>
        /// Returns the frame's reference point in entity space, or a zero vector when index is past
        /// the frame's point count. For point (50, 30), travelling right, X offset 1, Y offset 2
        /// and scale 0.5: dividing gives (5, -3), mirroring gives X -5, the offsets give (-4, -1),
        /// and scaling gives (-2, -0.5).
        /// </summary>
        private Vector2 RefPoint(bool bTravelLeft, itlAnimationControllerData activeAnimation, int index)
        {
            elvevioAnimationLibrary pAnimationLibrary = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData pAnimationData = pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
            if (index < pAnimationData.getNumPoints(activeAnimation.Frame()))
            {
                Vector2 vTemp = new Vector2((float)pAnimationData.getPointX(activeAnimation.Frame(), (sbyte)index), (float)pAnimationData.getPointY(activeAnimation.Frame(), (sbyte)index));

                vTemp.X /= 10.0f;
                vTemp.Y /= -10.0f;
                if (!bTravelLeft)
                {
                    vTemp.X = -vTemp.X;
                }
                if (bTravelLeft)
                {
                    vTemp.X -= m_fXOffset;
                }
                else
                {
                    vTemp.X += m_fXOffset;
                }
                vTemp.Y += m_fYOffset;

                vTemp.X *= m_fScale;
                vTemp.Y *= m_fScale;
                return vTemp;
            }
            return new Vector2(0, 0);
        }

        /// <summary>
        /// Asks the library for the active animation's total duration and truncates it to an int.
        /// </summary>
        public int TotalDuration(itlAnimationControllerData activeAnimation)
        {
            elvevioAnimationLibrary pAnimationLibrary = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData pAnimationData = pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
            return (int)(pAnimationData.getTotalDuration());
        }

        /// Update's the Animation from backwards(Enemies now and then)
        public void UpdateAniReverse(ref itlAnimationControllerData activeAnimation, ref elvevioAnimationData animationData)
        {
            // Removes the current frame's duration from the built-up time, keeping any remainder,
            // and then steps back one frame.
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() - animationData.getDuration(activeAnimation.Frame()));
            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() - 1));
            // Reaching frame 0 counts as the end of a reverse play. PLAY_ONCE_AND_STAY and
            // PLAY_ONCE_AND_HIDE step forward again, so going from frame 1 to 0 ends on frame 1.
            // PLAY_LOOP stays at frame 0.
            if (activeAnimation.Frame() <= 0)
            {
                switch (m_iTransition[activeAnimation.m_iActiveAnimation])
                {
                    case (int)AnimationTransition.PLAY_ONCE_AND_STAY:
                        {
                            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() + 1));
                            activeAnimation.setDoneAnimation(true);
                        }
                        break;
                    case (int)AnimationTransition.PLAY_LOOP:
                        {
                            activeAnimation.setFrame(0);
                        }
                        break;
                    case (int)AnimationTransition.PLAY_ONCE_GO_PREVIOUS:
                        {
                            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() + 1));
                            activeAnimation.setChangedAnimation(true);
                        }
                        break;
                    case (int)AnimationTransition.PLAY_ONCE_AND_HIDE:
                        {
                            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() + 1));
                            activeAnimation.setDoneAnimation(true);
                            activeAnimation.setHideAnimation(true);
                        }
                        break;
                }
            }
        }
        /// Update's the Animation forwards
        public void UpdateAni(ref itlAnimationControllerData activeAnimation, ref elvevioAnimationData animationData)
        {
            // Frames last 100 and the built-up time is 130: after this call 30 remains and the
            // frame goes up by one.
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() - animationData.getDuration(activeAnimation.Frame()));
            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() + 1));
            // The end comes when the frame index reaches the frame count. With 4 frames, frame 3
            // becomes 4, and PLAY_ONCE_AND_STAY puts it back to 3 and marks the animation done.
            if (activeAnimation.Frame() >= animationData.m_iNumOfFrames)
            {
                switch (m_iTransition[activeAnimation.m_iActiveAnimation])
                {
                    case (int)AnimationTransition.PLAY_ONCE_AND_STAY:
                        {
                            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() - 1));
                            activeAnimation.setDoneAnimation(true);
                        }
                        break;
                    case (int)AnimationTransition.PLAY_LOOP:
                        {
                            activeAnimation.setFrame(0);
                        }
                        break;
                    case (int)AnimationTransition.PLAY_ONCE_GO_PREVIOUS:
                        {
                            // The frame becomes the frame count plus one. The update methods in
                            // this class reset it to 0 right after they see the changed flag.
                            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() + 1));
                            activeAnimation.setChangedAnimation(true);
                        }
                        break;
                    case (int)AnimationTransition.PLAY_ONCE_AND_HIDE:
                        {
                            activeAnimation.setFrame((sbyte)(activeAnimation.Frame() - 1));
                            activeAnimation.setDoneAnimation(true);
                            activeAnimation.setHideAnimation(true);
                        }
                        break;
                    // A transition byte that matches no rule leaves the frame at the frame count.
                    default:
                        break;
                }
            }
        }

        /// Skip Update We need to get out of the loop to progress our time forward
        public void SkipUpdate(ref itlAnimationControllerData activeAnimation, bool bReverse, int iElapsedTime)
        {
            // Returns early when the animation is hidden, the controller has no animations, or no
            // animation is active.
            if (activeAnimation.HideAnimation() || m_iTotalAnimations <= 0 || activeAnimation.ActiveAnimation() == -1)
            {
                return;
            }
            elvevioAnimationLibrary pAnimationLibrary = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData pAnimationData = pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
            // Unlike Update, this loops until the built-up time fits inside the current frame or
            // the animation asks to switch back. With frames of 50 and 170 ms elapsed, it steps
            // three frames and leaves 20. The comparison is strict, so time equal to a frame's
            // duration does not advance it.
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() + iElapsedTime);
            while (!activeAnimation.ChangedAnimation() && activeAnimation.FrameDuration() > pAnimationData.getDuration(activeAnimation.Frame()))
            {
                if (bReverse)
                {
                    UpdateAniReverse(ref activeAnimation, ref pAnimationData);
                }
                else
                {
                    UpdateAni(ref activeAnimation, ref pAnimationData);
                }
            }
            // Resets the finishing animation's slot before GoPreviousAnim, so the next play of
            // that animation starts from frame 0 and the restored animation keeps its own frame.
            if (activeAnimation.ChangedAnimation())
            {
                activeAnimation.setFrame(0);
                activeAnimation.setFrameDuration(0);
                activeAnimation.GoPreviousAnim();
                activeAnimation.setChangedAnimation(false);
            }
        }

        /// Update's the animation controller Normal execution
        public void Update(ref itlAnimationControllerData activeAnimation, int iElapsedTime, bool bReverse)
        {
            // Steps at most one frame per call and carries any extra time over. With frames of 50
            // and 170 ms elapsed, it moves one frame and keeps 120 for later calls.
            if (activeAnimation.HideAnimation() || m_iTotalAnimations <= 0 || activeAnimation.ActiveAnimation() == -1)
            {
                return;
            }
            elvevioAnimationLibrary pAnimationLibrary = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData pAnimationData = pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() + iElapsedTime);

            if (activeAnimation.FrameDuration() > pAnimationData.getDuration(activeAnimation.Frame()))
            {
                if (bReverse)
                {
                    UpdateAniReverse(ref activeAnimation, ref pAnimationData);
                }
                else
                {
                    UpdateAni(ref activeAnimation, ref pAnimationData);
                }
            }
            if (activeAnimation.ChangedAnimation())
            {
                activeAnimation.setFrame(0);
                activeAnimation.setFrameDuration(0);
                activeAnimation.GoPreviousAnim();
                activeAnimation.setChangedAnimation(false);
            }
        }
        /// Update normal and put the active animation into iAnimationPlayed when it changes
        public void Update(ref itlAnimationControllerData activeAnimation, int iElapsedTime, ref int iAnimationPlayed, bool bReverse)
        {
            // Works like the other Update. In addition, when a PLAY_ONCE_GO_PREVIOUS animation
            // ends, it reports the animation returned to through iAnimationPlayed; otherwise
            // iAnimationPlayed is left unchanged.
            if (activeAnimation.HideAnimation() || m_iTotalAnimations <= 0 || activeAnimation.ActiveAnimation() == -1)
            {
                return;
            }
            elvevioAnimationLibrary pAnimationLibrary = EngineManager.Instance.GetAnimationLibrary();
            elvevioAnimationData pAnimationData = pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
            activeAnimation.setFrameDuration(activeAnimation.FrameDuration() + iElapsedTime);

            if (activeAnimation.FrameDuration() > pAnimationData.getDuration(activeAnimation.Frame()))
            {
                if (bReverse)
                {
                    UpdateAniReverse(ref activeAnimation, ref pAnimationData);
                }
                else
                {
                    UpdateAni(ref activeAnimation, ref pAnimationData);
                }
            }
            if (activeAnimation.ChangedAnimation())
            {
                activeAnimation.setFrame(0);
                activeAnimation.setFrameDuration(0);
                activeAnimation.GoPreviousAnim();
                activeAnimation.setChangedAnimation(false);

                // This is read after GoPreviousAnim, so it holds the id of the restored animation,
                // not the one that just finished.
                iAnimationPlayed = activeAnimation.ActiveAnimation();
            }
        }

        /// Render Order
        public void Render(bool bTravelLeft, Vector2 position, float angle, float red, float green,
                   float blue, ref itlAnimationControllerData activeAnimation, float fAlpha)
        {
            // Draws nothing when alpha is zero or below, the animation is hidden, or no animation
            // is active.
            if (fAlpha <= 0.0f || activeAnimation.HideAnimation() || activeAnimation.ActiveAnimation() == -1)
            {
                return;
            }
            elvevioAnimationLibrary pAnimationLibrary = EngineManager.Instance.GetAnimationLibrary();
            AABB aabb;
            aabb = new AABB();
            // Half the active animation's extents, used to build a box centred on the position.
            // The box is tested against PhysicsView's screen box, and an entity outside it is not
            // drawn.
            float extendWidth = (pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation()).ExtendWidth() / 2);
            float extendHeight = (pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation()).ExtendHeight() / 2);
            
            aabb.lowerBound = new Vector2(position.X - extendWidth, position.Y - extendHeight);
            aabb.upperBound = new Vector2(position.X + extendWidth, position.Y + extendHeight);

            if (!AABB.TestOverlap(ref PhysicsView.getInstance().m_screenAABB, ref aabb))
            {
                return;
            }

            if (m_iTotalAnimations > 0)
            {
                // Built from the world angle; the corners below are multiplied by its transpose
                // through MathUtils.MultiplyT.
                Mat22 rotation = new Mat22(angle);//World rotation
                int iNumVerts = 0;
                int iRenderVert = 0;
                elvevioSpriteLibrary pSpriteLibrary = EngineManager.Instance.GetSpriteLibrary();
                elvevioAnimationData pAnimationData = pAnimationLibrary.getAnimation(m_iAnimationSetId, (byte)activeAnimation.ActiveAnimation());
                byte spriteSetId = pAnimationLibrary.getSpriteSetId(m_iAnimationSetId);

                byte spriteId = 0;
                

                byte rr = 0;
                byte gg = 0;
                byte bb = 0;
                byte aa = 0;

                // Colour values from 0 to 1 become bytes by truncation, so 0.5 becomes 127.
                rr = (byte)(red * 255);
                gg = (byte)(green * 255);
                bb = (byte)(blue * 255);
                aa = (byte)(fAlpha * 255.0f);


                bool bUseTravelLeft = bTravelLeft;

                int i;
                // Colour is written into the next six slots before the sprite id is checked. When
                // the id is 255, iRenderVert does not move, and the next drawn sprite overwrites
                // those slots.
                for (i = 0; i < pAnimationData.getNumOfSprites(); i++)
                {

                    spriteId = pAnimationData.getSpriteId(activeAnimation.Frame(), (sbyte)i);
                    for (int j = 0; j < MAX_VERTICES; j++)
                    {
                        m_pRenderData[j + iRenderVert].Color.R = rr;
                        m_pRenderData[j + iRenderVert].Color.G = gg;
                        m_pRenderData[j + iRenderVert].Color.B = bb;
                        m_pRenderData[j + iRenderVert].Color.A = aa;
                    }

                    // The id 255 marks an empty sprite slot in this frame, and nothing is drawn
                    // for it.
                    if (spriteId != 255)
                    {
                        float width = pSpriteLibrary.getSpriteSet(spriteSetId).getSpriteWidth(spriteId);
                        float height = pSpriteLibrary.getSpriteSet(spriteSetId).getSpriteHeight(spriteId);
                        bUseTravelLeft = bTravelLeft;

                        // Bit 0 of the flip byte mirrors the sprite across by inverting
                        // bUseTravelLeft, which only chooses the U order. Bit 1 mirrors it
                        // vertically further down.
                        int flippedX = pAnimationData.getFlipped(activeAnimation.Frame(), (sbyte)i) & 0x01;
                        if (flippedX == 1)
                        {
                            bUseTravelLeft = !bUseTravelLeft;
                        }

                        // Sprite offsets are in tenths, as in RefPoint. X is negated, and negated
                        // back when travelling left; then the controller's offsets are added, with
                        // the X offset subtracted when travelling left.
                        float localX = -pAnimationData.getXOffset(activeAnimation.Frame(), (sbyte)i) / 10.0f;
                        if (bTravelLeft)
                        {
                            localX *= -1;
                        }
                        float localY = -pAnimationData.getYOffset(activeAnimation.Frame(), (sbyte)i) / 10.0f;

                        if (bTravelLeft)
                        {
                            localX -= m_fXOffset;
                        }
                        else
                        {
                            localX += m_fXOffset;
                        }

                        localY += m_fYOffset;

                        //Scaling
                        width = (width / 10.0f) * m_fScale;
                        height = (height / 10.0f) * m_fScale;
                        localX = localX * m_fScale;
                        localY = localY * m_fScale;

                        // When travelling right the quad is moved left by its width. With an
                        // offset X of 20, no controller offset, scale 1 and width 40, localX goes
                        // from -2 to -6, so the quad spans -6 to -2.
                        if (!bTravelLeft)
                        {
                            localX -= width;
                        }

                        // Corners 0 and 3 sit at localY - height and corners 1 and 2 at localY,
                        // going round the quad in order.
                        m_tempVert[0] = new Vector2(localX, localY - height);
                        m_tempVert[1] = new Vector2(localX, localY);
                        m_tempVert[2] = new Vector2(localX + width, localY);
                        m_tempVert[3] = new Vector2(localX + width, localY - height);

                        m_tempWorldVert[0] = MathUtils.MultiplyT(ref rotation, m_tempVert[0]); ;
                        m_tempWorldVert[1] = MathUtils.MultiplyT(ref rotation, m_tempVert[1]); ;
                        m_tempWorldVert[2] = MathUtils.MultiplyT(ref rotation, m_tempVert[2]); ;
                        m_tempWorldVert[3] = MathUtils.MultiplyT(ref rotation, m_tempVert[3]); ;

                        // Rotation happens about the entity's origin first, and only then is the
                        // world position added, so sprites turn around the entity rather than the
                        // world origin.
                        m_tempWorldVert[0] += position;
                        m_tempWorldVert[1] += position;
                        m_tempWorldVert[2] += position;
                        m_tempWorldVert[3] += position;

                        // The six slots hold triangles 0-1-2 and 0-2-3, which share the diagonal
                        // from corner 0 to corner 2.
                        m_pRenderData[(0 + iRenderVert)].Position.X = m_tempWorldVert[0].X;
                        m_pRenderData[(0 + iRenderVert)].Position.Y = m_tempWorldVert[0].Y;
                        m_pRenderData[(1 + iRenderVert)].Position.X = m_tempWorldVert[1].X;
                        m_pRenderData[(1 + iRenderVert)].Position.Y = m_tempWorldVert[1].Y;
                        m_pRenderData[(2 + iRenderVert)].Position.X = m_tempWorldVert[2].X;
                        m_pRenderData[(2 + iRenderVert)].Position.Y = m_tempWorldVert[2].Y;

                        m_pRenderData[(3 + iRenderVert)].Position.X = m_tempWorldVert[0].X;
                        m_pRenderData[(3 + iRenderVert)].Position.Y = m_tempWorldVert[0].Y;
                        m_pRenderData[(4 + iRenderVert)].Position.X = m_tempWorldVert[2].X;
                        m_pRenderData[(4 + iRenderVert)].Position.Y = m_tempWorldVert[2].Y;
                        m_pRenderData[(5 + iRenderVert)].Position.X = m_tempWorldVert[3].X;
                        m_pRenderData[(5 + iRenderVert)].Position.Y = m_tempWorldVert[3].Y;

                        //map texCoords for xna
                        elvevioSpriteSetData pSpriteSet = EngineManager.Instance.GetSpriteLibrary().getSpriteSet(spriteSetId);
                        
                    	float scaleU = pSpriteSet.getScaleU(spriteId);
                    	float scaleV = pSpriteSet.getScaleV(spriteId);
                    	float transU = pSpriteSet.getTransformU(spriteId);
                    	float transV = pSpriteSet.getTransformV(spriteId);
                    	
                        // Maps the 0 to 1 rectangle into this sprite's area of the texture. With
                        // scaleU 0.25 and transU 0.5, U runs from 0.5 to 0.75.
                        float newU1 = m_u1 * scaleU + transU;
                        float newU2 = m_u2 * scaleU + transU;
                        float newV1 = m_v1 * scaleV + transV;
                        float newV2 = m_v2 * scaleV + transV;

                        // Corners 0 and 1 are the quad's left edge. Without a mirror they get U2
                        // and corners 2 and 3 get U1; a mirror swaps the two.
                        if (!bUseTravelLeft)
                        {
                            //Regular UV's(Not Flipped)
                            m_tempTexCoords[0].X = newU2;
                            m_tempTexCoords[1].X = newU2;
                            m_tempTexCoords[2].X = newU1;
                            m_tempTexCoords[3].X = newU1;
                        }
                        else
                        {
                            m_tempTexCoords[0].X = newU1;
                            m_tempTexCoords[1].X = newU1;
                            m_tempTexCoords[2].X = newU2;
                            m_tempTexCoords[3].X = newU2;
                        }

                        int flippedY = pAnimationData.getFlipped(activeAnimation.Frame(), (sbyte)i) & 0x02;
                        // When bit 1 is clear, corners 0 and 3 take V2 and corners 1 and 2 take
                        // V1; when it is set, the two are swapped to flip the sprite vertically.
                        if (flippedY != 2)
                        {
                            m_tempTexCoords[0].Y = newV2;
                            m_tempTexCoords[1].Y = newV1;
                            m_tempTexCoords[2].Y = newV1;
                            m_tempTexCoords[3].Y = newV2;
                        }
                        else
                        {
                            m_tempTexCoords[0].Y = newV1;
                            m_tempTexCoords[1].Y = newV2;
                            m_tempTexCoords[2].Y = newV2;
                            m_tempTexCoords[3].Y = newV1;
                        }

                        m_pRenderData[(0 + iRenderVert)].TextureCoordinate.X = m_tempTexCoords[0].X;
                        m_pRenderData[(0 + iRenderVert)].TextureCoordinate.Y = m_tempTexCoords[0].Y;
                        m_pRenderData[(1 + iRenderVert)].TextureCoordinate.X = m_tempTexCoords[1].X;
                        m_pRenderData[(1 + iRenderVert)].TextureCoordinate.Y = m_tempTexCoords[1].Y;
                        m_pRenderData[(2 + iRenderVert)].TextureCoordinate.X = m_tempTexCoords[2].X;
                        m_pRenderData[(2 + iRenderVert)].TextureCoordinate.Y = m_tempTexCoords[2].Y;

                        m_pRenderData[(3 + iRenderVert)].TextureCoordinate.X = m_tempTexCoords[0].X;
                        m_pRenderData[(3 + iRenderVert)].TextureCoordinate.Y = m_tempTexCoords[0].Y;
                        m_pRenderData[(4 + iRenderVert)].TextureCoordinate.X = m_tempTexCoords[2].X;
                        m_pRenderData[(4 + iRenderVert)].TextureCoordinate.Y = m_tempTexCoords[2].Y;
                        m_pRenderData[(5 + iRenderVert)].TextureCoordinate.X = m_tempTexCoords[3].X;
                        m_pRenderData[(5 + iRenderVert)].TextureCoordinate.Y = m_tempTexCoords[3].Y;

                        // Both counters move only for sprites that were drawn, so the buffer stays
                        // packed with no gaps.
                        iNumVerts += MAX_VERTICES;
                        iRenderVert += MAX_VERTICES;
                    }
                }

                // A single texture for the whole sprite set, so every sprite of the frame is drawn
                // in the same call.
                itlTexture texture = pSpriteLibrary.getTexture(spriteSetId);

                if (texture != null)
                {
                    // Three vertices make one triangle: three drawn sprites give 18 vertices and 6
                    // triangles.
                    if (iNumVerts > 0)
                    {
                        MainApp.getInstance.getEffect.Texture = texture.m_texture;
                        MainApp.getInstance.getEffect.CurrentTechnique.Passes[0].Apply();
                        MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>
                            (PrimitiveType.TriangleList, m_pRenderData, 0, iNumVerts / 3);
                    }
                }
                else
                {
                    // With no texture, the effect's texture is set to null and the vertices are
                    // still drawn.
                    MainApp.getInstance.getEffect.Texture = null;
                    MainApp.getInstance.getEffect.CurrentTechnique.Passes[0].Apply();
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>
                        (PrimitiveType.TriangleList, m_pRenderData, 0, iNumVerts / 3);
                }
            }
        }

        public byte GetSetId()
        {
            return (m_iAnimationSetId);
        }
    };
}
